/*
 * Drives the personal center screen as a state of the shared UI state machine. Awake registers its
 * transitions and button handlers, then hides the object until the machine enters it. Each entry
 * fills in the avatar, the name and the phone-binding status from MainManager's current user, and
 * starts a request for the user's point total. The logout and binding handlers also call OnExit
 * directly on the home, store and book main states, so those are hidden along with the switch to
 * login.
 */
using UnityEngine;
using UnityEngine.UI;
using cn.sharesdk.unity3d;
using UnityEngine.Networking;
using System.Collections;
using UnityEngine.EventSystems;
public class PersonalCenterState : UGUIStateBehavier {
    public Button rechargeButton;
    public Button backButton;
    public Button aboutBtn;
    public Button seriBtn;
    public Button AppSettingBtn;
    public Button bindingBtn;
    public Button myChargePayBtn;
    public Button myChargeBuyBtn;
    public Button myViewBtn;
    public Button quitLoginBtn;
    public Button feedbackButton;
    public Text bindingText;
    public Text sumPoint;
    public Image userImg;
    public Text userNameText;
    public Sprite defaultImg;
    void Awake() {
        Init(Singleton<StateMachineManager>.Instance.UIFSM);

        // Each On maps a trigger name to a target state; the click handlers below only fire these
        // names through UIFSM.Trigger.
        UIFSM.State("PersonalCenterState")
        .On("Back").Pop()
        .On("APPSet").Push("APPSettingUIState")
        .On("GoLogin").Enter("LoginUIState")
        .On("Bookrack").Enter("LoginUIState")
        .On("AboutUser").Push("OrangeIntroUIState")
        .On("ChargePay").Push("MyRechargeUIState")
        .On("ChargeBuy").Push("MyBuyUIState")
        .On("View").Push("MyViewUIState")
        .On("Feedback").Push("FeedbackUIState")
        .On("Reharge").Enter("RechargepageState");

        rechargeButton.onClick.AddListener(OnChargeButtonClick);
        backButton.onClick.AddListener(OnBackButtonClick);
        aboutBtn.onClick.AddListener(Onclick_OrangeBtn);
        AppSettingBtn.onClick.AddListener(Onclick_APPSetBtn);
        myChargePayBtn.onClick.AddListener(Onclick_ChargePayBtn);
        myChargeBuyBtn.onClick.AddListener(Onclick_ChargeBuyBtn);
        quitLoginBtn.onClick.AddListener(Onclick_QuitLoginBtn);
        myViewBtn.onClick.AddListener(Onclick_ViewBtn);
        feedbackButton.onClick.AddListener(Onclick_FeedbackBtn);
        gameObject.SetActive(false);
    }

    public override void OnEnter(string prevState) {
        gameObject.SetActive(true);
        //用户信息
        if (UnitySingleton<MainManager>.Instance.myUser.accountType == AccountType.WeChat) {
            Singleton<BookDataManager>.Instance.SetAsyncImage(UnitySingleton<MainManager>.Instance.myUser.headUrl, userImg);
            // A WeChat name longer than five characters is cut to its first five plus an ellipsis,
            // so a seven-character name keeps five.
            userNameText.text = UnitySingleton<MainManager>.Instance.myUser.userName.Length > 5 ? UnitySingleton<MainManager>.Instance.myUser.userName.Substring(0, 5) + "..." : UnitySingleton<MainManager>.Instance.myUser.userName;
        } else {
            userImg.sprite = defaultImg;
            // Masks each digit that has three digits before it and four after it, so 12345678901
            // becomes 123****8901; runs of seven digits or fewer stay unchanged.
            userNameText.text = System.Text.RegularExpressions.Regex.Replace(UnitySingleton<MainManager>.Instance.myUser.userName, @"(?<=[\d]{3})\d(?=[\d]{4})", "*");
        }

        // A null or empty cell means no phone is bound, so the binding button stays clickable.
        if (UnitySingleton<MainManager>.Instance.myUser.cell != null && UnitySingleton<MainManager>.Instance.myUser.cell != string.Empty) {
            bindingBtn.interactable = false;
            bindingText.text = "已绑定手机";
        } else {
            bindingBtn.interactable = true;
            bindingText.text = "绑定手机";
        }
        OnEnterUpdate();
        Debug.Log("Per");

    }
    public override void OnExit(string nextState) {
        gameObject.SetActive(false);

    }

    void OnBackButtonClick() {
        UIFSM.Trigger("Back");

    }
    void OnChargeButtonClick() {
        UIFSM.Trigger("Reharge");
    }
    public void Onclick_OrangeBtn()
    {
        UIFSM.Trigger("AboutUser");
    }
    public void Onclick_APPSetBtn()
    {
        UIFSM.Trigger("APPSet");
    }
    public void Onclick_ChargePayBtn()
    {
        UIFSM.Trigger("ChargePay");
    }
    public void Onclick_ChargeBuyBtn()
    {
        UIFSM.Trigger("ChargeBuy");
    }
    public void Onclick_ViewBtn()
    {
        UIFSM.Trigger("View");
    }
    public void Onclick_FeedbackBtn() {
        UIFSM.Trigger("Feedback");
    }
    //前往绑定界面
    public void Onclick_BindingBtn()
    {
        // loginState is set before GoLogin fires, so the login state already holds 2 when it is
        // entered.
        UnitySingleton<UIManager>.Instance.myLoginUIState.loginState = 2;

        UIFSM.Trigger("GoLogin");

        UnitySingleton<UIManager>.Instance.myStoreUIState.OnExit(string.Empty);
        UnitySingleton<UIManager>.Instance.myHomePageState.OnExit(string.Empty);
        UnitySingleton<UIManager>.Instance.myBookMainUIState.OnExit(string.Empty);
    }
    //退出登录
    public void Onclick_QuitLoginBtn()
    {
        // Logout clears the WeChat authorization, stores AutoLogin as the string "false" in
        // PlayerPrefs and downgrades the user to Visitor before switching to the login state.
        Singleton<ShareSDKManager>.Instance.ssdk.CancelAuthorize(PlatformType.WeChat);

        UnitySingleton<UIManager>.Instance.myLoginUIState.showLoginUI = true;
        PlayerPrefs.SetString("AutoLogin", "false");

        UnitySingleton<MainManager>.Instance.myUser.accountType = AccountType.Visitor;
        UIFSM.Trigger("GoLogin");
        UnitySingleton<UIManager>.Instance.myHomePageState.OnExit("LoginUIState");
        UnitySingleton<UIManager>.Instance.myBookMainUIState.OnExit("LoginUIState");
        UnitySingleton<UIManager>.Instance.myStoreUIState.OnExit("LoginUIState");

        UnitySingleton<UIManager>.Instance.myTipsPnael.ShowTip("退出登录成功");
        Debug.Log("qiut");

    }
    public void OnEnterUpdate()
    {
        string userId = UnitySingleton<MainManager>.Instance.myUser.userId;
        Debug.Log(userId);
        // Requests the user record at MainManager.userInfo followed by a slash and the user id;
        // UpdatePoint handles the reply.
        WWW www = new WWW(MainManager.userInfo + "/" + userId);
        StartCoroutine(UpdatePoint(www));
    }
    IEnumerator UpdatePoint(WWW www)
    {
        // Resumes once the download finishes; errors and unsuccessful business replies are only
        // logged, leaving sumPoint's previous text in place.
        yield return www;
        Debug.Log(www.text);
        //返回结果
        if (www.error != null)
        {
            Debug.Log("failed to requet" + www.error);
        }
        else if (www.isDone)
        {
            ReturnData returnData = UnitySingleton<MainManager>.Instance.myDecoder.JsonSimpleDecoder(www.text);
            if (!returnData.bizSucc)
            {
                Debug.Log("服务器请求报错：" + returnData.errMsg);
            }
            else
            {
                // The label shows the sumPoint value from the decoded obj table after a fixed
                // prefix.
                sumPoint.text = "积分：" + returnData.obj["sumPoint"].ToString();
            }
        }
        // Disposed on every path, including errors.
        www.Dispose();
    }
}
