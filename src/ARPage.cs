/*
 * Runs the AR page's feature buttons for the target that is being tracked. It lays out which
 * buttons show for that target. Each click first goes through ButtonReset, which turns the other
 * features off, and then the feature's bool-returning event picks the button's sprite. The state
 * is shared through the flags of the ObbetiaARTarget found under MainManager.Instance.myTarget.
 * Start wires the buttons and hides the page, ConfigTargetUI prepares the page for each new
 * target, and ReturnToScan switches features off before destroying the target and resuming the
 * scan. The later regions hold the helpers for the cutting plane, the view-button panels and the
 * projection views.
 */
using UnityEngine;
using UnityEngine.UI;
public class ARPage : UnitySingleton<ARPage>
{
    #region 属性
    /// <summary>
    /// Each feature button comes with a pair of sprites. Its click handler shows the first sprite
    /// when the feature's event returns true and the second when it returns false. ResetBtnImage
    /// puts the first sprite back on every button except the background one.
    /// </summary>
    public Button playBtn;
    public Sprite playImage;
    public Sprite pauseImage;

    public Button openBtn;
    public Sprite openImage;
    public Sprite closeImage;

    public Button infoBtn;
    public Sprite infoImage;
    public Sprite backImage;

    /// <summary>
    /// ConfigTargetUI's layout never moves the background button. Its sprite follows the target's
    /// isBackground flag at reset and the BackgroundEvent result on click.
    /// </summary>
    [Tooltip("背景按钮")]
    public Button backgroundBtn;
    public Sprite openBackgroundImage;
    public Sprite closeBackgroundImage;
    //开关热点的Sprite
    public Sprite openHotPointImage;
    public Sprite closeHotPointImage;

    [Tooltip("装配按钮")]
    public Button assembleBtn;
    public Sprite openAssembleImage;
    public Sprite closeAssembleImage;

    [Tooltip("切割按钮")]
    public Button anyCuttingBtn;
    public Sprite openAnyCuttingImage;
    public Sprite closeAnyCuttingImage;

    [Tooltip("投影按钮")]
    public Button dropShadowBtn;
    public Sprite openDropShadowImage;
    public Sprite closeDropShadowImage;

    /// <summary>
    /// ConfigTargetUI instantiates one copy of this prefab per multiple-principle episode. The
    /// prefab needs a Button component, because each copy is stored on its episode as a Button.
    /// </summary>
    [Tooltip("多原理动画按钮(用于生成使用)")]
    public GameObject principleBtn;
    //多原理动画的父对象生成
    public Transform multiplePrincipleAnimationParent;

    /// <summary>
    /// BookNameImageSerialNumber fills this with the current book name.
    /// </summary>
    [Tooltip("书名、识别图片编号")]
    public Text bookImageSerialNumberText;

    /// <summary>
    /// Set through FunctionNameDefinition. ReturnToScan clears it to a single space.
    /// </summary>
    [Tooltip("按钮功能定义")]
    public Text functionNameDefinitionText;

    /// <summary>
    /// Start looks this up as the "Quad" child of ARManager's canvas node, so it lives outside this
    /// page. IncisionPrepare shows or hides it and puts it back at a fixed pose.
    /// </summary>
    [HideInInspector,Tooltip("切割平面")]
    public GameObject anyCuttingPlane;
    [HideInInspector]
    public GameObject AssembleParent;
    [HideInInspector]
    public GameObject anyCuttingParent;
    [HideInInspector]
    public GameObject playVideoParent;

    /// <summary>
    /// The parent of each frame is shown and hidden as a view button with the panel. The
    /// grandparent of the first frame must carry the Animator that AnyCuttingButtonCatapult drives,
    /// so this array cannot be empty.
    /// </summary>
    [Tooltip("模型旋转视图按钮外框")]
    public GameObject[] viewButImageFrame;

    /// <summary>
    /// The main, lateral and vertica view handlers use indices 0, 1 and 2. Each button needs a
    /// child named "Image", which serves as its selection highlight. The same index picks the
    /// matching entry of the target's dropShadowPlane array.
    /// </summary>
    [Tooltip("投影面选择按钮")]
    public Button[] DropShadowChoiceBtn;
    #endregion

    #region
    /// <summary>
    /// The click handlers turn the returned bool into a sprite choice, where true gives the first
    /// sprite of the pair. With several subscribers, only the last subscriber's return value
    /// reaches the handler, as with any multicast delegate.
    /// </summary>
    public delegate bool ButtonDelegate();

    /// <summary>
    /// 播放动画事件，用于控制动画
    /// </summary>
    public ButtonDelegate PlayEvent;

    /// <summary>
    /// 展开关闭事件，用于控制点击播放后的事件
    /// </summary>
    public ButtonDelegate OpenEvent;

    /// <summary>
    /// 详细介绍事件，用于控制点击介绍后的事件
    /// </summary>
    public ButtonDelegate InfoEvent;

    /// <summary>
    /// 背景热点事件，用于控制背景热点的刷新
    /// </summary>
    public ButtonDelegate BackgroundEvent;

    /// <summary>
    /// 装配事件，用于装配的功能刷新
    /// </summary>
    public ButtonDelegate AssembleEvent;

    /// <summary>
    /// 任意面切割事件，用于任意面图的功能刷新
    /// </summary>
    public ButtonDelegate AnyCuttingEvent;

    /// <summary>
    /// 投影事件，用于投影图的功能刷新
    /// </summary>
    public ButtonDelegate DropShadowEvent;

    /// <summary>
    /// posy is the layout cursor for the button column at x = posx. ConfigTargetUI sets it to -64.
    /// Each shown button takes the current value, and the cursor then moves down by offsety. For
    /// example, with play, assemble and cutting shown, they land at y -64, -224 and -384.
    /// </summary>
    float posy;
    float posx = 64;
    float offsety = -160;
    /// <summary>
    /// A separate cursor for the principle buttons at x -64. It restarts at -224 and drops by 160
    /// per episode, while principleBtnNum numbers the names from 1. Two episodes give PrincipleBtn1
    /// at -224 and PrincipleBtn2 at -384.
    /// </summary>
    float principleBtnPosy;
    int principleBtnNum = 1;
    float principleBtnPosx = -64;
    float principleBtnOffsety = -160;
    #endregion

    #region
    /// <summary>
    /// Flips on every AnyCuttingButtonCatapult call and records whether the view-button panel is
    /// out.
    /// </summary>
    [HideInInspector]
    public bool isAnyCuttingCatapule = false;

    /// <summary>
    /// After any view handler runs, at most one of these three is true, because each handler clears
    /// the other two. DropShadowPlaneBtnReset clears all three.
    /// </summary>
    bool isDropShadowPlaneMainView = false;
    bool isDropShadowPlaneLateralView = false;
    bool isDropShadowPlaneVerticaView = false;
    /// <summary>
    /// Flipped by DropShadowButtonCatapult. It drives the projection button's Animator bool and the
    /// visibility of the projection planes.
    /// </summary>
    [HideInInspector]
    public bool isDropShadowCatapule = false;
    #endregion

    #region
    /// <summary>
    /// 前往AR后显示
    /// </summary>
    private bool hasInfo = false;
    /// <summary>
    /// In this class only ConfigTargetUI reads it. There the info button also needs hasInfoBtn set
    /// and no open button shown.
    /// </summary>
    [HideInInspector]
    public bool hasOpenInfoBtn = false;
    #endregion

    #region 功能性方法
    // Use this for initialization
    void Start()
    {
        //播放按钮
        playBtn.onClick.AddListener(Onclick_Play);

        //开关按钮
        openBtn.onClick.AddListener(Onclick_Open);

        // The click handlers are attached once, here in Start. Start runs while the page is still
        // active, and the page hides itself only at the very end.
        infoBtn.onClick.AddListener(Onclick_Info);

        //背景按钮
        backgroundBtn.onClick.AddListener(Onclick_Background);

        //装配按钮
        assembleBtn.onClick.AddListener(Onclick_Asssemble);

        anyCuttingBtn.onClick.AddListener(Onclick_AnyCutting);

        dropShadowBtn.onClick.AddListener(Onclick_DropShadow);

        // These children are found by exact name under this page, and the cutting plane under
        // ARManager's canvas. Transform.Find returns null for a missing name, so the .gameObject
        // access would throw. In that case the SetActive(false) below never runs.
        AssembleParent = gameObject.transform.Find("AssembleParent").gameObject;
        anyCuttingParent = gameObject.transform.Find("AnyCuttingParent").gameObject;
        anyCuttingPlane = UnitySingleton<ARManager>.Instance.canvasNode.transform.Find("Quad").gameObject;
        playVideoParent = gameObject.transform.Find("PlayVideoParent").gameObject;

        //开始的时候隐藏Page
        gameObject.SetActive(false);
    }
    /// <summary>
    /// 根据目标里的bool值配置页面
    /// </summary>
    /// <param name="hasPlayBtn"></param>
    public void ConfigTargetUI(bool hasPlayBtn, bool hasMultiplePrincipleAnimation, bool hasOpenBtn, bool hasInfoBtn, bool hasBackgroundBtn, bool hasAssemble, bool hasAnyCuttingBtn,bool hasDropShadowBtn)
    {
        // Both cursors and the principle counter are reset so that each call lays out from the top
        // again. Buttons are placed in a fixed order: play, open, info, assemble, cutting,
        // projection. A hidden button takes no slot, so the visible ones stay packed together.
        posy = -64;
        principleBtnPosy = -224;
        principleBtnNum = 1;
        // The multiple-principle flag only counts when the play button is shown. The principle
        // buttons are created fresh on every call, so each call expects ReturnToScan to have
        // destroyed the previous set.
        if (hasPlayBtn)
        {
            playBtn.gameObject.SetActive(true);
            playBtn.GetComponent<RectTransform>().anchoredPosition = new Vector2(posx, posy);
            posy += offsety;
            //多原理动画初始化按钮
            if (hasMultiplePrincipleAnimation)
            {
                //控制是否有多原理动画按钮
                foreach (ObbetiaARTarget.MultiplePrincipleAnimation episode in MainManager.Instance.myTarget.GetComponentInChildren<ObbetiaARTarget>().multiplePrincipleAnimation)
                {
                    // Each episode keeps a reference to its own button, which ReturnToScan later
                    // uses to destroy it. The button's sprite comes from the episode's
                    // principleBtnImage.
                    episode.principleBtn = GameObject.Instantiate(principleBtn, multiplePrincipleAnimationParent).GetComponent<Button>();
                    episode.principleBtn.GetComponent<RectTransform>().anchoredPosition = new Vector2(principleBtnPosx, principleBtnPosy);
                    episode.principleBtn.name = "PrincipleBtn" + principleBtnNum++;
                    episode.principleBtn.image.sprite = episode.principleBtnImage;
                    principleBtnPosy += principleBtnOffsety;
                }
                // The parent is hidden after filling, so the principle buttons are not visible
                // when this method returns.
                multiplePrincipleAnimationParent.gameObject.SetActive(false);
            }
        }
        else
        {
            playBtn.gameObject.SetActive(false);
        }

        if (hasOpenBtn)
        {
            openBtn.gameObject.SetActive(true);
            openBtn.GetComponent<RectTransform>().anchoredPosition = new Vector2(posx, posy);
            posy += offsety;
        }
        else
        {
            openBtn.gameObject.SetActive(false);
        }

        // The info button appears only when all three conditions hold: hasOpenInfoBtn is set on
        // this page, the target asks for info, and no open button is shown. For example,
        // hasInfoBtn true with hasOpenBtn true still hides it, and then it takes no layout slot.
        if (hasOpenInfoBtn && hasInfoBtn && !hasOpenBtn)
        {
            infoBtn.gameObject.SetActive(true);
            infoBtn.GetComponent<RectTransform>().anchoredPosition = new Vector2(posx, posy);
            posy += offsety;
        }
        else
        {
            infoBtn.gameObject.SetActive(false);
        }

        // When the button is offered, the background canvas under the main camera follows the
        // target's isBackground flag. Without the button, the canvas is hidden. Camera.main must
        // exist and have a child named "BackgroundCanvas".
        if (hasBackgroundBtn)
        {
            backgroundBtn.gameObject.SetActive(true);

            if (MainManager.Instance.myTarget.GetComponentInChildren<ObbetiaARTarget>().isBackground)
            {
                Camera.main.gameObject.transform.Find("BackgroundCanvas").gameObject.SetActive(true);
            }
            else
            {
                Camera.main.gameObject.transform.Find("BackgroundCanvas").gameObject.SetActive(false);
            }
        }
        else
        {
            backgroundBtn.gameObject.SetActive(false);
            Camera.main.gameObject.transform.Find("BackgroundCanvas").gameObject.SetActive(false);
        }

        if (hasAssemble)
        {
            assembleBtn.gameObject.SetActive(true);
            assembleBtn.GetComponent<RectTransform>().anchoredPosition = new Vector2(posx, posy);
            posy += offsety;
        }
        else
        {
            assembleBtn.gameObject.SetActive(false);
        }

        if (hasAnyCuttingBtn)
        {
            anyCuttingBtn.gameObject.SetActive(true);
            anyCuttingBtn.GetComponent<RectTransform>().anchoredPosition = new Vector2(posx, posy);
            posy += offsety;
        }
        else
        {
            anyCuttingBtn.gameObject.SetActive(false);
        }

        if (hasDropShadowBtn)
        {
            dropShadowBtn.gameObject.SetActive(true);
            dropShadowBtn.GetComponent<RectTransform>().anchoredPosition = new Vector2(posx, posy);
            posy += offsety;
        }
        else
        {
            dropShadowBtn.gameObject.SetActive(false);
        }
        // Sprites are reset after layout so that a new target starts with each button in its
        // default state, whether the button is visible or not.
        ResetBtnImage();
    }

    /// <summary>
    /// 按钮状态
    /// </summary>
    void ResetBtnImage()
    {
        // The background sprite reflects the target's current isBackground flag. The other six
        // buttons are set to their first sprite unconditionally, including hidden ones.
        if (MainManager.Instance.myTarget.GetComponentInChildren<ObbetiaARTarget>().isBackground)
        {
            backgroundBtn.image.sprite = openBackgroundImage;
        }
        else
        {
            backgroundBtn.image.sprite = closeBackgroundImage;
        }
        playBtn.image.sprite = playImage;
        openBtn.image.sprite = openImage;
        infoBtn.image.sprite = infoImage;
        assembleBtn.image.sprite = openAssembleImage;
        anyCuttingBtn.image.sprite = openAnyCuttingImage;
        dropShadowBtn.image.sprite = openDropShadowImage;
    }
    /// <summary>
    /// 返回扫描界面
    /// </summary>
    public void ReturnToScan()
    {
        // Every step that switches something off comes before the Destroy below, because each
        // handler reads the target's flags and components. Background is switched through its
        // handler only when isBackground is true.
        if (MainManager.Instance.myTarget.GetComponentInChildren<ObbetiaARTarget>().isBackground)
        {
            Onclick_Background();
        }
        // Destroying relies on ConfigTargetUI having set principleBtn on every episode of this
        // target.
        if (MainManager.Instance.myTarget.GetComponentInChildren<ObbetiaARTarget>().playBtn)
        {
            if (MainManager.Instance.myTarget.GetComponentInChildren<ObbetiaARTarget>().isMultiplePrincipleAnimation)
            { 
                foreach (ObbetiaARTarget.MultiplePrincipleAnimation episode in MainManager.Instance.myTarget.GetComponentInChildren<ObbetiaARTarget>().multiplePrincipleAnimation)
                {
                    Destroy(episode.principleBtn.gameObject);
                }
            }
        }
        // A false feature flag is treated as "on" here, as in ButtonReset, so the handler is
        // called to switch cutting, assembly and projection off. Each of these handler calls also
        // runs ButtonReset and the model reset.
        if (MainManager.Instance.myTarget.GetComponentInChildren<ObbetiaARTarget>().anyCuttingBtn)
        {
            if (!MainManager.Instance.myTarget.GetComponentInChildren<ObbetiaARTarget>().isAnyCutting)
            {
                Onclick_AnyCutting();
            }
        }
        if (MainManager.Instance.myTarget.GetComponentInChildren<ObbetiaARTarget>().assembleBtn)
        {
            if (!MainManager.Instance.myTarget.GetComponentInChildren<ObbetiaARTarget>().isAssemble)
            {
                Onclick_Asssemble();
            }
        }
        if (MainManager.Instance.myTarget.GetComponentInChildren<ObbetiaARTarget>().dropShadowBtn)
        {
            if (!MainManager.Instance.myTarget.GetComponentInChildren<ObbetiaARTarget>().isDropShadow)
            {
                Onclick_DropShadow();
            }
        }

        // The function label is cleared and any voice is stopped. Only after the target is
        // destroyed does ARManager resume scanning.
        FunctionNameDefinition(" ");
        UnitySingleton<VoiceManager>.Instance.PauseStopVoice();
        Destroy(MainManager.Instance.myTarget);
        UnitySingleton<ARManager>.Instance.ResumeScan();
    }
    #endregion

    #region
    /// <summary>
    /// Every feature handler except background follows the same order. ButtonReset runs first,
    /// turning the other features off and resetting the model. Only then does the feature's own
    /// event run, and its return value picks the sprite. With no subscriber, the reset still
    /// happens and the sprite stays unchanged.
    /// </summary>
    public void Onclick_Play()
    {
        ButtonReset("Onclick_Play");
        if (PlayEvent != null)
        {
            playBtn.image.sprite = PlayEvent() ? playImage : pauseImage;
        }
    }
    public void Onclick_Open()
    {
        ButtonReset("Onclick_Open");
        if (OpenEvent != null)
        {
            openBtn.image.sprite = OpenEvent() ? openImage : closeImage;
        }
    }

    public void Onclick_Info()
    {
        ButtonReset("Onclick_Info");

        if (InfoEvent != null)
        {
            infoBtn.image.sprite = InfoEvent() ? infoImage : backImage;
        }
    }
    /// <summary>
    /// Unlike the other handlers, background skips ButtonReset. Toggling it therefore leaves the
    /// other features and the model's scale and rotation as they were.
    /// </summary>
    public void Onclick_Background()
    {
        if (BackgroundEvent != null)
        {
            backgroundBtn.image.sprite = BackgroundEvent() ? openBackgroundImage : closeBackgroundImage;
        }
    }
    public void Onclick_Asssemble()
    {
        ButtonReset("Onclick_Asssemble");

        if (AssembleEvent != null)
        {
            assembleBtn.image.sprite = AssembleEvent() ? openAssembleImage : closeAssembleImage;
        }
    }
    public void Onclick_AnyCutting()
    {
        ButtonReset("Onclick_AnyCutting");

        if (AnyCuttingEvent != null)
        {
            anyCuttingBtn.image.sprite = AnyCuttingEvent() ? openAnyCuttingImage : closeAnyCuttingImage;
        }
    }
    public void Onclick_DropShadow()
    {
        ButtonReset("Onclick_DropShadow");

        if (DropShadowEvent != null)
        {
            dropShadowBtn.image.sprite = DropShadowEvent() ? openDropShadowImage : closeDropShadowImage;
        }
    }
    #endregion

    #region 按钮功能控制
    /// <summary>
    /// Switches off every feature other than the clicked one by calling that feature's click
    /// handler when its target flag is false. Those handlers run ButtonReset themselves, so the
    /// calls nest. It always ends by restoring the animation speed and resetting the model's scale
    /// and rotation. An unknown name skips the switch but still resets the model.
    /// </summary>
    public void ButtonReset(string ButtonName)
    {
        // Example of the nesting: clicking assembly while cutting is on (isAnyCutting false) calls
        // Onclick_AnyCutting. That call's own ButtonReset sees assembly's flag before
        // AssembleEvent has run, and then AnyCuttingEvent switches cutting off. The outer call
        // then goes on to the projection check. Because each nested reset also calls ModelReset,
        // one click can reset the model several times.
        switch (ButtonName)
        {
            // The play case leaves play itself alone and does not touch the Animator speed inside
            // the switch. The shared step after the switch sets the speed to 1.
            case "Onclick_Play":
                if (OpenEvent != null)
                {
                    if (!MainManager.Instance.myTarget.GetComponentInChildren<ObbetiaARTarget>().isOpen)
                    {
                        Onclick_Open();
                    }
                }
                if (InfoEvent != null)
                {
                    if (!MainManager.Instance.myTarget.GetComponentInChildren<ObbetiaARTarget>().isInfo)
                    {
                        Onclick_Info();
                    }
                }
                if (AssembleEvent != null)
                {
                    if (!MainManager.Instance.myTarget.GetComponentInChildren<ObbetiaARTarget>().isAssemble)
                    {
                        Onclick_Asssemble();
                    }
                }
                if (AnyCuttingEvent != null)
                {
                    if (!MainManager.Instance.myTarget.GetComponentInChildren<ObbetiaARTarget>().isAnyCutting)
                    {
                        Onclick_AnyCutting();
                    }
                }
                if (DropShadowEvent != null)
                {
                    if (!MainManager.Instance.myTarget.GetComponentInChildren<ObbetiaARTarget>().isDropShadow)
                    {
                        // When projection is on, its planes go back to the all-visible state with
                        // the Appear animation before the projection handler toggles it off.
                        DropShadowPlaneBtnReset();
                        Onclick_DropShadow();
                    }
                }
                break;
            case "Onclick_Open":
                if (PlayEvent != null)
                {
                    if (!MainManager.Instance.myTarget.GetComponentInChildren<ObbetiaARTarget>().isPlay)
                    {
                        Onclick_Play();
                    }
                    // Restores normal animation speed in case play had paused it, if an Animator
                    // exists under the target.
                    if (MainManager.Instance.myTarget.GetComponentInChildren<Animator>())
                    {
                        MainManager.Instance.myTarget.GetComponentInChildren<Animator>().speed = 1f;
                    }
                }
                if (AssembleEvent != null)
                {
                    if (!MainManager.Instance.myTarget.GetComponentInChildren<ObbetiaARTarget>().isAssemble)
                    {
                        Onclick_Asssemble();
                    }
                }
                if (AnyCuttingEvent != null)
                {
                    if (!MainManager.Instance.myTarget.GetComponentInChildren<ObbetiaARTarget>().isAnyCutting)
                    {
                        Onclick_AnyCutting();
                    }
                }
                if (DropShadowEvent != null)
                {
                    if (!MainManager.Instance.myTarget.GetComponentInChildren<ObbetiaARTarget>().isDropShadow)
                    {
                        DropShadowPlaneBtnReset();
                        Onclick_DropShadow();
                    }
                }
                break;
            case "Onclick_Info":
                if (PlayEvent != null)
                {
                    if (!MainManager.Instance.myTarget.GetComponentInChildren<ObbetiaARTarget>().isPlay)
                    {
                        Onclick_Play();
                    }
                    //检测动画组件是否挂载
                    if (MainManager.Instance.myTarget.GetComponentInChildren<Animator>())
                    {
                        MainManager.Instance.myTarget.GetComponentInChildren<Animator>().speed = 1f;
                    }
                }
                if (AssembleEvent != null)
                {
                    if (!MainManager.Instance.myTarget.GetComponentInChildren<ObbetiaARTarget>().isAssemble)
                    {
                        Onclick_Asssemble();
                    }
                }
                if (AnyCuttingEvent != null)
                {
                    if (!MainManager.Instance.myTarget.GetComponentInChildren<ObbetiaARTarget>().isAnyCutting)
                    {
                        Onclick_AnyCutting();
                    }
                }
                if (DropShadowEvent != null)
                {
                    if (!MainManager.Instance.myTarget.GetComponentInChildren<ObbetiaARTarget>().isDropShadow)
                    {
                        DropShadowPlaneBtnReset();
                        Onclick_DropShadow();
                    }
                }
                break;
            case "Onclick_Asssemble":
                if (PlayEvent != null)
                {
                    if (!MainManager.Instance.myTarget.GetComponentInChildren<ObbetiaARTarget>().isPlay)
                    {
                        Onclick_Play();
                        // Unlike the open and info cases, the assembly case sets the speed right
                        // after switching play off, without checking that an Animator exists. This
                        // path therefore expects one under the target.
                        MainManager.Instance.myTarget.GetComponentInChildren<Animator>().speed = 1f;
                    }
                }
                if (OpenEvent != null)
                {
                    if (!MainManager.Instance.myTarget.GetComponentInChildren<ObbetiaARTarget>().isOpen)
                    {
                        Onclick_Open();
                    }
                }
                if (InfoEvent != null)
                {
                    if (!MainManager.Instance.myTarget.GetComponentInChildren<ObbetiaARTarget>().isInfo)
                    {
                        Onclick_Info();
                    }
                }
                if (AnyCuttingEvent != null)
                {
                    if (!MainManager.Instance.myTarget.GetComponentInChildren<ObbetiaARTarget>().isAnyCutting)
                    {
                        Onclick_AnyCutting();
                    }
                }
                if (DropShadowEvent != null)
                {
                    if (!MainManager.Instance.myTarget.GetComponentInChildren<ObbetiaARTarget>().isDropShadow)
                    {
                        DropShadowPlaneBtnReset();
                        Onclick_DropShadow();
                    }
                }
                break;
            case "Onclick_AnyCutting":
                if (PlayEvent != null)
                {
                    if (!MainManager.Instance.myTarget.GetComponentInChildren<ObbetiaARTarget>().isPlay)
                    {
                        Onclick_Play();
                    }
                }
                if (OpenEvent != null)
                {
                    if (!MainManager.Instance.myTarget.GetComponentInChildren<ObbetiaARTarget>().isOpen)
                    {
                        Onclick_Open();
                    }
                }
                if (InfoEvent != null)
                {
                    if (!MainManager.Instance.myTarget.GetComponentInChildren<ObbetiaARTarget>().isInfo)
                    {
                        Onclick_Info();
                    }
                }
                if (AssembleEvent != null)
                {
                    if (!MainManager.Instance.myTarget.GetComponentInChildren<ObbetiaARTarget>().isAssemble)
                    {
                        Onclick_Asssemble();
                    }
                }
                if (DropShadowEvent != null)
                {
                    if (!MainManager.Instance.myTarget.GetComponentInChildren<ObbetiaARTarget>().isDropShadow)
                    {
                        DropShadowPlaneBtnReset();
                        Onclick_DropShadow();
                    }
                }
                break;
            // In its own case, projection first resets its planes when it is on. This drops the
            // three view selections before the other features are switched off and before
            // DropShadowEvent toggles projection.
            case "Onclick_DropShadow":
                if (DropShadowEvent != null)
                {
                    if (!MainManager.Instance.myTarget.GetComponentInChildren<ObbetiaARTarget>().isDropShadow)
                    {
                        DropShadowPlaneBtnReset();
                    }
                }
                if (PlayEvent != null)
                {
                    if (!MainManager.Instance.myTarget.GetComponentInChildren<ObbetiaARTarget>().isPlay)
                    {
                        Onclick_Play();
                    }
                }
                if (OpenEvent != null)
                {
                    if (!MainManager.Instance.myTarget.GetComponentInChildren<ObbetiaARTarget>().isOpen)
                    {
                        Onclick_Open();
                    }
                }
                if (InfoEvent != null)
                {
                    if (!MainManager.Instance.myTarget.GetComponentInChildren<ObbetiaARTarget>().isInfo)
                    {
                        Onclick_Info();
                    }
                }
                if (AssembleEvent != null)
                {
                    if (!MainManager.Instance.myTarget.GetComponentInChildren<ObbetiaARTarget>().isAssemble)
                    {
                        Onclick_Asssemble();
                    }
                }
                if (AnyCuttingEvent != null)
                {
                    if (!MainManager.Instance.myTarget.GetComponentInChildren<ObbetiaARTarget>().isAnyCutting)
                    {
                        Onclick_AnyCutting();
                    }
                }
                break;
        }
        // A speed of 0 left by pausing the principle animation would freeze the next feature's animation.
        if (PlayEvent != null && MainManager.Instance.myTarget.GetComponentInChildren<Animator>())
        {
            MainManager.Instance.myTarget.GetComponentInChildren<Animator>().speed = 1f;
        }
        // Here ModelReset is called on the ScaleAndRotate singleton, whereas DropShadowPrepare
        // calls it on the target's own component.
        UnitySingleton<ScaleAndRotate>.Instance.ModelReset();
    }
    #endregion

    #region 多任意面切割视图
    /// <summary>
    /// 任意面切割准备工作
    /// </summary>
    public void IncisionPrepare(bool bol)
    {
        // True swaps each model renderer to the replacement material at the same index, and false
        // restores the initial one. replaceMat and initialMat must have at least as many entries
        // as modelMR. Assigning Renderer.material gives each renderer its own material instance.
        if (bol)
        {
            for (int i = 0; i < MainManager.Instance.myTarget.GetComponent<MaterialReplace>().modelMR.Length; i++)
            {
                MainManager.Instance.myTarget.GetComponent<MaterialReplace>().modelMR[i].material = MainManager.Instance.myTarget.GetComponent<MaterialReplace>().replaceMat[i];
            }
        }
        else
        {
            for (int i = 0; i < MainManager.Instance.myTarget.GetComponent<MaterialReplace>().modelMR.Length; i++)
            {
                MainManager.Instance.myTarget.GetComponent<MaterialReplace>().modelMR[i].material = MainManager.Instance.myTarget.GetComponent<MaterialReplace>().initialMat[i];
            }
        }
        //激活平面后需将平面位置与旋转度复位
        anyCuttingPlane.SetActive(bol);
        // The fixed pose is written whether the plane is being shown or hidden, so the next show
        // starts from the same spot.
        anyCuttingPlane.transform.position = new Vector3(-0.01f, 0.62f, 0);
        anyCuttingPlane.transform.rotation = Quaternion.Euler(Vector3.zero);
    }

    /// <summary>
    /// The scale resets to one for any name, including a name that matches no case, which leaves
    /// the rotation unchanged. Rotations are set in world space through transform.rotation,
    /// replacing whatever rotation the user had applied.
    /// </summary>
    public void AnyCuttingModelRotateView(string viewName)
    {
        MainManager.Instance.myTarget.transform.localScale = Vector3.one;
        switch (viewName)
        {
            case "正视":
                MainManager.Instance.myTarget.transform.rotation = Quaternion.Euler(new Vector3(-34, 0, 0));
                break;
            case "左视":
                MainManager.Instance.myTarget.transform.rotation = Quaternion.Euler(new Vector3(16, 129, -19));
                break;
            case "俯视":
                MainManager.Instance.myTarget.transform.rotation = Quaternion.Euler(new Vector3(-67, 0, 0));
                break;
            case "后视":
                MainManager.Instance.myTarget.transform.rotation = Quaternion.Euler(new Vector3(34, 180, 0));
                break;
            case "右视":
                MainManager.Instance.myTarget.transform.rotation = Quaternion.Euler(new Vector3(-14, -52, 17));
                break;
            case "仰视":
                MainManager.Instance.myTarget.transform.rotation = Quaternion.Euler(new Vector3(56, 0, 0));
                break;
        }
    }

    /// <summary>
    /// Turns off every view-button highlight frame. AnyCuttingButtonCatapult also calls this when
    /// the panel closes.
    /// </summary>
    public void ViewButtonImageFrame()
    {
        foreach (GameObject frame in viewButImageFrame)
        {
            frame.SetActive(false);
        }
    }

    /// <summary>
    /// The order depends on the direction. When opening, the view buttons are activated before the
    /// Animator bool is set. When closing, the bool is set first, then the view buttons are hidden
    /// and their frames cleared.
    /// </summary>
    public void AnyCuttingButtonCatapult()
    {
        isAnyCuttingCatapule = !isAnyCuttingCatapule;
        if (isAnyCuttingCatapule)
        {
            foreach (GameObject frame in viewButImageFrame)
            {
                frame.transform.parent.gameObject.SetActive(isAnyCuttingCatapule);
            }
            viewButImageFrame[0].transform.parent.parent.GetComponent<Animator>().SetBool("isOffset", isAnyCuttingCatapule);
        }
        else
        {
            viewButImageFrame[0].transform.parent.parent.GetComponent<Animator>().SetBool("isOffset", isAnyCuttingCatapule);
            foreach (GameObject frame in viewButImageFrame)
            {
                frame.transform.parent.gameObject.SetActive(isAnyCuttingCatapule);
            }
            ViewButtonImageFrame();
        }

    }
    #endregion

    #region 投影视图
    /// <summary>
    /// Shows or hides every projection plane of the target together with its child named "MaskUI",
    /// which each plane must have.
    /// </summary>
    public void DropShadowPlaneSet(bool bol)
    {
        foreach (GameObject plane in MainManager.Instance.myTarget.GetComponentInChildren<ObbetiaARTarget>().dropShadowPlane)
        {
            plane.SetActive(bol);
            plane.transform.Find("MaskUI").gameObject.SetActive(bol);
        }
    }

    #region
    /// <summary>
    /// Each view handler toggles its own flag, then clears all highlights, the wireframe materials
    /// and the other two flags before DropShadowPlaneBtnOnClick applies the choice. Clicking the
    /// main view twice: the first click sets the flag and shows plane 0 alone, and the second
    /// clears the flag and the reset path brings every plane back.
    /// </summary>
    public void DropShadowPlaneMainView()
    {
        isDropShadowPlaneMainView = !isDropShadowPlaneMainView;
        DropShadowViewBtnImageClose();
        DSWMMatReset();
        isDropShadowPlaneLateralView = false;
        isDropShadowPlaneVerticaView = false;

        DropShadowPlaneBtnOnClick(0, "MainView", isDropShadowPlaneMainView);
    }
    public void DropShadowPlaneLateralView()
    {
        isDropShadowPlaneLateralView = !isDropShadowPlaneLateralView;
        DropShadowViewBtnImageClose();
        DSWMMatReset();
        isDropShadowPlaneMainView = false;
        isDropShadowPlaneVerticaView = false;

        DropShadowPlaneBtnOnClick(1, "LateralView", isDropShadowPlaneLateralView);
    }
    public void DropShadowPlaneVerticaView()
    {
        isDropShadowPlaneVerticaView = !isDropShadowPlaneVerticaView;
        DropShadowViewBtnImageClose();
        DSWMMatReset();
        isDropShadowPlaneMainView = false;
        isDropShadowPlaneLateralView = false;

        DropShadowPlaneBtnOnClick(2, "VerticaView", isDropShadowPlaneVerticaView);
    }
    public void DropShadowPlaneBtnOnClick(int num,string dropShadowPlaneName,bool isDropShadowPlane)
    {
        // Only the clicked button's highlight can end up on, because the view handler cleared all
        // of them just before.
        DropShadowChoiceBtn[num].transform.Find("Image").gameObject.SetActive(isDropShadowPlane);

        if (isDropShadowPlane)
        {
            // All planes and masks are hidden first, then only plane num is turned back on, so its
            // MaskUI stays hidden. The state name passed in must exist on dropShadowModelAni, and
            // the voice plays only when the target has a clip set.
            DropShadowPlaneSet(!isDropShadowPlane);

            MainManager.Instance.myTarget.GetComponentInChildren<ObbetiaARTarget>().dropShadowPlane[num].SetActive(isDropShadowPlane);

            MainManager.Instance.myTarget.GetComponentInChildren<ObbetiaARTarget>().dropShadowModelAni.Play(dropShadowPlaneName);

            if (MainManager.Instance.myTarget.GetComponentInChildren<ObbetiaARTarget>().dropShadowPlaneBtnAudio != null)
            {
                VoiceManager.Instance.PlayVoice(MainManager.Instance.myTarget.GetComponentInChildren<ObbetiaARTarget>().dropShadowPlaneBtnAudio);
            }
        }
        else
        {
            // Deselecting the current view goes through the full reset rather than just hiding the
            // plane.
            DropShadowPlaneBtnReset();
        }
    }
    #endregion

    #region
    /// <summary>
    /// Returns projection to its overview state: no view selected, every plane and mask visible,
    /// the Appear animation playing and the voice stopped. The highlight images are not touched
    /// here.
    /// </summary>
    public void DropShadowPlaneBtnReset()
    {
        isDropShadowPlaneMainView = false;
        isDropShadowPlaneLateralView = false;
        isDropShadowPlaneVerticaView = false;
        DropShadowPlaneSet(true);
        MainManager.Instance.myTarget.GetComponentInChildren<ObbetiaARTarget>().dropShadowModelAni.Play("Appear");
        VoiceManager.Instance.PauseStopVoice();
    }
    /// <summary>
    /// Each projection plane must carry a DropShadow component for this loop.
    /// </summary>
    public void DSWMMatReset()
    {
        foreach (GameObject plane in MainManager.Instance.myTarget.GetComponentInChildren<ObbetiaARTarget>().dropShadowPlane)
        {
            plane.GetComponent<DropShadow>().DSWireframeModelMatReset();
        }
    }
    public void DropShadowViewBtnImageClose()
    {
        for (int i = 0; i < DropShadowChoiceBtn.Length; i++)
        {
            DropShadowChoiceBtn[i].transform.Find("Image").gameObject.SetActive(false);
        }
    }
    #endregion
    #region

    /// <summary>
    /// Resets the model through the ScaleAndRotate component on the target itself.
    /// </summary>
    public void DropShadowPrepare(bool bol)
    {
        MainManager.Instance.myTarget.GetComponent<ScaleAndRotate>().ModelReset();
    }
    /// <summary>
    /// The plane loop uses the count of choice buttons, so dropShadowPlane needs at least that many
    /// entries. On closing, the method also resets the wireframe materials, plays Appear and clears
    /// the highlights.
    /// </summary>
    public void DropShadowButtonCatapult()
    {
        isDropShadowCatapule = !isDropShadowCatapule;
        dropShadowBtn.GetComponent<Animator>().SetBool("isOffset", isDropShadowCatapule);

        DropShadowPlaneSet(isDropShadowCatapule);

        for (int i = 0; i < DropShadowChoiceBtn.Length; i++)
        {
            MainManager.Instance.myTarget.GetComponentInChildren<ObbetiaARTarget>().dropShadowPlane[i].SetActive(isDropShadowCatapule);
        }

        DropShadowPrepare(!isDropShadowCatapule);

        if (!isDropShadowCatapule)
        {
            DSWMMatReset();
            MainManager.Instance.myTarget.GetComponentInChildren<ObbetiaARTarget>().dropShadowModelAni.Play("Appear");
            DropShadowViewBtnImageClose();
        }
    }
    #endregion

    #region ui文字
    //书名、识别图片编号
    public void BookNameImageSerialNumber()
    {
        // MainManager.Instance.curBookInfo must already be set when this runs.
        bookImageSerialNumberText.text = MainManager.Instance.curBookInfo.bookName;
    }
    public void FunctionNameDefinition(string str)
    {
        functionNameDefinitionText.text = str;
    }
    #endregion
    #endregion
}
