/*
 * Runs the user profile screen on the UI state machine. OnEnter shows it and fills the avatar, the
 * name, the phone-binding button and the mobile-network toggle from MainManager's current user and
 * from PlayerPrefs. The buttons either fire the transitions registered in Awake or push screens on
 * myBookMainUIState's state machine. Logging out here clears auto-login, sets the account to
 * visitor and enters the bookrack.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;

public class UserUIState : UGUIStateBehavier
{
    public Button userBtn;
    public Button storeBtn;
    public Button bookrackBtn;
    public Button cancelBtn;
    public Button revisePassBtn;
    public Button checkUpdateBtn;
    public Button scanBtn;
    public Button aboutUsBtn;
    public Button quitLoginBtn;
    public Button bindingBtn;

    public Text bindingText;
    public Toggle mobileNetworkToggle;
    public Text userNameText;
    public Image userImg;
    public Sprite defaultImg;


    void Awake()
    {
        Init(Singleton<StateMachineManager>.Instance.UIFSM);
        UIFSM.State("UserUIState")
        .On("GoLogin").Enter("LoginUIState")
        .On("Bookrack").Enter("BookMainUIState").On("GoBookStore").Enter("StoreUIState")
            .On("GoBookUser").Enter("UserUIState").On("GoScanLogin").Enter("ScanLoginUIState");

        userBtn.onClick.AddListener(Onclick_UserBtn);
        bookrackBtn.onClick.AddListener(Onclick_BookrackBtn);
        storeBtn.onClick.AddListener(Onclick_StoreBtn);
        quitLoginBtn.onClick.AddListener(Onclick_QuitLoginBtn);

        this.gameObject.SetActive(false);
    }
    public override void OnEnter(string prevState)
    {
        this.gameObject.SetActive(true);
        if (UnitySingleton<MainManager>.Instance.myUser.accountType == AccountType.WeChat)
        {
            Singleton<BookDataManager>.Instance.SetAsyncImage(UnitySingleton<MainManager>.Instance.myUser.headUrl, userImg);
            // WeChat names longer than five characters are shortened, so "abcdefg" shows as
            // "abcde...", while a five-character name shows unchanged.
            userNameText.text = UnitySingleton<MainManager>.Instance.myUser.userName.Length > 5 ? UnitySingleton<MainManager>.Instance.myUser.userName.Substring(0, 5) + "..." : UnitySingleton<MainManager>.Instance.myUser.userName;
        }
        else
        {
            userImg.sprite = defaultImg;

            // The lookbehind and lookahead mask each digit that has three digits before it and
            // four after it, so "13812345678" shows as "138****5678". A name without a run of at
            // least eight digits is left unchanged.
            userNameText.text = Regex.Replace(UnitySingleton<MainManager>.Instance.myUser.userName, @"(?<=[\d]{3})\d(?=[\d]{4})", "*");
        }
        // Both null and the empty string count as unbound; any other value disables the binding
        // button.
        if (UnitySingleton<MainManager>.Instance.myUser.cell!=null&&UnitySingleton<MainManager>.Instance.myUser.cell != string.Empty)  // 已经绑定手机号
        {
            bindingBtn.interactable = false;
            bindingText.text = "已绑定手机号>";
        }
        else
        {
            bindingBtn.interactable = true;
            bindingText.text = "绑定手机号>";
        }
        // The toggle reads the same "mobileNet" key and "True"/"False" text that APPSettingUIState
        // uses, so both toggles show one shared setting.
        mobileNetworkToggle.isOn = bool.Parse(PlayerPrefs.GetString("mobileNet", "false"));
    }

    public override void OnExit(string nextState)
    {
        this.gameObject.SetActive(false);
    }
    private void OnDisable()
    {
    }

    public void Onclick_BindingBtn()
    {
        UnitySingleton<UIManager>.Instance.myLoginUIState.loginState = 2;
        UIFSM.Trigger("GoLogin");
    }

    public void MobileToggleValueChange(bool isOn)
    {
        PlayerPrefs.SetString("mobileNet", isOn.ToString());
    }

    public void Onclick_UserBtn()
    {
        UIFSM.Trigger("GoBookUser");
    }
    public void Onclick_StoreBtn()
    {
        UIFSM.Trigger("GoBookStore");
    }
    void Onclick_BookrackBtn()
    {
        UIFSM.Trigger("Bookrack");
    }

    public void Onclick_CancelBtn()
    {
        this.gameObject.SetActive(false);
    }

    public void Onclick_QuitLoginBtn()
    {
        UnitySingleton<UIManager>.Instance.myLoginUIState.showLoginUI = true;
        PlayerPrefs.SetString("AutoLogin", "false");
        UnitySingleton<MainManager>.Instance.myUser.accountType = AccountType.Visitor;
        // Logging out from this screen goes to the bookrack through the "Bookrack" transition
        // rather than entering the login screen.
        UIFSM.Trigger("Bookrack");
        UnitySingleton<UIManager>.Instance.myTipsPnael.ShowTip("退出登录成功");
    }

    public void Onclick_OrangeBtn()
    {
        UnitySingleton<UIManager>.Instance.myBookMainUIState.UIFSM.Push("OrangeIntroUIState");
    }

    public void Onclick_UpdateBtn()
    {
        UnitySingleton<UIManager>.Instance.myBookMainUIState.UIFSM.Push("CheckUpdateUIState");
    }

    public void Onclick_ScanBtn()
    {
        UIFSM.Trigger("GoScanLogin");
    }

    public void Onclick_ReviseBtn()
    {
        UnitySingleton<MainManager>.Instance.smsState = SMSTypeState.RevisePass;
        UnitySingleton<UIManager>.Instance.myBookMainUIState.UIFSM.Push("SMSUIState");
    }
}
