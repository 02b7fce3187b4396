/*
 * Runs the feedback form. Submitting requires a non-empty question and an 11-character phone
 * field, then posts the user id, phone and content and waits for the reply in StartFeedback. A
 * network error or a business failure opens the error panel, and success shows a tip and clears
 * both fields. Back pops this state off the UI state machine.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class FeedbackUIState : UGUIStateBehavier {

    public InputField qTextInut;
    public InputField phoneNumInput;
    public Button backButton;
    public Button submitButton;

    void Awake()
    {
        Init(Singleton<StateMachineManager>.Instance.UIFSM);
        UIFSM.State("FeedbackUIState")
        .On("BackToUser").Pop();
        backButton.onClick.AddListener(OnBackButtonClick);
        submitButton.onClick.AddListener(OnSubmitButtonClick);

        this.gameObject.SetActive(false);
    }
    public override void OnEnter(string prevState)
    {
        this.gameObject.SetActive(true);
    }

    public override void OnExit(string nextState)
    {
        this.gameObject.SetActive(false);
    }


    void OnBackButtonClick()
    {
        UIFSM.Trigger("BackToUser");
    }
     

    void OnSubmitButtonClick()
    {
        if (qTextInut.text==string.Empty)
        {
            UnitySingleton<UIManager>.Instance.myTipsPnael.ShowTip("请输入你的问题！");
        }
        else
        {
            // The checks run in order, so when both the question and the phone are wrong only the
            // empty-question tip appears.
            if (CheckPhoneNum())
            {
                SubmitFeedbackContent();
            }
            else if (!CheckPhoneNum())
            {
                UnitySingleton<UIManager>.Instance.myTipsPnael.ShowTip("请输入正确的手机号！");
            }
        }
    }

    bool CheckPhoneNum()
    {
        // Only the character count is tested: "13800138000" passes, as would any other 11
        // characters, while 10 or 12 characters fail.
        if (phoneNumInput.text.Length == 11)
        {
            return true;
        }
        return false;
    }

    void SubmitFeedbackContent()
    {
        WWWForm form = new WWWForm();
        form.AddField("userId", UnitySingleton<MainManager>.Instance.myUser.userId);
        form.AddField("phone", phoneNumInput.text);
        form.AddField("content", qTextInut.text);
        WWW www = new WWW(MainManager.myFeedbackUrl, form);
        StartCoroutine(StartFeedback(www));
        
    }
    IEnumerator StartFeedback(WWW www)
    {
        yield return www;
        // On a network failure or server error the inputs keep their text.
        if (www.error != null)
        {
            Debug.Log("failed to requet" + www.error);
            // Errors use the error panel, which stays open until HideErrorTips is called, rather
            // than a tip that disappears after two seconds.
            UnitySingleton<UIManager>.Instance.myTipsPnael.ShowErrorTips("请求失败：" + www.error);
        }
        else if (www.isDone)
        {
            SuccessData myData = UnitySingleton<MainManager>.Instance.myDecoder.SuccessDecoder(www.text);
            if (!myData.bizSucc)
            {
                Debug.Log("服务器请求报错："+myData.errMsg);
                UnitySingleton<UIManager>.Instance.myTipsPnael.ShowErrorTips("服务器请求报错：" + myData.errMsg);
            }
            else
            {
                UnitySingleton<UIManager>.Instance.myTipsPnael.ShowTip("提交成功！");
                qTextInut.text = string.Empty;
                phoneNumInput.text = string.Empty;
            }
        }
    }
}
