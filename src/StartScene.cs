/*
 * Builds the whole first scene from code: each top-level object is made inactive by Root, filled
 * with components, children and templates, and cross-linked by assigning fields of the managers
 * and UI screens. Only after all of that are the roots switched on and EngineLoop.Run called. Node
 * makes children under a given parent, State adds one screen under the Canvas named after its
 * type, and Template puts prefab objects under EngineLoop.PrefabHolder. Because Unity runs Awake
 * and OnEnable only when an object becomes active, each component already sees the references set
 * here when it first wakes.
 */
using UnityEngine;
using UnityEngine.UI;
using Vuforia;
using cn.sharesdk.unity3d;
using cn.SMSSDK.Unity;
using RenderHeads.Media.AVProVideo.Demos;

/// <summary>
/// 程序入口：按第一个场景搭好对象（代码读取、又无法自动补齐的部分），然后交给控制台
/// </summary>
public static class StartScene
{
    public static void Main()
    {
        // 主摄像机
        GameObject camera = Root("Main Camera");
        // The MainCamera tag is what Camera.main looks up.
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        // This same VuforiaBehaviour is handed to ARManager below through GetComponent.
        camera.AddComponent<VuforiaBehaviour>();
        Node("BackgroundCanvas", camera.transform).AddComponent<Canvas>();

        // 管理器
        Root("MainManager").AddComponent<MainManager>();
        Root("BookDataManager").AddComponent<BookDataManager>();
        Root("DataStatisticsManager").AddComponent<DataStatisticsManager>();
        UIManager ui = Root("UIManager").AddComponent<UIManager>();
        GameObject sms = Root("SMSManager");
        // The SDK component and its manager share one object, so each can reach the other with
        // GetComponent.
        sms.AddComponent<SMSSDK>();
        sms.AddComponent<SMSManager>();
        GameObject share = Root("ShareSDKManager");
        share.AddComponent<ShareSDK>();
        share.AddComponent<ShareSDKManager>();
        Root("AssetBundleManager").AddComponent<AssetBundleManager>();
        Root("VoiceManager").AddComponent<VoiceManager>();
        Root("RotateControl").AddComponent<RotateControl>();
        Root("LoadHtmlManager").AddComponent<LoadHtmlManager>();

        // 识别与模型
        ARManager ar = Root("ARManager").AddComponent<ARManager>();
        ar.myVuforiaCom = camera.GetComponent<VuforiaBehaviour>();
        ar.ImageTargetParentNode = Node("ImageTargets", ar.transform).transform;
        ar.canvasNode = Node("ModelRoot", ar.transform).transform;
        Node("Quad", ar.canvasNode, false).AddComponent<MeshRenderer>();
        ar.explosiveParticle = Node("ExplosiveParticle", ar.transform, false);
        ar.chapterGo = Template("Chapter", typeof(Toggle), typeof(PublisherState));
        // isOn is set on the template object, so an Instantiate copy of it carries the same value.
        ar.chapterGo.GetComponent<Toggle>().isOn = true;
        ar.sectionHolder = Template("SectionHolder");
        ar.catalogueBtn = Template("CatalogueBtn", typeof(Button));
        Node("Text", ar.catalogueBtn.transform).AddComponent<Text>();

        // 界面：CheckUpdateUIState 最先唤醒，它创建状态机
        GameObject canvas = Root("Canvas");
        Transform c = canvas.transform;
        ui.myCheckUpdateUIState = State<CheckUpdateUIState>(c);
        State<FirstTeaching>(c);
        ui.myLoginUIState = State<LoginUIState>(c);
        // Marks gives duihao1 and duihao2 under the login screen, both inactive; registration
        // below gets three.
        ui.myLoginUIState.duihao = Marks(ui.myLoginUIState.transform, 2);
        ui.mySMSUIState = State<SMSUIState>(c);
        ui.mySMSUIState.duihao = Marks(ui.mySMSUIState.transform, 2);
        ui.myRegisterUIState = State<RegisterUIState>(c);
        ui.myRegisterUIState.duihao = Marks(ui.myRegisterUIState.transform, 3);
        ui.myModifyPassUIState = State<ModifyPassUIState>(c);
        ui.myModifyPassUIState.duihao = Marks(ui.myModifyPassUIState.transform, 2);
        ui.myAgreementUIState = State<AgreementUIState>(c);
        State<ChargeAgreementUIState>(c);
        ui.myOrangeIntroUIState = State<OrangeIntroUIState>(c);

        // One BookItem template is shared by the home, book main, local, store, search, view and
        // school screens, so a change to it reaches all of them.
        GameObject bookItem = Template("BookItem", typeof(Button), typeof(OneBook));
        // The duihao and activeGo children start inactive; EmptyBookItem below gets neither.
        bookItem.GetComponent<OneBook>().duihao = Node("duihao", bookItem.transform, false);
        bookItem.GetComponent<OneBook>().activeGo = Node("activeGo", bookItem.transform, false);
        ui.myHomePageState = State<HomePageState>(c);
        ui.myHomePageState.oneBookPre = bookItem;
        ui.myBookMainUIState = State<BookMainUIState>(c);
        ui.myBookMainUIState.oneBookPre = bookItem;
        ui.myBookMainUIState.oneBookEmpty = Template("EmptyBookItem", typeof(Button), typeof(OneBook));
        // LocalBookPanel sits inactive inside the book main screen, which keeps the panel's
        // GameObject rather than the component.
        LocalBookPanel localBookPanel = Node("LocalBookPanel", ui.myBookMainUIState.transform, false).AddComponent<LocalBookPanel>();
        localBookPanel.oneBookPre = bookItem;
        ui.myBookMainUIState.localBookPanel = localBookPanel.gameObject;
        ui.myStoreUIState = State<StoreUIState>(c);
        ui.myStoreUIState.oneBookPre = bookItem;
        ui.myStoreUIState.publisher = Template("Publisher", typeof(Toggle), typeof(PublisherState));
        ui.myStoreUIState.publisher.GetComponent<Toggle>().isOn = true;
        ui.myStoreUIState.publisherContentHolder = Template("PublisherHolder");
        ui.mySearchUIState = State<SearchUIState>(c);
        ui.mySearchUIState.oneBookPre = bookItem;
        // searchInput receives the InputField's Text child, not the InputField itself.
        ui.mySearchUIState.searchInput = InputText(ui.mySearchUIState.transform, "SearchInput");
        ui.myBookDetailUIState = State<BookDetailUIState>(c);
        ui.myBookDetailUIState.toggles = new Toggle[3];
        string[] tabs = { "Content", "Course", "Author" };
        // One ToggleGroup on the detail screen holds the three tab toggles, indexed 0 Content, 1
        // Course, 2 Author in the order of tabs, so switching one on switches the others off.
        ToggleGroup tabGroup = ui.myBookDetailUIState.gameObject.AddComponent<ToggleGroup>();
        for (int i = 0; i < tabs.Length; i++)
        {
            ui.myBookDetailUIState.toggles[i] = Node(tabs[i], ui.myBookDetailUIState.transform).AddComponent<Toggle>();
            ui.myBookDetailUIState.toggles[i].group = tabGroup;
        }
        // The purchase texts and image are children of buyPanel, which starts inactive, so they
        // show only with it.
        GameObject buyPanel = Node("buyPanel", ui.myBookDetailUIState.transform, false);
        ui.myBookDetailUIState.buyPanel = buyPanel;
        ui.myBookDetailUIState.buyBookText = Node("buyBookText", buyPanel.transform).AddComponent<Text>();
        ui.myBookDetailUIState.totalPointText = Node("totalPointText", buyPanel.transform).AddComponent<Text>();
        ui.myBookDetailUIState.needPointText = Node("needPointText", buyPanel.transform).AddComponent<Text>();
        ui.myBookDetailUIState.bookImage = Node("bookImage", buyPanel.transform).AddComponent<Image>();
        ui.myDownloadHintUIState = State<DownloadHintUIState>(c);
        ui.myUserUIState = State<UserUIState>(c);
        ui.myPersonalCenterState = State<PersonalCenterState>(c);
        ui.myAPPSettingUIState = State<APPSettingUIState>(c);
        ui.myRechargepageState = State<RechargepageState>(c);
        // State named this object RechargepageState; it is renamed here, so a path to it must use
        // RechargepagePanel.
        ui.myRechargepageState.name = "RechargepagePanel";
        ui.myRechargepageState.toggles = new Toggle[4];
        ToggleGroup rechargeGroup = ui.myRechargepageState.gameObject.AddComponent<ToggleGroup>();
        for (int i = 0; i < ui.myRechargepageState.toggles.Length; i++)
        {
            // Children Recharge1 to Recharge4, each carrying a PayInfo beside its Toggle, all in
            // one group.
            GameObject toggle = Node("Recharge" + (i + 1), ui.myRechargepageState.transform);
            toggle.AddComponent<PayInfo>();
            ui.myRechargepageState.toggles[i] = toggle.AddComponent<Toggle>();
            ui.myRechargepageState.toggles[i].group = rechargeGroup;
        }
        ui.myRechargeUIState = State<MyRechargeUIState>(c);
        ui.myRechargeUIState.oneChargePre = Template("ChargePayItem", typeof(OneChargePay));
        ui.myBuyUIState = State<MyBuyUIState>(c);
        ui.myBuyUIState.oneBuyPre = Template("ChargeBuyItem", typeof(OneChargeBuy));
        ui.myViewState = State<MyViewUIState>(c);
        ui.myViewState.oneBookPre = bookItem;
        // 详情页的 myCollect：收藏列表所在的界面，只在它打开时激活
        ui.myBookDetailUIState.myCollect = ui.myViewState.gameObject;
        ui.myFeedbackUISate = State<FeedbackUIState>(c);
        ui.mySchoolUIState = State<SchoolDistrictUIState>(c);
        ui.mySchoolUIState.oneBookPre = bookItem;
        ui.myActiveBookUIState = State<ActiveBookUIState>(c);

        ui.myScanUIState = State<ScanUIState>(c);
        ar.scanPage = Node("ScanPage", ui.myScanUIState.transform);
        ui.mySelectImageUIState = State<SelectImageUIState>(c);
        ui.mySelectImageUIState.contentNode = Node("Content", ui.mySelectImageUIState.transform).GetComponent<RectTransform>();
        ar.catalogueParent = ui.mySelectImageUIState.contentNode.gameObject;
        ui.myScanLoginUIState = State<ScanLoginUIState>(c);
        // A null parent makes DeviceCamera a top-level object that is not in roots, so the
        // activation loop at the end leaves it inactive.
        ui.myScanLoginUIState.e_DeviceController = Node("DeviceCamera", null, false).AddComponent<DeviceCameraController>();
        // No field keeps this screen; it only exists under the Canvas.
        State<ObbetiaARUIState>(c);

        // AR 页面
        ARPage arPage = Node("ARPage", c).AddComponent<ARPage>();
        ar.myARPage = arPage.gameObject;
        arPage.dropShadowBtn = Node("dropShadowBtn", arPage.transform).AddComponent<Button>();
        arPage.dropShadowBtn.gameObject.AddComponent<Animator>();
        arPage.principleBtn = Template("PrincipleBtn", typeof(Button));
        arPage.DropShadowChoiceBtn = new Button[3];
        for (int i = 0; i < arPage.DropShadowChoiceBtn.Length; i++)
        {
            // Three buttons, DropShadowChoiceBtn1 to DropShadowChoiceBtn3, under the drop shadow
            // button, each with an inactive Image child.
            arPage.DropShadowChoiceBtn[i] = Node("DropShadowChoiceBtn" + (i + 1), arPage.dropShadowBtn.transform).AddComponent<Button>();
            Node("Image", arPage.DropShadowChoiceBtn[i].transform, false);
        }
        Node("AssembleParent", arPage.transform, false).AddComponent<AssembleParent>();
        GameObject anyCutting = Node("AnyCuttingParent", arPage.transform, false);
        string[] sliders = { "RotateX", "RotateY", "RotateZ", "PositionZ" };
        foreach (string slider in sliders)
        {
            GameObject go = Node(slider, anyCutting.transform);
            // 0.5 is the middle of a Slider's default 0 to 1 range; each of the four sliders gets
            // a SliderDragModel after its Slider.
            go.AddComponent<Slider>().value = 0.5f;
            Node("Background", go.transform, false);
            Node("Fill Area", go.transform, false);
            go.AddComponent<SliderDragModel>();
        }
        GameObject views = Node("ViewButtons", anyCutting.transform);
        views.AddComponent<Animator>();
        arPage.viewButImageFrame = new GameObject[6];
        for (int i = 0; i < arPage.viewButImageFrame.Length; i++)
        {
            // Six ViewBtn objects start inactive; arPage keeps their Frame children, not the
            // buttons.
            GameObject viewBtn = Node("ViewBtn" + (i + 1), views.transform, false);
            viewBtn.AddComponent<Button>();
            arPage.viewButImageFrame[i] = Node("Frame", viewBtn.transform, false);
        }
        Node("PlayVideoParent", arPage.transform, false).AddComponent<VCR>();
        // 返回按钮，按 Inspector 的绑定：回到扫描页面
        Button returnBtn = Node("returnBtn", arPage.transform).AddComponent<Button>();
        // Listeners run in the order added: ReturnToScan runs while the AR page is still active,
        // then the page hides and the scan page and scan screen show.
        returnBtn.onClick.AddListener(arPage.ReturnToScan);
        returnBtn.onClick.AddListener(() => arPage.gameObject.SetActive(false));
        returnBtn.onClick.AddListener(() => ar.scanPage.SetActive(true));
        returnBtn.onClick.AddListener(() => ui.myScanUIState.gameObject.SetActive(true));
        ar.subPage = Node("SubPage", c).AddComponent<SubPage>().gameObject;
        // BackBtn gets a Button but no listener here.
        Node("BackBtn", ar.subPage.transform).AddComponent<Button>();

        ui.myTipsPnael = Node("TipsPnael", c).AddComponent<TipsPnael>();
        ui.myTipsPnael.tipPre = Template("Tip", typeof(Tip));
        Transform tips = ui.myTipsPnael.transform;
        // Each tips panel starts inactive and holds its own texts and buttons, which stay hidden
        // until the panel is shown.
        ui.myTipsPnael.downloadPanel = Node("downloadPanel", tips, false);
        ui.myTipsPnael.downloadSlider = Node("downloadSlider", ui.myTipsPnael.downloadPanel.transform).AddComponent<Image>();
        ui.myTipsPnael.downloadTitle = Node("downloadTitle", ui.myTipsPnael.downloadPanel.transform).AddComponent<Text>();
        ui.myTipsPnael.downloadProcess = Node("downloadProcess", ui.myTipsPnael.downloadPanel.transform).AddComponent<Text>();
        ui.myTipsPnael.waitforNetPanel = Node("waitforNetPanel", tips, false);
        ui.myTipsPnael.waitNatText = Node("waitNatText", ui.myTipsPnael.waitforNetPanel.transform).AddComponent<Text>();
        ui.myTipsPnael.errorTipsPanel = Node("errorTipsPanel", tips, false);
        ui.myTipsPnael.errorText = Node("errorText", ui.myTipsPnael.errorTipsPanel.transform).AddComponent<Text>();
        ui.myTipsPnael.confirmPanel = Node("confirmPanel", tips, false);
        ui.myTipsPnael.confirmText = Node("confirmText", ui.myTipsPnael.confirmPanel.transform).AddComponent<Text>();
        ui.myTipsPnael.confirmBtn = Node("confirmBtn", ui.myTipsPnael.confirmPanel.transform).AddComponent<Button>();
        ui.myTipsPnael.cancelBtn = Node("cancelBtn", ui.myTipsPnael.confirmPanel.transform).AddComponent<Button>();

        // 按创建顺序激活，然后交给控制台
        foreach (GameObject root in roots)
        {
            // Roots go on in the order Root was called, from Main Camera to Canvas, so the
            // managers wake before the UI screens.
            root.SetActive(true);
        }
        EngineLoop.Run();
    }

    /// <summary>
    /// Every object made by Root, in creation order; only these are switched on at the end.
    /// </summary>
    static System.Collections.Generic.List<GameObject> roots = new System.Collections.Generic.List<GameObject>();

    /// <summary>
    /// 场景根节点，先不激活，设置好后按创建顺序激活
    /// </summary>
    static GameObject Root(string name)
    {
        GameObject go = new GameObject(name);
        // Turned off before any component is added, because a new GameObject starts active and
        // AddComponent on an active object runs Awake at once.
        go.SetActive(false);
        roots.Add(go);
        return go;
    }

    static GameObject Node(string name, Transform parent, bool active = true)
    {
        GameObject go = new GameObject(name);
        // false keeps the local position, rotation and scale as set, instead of preserving the
        // world pose.
        go.transform.SetParent(parent, false);
        // With active false the object stays off even after its root is switched on, until code
        // activates it; with the default true it follows its parent.
        go.SetActive(active);
        return go;
    }

    static T State<T>(Transform canvas) where T : Component
    {
        // For example, State<LoginUIState> makes an active child named LoginUIState under the
        // Canvas and returns the component.
        return Node(typeof(T).Name, canvas).AddComponent<T>();
    }

    /// <summary>
    /// 预制体模板，放在不激活的 Prefabs 下
    /// </summary>
    static GameObject Template(string name, params System.Type[] components)
    {
        GameObject go = Node(name, EngineLoop.PrefabHolder.transform);
        foreach (System.Type type in components)
        {
            // Components go on in the order given, for example Button before OneBook for BookItem.
            go.AddComponent(type);
        }
        return go;
    }

    /// <summary>
    /// 输入框的对号
    /// </summary>
    static GameObject[] Marks(Transform parent, int count)
    {
        GameObject[] marks = new GameObject[count];
        for (int i = 0; i < count; i++)
        {
            // Named duihao1 to duihaoN and left inactive.
            marks[i] = Node("duihao" + (i + 1), parent, false);
        }
        return marks;
    }

    /// <summary>
    /// 输入框及其显示文字，返回显示文字
    /// </summary>
    static Text InputText(Transform parent, string name)
    {
        InputField input = Node(name, parent).AddComponent<InputField>();
        // The Text child becomes the field's textComponent, and that Text is what gets returned.
        input.textComponent = Node("Text", input.transform).AddComponent<Text>();
        return input.textComponent;
    }
}
