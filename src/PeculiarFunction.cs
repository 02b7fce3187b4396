using UnityEngine;
using UnityEngine.UI;

/// <summary>
///特殊书籍位置      
/// </summary>
public class PeculiarFunction : MonoBehaviour
{
	/// <summary>
	/// Canvas
	/// </summary>
	public GameObject peculiarCanvas;

    [System.Serializable]
    public class AnimationButton
    {
        public Button hotpoint;                                                 //热点
        public AudioClip voice;                                                 //音效
        [Tooltip("按钮功能名称")]
        public string buttonFunctionName;                                         //按钮功能名称
        public Vector3 specifiesRotation;                                  //指定模型旋转值
        [Tooltip("动画步骤音效")]
        public AudioClip[] aniStepVoice;                                          //动画步骤音效
    }

    public AnimationButton[] animationButton;                               //动画按钮

    /// <summary>
    /// 动画播放编号
    /// </summary>
    private int num;					

	/// <summary>
	/// Start is called on the frame when a script is enabled just before
	/// any of the Update methods is called the first time.
	/// </summary>
	void Start()
    {
        if (animationButton.Length == 0)
        {
            return;
        }
        foreach (AnimationButton item in animationButton)
		{
            // A C# foreach gives each iteration its own item, so every listener passes its own
            // button.
            item.hotpoint.onClick.AddListener(() => AnimationButtonOnClick(item.hotpoint));
		}
    }

	/// <summary>
	/// OnEnable is called when the object becomes enabled and active.
	/// </summary>
	void OnEnable()
    {
        if (peculiarCanvas != null)
        {
            // Detaching to the scene root stops the canvas following this object. Because it is no
            // longer a child, OnDisable destroys it explicitly. A destroyed canvas compares equal
            // to null, so re-enabling skips it.
            peculiarCanvas.transform.parent = null;
        }
	}

	/// <summary>
	/// This function is called when the behaviour becomes disabled or inactive.
	/// </summary>
	void OnDisable()
    {
        if (peculiarCanvas != null)
        {
            Destroy(peculiarCanvas);
        }
	}

    /// <param name="btn">经过判断选择播放的动画</param>
    void AnimationButtonOnClick(Button btn)
    {
        // FindBtnNum returns ushort.MaxValue (65535) for an unregistered button, so the indexing
        // below would throw.
        num = FindBtnNum(btn);
        UnitySingleton<ARPage>.Instance.FunctionNameDefinition(animationButton[num].buttonFunctionName);

        UnitySingleton<ScaleAndRotate>.Instance.ModelReset();
        transform.parent.localRotation = Quaternion.Euler(animationButton[num].specifiesRotation);

        // The Animator state name must match the hotpoint GameObject's name.
        GetComponent<Animator>().Play(animationButton[num].hotpoint.transform.name);
        if (animationButton[num].voice != null)
        {
            UnitySingleton<VoiceManager>.Instance.PlayVoice(animationButton[num].voice);
        }
    }

    /// <param name="str">方法参数</param>
    void DisplayDigitsNumberEvent(string str)
    {
        UnitySingleton<JSQScript>.Instance.isRandom = false;
        UnitySingleton<JSQScript>.Instance.DisplayDigitsNumber(str);
    }

	/// <param name="str">是否可被计数器测量</param>
	public void AmmeterMeasurement(string str)
	{
		// bool.Parse accepts "true" or "false" in any case, and anything else throws
		// FormatException.
		UnitySingleton<JSQScript>.Instance.isRandom = bool.Parse(str);
	}

    /// <param name="str">方法参数</param>
    void AmmeterPlayBtnAideo(string str)
    {
        // str is parsed as an index into the step voices of the button clicked last (num). A
        // non-number throws FormatException.
        UnitySingleton<VoiceManager>.Instance.PlayAudio(animationButton[num].aniStepVoice[int.Parse(str)]);
    }

    /// <param name="Btn">需要进行判断的按钮</param>
    private int FindBtnNum(Button Btn)
	{
		for (int i = 0; i < animationButton.Length; i++)
		{
			if (animationButton[i].hotpoint == Btn)
				return i;
		}
		Debug.LogError("执行到这里表示找不到按钮,点击的按钮并没有关联到Inspector面板");
		return ushort.MaxValue;
	}
}
