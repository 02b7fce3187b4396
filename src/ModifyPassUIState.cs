/*
 * Shows the set-new-password screen as a UI state machine state, shared by the forgotten-password
 * and change-password flows and told apart by MainManager.smsState. Both fields must be 8-16
 * characters long and identical before the stored cell and the new password are posted. When the
 * server reports success, the screen leaves by the same route as the back button. Back and Escape
 * enter LoginUIState for ForgetPass or pop to UserUIState for RevisePass.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ModifyPassUIState : UGUIStateBehavier {

    WWW www;
    WWWForm form;

    public Button backBtn;
    public Button confirmBtn;
    public InputField passwordInput;
    public InputField confirmInput;

    public Text psw1Check;
    public Text psw2Check;
    public GameObject[] duihao;

    public void Awake()
    {
        Init(Singleton<StateMachineManager>.Instance.UIFSM);

        // BackToMain enters LoginUIState; BackToBook pops the state stack down to UserUIState.
        UIFSM.State("ModifyPassUIState")
            .On("BackToMain").Enter("LoginUIState")
            .On("ModifySuccess").Enter("BookMainUIState")
            .On("BackToBook").PopToTarget("UserUIState");
        backBtn.onClick.AddListener(Onclick_BackToMain);
        confirmBtn.onClick.AddListener(Onclick_ConfirmBtn);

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
        // Both fields are cleared on every entry.
        passwordInput.text = null;
        confirmInput.text = null;
    }

    #region 密码输入提示
    public void Psw1InputEnd()
    {
        CheckPsw1();
    }

    bool CheckPsw1()
    {
        // Example: 8 or 16 characters pass; 7 or 17 fail and show the red 8-16 hint.
        if (passwordInput.text.Length >= 8 && passwordInput.text.Length <= 16)
        {
            duihao[0].SetActive(true);
            psw1Check.text = string.Empty;
            psw1Check.color = Color.green;
            return true;
        }
        else
        {
            duihao[0].SetActive(false);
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

            duihao[1].SetActive(true);
            psw2Check.text = string.Empty;
            psw2Check.color = Color.green;
            return true;
        }
        else
        {
            duihao[1].SetActive(false);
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
        // With any other smsState, back does nothing.
        if (UnitySingleton<MainManager>.Instance.smsState == SMSTypeState.ForgetPass)
        {
            UIFSM.Trigger("BackToMain");
        }
        else if (UnitySingleton<MainManager>.Instance.smsState == SMSTypeState.RevisePass)
        {
            UIFSM.Trigger("BackToBook");
        }
    }

    void Onclick_ConfirmBtn()
    {
        string psw1 = passwordInput.text;
        string psw2 = confirmInput.text;

        // The match is checked first, so mismatched input shows only that error and the length
        // hints are not updated.
        if (psw1 != psw2)
        {
            Debug.Log("两次输入结果不一致");
            UnitySingleton<UIManager>.Instance.myTipsPnael.ShowErrorTips("两次输入结果不一致");
        }
        else if (CheckPsw1() && CheckPsw2())
        {

            form = new WWWForm();
            // The account is identified by the cell already stored on myUser, not by any field on
            // this screen.
            form.AddField("cell", UnitySingleton<MainManager>.Instance.myUser.cell);
            form.AddField("psw", psw1);
            www = new WWW(MainManager.updatePswUrl, form);
            StartCoroutine(WaitForRequestModify(www));
            UnitySingleton<UIManager>.Instance.myTipsPnael.ShowWaitNatText("正在修改密码");

        }
    }
    #endregion

    #region 请求重置
    IEnumerator WaitForRequestModify(WWW www)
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
                ReturnData returnData = UnitySingleton<MainManager>.Instance.myDecoder.JsonSimpleDecoder(www.text);
                if (returnData.bizSucc == false)
                {
                    Debug.Log("服务器请求报错：" + returnData.errMsg);
                    UnitySingleton<UIManager>.Instance.myTipsPnael.ShowErrorTips("服务器请求报错：" + returnData.errMsg);
                }
                else
                {

                    // Success leaves the same way as back, so the destination depends on smsState.
                    Onclick_BackToMain();
                    UnitySingleton<UIManager>.Instance.myTipsPnael.ShowTip("密码修改成功");
                }

            }
        }
        UnitySingleton<UIManager>.Instance.myTipsPnael.HideWaitNatText();
        www.Dispose();

    }

    #endregion

}
