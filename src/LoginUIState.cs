/*
 * Drives the phone-number login screen as a state of the shared UI state machine. It offers three
 * paths: phone number plus SMS code, WeChat authorization, or binding a phone number to the
 * current user when loginState is not 1. Input-end handlers check field lengths and enable the
 * send, login or bind button. Sending a code starts a 60-second countdown fed by MainManager's
 * one-second delegate. A passing SMS check leads to a form POST whose coroutine copies the
 * server's user fields into MainManager.myUser and fires LoginSuccess. OnEnter and OnExit both
 * clear the code field and the countdown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using cn.sharesdk.unity3d;

public class LoginUIState : UGUIStateBehavier {

    /// <summary>
    /// Shared by the login, WeChat and binding requests; each new request overwrites it, while each
    /// coroutine works on and disposes the instance passed to it.
    /// </summary>
    WWW www;
    WWWForm form;

    private string psw = "12345678";
    private string phoneNum = string.Empty;

    public InputField phoneNumInput;
    public InputField smsCodeInput;
    public Button LoginBtn;
    public Button bindingBtn;
    public Button buttonBack;
    public Button wechatBtn;
    public GameObject line;

    public Button sendBtn;
    public Text accountCheck;
    public Text pswCheck;

    /// <summary>
    /// Overwritten from the AutoLogin preference on each login-mode entry; only a successful phone
    /// login sets that preference to true.
    /// </summary>
    public bool isAutoLogin = true;
    /// <summary>
    /// When true on a login-mode entry, the phone field is cleared and auto-login is skipped for
    /// that one entry, then the flag resets to false.
    /// </summary>
    public bool showLoginUI = false;
    /// <summary>
    /// 1 selects login mode; any other value selects bind mode, which shows the back and bind
    /// buttons and hides WeChat, the divider and login. OnExit sets it back to 1, so bind mode
    /// lasts only one visit.
    /// </summary>
    public int loginState = 1;
    /// <summary>
    /// Check marks: index 0 shows a valid phone number, index 1 a valid SMS code.
    /// </summary>
    public GameObject[] duihao;
    public Text countDownText;

    /// <summary>
    /// Time of the last Escape press that showed the exit tip; a second press within one second
    /// quits.
    /// </summary>
    float lastClickTime;
    /// <summary>
    /// While true, the send button cannot be re-enabled by the phone-number check.
    /// </summary>
    private bool isCountDown = false;//是否在倒计时

    public void Awake()
    {
        // LoginSuccess and quit both enter HomePageState; the agreement is pushed on top of this
        // state rather than replacing it.
        Init(Singleton<StateMachineManager>.Instance.UIFSM);

        UIFSM.State("LoginUIState")
        .On("LoginSuccess").Enter("HomePageState")
        .On("quit").Enter("HomePageState")
        .On("ReadAgreement").Push("AgreementUIState")
        .On("OpenSMS").Enter("SMSUIState");

        // The login button runs the SMS check first, not the login request directly.
        LoginBtn.onClick.AddListener(Onclick_CheckSMSS);

        lastClickTime = Time.time;

        // Starts hidden; OnEnter shows it.
        this.gameObject.SetActive(false);
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Example: presses at 10.0s and 10.6s quit; presses at 10.0s and 11.2s only show the
            // tip again and restart the one-second window.
            if ((Time.time - lastClickTime) < 1)
            {
                // Reports the quit from the login screen before the app closes.
                Singleton<DataStatisticsManager>.Instance.UploadappQuit("login");
                Application.Quit();
            }
            else
            {
                lastClickTime = Time.time;
                UnitySingleton<UIManager>.Instance.myTipsPnael.ShowTip("再按一次返回退出应用");
            }
        }
    }

    public override void OnEnter(string prevState)
    {
        this.gameObject.SetActive(true);
        // All three action buttons start disabled and are enabled later by the input checks and by
        // ResetCount.
        LoginBtn.interactable = false;
        bindingBtn.interactable = false;
        sendBtn.interactable = false;
        buttonBack.gameObject.SetActive(false);

        Debug.Log("enter");

        if (loginState == 1)
        {
            wechatBtn.gameObject.SetActive(true);
            line.gameObject.SetActive(true);
            LoginBtn.gameObject.SetActive(true);
            bindingBtn.gameObject.SetActive(false);
            // The flag is stored as a string, so bool.Parse turns it back into a bool; the default
            // "false" is used when no value has been saved.
            isAutoLogin = bool.Parse(PlayerPrefs.GetString("AutoLogin", "false"));
            Debug.Log(isAutoLogin);
            if (showLoginUI)
            {
                phoneNumInput.text = string.Empty;
                showLoginUI = false;
                Debug.Log("dd");
            }
            else
            {
                if (isAutoLogin)
                {
                    AutoLogin();
                }
                else
                {
                    // Without auto-login the user counts as a visitor until a login succeeds.
                    UnitySingleton<MainManager>.Instance.myUser.accountType = AccountType.Visitor;
                }
            }
        }
        else
        {
            buttonBack.gameObject.SetActive(true);
            wechatBtn.gameObject.SetActive(false);
            line.gameObject.SetActive(false);
            LoginBtn.gameObject.SetActive(false);
            bindingBtn.gameObject.SetActive(true);
        }

        // Clears the code and the countdown; ResetCount also re-enables send if the phone field
        // already holds 11 characters, for example after AutoLogin filled it.
        ResetSMSCode();


    }

    public override void OnExit(string nextState)
    {

        // Returns to login mode for the next entry.
        loginState = 1;
        this.gameObject.SetActive(false);
        // Dropping the callback stops a late SMS result from reaching this screen after it has
        // left.
        Singleton<SMSManager>.Instance.SMScallback = null;
        ResetSMSCode();
    }

    void ResetSMSCode()
    {
        smsCodeInput.text = string.Empty;

        ResetCount();
    }

    #region 自动登录
    /// <summary>
    /// Logs in with the saved number and no SMS code; called only from OnEnter in login mode when
    /// the AutoLogin preference is true and showLoginUI is false.
    /// </summary>
    void AutoLogin()
    {
        // Reads the number saved by the last login or bind attempt; if none is saved the field is
        // empty, the length check fails and nothing is sent.
        phoneNum = PlayerPrefs.GetString("phoneNum", string.Empty);
        phoneNumInput.text = phoneNum;
        Debug.Log(string.Empty + phoneNum);
        if (CheckPhoneNum())
        {
            form = new WWWForm();
            form.AddField("cell", phoneNum);

            www = new WWW(MainManager.newLoginUrl, form);
            // The wait text stays up until the request coroutine hides it at its end.
            UnitySingleton<UIManager>.Instance.myTipsPnael.ShowWaitNatText("正在登陆");
            LoginBtn.interactable = false;
            StartCoroutine(WaitForRequestLogin(www));
        }
    }
    #endregion

    #region 手机号和验证码输入提示

    /// <summary>
    /// 手机号输入结束
    /// </summary>
    public void PhoneNumInputEnd()
    {
        // Send stays disabled during a countdown even when the number becomes valid.
        if (CheckPhoneNum() && isCountDown == false)
        {
            sendBtn.interactable = true;
        }
    }

    /// <summary>
    /// 检查手机号是否正确
    /// </summary>
    /// <returns></returns>
    bool CheckPhoneNum()
    {
        // Only the length is checked, so any 11 characters pass.
        if (phoneNumInput.text.Length == 11)
        {
            duihao[0].SetActive(true);
            return true;
        }
        else
        {
            duihao[0].SetActive(false);
            return false;
        }
    }

    /// <summary>
    /// 短信验证码输入结束
    /// </summary>
    public void SmsCodeInputEnd()
    {
        // Re-checks both the number and the code, so editing the code also refreshes the phone
        // check mark.
        CheckCanCheckSMSS();
    }

    /// <summary>
    /// 检查短信验证码是否合法：4-6位
    /// </summary>
    /// <returns></returns>
    bool CheckSmsCode()
    {
        // Example: "1234" and "123456" pass; "123" and "1234567" fail.
        if (smsCodeInput.text.Length >= 4 && smsCodeInput.text.Length <= 6)
        {
            duihao[1].SetActive(true);
            return true;
        }
        else
        {
            duihao[1].SetActive(false);
            return false;
        }
    }

    /// <summary>
    /// 检查是否能进行短信验证
    /// </summary>
    void CheckCanCheckSMSS()
    {
        // Toggles whichever button matches the mode: login when loginState is 1, bind otherwise.
        if (CheckPhoneNum() && CheckSmsCode())
        {
            if (loginState == 1)
            {
                LoginBtn.interactable = true;
            }
            else
            {
                bindingBtn.interactable = true;
            }

        }
        else
        {
            if (loginState == 1)
            {
                LoginBtn.interactable = false;
            }
            else
            {
                bindingBtn.interactable = false;
            }
        }
    }
    #endregion

    #region 短信验证

    /// <summary>
    /// 点击获取验证码
    /// </summary>
    public void Onclick_GetSMSS()
    {
        // If SMSManager refuses to send, nothing changes and the button stays usable.
        if (!Singleton<SMSManager>.Instance.SendingSMS(phoneNumInput.text))
            return;

        // Subscribes before the countdown starts so CountTime receives every tick, including the
        // final 0.
        UnitySingleton<MainManager>.Instance.OneSecDelegate += CountTime;
        sendBtn.interactable = false;
        isCountDown = true;
        UnitySingleton<MainManager>.Instance.CountDownStart(60);//倒计时开始

    }

    /// <summary>
    /// 倒计时
    /// </summary>
    /// <param name="curTime">当前时间</param>
    void CountTime(int curTime)
    {
        countDownText.text = curTime + "s";
        // At 0 the label returns to its prompt text and send may be re-enabled.
        if (curTime == 0)
        {
            ResetCount();
        }
    }
    /// <summary>
    /// 重置倒计时
    /// </summary>
    void ResetCount()
    {
        UnitySingleton<MainManager>.Instance.CountDownStop();//倒计时停止
        // Removing a handler that is not subscribed has no effect, so OnEnter and OnExit can call
        // this whether or not a countdown is running.
        UnitySingleton<MainManager>.Instance.OneSecDelegate -= CountTime;
        countDownText.text = "获取验证码";
        isCountDown = false;
        if (CheckPhoneNum() && isCountDown == false)
        {
            sendBtn.interactable = true;
        }
    }

    /// <summary>
    /// 检测短信验证码
    /// </summary>
    private void Onclick_CheckSMSS()
    {
        // These two numbers skip SMS verification and go straight to the login request.
        if (phoneNumInput.text == "10000000001" ||phoneNumInput.text == "10000000002")
        {
            Onclick_LoginBtn();
        }
        else
        {
            // The callback is set before CheckSMS so the result reaches GetResult.
            Singleton<SMSManager>.Instance.SMScallback = GetResult;
            Singleton<SMSManager>.Instance.CheckSMS(phoneNumInput.text,
                                        smsCodeInput.text);
            // The button stays disabled until an input is edited again, so a pending check cannot
            // be started twice from here.
            if (loginState == 1)
            {
                LoginBtn.interactable = false;
            }
            else
            {
                bindingBtn.interactable = false;
            }
        }
    }

    /// <summary>
    /// 验证结果委托
    /// </summary>
    /// <param name="result"></param>
    /// <param name="isFin">判断是否验证成功</param>
    void GetResult(string result, bool isFin)
    {
        // On success the entered number is kept as the user's cell before the login request; on
        // failure an error tip is shown and the inputs stay as they are.
        if (isFin)
        {
            Debug.Log("GetResult:" + result);
            UnitySingleton<MainManager>.Instance.myUser.cell = phoneNumInput.text;
            Onclick_LoginBtn();
        }
        else
        {
            UnitySingleton<UIManager>.Instance.myTipsPnael.ShowErrorTips("手机号或验证码错误");
        }
        // Cleared after either outcome; the next check sets it again.
        Singleton<SMSManager>.Instance.SMScallback = null;
        UnitySingleton<UIManager>.Instance.myTipsPnael.HideWaitNatText();
    }
    #endregion
    #region 普通登陆
    /// <summary>
    /// 点击登录按钮
    /// </summary>
    void Onclick_LoginBtn()
    {
        // The number is saved before the request, so AutoLogin reuses it on later entries whether
        // or not this login succeeds.
        phoneNum = phoneNumInput.text;
        PlayerPrefs.SetString("phoneNum", phoneNum);
        form = new WWWForm();
        form.AddField("cell", phoneNum);

        www = new WWW(MainManager.newLoginUrl, form);
        Debug.Log("登录:" + www.url);
        UnitySingleton<UIManager>.Instance.myTipsPnael.ShowWaitNatText("正在登陆");
        StartCoroutine(WaitForRequestLogin(www));
    }
    IEnumerator WaitForRequestLogin(WWW www)
    {
        // Resumes once the request has finished.
        yield return www;

        // A transport error still fires LoginSuccess, but with the user set to visitor; a
        // server-side failure below does the same.
        if (www.error != null)
        {

            Debug.Log("failed to requet" + www.error);
            UnitySingleton<UIManager>.Instance.myTipsPnael.ShowErrorTips("连接错误：" + www.error);
            UnitySingleton<MainManager>.Instance.myUser.accountType = AccountType.Visitor;

            Debug.Log("11");

            UIFSM.Trigger("LoginSuccess");

        }
        else
        {
            if (www.isDone)
            {


                // The reply is decoded into bizSucc, errMsg and an obj map; on success obj must
                // hold cell, usrId and userName.
                ReturnData returnData = UnitySingleton<MainManager>.Instance.myDecoder.JsonSimpleDecoder(www.text);

                if (returnData.bizSucc == false)
                {
                    Debug.Log("服务器请求报错：" + returnData.errMsg);
                    UnitySingleton<UIManager>.Instance.myTipsPnael.ShowErrorTips("服务器请求报错：" + returnData.errMsg);
                    UnitySingleton<MainManager>.Instance.myUser.accountType = AccountType.Visitor;

                    Debug.Log("22");

                    UIFSM.Trigger("LoginSuccess");
                }
                else
                {
                    // Only this branch makes the user a Normal account and copies cell, id and
                    // name from the reply.
                    UnitySingleton<MainManager>.Instance.myUser.accountType = AccountType.Normal;
                    UnitySingleton<MainManager>.Instance.myUser.cell = returnData.obj["cell"].ToString();
                    Debug.Log("手机号：" + UnitySingleton<MainManager>.Instance.myUser.cell);
                    UnitySingleton<MainManager>.Instance.myUser.userId = returnData.obj["usrId"].ToString();
                    UnitySingleton<MainManager>.Instance.myUser.userName = returnData.obj["userName"].ToString();

                    UIFSM.Trigger("LoginSuccess");
                    Singleton<DataStatisticsManager>.Instance.UploaduserAppRecord();
                    Singleton<DataStatisticsManager>.Instance.UploadsystemRecord();
                    Singleton<DataStatisticsManager>.Instance.UploadappUse();
                    Singleton<DataStatisticsManager>.Instance.UploaduserLoginLog("1");
                    // Turns on auto-login for later entries; only this phone-login path sets it.
                    PlayerPrefs.SetString("AutoLogin", "true");

                }

            }
        }

        // Runs after every outcome; the request is disposed only after its text has been read.
        UnitySingleton<UIManager>.Instance.myTipsPnael.HideWaitNatText();
        www.Dispose();
    }
    #endregion

    #region 微信登陆
    public void OnClick_WeChatLogin()
    {
        // Cancels any stored WeChat authorization before a new login starts.
        Singleton<ShareSDKManager>.Instance.ssdk.CancelAuthorize(PlatformType.WeChat);
        WeChatLogin();
    }

    void WeChatLogin()
    {
        UnitySingleton<UIManager>.Instance.myTipsPnael.ShowWaitNatText(string.Empty);
        Singleton<ShareSDKManager>.Instance.WeChatLogin();
    }
    /// <summary>
    /// Handles the result of a WeChat authorization: success posts the profile to the WeChat login
    /// URL, while fail and cancel only show a tip.
    /// </summary>
    public void WeChatCallBack(int reqID, ResponseState state, PlatformType type, Hashtable result)
    {

        UnitySingleton<UIManager>.Instance.myTipsPnael.HideWaitNatText();
        if (state == ResponseState.Success)
        {
            form = new WWWForm();
            // Each profile field is read by key; a key missing from the hashtable yields null and
            // ToString then throws.
            form.AddField("openId", result["openid"].ToString());
            form.AddField("userName", result["nickname"].ToString());
            form.AddField("headUrl", result["headimgurl"].ToString());
            form.AddField("province", result["province"].ToString());
            form.AddField("city", result["city"].ToString());
            // The area field is always sent empty.
            form.AddField("area", string.Empty);

            www = new WWW(MainManager.loginWeChatUrl, form);
            UnitySingleton<UIManager>.Instance.myTipsPnael.ShowWaitNatText("正在登陆");
            StartCoroutine(WaitForRequestWeChatLogin(www));
        }
        else if (state == ResponseState.Fail)
        {
            UnitySingleton<UIManager>.Instance.myTipsPnael.HideWaitNatText();
            UnitySingleton<UIManager>.Instance.myTipsPnael.ShowTip("微信登陆失败");
        }
        else if (state == ResponseState.Cancel)
        {
            UnitySingleton<UIManager>.Instance.myTipsPnael.HideWaitNatText();
            UnitySingleton<UIManager>.Instance.myTipsPnael.ShowTip("微信登陆取消");
        }

    }

    IEnumerator WaitForRequestWeChatLogin(WWW www)
    {
        yield return www;

        // Unlike phone login, failures here leave the account type unchanged and do not leave this
        // screen.
        if (www.error != null)
        {

            Debug.Log("failed to requet" + www.error);
            UnitySingleton<UIManager>.Instance.myTipsPnael.ShowErrorTips("连接错误：" + www.error);


        }
        else
        {
            if (www.isDone)
            {

                ReturnData returnData = UnitySingleton<MainManager>.Instance.myDecoder.JsonSimpleDecoder(www.text);

                if (returnData.bizSucc == false)
                {
                    Debug.Log("服务器请求报错：" + returnData.errMsg);
                    UnitySingleton<UIManager>.Instance.myTipsPnael.ShowErrorTips("服务器请求报错：" + returnData.errMsg);


                }
                else
                {
                    // Marks the user as WeChat and copies id, name, avatar URL and cell from the
                    // reply.
                    UnitySingleton<MainManager>.Instance.myUser.accountType = AccountType.WeChat;
                    UnitySingleton<MainManager>.Instance.myUser.userId = returnData.obj["usrId"].ToString();
                    UnitySingleton<MainManager>.Instance.myUser.userName = returnData.obj["userName"].ToString();
                    UnitySingleton<MainManager>.Instance.myUser.headUrl = returnData.obj["headUrl"].ToString();
                    UnitySingleton<MainManager>.Instance.myUser.cell = returnData.obj["cell"].ToString();
                    UIFSM.Trigger("LoginSuccess");

                    Debug.Log("33");

                    Singleton<DataStatisticsManager>.Instance.UploaduserAppRecord();
                    Singleton<DataStatisticsManager>.Instance.UploadsystemRecord();
                    Singleton<DataStatisticsManager>.Instance.UploadappUse();
                    Singleton<DataStatisticsManager>.Instance.UploaduserLoginLog("1");
                }

            }
        }

        UnitySingleton<UIManager>.Instance.myTipsPnael.HideWaitNatText();
        www.Dispose();

    }

    #endregion

    #region 绑定手机号
    /// <summary>
    /// Bind mode: posts the current user's id with the entered number; as in phone login, the
    /// number is saved for AutoLogin before any reply.
    /// </summary>
    public void Onclick_bindingBtn()
    {
        phoneNum = phoneNumInput.text;
        PlayerPrefs.SetString("phoneNum", phoneNum);
        form = new WWWForm();
        form.AddField("userId", UnitySingleton<MainManager>.Instance.myUser.userId);
        form.AddField("cell", phoneNum);

        www = new WWW(MainManager.bindPhoneUrl, form);
        Debug.Log("登录:" + www.url);
        UnitySingleton<UIManager>.Instance.myTipsPnael.ShowWaitNatText("正在登陆");
        StartCoroutine(WaitForRequestBinding(www));
    }
    IEnumerator WaitForRequestBinding(WWW www)
    {
        yield return www;

        // A transport error falls back to visitor and leaves through LoginSuccess, but a server
        // failure only shows the error and stays in bind mode.
        if (www.error != null)
        {

            Debug.Log("failed to requet" + www.error);
            UnitySingleton<UIManager>.Instance.myTipsPnael.ShowErrorTips("连接错误：" + www.error);
            UnitySingleton<MainManager>.Instance.myUser.accountType = AccountType.Visitor;

            Debug.Log("44");

            UIFSM.Trigger("LoginSuccess");

        }
        else
        {
            if (www.isDone)
            {


                ReturnData returnData = UnitySingleton<MainManager>.Instance.myDecoder.JsonSimpleDecoder(www.text);

                if (returnData.bizSucc == false)
                {
                    Debug.Log("服务器请求报错：" + returnData.errMsg);
                    UnitySingleton<UIManager>.Instance.myTipsPnael.ShowErrorTips("服务器请求报错：" + returnData.errMsg);

                }
                else
                {
                    // Only cell is updated on success; the account type and the other user fields
                    // are kept.
                    UnitySingleton<MainManager>.Instance.myUser.cell = returnData.obj["cell"].ToString();
                    Debug.Log("手机号：" + UnitySingleton<MainManager>.Instance.myUser.cell);


                    Debug.Log("55");

                    UIFSM.Trigger("LoginSuccess");
                    Singleton<DataStatisticsManager>.Instance.UploaduserAppRecord();
                    Singleton<DataStatisticsManager>.Instance.UploadsystemRecord();
                    Singleton<DataStatisticsManager>.Instance.UploadappUse();
                    Singleton<DataStatisticsManager>.Instance.UploaduserLoginLog("1");
                    UnitySingleton<UIManager>.Instance.myTipsPnael.ShowTip("手机号绑定成功");
                }

            }
        }

        UnitySingleton<UIManager>.Instance.myTipsPnael.HideWaitNatText();
        www.Dispose();
    }
    #endregion


    #region 按钮事件
    /// <summary>
    /// 返回按钮
    /// </summary>
    public void OnClick_Back()
    {
        // Backing out of login mode makes the user a visitor; backing out of bind mode keeps the
        // current account.
        if (loginState == 1)
        {
            UnitySingleton<MainManager>.Instance.myUser.accountType = AccountType.Visitor;
        }

        UIFSM.Trigger("quit");
    }
    /// <summary>
    /// 点击协议按钮
    /// </summary>
    public void Onclick_AgreementBtn()
    {
        UIFSM.Trigger("ReadAgreement");
    }
    /// <summary>
    /// 点击注册按钮
    /// </summary>
    public void Onclick_RegisterBtn()
    {
        // Sets the SMS screen's purpose to registration before switching to it.
        UnitySingleton<MainManager>.Instance.smsState = SMSTypeState.Register;
        UIFSM.Trigger("OpenSMS");
    }
    #endregion
}
