/*
 * Shows and hides annotation panels tied to hotpoint buttons. Start links each button's click to
 * SelectHotPoint, which finds the matching entry and flips its intro panel. The voice clip plays
 * only when a panel opens. Each entry's isOn records whether its panel is shown, and isDefaultOn
 * opens every panel on first load. HideShowHotpoint hides or shows all buttons together.
 */
using UnityEngine;
using UnityEngine.UI;

public class ObbetiaARSubPart : MonoBehaviour
{
    [System.Serializable]
    public class SubPart
    {
        public Button hotpoint;
        public GameObject intro;
        public AudioClip voice;
        [HideInInspector]
        public bool isOn;
    }

    /// <summary>
    /// 用于第一次加载时主动显示的批注
    /// </summary>
    [Tooltip("第一次打开时是否默认显示全部注释，再点击关闭")]
    public bool isDefaultOn;
    public SubPart[] subpart;
    private bool isHotpointDisplay = true;

    void Start()
    {
        if (subpart.Length != 0)
            foreach (SubPart item in subpart)
            {
                // The lambda captures this iteration's item, so each listener passes its own
                // button.
                item.hotpoint.onClick.AddListener(delegate { SelectHotPoint(item.hotpoint); });
                if (isDefaultOn)
                    item.isOn = true;
                // Makes each panel match isOn from the start, so the first click closes a panel
                // that was opened by default.
                item.intro.SetActive(item.isOn);
            }
    }
    public void HideShowHotpoint()
    {
        foreach (SubPart item in subpart)
            item.hotpoint.gameObject.SetActive(!isHotpointDisplay);
        // The flag flips after the loop, so every button gets the same value.
        isHotpointDisplay = !isHotpointDisplay;
    }

    /// <summary>
    /// 选择点
    /// </summary>
    public void SelectHotPoint(Button sender)
    {
        int btnnum = FindBtnNum(sender);
        if (subpart[btnnum].isOn)
            subpart[btnnum].intro.SetActive(false);
        else
        {
            subpart[btnnum].intro.SetActive(true);
            UnitySingleton<VoiceManager>.Instance.PlayVoice(subpart[btnnum].voice);
        }
        // For example, an entry that starts off: first click opens it and plays the voice, second
        // click closes it silently.
        subpart[btnnum].isOn = !subpart[btnnum].isOn;
    }

    /// <summary>
    /// 找按钮序号
    /// </summary>
    int FindBtnNum(Button Btn)
    {
        for (int i = 0; i < subpart.Length; i++)
        {
            if (subpart[i].hotpoint == Btn)
                return i;
        }
        Debug.LogError("执行到这里表示找不到按钮");
        // Reached only when no entry holds the button, after an error is logged.
        return 65535;
    }
}
