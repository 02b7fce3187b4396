/*
 * Drives one AR target's model. Start reads the Inspector flags and wires the hotpoint and
 * principle-animation buttons. While the target is enabled, its toggle handlers are registered as
 * the shared ARPage callbacks, and they are cleared again on disable. Each toggle handler flips
 * its own bool flag and returns the new value. The handlers play Animator states by name, route
 * audio through VoiceManager, and show ARPage panels and title text. A hotpoint click does one of
 * three things: opens a detail object, plays an animation named after the hotpoint, or spawns the
 * detail in a secondary interface and leaves the target.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using RenderHeads.Media.AVProVideo.Demos;
using Vuforia;

public class ObbetiaARTarget : MonoBehaviour
{
    [Tooltip("是否默认打开背景")]
    public bool isBackground = true;
    [Tooltip("是否显示背景")]
    public bool backgroundBtn;
    [Tooltip("是否显示原理动画按钮")]
    public bool playBtn;
    [Tooltip("是否有多个原理动画")]
    public bool isMultiplePrincipleAnimation;
    [Tooltip("是否显示拆解、合并按钮")]
    public bool openBtn;
    [Tooltip("是否显示热点信息总按钮")]
    public bool infoBtn;
    [Tooltip("勾选拆解动画后,是否默认显示全部局部热点按钮")]
    public bool isHotpointDisplay;
    [Tooltip("隐藏拆解动画按钮,勾选信息按钮显示后，是否显示信息按钮")]
    public bool isOpenInfoBtn;
    [Tooltip("是否开启二级界面(显示细节零件)")]
    public bool openTheSecondaryInterface;
    [Tooltip("是否显示装配按钮")]
    public bool assembleBtn;
    [Tooltip("是否显示任意切割按钮")]
    public bool anyCuttingBtn;
    [Tooltip("是否显示投影按钮")]
    public bool dropShadowBtn;   
    [Tooltip("是否显示视频按钮")]
    public bool playVideoBtn;

    /// <summary>
    /// When dropShadowBtn is set, Start fills this array in the order MainView, LateralView,
    /// VerticaView.
    /// </summary>
    [HideInInspector]
    [Tooltip("勾选投影按钮,需要拖拽的模型投影面正、侧、俯")]
    public GameObject[] dropShadowPlane;
    [HideInInspector]
    [Tooltip("勾选投影按钮,需要拖拽的投影模型Animator")]
    public Animator dropShadowModelAni;
    /// <summary>
    /// If this object has its own Animator, Start replaces any value set here with that Animator.
    /// </summary>
    [HideInInspector]
    [Tooltip("主模型动画组件(原理、爆炸等)")]
    public Animator myAnimator;

    [Tooltip("入场默认音效")]
    public AudioClip initialAudio;
    [Tooltip("原理动画播放音效")]
    public AudioClip mainAudio;
    [Tooltip("任意切割播放音效")]
    public AudioClip anyCuttingAudio;
    [Tooltip("装配步骤播放音效")]
    public AudioClip assembleAudio;   
    [Tooltip("投影功能播放音效")]
    public AudioClip dropShadowAudio;  
    [Tooltip("投影面选择按钮播放音效")]
    public AudioClip dropShadowPlaneBtnAudio;
       
    [Tooltip("装配步骤动画总数")]
    public int assembleMaxNum;
    [Tooltip("在线播放视频URL")]
    public string playVideoURL;

    [Tooltip("爆炸细节热点及零部件")]
    public SubPart[] subpart;
    [Tooltip("多原理动画按钮")]
    public MultiplePrincipleAnimation[] multiplePrincipleAnimation;

    

    /// <summary>
    /// Toggle flags: while a flag is true, the next call of its handler takes the start/show
    /// branch, and the handler then flips it.
    /// </summary>
    [HideInInspector]
    public bool isPlay = true;
    [HideInInspector]
    public bool isOpen = true;
    [HideInInspector]
    public bool isInfo = true;
    [HideInInspector]
    public bool isAssemble = true;
    [HideInInspector]
    public bool isAnyCutting = true;
    [HideInInspector]
    public bool isDropShadow =true;
    [HideInInspector]
    public bool isPlayVideo = true;

    /// <summary>
    /// A hotpoint with a null subObj does not open a detail. Clicking it plays the Animator state
    /// named after the hotpoint's GameObject.
    /// </summary>
    [Serializable]
    public class SubPart

    {
        public Button hotpoint;                    //热点按钮
        public GameObject subObj;                  //细节对象     
        public AudioClip voice;                    //语音
    }
    /// <summary>
    /// The state that is played comes from principleBtn's GameObject name. buttonFunctionName is
    /// only the title text shown on ARPage.
    /// </summary>
    [Serializable]
    public class MultiplePrincipleAnimation
    {
        [HideInInspector]
        public Button principleBtn;                //按钮
        public Sprite principleBtnImage;           //图片
        public string buttonFunctionName;          //动画名称
        public AudioClip voice;                    //语音
    }

    void Start()
    {
        if (GetComponent<Animator>() != null)
        {
            myAnimator = this.GetComponent<Animator>();
        }
        if (dropShadowBtn)
        {
            // With dropShadowBtn set, children named Model, MainView, LateralView and VerticaView
            // must exist, because Find returns null otherwise.
            dropShadowModelAni = this.transform.Find("Model").GetComponent<Animator>();       
            dropShadowPlane = new GameObject[3];
            dropShadowPlane[0] = this.transform.Find("MainView").gameObject;
            dropShadowPlane[1] = this.transform.Find("LateralView").gameObject;
            dropShadowPlane[2] = this.transform.Find("VerticaView").gameObject;
        }
        // Copies the secondary-interface choice to MainManager so other code can read it for this
        // target.
        UnitySingleton<MainManager>.Instance.myOpenTheSecondaryInterface = openTheSecondaryInterface;
        UnitySingleton<ARPage>.Instance.BookNameImageSerialNumber();
        UnitySingleton<VoiceManager>.Instance.PlayAudio(initialAudio);


        if (subpart.Length != 0)
        { 
                foreach (var item in subpart)
                {
                    // C# foreach gives each iteration its own item, so every listener reports its
                    // own hotpoint.
                    item.hotpoint.onClick.AddListener(() =>
                    {
                        SelectHotPoint(item.hotpoint);
                    });

                    // Hotpoints are visible from the start only when none of infoBtn,
                    // isOpenInfoBtn or isHotpointDisplay is set. Otherwise they stay hidden until
                    // HideShowHotpoint shows them.
                    if (!infoBtn && !isOpenInfoBtn && !isHotpointDisplay)
                    {
                        item.hotpoint.gameObject.SetActive(true);
                    }
                    else
                    {
                        item.hotpoint.gameObject.SetActive(false);
                    }
                }
        }


        // principleBtn is hidden from the Inspector, so every entry needs a button assigned before
        // Start runs.
        if (multiplePrincipleAnimation.Length != 0)
        {
            foreach (var item in multiplePrincipleAnimation)
            {
                item.principleBtn.onClick.AddListener(() => 
                {
                    MultiplePrincipleAnimationBtnClickEvent(item.principleBtn);
                });
            }
        }
    }

    void OnEnable()
    {
        // Plain assignment replaces any earlier handler, so ARPage's buttons act only on the most
        // recently enabled target. OnDisable clears all of them.
        UnitySingleton<ARPage>.Instance.PlayEvent = PlayAnimationClickEvent;
        UnitySingleton<ARPage>.Instance.OpenEvent = OpenAnimationClickEvent;
        UnitySingleton<ARPage>.Instance.InfoEvent = HideShowHotpoint;
        UnitySingleton<ARPage>.Instance.BackgroundEvent = BackgroundClickEvent;
        UnitySingleton<ARPage>.Instance.AssembleEvent = AssembleClickEvent;
        UnitySingleton<ARPage>.Instance.AnyCuttingEvent = AnyCuttingClickEvent;
        UnitySingleton<ARPage>.Instance.DropShadowEvent = DropShadowClickEvent;
        // playVideoClickEvent is a toggle, so calling it here and again in OnDisable pairs up.
        // Enabling sets the URL and shows the panel (flag goes false). Disabling rewinds and hides
        // it (flag goes true).
        if (playVideoBtn)
        {
            playVideoClickEvent();
        }        
        UnitySingleton<RotateControl>.Instance.canRotate = true;
        UnitySingleton<ARPage>.Instance.hasOpenInfoBtn = isOpenInfoBtn;
    }

    void OnDisable()
    {
        UnitySingleton<ARPage>.Instance.PlayEvent = null;
        UnitySingleton<ARPage>.Instance.OpenEvent = null;
        UnitySingleton<ARPage>.Instance.InfoEvent = null;
        UnitySingleton<ARPage>.Instance.BackgroundEvent = null;
        UnitySingleton<ARPage>.Instance.AssembleEvent = null;
        UnitySingleton<ARPage>.Instance.AnyCuttingEvent = null;
        UnitySingleton<ARPage>.Instance.DropShadowEvent = null;
        if (playVideoBtn)
        {
            playVideoClickEvent();
        }
        UnitySingleton<RotateControl>.Instance.canRotate = false;
    }

    /// <summary>
    /// In single mode, the first call plays "play" with mainAudio and the next call freezes the
    /// Animator at speed 0. In multiple mode, the first call shows the picker panel and the next
    /// call plays "Appear" and hides it.
    /// </summary>
    bool PlayAnimationClickEvent()
    {
        if (isPlay)
        {
            myAnimator.speed = 1f;
            if (!isMultiplePrincipleAnimation)
            {
                myAnimator.Play("play");
                UnitySingleton<VoiceManager>.Instance.PlayAudio(mainAudio);
                UnitySingleton<ARPage>.Instance.FunctionNameDefinition("动画原理");
            }
            else
            {
                // isPlay is true in this branch, so this shows the picker panel.
                UnitySingleton<ARPage>.Instance.multiplePrincipleAnimationParent.gameObject.SetActive(isPlay);
            }
        }
        else
        {
            UnitySingleton<VoiceManager>.Instance.PauseVoice();
            // A blank title clears the function name shown on ARPage.
            UnitySingleton<ARPage>.Instance.FunctionNameDefinition(" ");
            if (!isMultiplePrincipleAnimation)
            {
                myAnimator.speed = 0f;
            }
            else
            {
                myAnimator.Play("Appear");
                UnitySingleton<ARPage>.Instance.multiplePrincipleAnimationParent.gameObject.SetActive(isPlay);
            }
        }
        // Example: isPlay starts true, so the first call plays the animation and returns false.
        isPlay = !isPlay;
        return isPlay;
    }
    /// <summary>
    /// The Animator state comes from the button's GameObject name, while the title comes from
    /// buttonFunctionName.
    /// </summary>
    public void MultiplePrincipleAnimationBtnClickEvent(Button mpaBtn)
    {
        int num = FindMultiplePrincipleAnimationBtnNum(mpaBtn);
        myAnimator.Play(multiplePrincipleAnimation[num].principleBtn.name);
        UnitySingleton<VoiceManager>.Instance.PlayAudio(multiplePrincipleAnimation[num].voice);
        UnitySingleton<ARPage>.Instance.FunctionNameDefinition(multiplePrincipleAnimation[num].buttonFunctionName);
    }
    /// <summary>
    /// The first call plays "open" and shows the info button when infoBtn is set. The second call
    /// plays "close", hides every hotpoint and resets the info button's sprite.
    /// </summary>
    bool OpenAnimationClickEvent()
    {
        if (isOpen)
        {
            UnitySingleton<ARPage>.Instance.FunctionNameDefinition("爆炸图");
            UnitySingleton<VoiceManager>.Instance.PauseStopVoice();
            myAnimator.Play("open");
            if (infoBtn)
            {
                UnitySingleton<ARPage>.Instance.infoBtn.gameObject.SetActive(isOpen);
            }
            if (isHotpointDisplay)
            {
                // Forcing isInfo to true makes HideShowHotpoint show every hotpoint, after which
                // isInfo ends false. The next info click therefore hides them.
                isInfo = true;
                HideShowHotpoint();
            }
        }
        else
        {
            UnitySingleton<ARPage>.Instance.FunctionNameDefinition(" ");
            myAnimator.Play("close");
            if (infoBtn)
            {
                UnitySingleton<ARPage>.Instance.infoBtn.gameObject.SetActive(isOpen);
            }
            // Setting isInfo to false makes HideShowHotpoint hide every hotpoint and leave isInfo
            // true, ready for the next opening.
            isInfo = false;
            HideShowHotpoint();
            UnitySingleton<ARPage>.Instance.infoBtn.image.sprite = UnitySingleton<ARPage>.Instance.infoImage;
        }
        isOpen = !isOpen;
        return isOpen;
    }

    /// <summary>
    /// Sets each hotpoint's visibility to isInfo and then flips isInfo. Without the secondary
    /// interface, it also closes every detail object, resets each hotpoint sprite and stops the
    /// voice. When openBtn is off, the model first returns to "Appear".
    /// </summary>
    bool HideShowHotpoint()
    {
        if (!openBtn)
        {
            if (myAnimator)
            { 
            myAnimator.Play("Appear");
            }
        }
        foreach (var item in subpart)
        {
            item.hotpoint.gameObject.SetActive(isInfo);
            if (!openTheSecondaryInterface)
            {
                if(item.subObj!=null)
                {
                    item.subObj.SetActive(false);
                }                
                item.hotpoint.GetComponent<Image>().sprite = UnitySingleton<ARPage>.Instance.closeHotPointImage;
                UnitySingleton<VoiceManager>.Instance.PauseStopVoice();
            }
        }
        isInfo = !isInfo;
        return isInfo;
    }

    public void SelectHotPoint(Button sender)
    {
        // There are three paths: the secondary interface, a hotpoint with a detail object, or a
        // hotpoint without one.
        int num = FindBtnNum(sender);
        if (openTheSecondaryInterface)
        {
            // Spawns a copy of the detail under the AR canvas, keeps it on MainManager, plays its
            // voice, and then leaves the AR view.
            UnitySingleton<MainManager>.Instance.subPart = Instantiate(subpart[num].subObj, UnitySingleton<ARManager>.Instance.canvasNode);
            UnitySingleton<VoiceManager>.Instance.PauseStopVoice();
            if (subpart[num].voice != null)
            {
                UnitySingleton<VoiceManager>.Instance.PlayVoice(subpart[num].voice);
            }
            ExitTarget();
            return;
        }
        else if (subpart[num].subObj != null)
        {
            // Only one detail stays open: the others are closed first, then the clicked one
            // toggles. Hotpoints without a detail object are skipped.
            for (int i = 0; i < subpart.Length; i++)
            {
                if (subpart[i].subObj != null && subpart[i].subObj.activeSelf && i != num)
                {
                    subpart[i].subObj.SetActive(false);
                    subpart[i].hotpoint.GetComponent<Image>().sprite = UnitySingleton<ARPage>.Instance.closeHotPointImage;
                }
            }
            // Clicking the open detail again closes it. Otherwise it opens, and its voice, if any,
            // replaces the current one.
            if (subpart[num].subObj.activeSelf)
            {
                subpart[num].subObj.SetActive(false);
                subpart[num].hotpoint.GetComponent<Image>().sprite = UnitySingleton<ARPage>.Instance.closeHotPointImage;
                UnitySingleton<VoiceManager>.Instance.PauseStopVoice();
            }
            else
            {
                subpart[num].subObj.SetActive(true);
                subpart[num].hotpoint.GetComponent<Image>().sprite = UnitySingleton<ARPage>.Instance.openHotPointImage;
                UnitySingleton<VoiceManager>.Instance.PauseStopVoice();
                if (subpart[num].voice != null)
                {
                    UnitySingleton<VoiceManager>.Instance.PlayVoice(subpart[num].voice);
                }
            }
        }
        else
        {
            // With the info button in use, only the clicked hotpoint shows the open sprite.
            if (infoBtn)
            {
                for (int i = 0; i < subpart.Length; i++)
                {
                    if (i != num)
                    {
                        subpart[i].hotpoint.GetComponent<Image>().sprite = UnitySingleton<ARPage>.Instance.closeHotPointImage;
                    }
                }
                subpart[num].hotpoint.GetComponent<Image>().sprite = UnitySingleton<ARPage>.Instance.openHotPointImage;
            }
            // Hotpoints without a detail object play an Animator state named after the hotpoint's
            // GameObject, at normal speed even if the principle animation was paused.
            myAnimator.speed = 1f;
            myAnimator.Play(subpart[num].hotpoint.gameObject.name);
            UnitySingleton<VoiceManager>.Instance.PauseStopVoice();
            if (subpart[num].voice != null)
            {
                UnitySingleton<VoiceManager>.Instance.PlayVoice(subpart[num].voice);
            }
        }       
    }

    /// <summary>
    /// The flag flips before it is applied, so with the default of true the first call hides the
    /// camera's BackgroundCanvas and returns false.
    /// </summary>
    public bool BackgroundClickEvent()
    {
        isBackground = !isBackground;
        Camera.main.gameObject.transform.Find("BackgroundCanvas").gameObject.SetActive(isBackground);
        return isBackground;
    }

    /// <summary>
    /// Every call resets the model to "Appear". The assembly panel's visibility follows the flag
    /// before it flips: shown with audio on the first call, hidden with audio stopped on the next.
    /// </summary>
    public bool AssembleClickEvent()
    {
        if (myAnimator != null)
        {
            myAnimator.Play("Appear");
        }
        if (isAssemble)
        {
            UnitySingleton<VoiceManager>.Instance.PlayAudio(assembleAudio);
        }
        else
        {
            UnitySingleton<VoiceManager>.Instance.PauseStopVoice();
        }
        UnitySingleton<ARPage>.Instance.AssembleParent.SetActive(isAssemble);
        isAssemble = !isAssemble;
        return isAssemble;
    }
    /// <summary>
    /// Each call resets the model to "Appear" and sets a title and audio. The cutting panel and
    /// IncisionPrepare both receive the flag value from before the flip.
    /// </summary>
    public bool AnyCuttingClickEvent()
    {
        if (myAnimator != null)
        {
            myAnimator.Play("Appear");
        }
        if (isAnyCutting)
        {
            UnitySingleton<ARPage>.Instance.FunctionNameDefinition("任意剖面展示");
            UnitySingleton<VoiceManager>.Instance.PauseStopVoice();
            UnitySingleton<VoiceManager>.Instance.PlayAudio(anyCuttingAudio);
        }
        else
        {
            UnitySingleton<ARPage>.Instance.FunctionNameDefinition(" ");
            UnitySingleton<VoiceManager>.Instance.PauseStopVoice();
        }

        // If ARPage reports its cutting button group as popped out, it is toggled back before the
        // panel changes.
        if (UnitySingleton<ARPage>.Instance.isAnyCuttingCatapule)
        {
            UnitySingleton<ARPage>.Instance.AnyCuttingButtonCatapult();
        }
        UnitySingleton<ARPage>.Instance.anyCuttingParent.SetActive(isAnyCutting);
        UnitySingleton<ARPage>.Instance.IncisionPrepare(isAnyCutting);
        isAnyCutting = !isAnyCutting;
        return isAnyCutting;
    }

    public bool DropShadowClickEvent()
    {
        // ARPage's drop-shadow button group toggles on every call. Only the title and audio depend
        // on the flag.
        UnitySingleton<ARPage>.Instance.DropShadowButtonCatapult();
        if (isDropShadow)
        {
            UnitySingleton<ARPage>.Instance.FunctionNameDefinition("模型投影");
            UnitySingleton<VoiceManager>.Instance.PlayAudio(dropShadowAudio);
        }
        else
        {
            UnitySingleton<ARPage>.Instance.FunctionNameDefinition(" ");
            UnitySingleton<VoiceManager>.Instance.PauseStopVoice();
        }
        isDropShadow = !isDropShadow;
        return isDropShadow;
    }

    /// <summary>
    /// On show, the VCR component is given playVideoURL through _folder before the panel is
    /// activated. On hide, the VCR rewinds before the panel is deactivated.
    /// </summary>
    public bool playVideoClickEvent()
    {
        if (isPlayVideo)
        {
            UnitySingleton<ARPage>.Instance.playVideoParent.GetComponent<VCR>()._folder = playVideoURL;
        }
        else
        {
            UnitySingleton<ARPage>.Instance.playVideoParent.GetComponent<VCR>().OnRewindButton();
        }           
        UnitySingleton<ARPage>.Instance.playVideoParent.SetActive(isPlayVideo);
        isPlayVideo = !isPlayVideo;
        return isPlayVideo;
    }

    /// <summary>
    /// Hides this target and the AR page and shows the sub page that holds the spawned detail.
    /// </summary>
    void ExitTarget()
    {
        UnitySingleton<MainManager>.Instance.myTarget.SetActive(false);
        UnitySingleton<ARManager>.Instance.myARPage.SetActive(false);
        UnitySingleton<ARManager>.Instance.subPage.SetActive(true);
    }

    /// <summary>
    /// Linear search by reference over subpart. An unregistered button logs an error and returns
    /// 65535, which is outside any subpart array shown here, so the indexing in SelectHotPoint
    /// throws.
    /// </summary>
    int FindBtnNum(Button Btn)
    {
        for (int i = 0; i < subpart.Length; i++)
        {
            if (subpart[i].hotpoint == Btn)
            {
                return i;
            }
        }
        Debug.LogError("执行到这里表示找不到按钮,点击的按钮并没有关联到Inspector面板");
        return 65535;
    }
    /// <summary>
    /// Same search over multiplePrincipleAnimation. When nothing matches, it returns 65536.
    /// </summary>
    int FindMultiplePrincipleAnimationBtnNum(Button btn)
    {
        for (int i = 0; i < multiplePrincipleAnimation.Length; i++)
        {
            if (multiplePrincipleAnimation[i].principleBtn == btn)
            {
                return i;
            }
        }
        Debug.LogError("执行到这里表示找不到按钮,点击的按钮并没有关联到Inspector面板");
        return 65536;
    }
}
