/*
 * Runs the settings screen on the shared UI state machine. Awake registers this state's
 * transitions and hides the object, and OnEnter shows it and restores the mobile-network toggle
 * from PlayerPrefs. Each toggle change is written back under the same "mobileNet" key. Back pops
 * to the previous screen. Logging out cancels the WeChat authorization, clears auto-login, marks
 * the user as a visitor, enters the login state and calls OnExit directly on four other screens so
 * they hide.
 */
using UnityEngine;
using UnityEngine.UI;

public class APPSettingUIState : UGUIStateBehavier {

    public Button checkUpdateBtn;
    public Button backBtn;
    public Toggle mobileNetworkToggle;
    public Button quitButton;

    void Awake()
    {
        Init(Singleton<StateMachineManager>.Instance.UIFSM);
        // "BackToUser" pops back to whichever screen pushed this one. "GoLogin" enters the login
        // screen. "CheckUpdate" pushes the update screen on top, so a later pop returns here.
        UIFSM.State("APPSettingUIState")
            .On("BackToUser").Pop().On("GoLogin").Enter("LoginUIState")
            .On("CheckUpdate").Push("CheckUpdateUIState");
        backBtn.onClick.AddListener(Onclick_BackBtn);
        mobileNetworkToggle.onValueChanged.AddListener(MobileToggleValueChange);
        quitButton.onClick.AddListener(Onclick_QuitLoginBtn);
        this.gameObject.SetActive(false);
    }

    public override void OnEnter(string prevState)
    {
        this.gameObject.SetActive(true);
        // The value is stored as the text bool.ToString writes ("True" or "False"), which
        // bool.Parse reads back regardless of case; the default "false" covers a first launch when
        // the key is absent.
        mobileNetworkToggle.isOn = bool.Parse(PlayerPrefs.GetString("mobileNet", "false"));
        Debug.Log(mobileNetworkToggle.isOn);

    }

    public override void OnExit(string nextState)
    {
        this.gameObject.SetActive(false);
    }

    public void Onclick_UpdateBtn()
    {
      UIFSM.Trigger("CheckUpdate");
    }

    public void MobileToggleValueChange(bool isOn)
    {
        PlayerPrefs.SetString("mobileNet", isOn.ToString());
        Debug.Log("dd"+isOn);

    }



    void Onclick_BackBtn()
    {
        UIFSM.Trigger("BackToUser");
    }


    public void Onclick_QuitLoginBtn()
    {
        Singleton<ShareSDKManager>.Instance.ssdk.CancelAuthorize(cn.sharesdk.unity3d.PlatformType.WeChat);
        UnitySingleton<UIManager>.Instance.myLoginUIState.showLoginUI = true;
        PlayerPrefs.SetString("AutoLogin", "false");
        UnitySingleton<MainManager>.Instance.myUser.accountType = AccountType.Visitor;
        // The transition runs before the OnExit calls below, which hide those screens by calling
        // their handlers directly rather than through the state machine.
        UIFSM.Trigger("GoLogin");
        UnitySingleton<UIManager>.Instance.myHomePageState.OnExit("LoginUIState");
        UnitySingleton<UIManager>.Instance.myPersonalCenterState.OnExit(string.Empty);
        UnitySingleton<UIManager>.Instance.myBookMainUIState.OnExit(string.Empty);
        UnitySingleton<UIManager>.Instance.myStoreUIState.OnExit(string.Empty);
        UnitySingleton<UIManager>.Instance.myTipsPnael.ShowTip("退出登录成功");
        Debug.Log("qiut");
        
    }
}
