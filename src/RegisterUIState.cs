/*
 * Shows the registration form as a UI state. The user name, password and confirmation must each be
 * 8-16 characters, and the confirmation must also match the password. A valid form is posted
 * together with the cell stored on MainManager.myUser. On server success the returned cell, id and
 * name are copied into myUser, a log entry "0" is uploaded and the state machine enters
 * BookMainUIState. Back or Escape enters LoginUIState.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RegisterUIState : UGUIStateBehavier {

    WWW www;
    WWWForm form;

    public Button backBtn;
    public Button AgreementBtn;
    public Button registerBtn;
    public InputField accountInput;
    public InputField passwordInput;
    public InputField confirmInput;

    public Text accountCheck;
    public Text psw1Check;
    public Text psw2Check;
    /// <summary>
    /// Check marks for account, password and confirmation, at indices 0, 1 and 2.
    /// </summary>
    public GameObject[] duihao;

    public void Awake()
    {
        Init(Singleton<StateMachineManager>.Instance.UIFSM);

        // The agreement is pushed on top of this state rather than replacing it.
        UIFSM.State("RegisterUIState")
        .On("ReadAgreement").Push("AgreementUIState")
        .On("BackToMain").Enter("LoginUIState")
        .On("RegisterSuccess").Enter("BookMainUIState");
        backBtn.onClick.AddListener(Onclick_BackToMain);
        AgreementBtn.onClick.AddListener(Onclick_AgreementBtn);
        registerBtn.onClick.AddListener(Onclick_ConfirmBtn);

        this.gameObject.SetActive(false);
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Onclick_BackToMain();
        }
    }
    public override void OnEnter(string prevState)
    {
        this.gameObject.SetActive(true);
        // All three fields are cleared on every entry.
        accountInput.text = null;
        passwordInput.text = null;
        confirmInput.text = null;
    }

    #region 密码输入提示
    public void AccountInputEnd()
    {
        CheckAccount();
    }

    bool CheckAccount()
    {
        if (accountInput.text.Length >= 8 && accountInput.text.Length <= 16)
        {
            duihao[0].SetActive(true);
            accountCheck.text = string.Empty;
            accountCheck.color = Color.green;
            return true;
        }
        else
        {
            duihao[0].SetActive(false);
            accountCheck.text = "请输入8-16位字符";
            accountCheck.color = Color.red;
            return false;
        }
    }

    public void Psw1InputEnd()
    {
        CheckPsw1();
    }
    bool CheckPsw1()
    {
        if (passwordInput.text.Length >= 8 && passwordInput.text.Length <= 16)
        {
            duihao[1].SetActive(true);
            psw1Check.text = string.Empty;
            psw1Check.color = Color.green;
            return true;
        }
        else
        {
            duihao[1].SetActive(false);
            psw1Check.text = "请输入8-16位字符";
            psw1Check.color = Color.red;
            return false;
        }
    }

    public void Psw2InputEnd()
    {
        CheckPsw2();
    }
    bool CheckPsw2()
    {
        if (confirmInput.text.Length >= 8 && confirmInput.text.Length <= 16)
        {
            // A mismatch hides the mark and shows an error tip, but psw2Check keeps the text and
            // color from its previous check.
            if (passwordInput.text != confirmInput.text)
            {
                duihao[2].SetActive(false);
                Debug.Log("两次输入结果不一致");
                UnitySingleton<UIManager>.Instance.myTipsPnael.ShowErrorTips("两次输入结果不一致");
                return false;
            }
            else
            {
                duihao[2].SetActive(true);
                psw2Check.text = string.Empty;
                psw2Check.color = Color.green;
                return true;
            }

        }
        else
        {
            duihao[2].SetActive(false);
            psw2Check.text = "请输入8-16位字符";
            psw2Check.color = Color.red;
            return false;
        }
    }
    #endregion


    public override void OnExit(string nextState)
    {
        this.gameObject.SetActive(false);
    }
    #region 按钮事件

    void Onclick_BackToMain()
    {
        UIFSM.Trigger("BackToMain");
    }

    void Onclick_ConfirmBtn()
    {
        string account = accountInput.text;
        string psw1 = passwordInput.text;
        string psw2 = confirmInput.text;

        // The match is checked first, so mismatched input shows only that error and no hint is
        // updated.
        if (psw1 != psw2)
        {
            Debug.Log("两次输入结果不一致");
            UnitySingleton<UIManager>.Instance.myTipsPnael.ShowErrorTips("两次输入结果不一致");
        }
        else if (CheckAccount() && CheckPsw1() && CheckPsw2())
        {

            form = new WWWForm();
            form.AddField("userName", account);
            form.AddField("psw", psw1);
            // The cell comes from myUser, not from this form.
            form.AddField("cell", UnitySingleton<MainManager>.Instance.myUser.cell);
            www = new WWW(MainManager.registerUrl, form);
            UnitySingleton<UIManager>.Instance.myTipsPnael.ShowWaitNatText("正在注册");
            StartCoroutine(WaitForRequestRegister(www));

        }
    }
    #endregion

    #region 请求注册
    IEnumerator WaitForRequestRegister(WWW www)
    {
        yield return www;

        if (www.error != null)
        {

            Debug.Log("failed to requet" + www.error);
            UnitySingleton<UIManager>.Instance.myTipsPnael.ShowErrorTips("请求失败：" + www.error);

        }
        else
        {
            if (www.isDone)
            {
                Debug.Log(www.text);
                ReturnData returnData = UnitySingleton<MainManager>.Instance.myDecoder.JsonSimpleDecoder(www.text);
                if (returnData.bizSucc == false)
                {
                    Debug.Log("服务器请求报错：" + returnData.errMsg);
                    UnitySingleton<UIManager>.Instance.myTipsPnael.ShowErrorTips("服务器请求报错：" + returnData.errMsg);
                }
                else
                {
                    // Copies cell, id and name from the reply before the state change.
                    UnitySingleton<MainManager>.Instance.myUser.cell = returnData.obj["cell"].ToString();
                    UnitySingleton<MainManager>.Instance.myUser.userId = returnData.obj["usrId"].ToString();
                    UnitySingleton<MainManager>.Instance.myUser.userName = returnData.obj["userName"].ToString();
                    UIFSM.Trigger("RegisterSuccess");
                    // "0" is passed here, where the login paths pass "1".
                    Singleton<DataStatisticsManager>.Instance.UploaduserLoginLog("0");
                    UnitySingleton<UIManager>.Instance.myTipsPnael.ShowTip("注册成功");
                }

            }
        }
        // Runs after every outcome and hides the wait text shown when the request started.
        UnitySingleton<UIManager>.Instance.myTipsPnael.HideWaitNatText();

    }
    #endregion

    /// <summary>
    /// 点击协议按钮
    /// </summary>
    void Onclick_AgreementBtn()
    {
        UIFSM.Trigger("ReadAgreement");
    }
}
