/*
 * Asks the server whether this app version needs an update and routes on the answer. Awake
 * initialises the shared state machine with this class name before registering transitions.
 * startCheck separates the launch check from later manual checks. At launch, a failed request, a
 * business error or no required update goes on to login; a manual check shows a result panel or a
 * tip instead. When an update is required, only the update button is shown, and it opens the
 * returned download URL.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class CheckUpdateUIState : UGUIStateBehavier
{
    public Button backBtn;
    public Button updateBtn;
    public Text updateBtnText;
    public Text versionText;
    public Text updateText;
    public GameObject btnPanel;

    /// <summary>
    /// Filled from the reply's downloadUrl only when an update is required; otherwise it stays
    /// empty.
    /// </summary>
    private string downUrl = string.Empty;

    public bool startCheck = true;

    private void Awake()
    {
        Singleton<StateMachineManager>.Instance.InitUIFSM(GetType().Name);
        Init(StateMachineManager.Instance.UIFSM);
        UIFSM
            .State("CheckUpdateUIState")
            .On("Teaching").Enter("FirstTeaching")
            .On("Login").Enter("LoginUIState")
            .On("BackToMain").Pop();
        backBtn.onClick.AddListener(Onclick_BackBtn);
        updateBtn.onClick.AddListener(Onclick_UpdateBtn);
    }
    public override void OnEnter(string prevState)
    {
        gameObject.SetActive(true);
        // Both button areas stay hidden until the reply decides which one to show.
        btnPanel.SetActive(false);
        updateBtn.gameObject.SetActive(false);
        CheckUpdateApp();
    }

    public override void OnExit(string nextState)
    {
        gameObject.SetActive(false);
        // Only the first exit clears startCheck, so every later OnEnter runs as a manual check.
        if (startCheck)
        {
            startCheck = false;
        }
    }
    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Onclick_BackBtn();
        }
    }

    private void CheckUpdateApp()
    {
        UnitySingleton<UIManager>.Instance.myTipsPnael.ShowWaitNatText("正在检测更新");
        StartCoroutine(GetUpDateApp());
    }

    IEnumerator GetUpDateApp()
    {
        WWWForm form = new WWWForm();    
        // The platform is always sent as ANDROID, together with Application.version.
        form.AddField("type", "ANDROID");
        form.AddField("version",Application.version);
        WWW www = new WWW(MainManager.updateApp, form);

        yield return www;
        if (www.error != null)
        {
            Debug.Log("failed to requet" + www.error);
            // At startup a failed request goes on to login, so an offline start still reaches the
            // app; a manual check shows the error and its buttons.
            if (startCheck)
            {
                UIFSM.Trigger("Login");
            }
            else
            {
                btnPanel.SetActive(true);
                UnitySingleton<UIManager>.Instance.myTipsPnael.ShowErrorTips("请求失败：" + www.error);
            }
        }
        else if (www.isDone)
        {
            Debug.Log("www.text：" + www.text);
            
            ReturnData _data = UnitySingleton<MainManager>.Instance.myDecoder.JsonSimpleDecoder
                (www.text);
            if (_data.bizSucc == true)
            {
                if ((bool)_data.obj["needUpdate"])
                {
                    btnPanel.SetActive(true);
                    backBtn.gameObject.SetActive(false);
                    updateBtn.gameObject.SetActive(true);
                    // With back hidden, the update button alone is moved to local x 0; y and z are
                    // kept.
                    updateBtn.transform.localPosition = new Vector3(0, updateBtn.transform.localPosition.y, updateBtn.transform.localPosition.z);
                    downUrl = _data.obj["downloadUrl"].ToString();
                    versionText.text = "版本号太低，请更新至最新版本使用。";
                }
                else
                {
                    if (startCheck)
                    {
                        UIFSM.Trigger("Login");
                    }
                    else
                    {
                        btnPanel.SetActive(true);
                        updateBtn.gameObject.SetActive(false);
                        backBtn.gameObject.SetActive(true);
                        // On a manual check with no update needed, back alone is shown at local x
                        // 0, together with the up-to-date text.
                        backBtn.transform.localPosition = new Vector3(0, backBtn.transform.localPosition.y, backBtn.transform.localPosition.z);
                        versionText.text = "已是最新版本";
                    }
                }
                Debug.Log("更新地址：" + downUrl);
            }
            else
            {
                // At launch a business error still goes on to login; in both cases the server's
                // message is shown as a tip.
                if (startCheck)
                {
                    UIFSM.Trigger("Login");
                }
                UnitySingleton<UIManager>.Instance.myTipsPnael.ShowTip("服务器请求报错：" + _data.errMsg);
            }
        }
        // Every outcome falls through to here, so the wait text opened by CheckUpdateApp is always
        // hidden.
        UnitySingleton<UIManager>.Instance.myTipsPnael.HideWaitNatText();


       
      
    }

    private void Onclick_UpdateBtn()
    {
        // This button is shown only after a reply that requires an update, which is also the only
        // reply that fills downUrl.
        Application.OpenURL(downUrl);
    }
    private void Onclick_BackBtn()
    {
        // At startup there is no screen below to return to, so back quits the app; a forced update
        // hides back, and the back key does not leave it either.
        if (startCheck)
        {
            Application.Quit();
        }
        else if (backBtn.gameObject.activeSelf)
        {
            UIFSM.Trigger("BackToMain");
        }
    }
}
