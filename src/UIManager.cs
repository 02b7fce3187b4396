/*
 * Holds references to the scene's screen components and is reached as
 * UnitySingleton<UIManager>.Instance, so screens can call each other directly, for example to show
 * a tip or refresh another screen. The fields only hold references; each screen registers its own
 * transitions in its own Awake.
 */
using UnityEngine;

/// <summary>
/// 窗口管理器
/// </summary>
public class UIManager : UnitySingleton<UIManager> {
    /// <summary>
    /// Other screens set showLoginUI and loginState on this component before sending the state
    /// machine to the login screen.
    /// </summary>
    public LoginUIState myLoginUIState;
    public BookMainUIState myBookMainUIState;
    public SMSUIState mySMSUIState;
    public ModifyPassUIState myModifyPassUIState;
    public RegisterUIState myRegisterUIState;
    public AgreementUIState myAgreementUIState;
    public UserUIState myUserUIState;
    public CheckUpdateUIState myCheckUpdateUIState;
    public SearchUIState mySearchUIState;
    public OrangeIntroUIState myOrangeIntroUIState;
    public StoreUIState myStoreUIState;
    public BookDetailUIState myBookDetailUIState;
    public DownloadHintUIState myDownloadHintUIState;
    public ScanUIState myScanUIState;
    public ScanLoginUIState myScanLoginUIState;
    public SelectImageUIState mySelectImageUIState;
    public TipsPnael myTipsPnael;
    public RechargepageState myRechargepageState;
    public HomePageState myHomePageState;
    public PersonalCenterState myPersonalCenterState;
    public APPSettingUIState myAPPSettingUIState;
    public MyRechargeUIState myRechargeUIState;
    public MyBuyUIState myBuyUIState;
    public MyViewUIState myViewState;
    public FeedbackUIState myFeedbackUISate;
    public SchoolDistrictUIState mySchoolUIState;
    public ActiveBookUIState myActiveBookUIState;


    public void ShowDownloadWait()
    {
    }
}
