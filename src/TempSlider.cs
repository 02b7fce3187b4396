/*
 * Plays a parent animation and a sound for slider values 0, 1 and 2. Pressing the slider pauses
 * the target's auto-rotation, and releasing it resumes rotation.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TempSlider : MonoBehaviour
{
    public AudioClip[] replaceAC;
    /// <summary>
    /// 温湿度改变
    /// </summary>
    public void ValueChangeOperation()
    {
        // The value is compared as text, so only the exact whole values 0, 1 and 2 act. A
        // fractional value such as 0.5 matches no case and does nothing. replaceAC needs at least
        // three clips.
        switch (gameObject.GetComponent<Slider>().value.ToString())
        {
            case "0":
                transform.parent.GetComponent<Animator>().Play("play");
                UnitySingleton<VoiceManager>.Instance.PlayAudio(replaceAC[0]);
                break;
            case "1":
                transform.parent.GetComponent<Animator>().Play("play1");
                UnitySingleton<VoiceManager>.Instance.PlayAudio(replaceAC[1]);
                break;
            case "2":
                transform.parent.GetComponent<Animator>().Play("play2");
                UnitySingleton<VoiceManager>.Instance.PlayAudio(replaceAC[2]);
                break;

        }
    }

    /// <summary>
    /// Pauses the target's rotation while the slider is dragged, and OnPointUpAction turns it back
    /// on.
    /// </summary>
    public void OnPointDownAction(BaseEventData bd)
    {
        //关闭自动旋转
        UnitySingleton<MainManager>.Instance.myTarget.GetComponent<ScaleAndRotate>().isRotate = false;
    }
    /// <summary>
    /// 拖拽滑块后
    /// </summary>
    public void OnPointUpAction(BaseEventData bd)
    {
        //开始自动旋转
        UnitySingleton<MainManager>.Instance.myTarget.GetComponent<ScaleAndRotate>().isRotate = true;
    }
}
