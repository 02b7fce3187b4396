/*
 * Holds actions for a model's animations: hiding or showing a set of objects, playing a step clip
 * chosen by an index string, resetting the model after a delay, and re-enabling the assemble
 * panel's next button with its open sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using ObroVex.Common;


public class AnimationEvents : MonoBehaviour
{
    [Tooltip("需要隐藏的物体")]
    public GameObject[] hiddenObj;


    [Tooltip("动画步骤音效")]
    public AudioClip[] aniStepVoice;



    //隐藏物体的函数
    public void HiddenEvent()
    {
        //动画播放的时候隐藏

        for (int i = 0; i < hiddenObj.Length; i++)
        {
            hiddenObj[i].SetActive(false);
        }
    }
    //显示物体的函数
    public void UnhideEvent()
    {
        //动画播放的时候显示

        for (int i = 0; i < hiddenObj.Length; i++)
        {
            hiddenObj[i].SetActive(true);
        }

    }

    /// <summary>
    /// 播放音频
    /// </summary>
    /// <param name="str">音频名</param>
    private void AmmeterPlayAideo(string str)
    {
        // The string is an index into aniStepVoice, so "2" plays the third clip; text that is not
        // an integer throws FormatException.
        UnitySingleton<VoiceManager>.Instance.PlayAudio(aniStepVoice[int.Parse(str)]);
    }

    /// <summary>
    /// 模型重制
    /// </summary>
    /// <param name="time">延时时间</param>
    public void ResetModel(float time)
    {
        // Invoke finds DelayCall by name after the given number of seconds, so renaming that
        // method stops the reset.
        Invoke("DelayCall", time);
    }

    /// <summary>
    /// 重制模型
    /// </summary>
    private void DelayCall()
    {
        UnitySingleton<ARPage>.Instance.Onclick_Play();
        UnitySingleton<VoiceManager>.Instance.PauseStopVoice();
        gameObject.GetComponent<Animator>().Play("Appear");
        // Speed is set back to 1 after Appear is replayed, which undoes any pause or speed change.
        gameObject.GetComponent<Animator>().speed = 1;
    }

    /// <summary>
    /// 按钮图片重置
    /// </summary>
    public void NextButtonImageReset()
    {
        UnitySingleton<ARPage>.Instance.transform.Find("AssembleParent").GetComponent<AssembleParent>().nextBtn.image.sprite = UnitySingleton<ARPage>.Instance.transform.Find("AssembleParent").GetComponent<AssembleParent>().openNextBtnImage;
        UnitySingleton<ARPage>.Instance.transform.Find("AssembleParent").GetComponent<AssembleParent>().nextBtn.enabled = true;
    }
}
