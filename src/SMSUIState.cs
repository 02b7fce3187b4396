/*
 * Drives the phone-number and verification-code screen of the UI state machine. The screen serves
 * both registration and password recovery, chosen by MainManager's smsState. Awake registers this
 * state's transitions and button handlers, and OnEnter resets the inputs. The input-end handlers
 * check the lengths of the number and the code, and those checks decide whether submit is enabled.
 * Sending a code starts a countdown through MainManager's one-second delegate. Submitting hands
 * GetResult to SMSManager as its callback, and GetResult moves the machine on when verification
 * succeeds.
 */
using UnityEngine;
using UnityEngine.UI;

public class SMSUIState : UGUIStateBehavier  {

    public Text Title;

    public Button backBtn;                  //返回按钮

    public Button sendBtn;                  //获取验证码按钮

    public Button nextBtn;                  //提交按钮

    public InputField phoneNumInput;        //输入手机号码

    public InputField smsCodeInput;         //输入验证码

    public Text phoneNumCheck;              //检查手机号码，给出提示

    public Text smsCodeCheck;               //检查验证码，给出提示

    public Text countDownText;              //倒计时显示

    public GameObject[] duihao;             //2个对号表示手机号码和验证码正确性


    public void Awake()
    {
        // Init must run before UIFSM is used. The chained calls say where each trigger leads from
        // this state: BackToBook pops to the previous state, ReviseSMSSuccess pushes the password
        // screen, and the other two replace this state.
        Init(StateMachineManager.Instance.UIFSM); 
        UIFSM.State("SMSUIState").On("BackToBook").Pop()
            .On("ReviseSMSSuccess").Push("ModifyPassUIState")
            .On("RegisterSMSSuccess").Enter("RegisterUIState")
            .On("BackToLogin").Enter("LoginUIState");
        backBtn.onClick.AddListener(Onclick_BackBtn);
        sendBtn.onClick.AddListener(Onclick_GetSMSS);
        nextBtn.onClick.AddListener(Onclick_CheckSMSS);
        // The object starts hidden and is shown only by OnEnter.
        gameObject.SetActive(false);
    }

    void Update()
    {
        // Escape takes the same route as the back button.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Onclick_BackBtn();
        }
    }

    //状态进入
    public override void OnEnter(string prevState)
    {
        gameObject.SetActive(true);
        // The code is cleared and submit disabled on every entry, so a fresh entry must pass
        // CheckCanCheckSMSS before it can be sent. In the register flow the number is refilled
        // from the user record, while recovery starts with an empty number.
        smsCodeInput.text = null;                       //重置 validation code 为空
        nextBtn.interactable = false;
        if (UnitySingleton<MainManager>.Instance.smsState == SMSTypeState.Register)
        {
            Title.text = "注册智书";
            phoneNumInput.text = UnitySingleton<MainManager>.Instance.myUser.cell;
        }
        else
        {
            Title.text = "找回密码";
            phoneNumInput.text = null;
        }
    }

    //完成输入，校验所有输入正确性
    public void PhoneNumInputEnd()
    {
        // This only updates the number's tick and hint. Whether submit is enabled is recomputed
        // only when the code input ends.
        CheckPhoneNum();

    }
    //完成输入，校验所有输入正确性
    private bool CheckPhoneNum()
    {
        // Only the length is checked, so any 11 characters pass. The tick duihao[0] and the hint
        // text and colour are switched together.
        if (phoneNumInput.text.Length == 11)
        {
            duihao[0].SetActive(true);
            phoneNumCheck.text = string.Empty;
            phoneNumCheck.color = Color.green;
            return true;
        }
        else
        {
            duihao[0].SetActive(false);
            phoneNumCheck.text = "请输入11位手机号码";
            phoneNumCheck.color = Color.red;
            return false;
        }
        
    }
    //完成输入，校验所有输入正确性
    public void SmsCodeInputEnd()
    {
        CheckCanCheckSMSS();
    }
    //完成输入，校验所有输入正确性
    private bool CheckSmsCode()
    {
        // Lengths 4 through 6 inclusive pass: "12345" is accepted, while "123" and "1234567" show
        // the red hint.
        if (smsCodeInput.text.Length >= 4 && smsCodeInput.text.Length <= 6)
        {
            duihao[1].SetActive(true);
            smsCodeCheck.text = string.Empty;
            smsCodeCheck.color = Color.green;
            return true;
        }
        else
        {
            duihao[1].SetActive(false);
            smsCodeCheck.text = "请输入4-6位数字";
            smsCodeCheck.color = Color.red;
            return false;
        }
    }
    //完成输入，校验所有输入正确性
    private void CheckCanCheckSMSS()
    {
        // && short-circuits, so when the number fails, CheckSmsCode does not run and the code's
        // tick and hint keep their previous state.
        if (CheckPhoneNum() && CheckSmsCode())
        {
            nextBtn.interactable = true;
        }
        else
        {
            nextBtn.interactable = false;
        }
    }

    //状态退出
    public override void OnExit(string nextState)
    {
        gameObject.SetActive(false);
        // Clearing the callback keeps a late verification result from reaching GetResult and
        // triggering a transition after this screen has been left.
        SMSManager.Instance.SMScallback = null;                 //避免死循环
        sendBtn.interactable = true;
        UnitySingleton<MainManager>.Instance.CountDownStop();
        // CountTime is removed here as well as at zero, so leaving in mid-countdown still detaches
        // it from the one-second delegate.
        UnitySingleton<MainManager>.Instance.OneSecDelegate -= CountTime;
        countDownText.text = "获取验证码";
    }


    private void Onclick_BackBtn()
    {
        // Back goes to the login screen in the register flow and pops to the previous screen
        // otherwise.
        if (UnitySingleton<MainManager>.Instance.smsState == SMSTypeState.Register)
        {
            Debug.Log("BackToLogin");
            UIFSM.Trigger("BackToLogin");
        }
        else
        {
            Debug.Log("BackToBook");
            UIFSM.Trigger("BackToBook");
        }
        
    }
    //重发短信
    private void Onclick_GetSMSS()
    {
        // When SMSManager refuses to send, nothing changes and the send button stays enabled.
        if (!SMSManager.Instance.SendingSMS(phoneNumInput.text))
            return;
        // The countdown handler is added on every sent code and removed when the count reaches 0 or the
        // screen is left, while the send button is disabled between those points.
        UnitySingleton<MainManager>.Instance.OneSecDelegate += CountTime;
        sendBtn.interactable = false;
        // MainManager runs the countdown from 60 and calls CountTime through OneSecDelegate.
        UnitySingleton<MainManager>.Instance.CountDownStart(60);
    }
    //倒计时60s可再次发送验证码
    private void CountTime(int curTime)
    {
        countDownText.text = curTime + "s";
        // At zero the button is re-enabled, the countdown stopped, the handler detached and the
        // label restored, the same cleanup OnExit does.
        if (curTime == 0)
        {
            sendBtn.interactable = true;
            UnitySingleton<MainManager>.Instance.CountDownStop();
            UnitySingleton<MainManager>.Instance.OneSecDelegate -= CountTime;
            countDownText.text = "获取验证码";
        }
    }
    //进行验证码验证
    private void Onclick_CheckSMSS()
    {
        // The callback is set before CheckSMS so the result has somewhere to go. Submit is then
        // disabled so the code cannot be sent twice while waiting.
        SMSManager.Instance.SMScallback = GetResult;
        SMSManager.Instance.CheckSMS(phoneNumInput.text, smsCodeInput.text);
        nextBtn.interactable = false;
        UnitySingleton<UIManager>.Instance.myTipsPnael.ShowWaitNatText("正在验证");
    }
    //获得SMSManager中的验证结果
    private void GetResult(string result ,bool isFin)
    {
        if (isFin)
        {
            Debug.Log("GetResult:"+result);
            // The verified number is stored on the user record before the transition.
            UnitySingleton<MainManager>.Instance.myUser.cell = phoneNumInput.text;
            if (UnitySingleton<MainManager>.Instance.smsState == SMSTypeState.Register)
            {
                UIFSM.Trigger("RegisterSMSSuccess");
            }
            else
            {
                UIFSM.Trigger("ReviseSMSSuccess");
            }
        }
        else
        {
            UnitySingleton<UIManager>.Instance.myTipsPnael.ShowErrorTips("手机号或验证码错误");
        }

        //记录发送日志
        DataStatisticsManager.Instance.UploadsmsLog(Title.text,phoneNumInput.text);


        UnitySingleton<UIManager>.Instance.myTipsPnael.HideWaitNatText();
    }

}
