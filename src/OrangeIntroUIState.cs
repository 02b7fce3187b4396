/*
 * Shows an about screen that, on each entry, asks the server whether a newer build exists. It
 * writes the current and latest version numbers into versionText. The request posts the platform
 * and Application.version; a transport error is only logged, while a server error shows a tip.
 * Back or Escape pops this state off the UI stack.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OrangeIntroUIState : UGUIStateBehavier {

    public Button backBtn;
    public Text versionText;
    
    private void Awake()
    {
        Init(Singleton<StateMachineManager>.Instance.UIFSM);

        // Pop returns to whichever state pushed this one.
        UIFSM.State("OrangeIntroUIState").On("BackToUser").Pop();
        backBtn.onClick.AddListener(Onclick_BackBtn);
        this.gameObject.SetActive(false);
    }
    public override void OnEnter(string prevState)
    {
        this.gameObject.SetActive(true);
        CheckUpdateApp();
    }
    /// <summary>
    /// 检测是否需要更新APP
    /// </summary>
    void CheckUpdateApp()
    {
        UnitySingleton<UIManager>.Instance.myTipsPnael.ShowWaitNatText("正在检测更新");
        StartCoroutine(GetUpDateApp());
    }

    /// <summary>
    /// 检测是否需要更新APP
    /// </summary>
    /// <returns></returns>
    IEnumerator GetUpDateApp()
    {
        WWWForm form = new WWWForm();
        // The platform is sent as ANDROID no matter which platform is running.
        form.AddField("type", "ANDROID");
        form.AddField("version", Application.version);
        WWW www = new WWW(MainManager.updateApp, form);
        yield return www;

        // On a transport error versionText keeps whatever it showed before.
        if (www.error != null)
        {
            Debug.Log("failed to requet" + www.error);
        }
        else
        {
            if (www.isDone)
            {
                Debug.Log("www.text：" + www.text);
                ReturnData returnData = UnitySingleton<MainManager>.Instance.myDecoder.JsonSimpleDecoder(www.text);
                if (returnData.bizSucc == false)
                {
                    UnitySingleton<UIManager>.Instance.myTipsPnael.ShowTip("服务器请求报错：" + returnData.errMsg);
                }
                else
                {
                    //needUpdate为true时有新版本，显示最新版本号
                    if ((bool)returnData.obj["needUpdate"])
                    {
                        // Example: running 1.0 with needUpdate true and versionNum 1.2 shows 1.0
                        // and 1.2; with needUpdate false both lines show 1.0.
                        versionText.text = "当前版本号:" + Application.version +
                            "\n\n" + "最新版本号:" + returnData.obj["versionNum"].ToString();
                    }
                    else
                    {
                        versionText.text = "当前版本号:" + Application.version +
                            "\n\n" + "最新版本号:" + Application.version;
                    }
                }
            }
        }
        UnitySingleton<UIManager>.Instance.myTipsPnael.HideWaitNatText();
    }
    public override void OnExit(string nextState)
    {
        this.gameObject.SetActive(false);
        // Deactivating the object stops the update coroutine, so the wait text it would have
        // hidden is hidden here instead.
        UnitySingleton<UIManager>.Instance.myTipsPnael.HideWaitNatText();
    }


    #region 按钮响应
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Onclick_BackBtn();
        }
    }
    /// <summary>
    /// 点击返回按钮
    /// </summary>
    void Onclick_BackBtn()
    {
        UIFSM.Trigger("BackToUser");
    }
    #endregion
}
