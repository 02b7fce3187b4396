using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 切换照明设备
/// </summary>
public class SwitchLight : MonoBehaviour
{
    public Sprite TurnOnImage;
    public Sprite TurnOffImage;

    bool isOn = false;
    public void Awake()
    {
        // Starts on the "on" sprite because the light starts off; this sprite is the action
        // offered.
        GetComponent<Image>().sprite = TurnOnImage;
    }

    /// <summary>
    /// 按钮触发
    /// </summary>
    public void SelectBtn()
    {
        // Flipped only when the switch succeeds, so isOn stays in step with the light and the icon.
        if (UnitySingleton<ARManager>.Instance.SwitchFlash(!isOn))
        {
            isOn = !isOn;
            GetComponent<Image>().sprite = isOn ? TurnOffImage : TurnOnImage;
        }
    }
}
