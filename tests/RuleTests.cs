/*
 * Covers four things: the screen-flow state machine driven directly, the reply decoder fed fixed
 * JSON, the login and SMS input checks in a running app, and a cancelled payment. The
 * state-machine tests register three recording states and compare the full call log with an
 * expected list. The app tests each start their own session and dispose it through `using`. The
 * payment test also reads the backend's order and account through `AccountSteps.Server`.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xunit;

/// <summary>The screen flow's state machine, called directly.</summary>
public class FiniteStateMachineTests
{
    /// <summary>
    /// Each callback adds one line naming this state and the other state, so a single list shows
    /// the whole order of enter, exit and update calls.
    /// </summary>
    sealed class Recorder : IState
    {
        readonly string name;
        readonly List<string> log;

        public Recorder(string name, List<string> log)
        {
            this.name = name;
            this.log = log;
        }

        public void OnEnter(string prevState) => log.Add($"{name} enter from {prevState}");

        public void OnExit(string nextState) => log.Add($"{name} exit to {nextState}");

        public void OnUpdate() => log.Add($"{name} update");
    }

    /// <summary>
    /// xUnit builds a new instance for every test, so each test starts with an empty log and a
    /// machine where A, B and C are registered but none is entered.
    /// </summary>
    readonly List<string> log = new List<string>();
    readonly FiniteStateMachine fsm = new FiniteStateMachine { Name = "test" };

    public FiniteStateMachineTests()
    {
        foreach (string name in new[] { "A", "B", "C" })
        {
            fsm.Register(name, new Recorder(name, log));
        }
    }

    [Fact]
    public void EnterExitsTheTopStateAndTakesItsPlace()
    {
        fsm.Enter("A");
        fsm.Enter("B");
        fsm.Pop();
        fsm.Update();
        // Entering from an empty machine passes an empty previous name. Popping the last state
        // passes an empty next name. The Update after that adds nothing, because no state is left.
        Assert.Equal(new[] { "A enter from ", "A exit to B", "B enter from A", "B exit to " }, log);
    }

    [Fact]
    public void PushLeavesTheStateBelowAndPopReturnsWithoutEnteringItAgain()
    {
        fsm.Enter("A");
        fsm.Push("B");
        fsm.Pop();
        fsm.Update();
        // The Pop after the Push logs only B's exit, with no second "A enter". The Update then
        // reaches A, which shows A is back on top.
        Assert.Equal(new[] { "A enter from ", "B enter from A", "B exit to A", "A update" }, log);
    }

    [Fact]
    public void PopToTargetPopsUntilTheTargetIsOnTopAndIgnoresAStateNotOnTheStack()
    {
        fsm.Enter("A");
        fsm.Push("B");
        fsm.Push("C");
        // With A, B, C stacked, this pops C and then B, and each exit names the state left beneath
        // it.
        fsm.PopToTarget("A");
        fsm.Push("B");
        // C is not on the stack (A, B), so nothing is popped and the final Update still reaches B.
        fsm.PopToTarget("C");
        fsm.Update();
        Assert.Equal(new[] { "A enter from ", "B enter from A", "C enter from B", "C exit to B", "B exit to A", "B enter from A", "B update" }, log);
    }

    [Fact]
    public void TriggerRunsTheTopStatesActionAndIgnoresEventsItDoesNotName()
    {
        fsm.State("A").On("go").Push("B").On("swap").Enter("C");
        fsm.State("B").On("back").Pop();
        fsm.Enter("A");
        // "back" is defined only for B, so with A on top it changes nothing; "unknown" is defined
        // for no state.
        fsm.Trigger("back");
        fsm.Trigger("unknown");
        fsm.Trigger("go");
        fsm.Trigger("swap");
        // By now "go" has pushed B. "swap" belongs to A, not B, so it is ignored, and "back" then
        // pops B. No C line appears in the log.
        fsm.Trigger("back");
        Assert.Equal(new[] { "A enter from ", "B enter from A", "B exit to A" }, log);
    }
}

/// <summary>The reply decoder's value types.</summary>
public class MyDecoderTests
{
    [Fact]
    public void RepliesBecomeHashtablesArrayListsDoublesStringsAndBools()
    {
        var decoder = new MyDecoder();
        // errCode is a JSON number here, yet the test expects the string "201". Every number, from
        // 5 to 12345678901, comes back as a double.
        ReturnData reply = decoder.JsonSimpleDecoder(
            "{\"bizSucc\":false,\"errCode\":201,\"errMsg\":\"积分不足\",\"obj\":{\"sumPoint\":5,\"big\":12345678901,\"price\":0.5,\"buy\":true,\"cell\":\"139\",\"list\":[{\"a\":1},[2],\"s\"]}}");
        Assert.Equal((false, "201", "积分不足"), (reply.bizSucc, reply.errCode, reply.errMsg));
        Assert.Equal(new object[] { 5.0, 12345678901.0, 0.5, true, "139" }, new[] { "sumPoint", "big", "price", "buy", "cell" }.Select(k => reply.obj[k]));
        var list = Assert.IsType<ArrayList>(reply.obj["list"]);
        Assert.Equal(1.0, Assert.IsType<Hashtable>(list[0])["a"]);
        Assert.Equal(2.0, Assert.IsType<ArrayList>(list[1])[0]);
        // This reply has an empty errCode, and "price" stays the string "30" because it is quoted
        // in the JSON.
        BookListData books = decoder.BookListDecoder("{\"bizSucc\":true,\"errCode\":\"\",\"listObject\":[{\"bookId\":\"10001\",\"price\":\"30\"}]}");
        Assert.Equal((true, ""), (books.bizSucc, books.errCode));
        Assert.Equal("30", Assert.IsType<Hashtable>(Assert.Single(books.listObject))["price"]);
    }
}

/// <summary>The phone and code checks of the login and SMS screens.</summary>
public class PhoneAndCodeCheckTests
{
    [Theory]
    [InlineData("LoginUIState", "LoginBtn", "")]
    [InlineData("SMSUIState", "nextBtn", AccountSteps.ToUserScreen + ";send Canvas/UserUIState Onclick_ReviseBtn")]
    public void SubmitNeedsElevenCharacterPhoneAndFourToSixCharacterCode(string screen, string submit, string toScreen)
    {
        using var app = new AppSession();
        app.Start();
        // The login screen is checked right after start. The SMS screen needs a login first and
        // then the account steps that lead to it.
        if (toScreen != "")
        {
            app.Login();
            AccountSteps.Run(app, toScreen);
        }
        // Phones of 10 and 12 characters and codes of 3 and 7 characters leave the button
        // disabled. An 11-character phone with a 4- or 6-character code enables it, and "abcdef"
        // shows the code may contain letters.
        foreach (var (phone, code, enabled) in new[]
        {
            ("1391234567", "1234", false), ("139123456789", "1234", false), ("13912345678", "123", false),
            ("13912345678", "1234567", false), ("13912345678", "1234", true), ("13912345678", "abcdef", true),
        })
        {
            string shown = app.Do($"type Canvas/{screen}/phoneNumInput {phone}", $"send Canvas/{screen} PhoneNumInputEnd",
                $"type Canvas/{screen}/smsCodeInput {code}", $"send Canvas/{screen} SmsCodeInputEnd", $"show Canvas/{screen}/{submit}");
            Assert.Contains(submit + (enabled ? " [button]" : " [button disabled]"), shown);
        }
    }

    [Fact]
    public void SmsManagerRefusesAPhoneOutsideItsPattern()
    {
        using var app = new AppSession();
        app.Start();
        // The phone has eleven characters, so the send button is enabled. Only the click brings
        // the refusal, shown as a tip and with no "SMS to" line printed.
        string shown = app.Do("type Canvas/LoginUIState/phoneNumInput 12912345678", "send Canvas/LoginUIState PhoneNumInputEnd",
            "show Canvas/LoginUIState/sendBtn", "send Canvas/LoginUIState Onclick_GetSMSS", "show Canvas/TipsPnael");
        Assert.Contains("sendBtn [button]", shown);
        Assert.Contains("infoText \"请输入正确格式的手机号码\"", shown);
        Assert.DoesNotContain("SMS to", shown);
    }
}

/// <summary>The payment answer that leaves an order unpaid.</summary>
public class PaymentAnswerTests
{
    [Fact]
    public void CancelledPaymentShowsTheTipAndLeavesTheOrderUnpaid()
    {
        using var app = new AppSession();
        app.Start();
        app.Login();
        string shown = app.Do("click Canvas/HomePageState/perCenterBtn", "click Canvas/PersonalCenterState/rechargeButton",
            "click Canvas/RechargepagePanel/reChargeBtn", "show Canvas/TipsPnael");
        Assert.Contains("infoText \"支付取消\"", shown);
        // User 20001's order must stay unpaid with status "-2", and the account keeps its 500
        // points.
        var order = AccountSteps.Server(app, s => s.Orders.Single(o => o.UserId == "20001"));
        Assert.Equal((false, "-2"), (order.Paid, order.LastStatus));
        Assert.Equal(500, AccountSteps.Server(app, s => s.AccountById("20001").points));
    }
}
