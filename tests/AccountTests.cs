/*
 * Covers login, account, scan-login and tips flows by driving AppSession commands, then reading
 * the backend's accounts, purchases, statistics and scan-login records. AccountSteps bundles the
 * shared command sequences and reads server state under app.Server.Sync. Where auto-login matters,
 * tests Quit and Start again and inspect the start-up print. ScanLoginTests builds QR PNG files
 * with ZXing and a small PNG writer, so the camera command has an image to decode.
 */
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Backend;
using Xunit;
using ZXing;
using ZXing.Common;

/// <summary>AccountSteps shared by the account, tips and rule tests.</summary>
static class AccountSteps
{
    /// <summary>
    /// A semicolon-separated path to the user screen, meant for Run.
    /// </summary>
    public const string ToUserScreen = "click Canvas/HomePageState/bookTrackBt;click Canvas/BookMainUIState/userBtn";

    /// <summary>Types the phone on an SMS screen, asks for a code, types the printed code (or a wrong one) and submits.</summary>
    public static string Sms(AppSession app, string screen, string phone, string getCode, string submit, bool rightCode = true)
    {
        // The code is read from the SMS line printed by getCode, so getCode must be the command
        // that makes the app send it.
        string sent = app.Do($"type Canvas/{screen}/phoneNumInput {phone}", $"send Canvas/{screen} PhoneNumInputEnd", getCode);
        // With rightCode false, a fixed wrong code is typed instead.
        string code = rightCode ? Regex.Match(sent, $"SMS to {phone}: your code is (\\d+)").Groups[1].Value : "0000";
        return app.Do($"type Canvas/{screen}/smsCodeInput {code}", $"send Canvas/{screen} SmsCodeInputEnd", submit);
    }

    public static string SmsLogin(AppSession app, string phone, bool rightCode = true)
    {
        return Sms(app, "LoginUIState", phone, "send Canvas/LoginUIState Onclick_GetSMSS", "click Canvas/LoginUIState/LoginBtn", rightCode);
    }

    public static string Run(AppSession app, string steps)
    {
        // Empty entries are dropped, so an empty string or a doubled separator sends no blank
        // command.
        return app.Do(steps.Split(';', StringSplitOptions.RemoveEmptyEntries));
    }

    public static T Server<T>(AppSession app, Func<BackendServer, T> read)
    {
        // The read delegate runs while holding Server.Sync.
        lock (app.Server.Sync) { return read(app.Server); }
    }
}

/// <summary>Job 2: phone and WeChat login, auto-login, binding a phone, sign-out.</summary>
public class LoginTests
{
    [Fact]
    public void SmsLoginOpensHomeAndNextStartLogsInAutomatically()
    {
        using var app = new AppSession();
        app.Start();
        AccountSteps.SmsLogin(app, "13912345678");
        Assert.Contains("  HomePageState", app.Do("show Canvas"));
        Assert.NotNull(AccountSteps.Server(app, s => s.AccountByCell("13912345678")));
        // Quit and Start again: the start-up print must show the remembered phone, and home opens
        // without the login screen.
        app.Quit();
        Assert.Contains("手机号：13912345678", app.Start());
        string screen = app.Do("show Canvas");
        Assert.Contains("  HomePageState", screen);
        Assert.DoesNotContain("LoginUIState", screen);
    }

    [Fact]
    public void WrongSmsCodeIsRefused()
    {
        using var app = new AppSession();
        app.Start();
        // A wrong code leaves the login screen showing an error and creates no account;
        // HideErrorTips then clears the text.
        AccountSteps.SmsLogin(app, "13912345678", rightCode: false);
        string screen = app.Do("show Canvas");
        Assert.Contains("errorTipsPanel\n      errorText \"手机号或验证码错误\"", screen);
        Assert.Contains("  LoginUIState", screen);
        Assert.Null(AccountSteps.Server(app, s => s.AccountByCell("13912345678")));
        Assert.DoesNotContain("errorText", app.Do("send Canvas/TipsPnael HideErrorTips", "show Canvas"));
    }

    [Fact]
    public void WeChatLoginMakesAnAccountWithTheOpenId()
    {
        using var app = new AppSession();
        app.Start();
        app.Do("send Canvas/LoginUIState OnClick_WeChatLogin");
        Assert.Contains("  HomePageState", app.Do("show Canvas"));
        Assert.Equal("Test WeChat User", AccountSteps.Server(app, s => s.AccountByOpenId("oWx5-test-openid-0001")?.userName));
    }

    [Fact]
    public void WeChatUserBindsAPhoneFromThePersonalCentre()
    {
        using var app = new AppSession();
        app.Start();
        app.Login();
        // Signs out the default account and logs in by the other route, so the personal centre
        // offers binding a phone.
        string centre = app.Do("click Canvas/HomePageState/perCenterBtn", "click Canvas/PersonalCenterState/quitLoginBtn",
            "send Canvas/LoginUIState OnClick_WeChatLogin", "click Canvas/HomePageState/perCenterBtn", "show Canvas/PersonalCenterState");
        Assert.Contains("bindingText \"绑定手机\"", centre);
        // Pressing binding opens LoginUIState with its binding button disabled before any phone or
        // code is typed.
        Assert.Contains("bindingBtn [button disabled]", app.Do("send Canvas/PersonalCenterState Onclick_BindingBtn", "show Canvas/LoginUIState"));
        // The shared SMS steps submit through the binding handler instead of login. The phone ends
        // up on the account found by open id.
        AccountSteps.Sms(app, "LoginUIState", "13912345678", "send Canvas/LoginUIState Onclick_GetSMSS", "send Canvas/LoginUIState Onclick_bindingBtn");
        Assert.Contains("infoText \"手机号绑定成功\"", app.Do("show Canvas/TipsPnael"));
        Assert.Equal("13912345678", AccountSteps.Server(app, s => s.AccountByOpenId("oWx5-test-openid-0001")?.cell));
    }

    /// <summary>
    /// Each row gives the sign-out click, the screen expected after it, and the ';' steps that
    /// reach the screen holding that button.
    /// </summary>
    [Theory]
    [InlineData("click Canvas/UserUIState/quitLoginBtn", "BookMainUIState", AccountSteps.ToUserScreen)]
    [InlineData("click Canvas/PersonalCenterState/quitLoginBtn", "LoginUIState", "click Canvas/HomePageState/perCenterBtn")]
    [InlineData("click Canvas/APPSettingUIState/quitButton", "LoginUIState", "click Canvas/HomePageState/perCenterBtn;click Canvas/PersonalCenterState/AppSettingBtn")]
    public void SignOutTurnsAutoLoginOff(string signOut, string screenAfter, string toScreen)
    {
        using var app = new AppSession();
        app.Start();
        app.Login();
        AccountSteps.Run(app, toScreen);
        string screen = app.Do(signOut, "show Canvas");
        Assert.Contains("infoText \"退出登录成功\"", screen);
        Assert.Contains("\n  " + screenAfter, screen);
        Assert.DoesNotContain("HomePageState", screen);
        // After a restart no phone line is printed and the login screen shows, proving that
        // sign-out cleared auto-login.
        app.Quit();
        Assert.DoesNotContain("手机号：", app.Start());
        Assert.Contains("  LoginUIState", app.Do("show Canvas"));
    }
}

/// <summary>Job 3: password change and registration by SMS, the agreement screens.</summary>
public class SmsAccountTests
{
    const string SmsScreen = "SMSUIState";
    const string GetCode = "click Canvas/SMSUIState/sendBtn";
    const string Next = "click Canvas/SMSUIState/nextBtn";

    [Fact]
    public void PasswordChangeBySms()
    {
        using var app = new AppSession();
        app.Start();
        AccountSteps.SmsLogin(app, "13912345678");
        // Reaches the SMS screen for a password change from the user screen.
        AccountSteps.Run(app, AccountSteps.ToUserScreen + ";send Canvas/UserUIState Onclick_ReviseBtn");
        AccountSteps.Sms(app, SmsScreen, "13912345678", GetCode, Next);
        // short12 has 7 characters, below the 8-16 range, so the check text appears and no
        // password is stored. newpass123 has 10 characters and is saved.
        string shortPass = app.Do("type Canvas/ModifyPassUIState/passwordInput short12", "type Canvas/ModifyPassUIState/confirmInput short12",
            "click Canvas/ModifyPassUIState/confirmBtn", "show Canvas/ModifyPassUIState");
        Assert.Contains("psw1Check \"请输入8-16位字符\"", shortPass);
        Assert.Null(AccountSteps.Server(app, s => s.AccountByCell("13912345678").psw));
        app.Do("type Canvas/ModifyPassUIState/passwordInput newpass123", "type Canvas/ModifyPassUIState/confirmInput newpass123",
            "click Canvas/ModifyPassUIState/confirmBtn");
        Assert.Contains("infoText \"密码修改成功\"", app.Do("show Canvas/TipsPnael"));
        string screen = app.Do("show Canvas");
        Assert.Contains("\n  UserUIState", screen);
        Assert.DoesNotContain("ModifyPassUIState", screen);
        Assert.Equal("newpass123", AccountSteps.Server(app, s => s.AccountByCell("13912345678").psw));
    }

    [Fact]
    public void SmsScreenGoesOnOnlyForAVerifiedCode()
    {
        using var app = new AppSession();
        app.Start();
        app.Login();
        AccountSteps.Run(app, AccountSteps.ToUserScreen + ";send Canvas/UserUIState Onclick_ReviseBtn");
        string wrong = AccountSteps.Sms(app, SmsScreen, "13912345678", GetCode, Next, rightCode: false);
        Assert.Contains("errorText \"手机号或验证码错误\"", wrong + app.Do("show Canvas/TipsPnael"));
        // A new code may be asked for once the countdown ends; its answer is no verification.
        string again = app.Do("send Canvas/TipsPnael HideErrorTips", "wait 61", GetCode, "show Canvas");
        Assert.Contains("  SMSUIState", again);
        Assert.DoesNotContain("ModifyPassUIState", again);
        Assert.DoesNotContain("EXCEPTION", wrong + again);
    }

    [Fact]
    public void RegistrationBySms()
    {
        using var app = new AppSession();
        app.Start();
        // Register opens the shared SMS screen with the registration title.
        Assert.Contains("Title \"注册智书\"", app.Do("send Canvas/LoginUIState Onclick_RegisterBtn", "show Canvas/SMSUIState"));
        AccountSteps.Sms(app, SmsScreen, "13912345678", GetCode, Next);
        // After the code, the register screen takes account, password and confirmation. Success
        // lands on BookMainUIState, with both stored on the account for that phone.
        string screen = app.Do("type Canvas/RegisterUIState/accountInput newreader1", "type Canvas/RegisterUIState/passwordInput secret123",
            "type Canvas/RegisterUIState/confirmInput secret123", "click Canvas/RegisterUIState/registerBtn", "show Canvas");
        Assert.Contains("infoText \"注册成功\"", screen);
        Assert.Contains("  BookMainUIState", screen);
        Account account = AccountSteps.Server(app, s => s.AccountByCell("13912345678"));
        Assert.Equal(("newreader1", "secret123"), (account?.userName, account?.psw));
        // Reaching the SMS screen again afterwards shows the send button enabled and the countdown
        // text reset.
        string sms = app.Do("click Canvas/BookMainUIState/userBtn", "send Canvas/UserUIState Onclick_ReviseBtn", "show Canvas/SMSUIState");
        Assert.Contains("sendBtn [button]", sms);
        Assert.Contains("countDownText \"获取验证码\"", sms);
    }

    [Theory]
    [InlineData("", "send Canvas/LoginUIState Onclick_AgreementBtn", "AgreementUIState", "LoginUIState")]
    [InlineData("click Canvas/HomePageState/perCenterBtn;click Canvas/PersonalCenterState/rechargeButton",
        "send Canvas/RechargepagePanel OnAgreenButtonClick", "ChargeAgreementUIState", "RechargepagePanel")]
    public void AgreementOpensAndBackReturns(string toScreen, string open, string agreement, string screen)
    {
        using var app = new AppSession();
        app.Start();
        // An empty toScreen row tests the agreement from the login screen with no login.
        if (toScreen != "")
        {
            app.Login();
            AccountSteps.Run(app, toScreen);
        }
        Assert.Contains("  " + agreement, app.Do(open, "show Canvas"));
        string back = app.Do($"click Canvas/{agreement}/backBtn", "show Canvas");
        Assert.DoesNotContain(agreement, back);
        Assert.Contains("  " + screen, back);
    }
}

/// <summary>Job 10: QR scan login.</summary>
public class ScanLoginTests
{
    [Fact]
    public void QrCodeIsDecodedAndItsSidConfirmedOnce()
    {
        using var app = new AppSession();
        // A random sid makes the scan-login record checked below belong to this run only.
        string sid = "sid-" + Guid.NewGuid().ToString("N");
        string png = Path.Combine(app.Dir, "qr.png");
        // Two images encode the same sid: 360 pixels for the first scan and 200 for the second.
        File.WriteAllBytes(png, QrPng(sid, 360));
        File.WriteAllBytes(png + "-small.png", QrPng(sid, 200));
        app.Start();
        app.Login();
        AccountSteps.Run(app, AccountSteps.ToUserScreen);
        // camera feeds the written PNG to the scanner, and 2 s are allowed for decoding.
        string scan = app.Do("send Canvas/UserUIState Onclick_ScanBtn", "camera " + png, "wait 2", "show Canvas/ScanLoginUIState");
        Assert.Contains("二维码扫描成功：" + sid, scan);
        Assert.Contains("  confirmLogin", scan);
        Assert.Contains("infoText \"扫码登录成功\"", app.Do("send Canvas/ScanLoginUIState Onclick_ConfirmLogin", "show Canvas/TipsPnael"));
        // Confirming records the sid against the logged-in account's id.
        Assert.Equal("10000000001", AccountSteps.Server(app, s => s.ScanLoginSids.GetValueOrDefault(sid)));
        // A smaller picture of the same code is filmed in the camera's frame and decoded; the used sid is refused.
        string again = app.Do("camera " + png + "-small.png", "send Canvas/UserUIState Onclick_ScanBtn", "wait 2",
            "send Canvas/ScanLoginUIState Onclick_ConfirmLogin", "show Canvas/TipsPnael");
        Assert.Contains("二维码扫描成功：" + sid, again);
        Assert.Contains("infoText \"扫码登录失败\"", again);
    }

    /// <summary>The QR code of the text as an 8-bit RGBA PNG of that size (ZXing's black and white pixels, stored unfiltered).</summary>
    static byte[] QrPng(string text, int size)
    {
        // The pixel data holds 4 bytes per pixel, which the header below declares as colour type 6
        // at 8 bits.
        var writer = new BarcodeWriterPixelData { Format = BarcodeFormat.QR_CODE, Options = new EncodingOptions { Width = size, Height = size, Margin = 12 } };
        var qr = writer.Write(text);
        var raw = new MemoryStream();
        // leaveOpen true keeps raw usable after the zlib stream is disposed. The using must end
        // before raw.ToArray() so the compressed data is complete.
        using (var zlib = new ZLibStream(raw, CompressionLevel.Fastest, true))
        {
            for (int y = 0; y < qr.Height; y++)
            {
                // Each scanline starts with filter byte 0 (no filter), followed by Width*4 pixel
                // bytes; a 360-wide image gives 1441-byte rows.
                zlib.WriteByte(0);
                zlib.Write(qr.Pixels, y * qr.Width * 4, qr.Width * 4);
            }
        }
        var png = new MemoryStream();
        // The fixed eight-byte signature that begins every PNG file.
        png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
        byte[] header = new byte[13];
        // IHDR holds width, height, bit depth 8 and colour type 6. The last three bytes
        // (compression, filter, interlace) stay 0.
        BinaryPrimitives.WriteInt32BigEndian(header, qr.Width);
        BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), qr.Height);
        header[8] = 8;
        header[9] = 6;
        // Chunks are written in the order PNG requires: IHDR, the image data, then an empty IEND.
        Chunk(png, "IHDR", header);
        Chunk(png, "IDAT", raw.ToArray());
        Chunk(png, "IEND", new byte[0]);
        return png.ToArray();
    }

    static void Chunk(Stream png, string type, byte[] data)
    {
        // The CRC covers the chunk type and data, but not the length.
        byte[] body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
        // Bitwise CRC-32 as PNG defines it: start with all ones, use the reflected polynomial
        // 0xEDB88320, shift eight times per byte, and complement at the end.
        uint crc = uint.MaxValue;
        foreach (byte b in body)
        {
            crc ^= b;
            for (int k = 0; k < 8; k++)
            {
                crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
        }
        byte[] number = new byte[4];
        // The length field counts data bytes only, so IEND writes 0.
        BinaryPrimitives.WriteInt32BigEndian(number, data.Length);
        png.Write(number);
        png.Write(body);
        BinaryPrimitives.WriteUInt32BigEndian(number, ~crc);
        png.Write(number);
    }
}

/// <summary>Job 11: tips, confirm dialog, download and wait panels, statistics.</summary>
public class TipsPanelTests
{
    /// <summary>
    /// Opens the detail screen of book 10001 from the recommended list, as ArBook.Open does.
    /// </summary>
    const string DetailOfBook10001 = "send \"Canvas/HomePageState/newestBookRecommendedRoot/BookItem(Clone)[4]\" OnClickOneBook";

    static void OnDetailOfABoughtBook(AppSession app)
    {
        lock (app.Server.Sync)
        {
            // The purchase is added before Start, so the logged-in user's detail screen shows the
            // book as owned and offers downBook. The user id matches the one LoginSendsStatistics
            // filters on.
            app.Server.Purchases.Add(new Purchase { UserId = "20001", BookId = "10001", BookName = "初中物理·电与磁AR实验", Point = 30, BuyWay = "1" });
        }
        app.Start();
        app.Login();
        Assert.Contains("downBook [button]", app.Do(DetailOfBook10001, "show Canvas/BookDetailUIState"));
    }

    [Fact]
    public void TipShowsAndGoesAfterTwoSeconds()
    {
        using var app = new AppSession();
        app.Start();
        // Escape after 1.2 s shows the tip; 2.2 s later the tip clone is gone.
        Assert.Contains("infoText \"再按一次返回退出应用\"", app.Do("wait 1.2", "key Escape", "show Canvas/TipsPnael"));
        Assert.DoesNotContain("Tip(Clone)", app.Do("wait 2.2", "show Canvas/TipsPnael"));
    }

    [Fact]
    public void MobileNetworkDownloadAsksFirst()
    {
        using var app = new AppSession();
        // Set before Start so the app sees a carrier data connection.
        app.Settings["UNITY_INTERNET_REACHABILITY"] = "ReachableViaCarrierDataNetwork";
        OnDetailOfABoughtBook(app);
        // The download waits behind a confirm panel, and no book file exists until confirmBtn is
        // clicked.
        string asked = app.Do("send Canvas/BookDetailUIState Onclick_ConfirmBtn", "show Canvas/TipsPnael");
        Assert.Contains("confirmPanel\n    confirmText \"当前网络为移动网络，是否继续下载？\"\n    confirmBtn [button]\n    cancelBtn [button]", asked);
        Assert.False(File.Exists(Path.Combine(app.Persistent, "10001.u3d")));
        Assert.DoesNotContain("confirm", app.Do("click Canvas/TipsPnael/confirmPanel/confirmBtn", "show Canvas/TipsPnael"));
        Assert.True(File.Exists(Path.Combine(app.Persistent, "10001.u3d")));
        Assert.DoesNotContain("下载地址", app.Do("click Canvas/TipsPnael/confirmPanel/confirmBtn"));
    }

    [Fact]
    public void DownloadPanelClosesWithItsTextsWhenTheDownloadEnds()
    {
        using var app = new AppSession();
        OnDetailOfABoughtBook(app);
        // The download finishes within the same Do, so the success tip shows and the download
        // panel and title are hidden.
        string panel = app.Do("send Canvas/BookDetailUIState Onclick_ConfirmBtn", "show Canvas/TipsPnael");
        Assert.Contains("infoText \"书籍资源下载成功\"", panel);
        Assert.DoesNotContain("downloadPanel", panel);
        Assert.DoesNotContain("downloadTitle", panel);
    }

    [Fact]
    public void WaitPanelIsHiddenAfterTheLoginReply()
    {
        using var app = new AppSession();
        app.Start();
        app.Login();
        string panel = app.Do("show Canvas/TipsPnael");
        Assert.DoesNotContain("waitforNetPanel", panel);
        Assert.DoesNotContain("waitNatText", panel);
    }

    [Fact]
    public void WaitPanelIsHiddenWhenAboutIsLeftBeforeTheReply()
    {
        using var app = new AppSession();
        app.Start();
        app.Login();
        // About is opened and left while Server.Sync is held, so server work that takes the same
        // lock waits until after Escape. 0.5 s later neither the about screen nor the wait text
        // may show.
        lock (app.Server.Sync)
        {
            app.Do("click Canvas/HomePageState/perCenterBtn", "click Canvas/PersonalCenterState/aboutBtn", "key Escape");
        }
        string screen = app.Do("wait 0.5", "show Canvas");
        Assert.DoesNotContain("OrangeIntroUIState", screen);
        Assert.DoesNotContain("waitNatText", screen);
    }

    [Fact]
    public void LoginSendsStatistics()
    {
        using var app = new AppSession();
        app.Start();
        app.Login();
        // Collects the endpoints of records whose userId field matches the default login's user.
        var sent = AccountSteps.Server(app, s => s.Statistics.Where(r => r.Fields.GetValueOrDefault("userId") == "20001").Select(r => r.Endpoint).ToList());
        // Assert.Subset takes the superset first: all four endpoints must be among those sent, and
        // others may be sent too.
        Assert.Subset(sent.ToHashSet(), new[] { "userAppRecord", "systemRecord", "appUse", "userLoginLog" }.ToHashSet());
    }
}
