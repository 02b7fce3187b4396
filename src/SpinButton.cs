/*
 * Casts a ray of up to 10 units from this object along its forward axis on each frame. The name of
 * the object hit is read as a dial position. "off" plays Appear at once. For the other positions,
 * the ray must stay on the same position for 2 seconds. Then the matching "Take 00" animation
 * plays, the voice plays once, KnobSwitch is disabled and the AR page gives way to the sub page.
 * BackBut, which is wired to the sub page's button, allows the voice again and resets and
 * re-enables the knob.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpinButton : MonoBehaviour
{
    RaycastHit hit;
    public Animator ani;
    public AudioClip[] audClip;
    float sum;//时间计时
    string posName;//射线所在的档位

    bool isPlay = true;//以保证声音只播放一次

    void Start()
    {
        //AR子界面的返回按钮事件
        UnitySingleton<ARManager>.Instance.subPage.GetComponentInChildren<Button>().onClick.AddListener(BackBut);
    }

    void Update()
    {
        if (Physics.Raycast(transform.position, transform.forward, out hit, 10f))
        {
            //换了档位就重新计时
            if (hit.transform.name != posName)
            {
                sum = 0;
                // Changing position restarts the count, so dwell time never carries from one
                // position to the next.
                posName = hit.transform.name;
            }
            switch (hit.transform.name)
            {
                case "off":
                    ani.Play("Appear");
                    break;
                case "v":
                    Timer(0);//一个方法被重复调用时，只会计算首次调用积累起来的时间，不会重新开始计时，需要重置时间为0；要么在适当的时间跳出计算时间的方法（不建议）；要么就是让计算时间的方法在一个时间区间内是永久循环状态
                    break;
                case "o":
                    Timer(1);
                    break;
                // The three current positions share index 2, so they use the same animation and
                // clip.
                case "40a":
                    Timer(2);
                    break;
                case "600a":
                    Timer(2);
                    break;
                case "1000a":
                    Timer(2);
                    break;

            }
        }
        else
        {
            // Clearing the name means a return to any position starts its count from 0.
            posName = null;
        }
    }

    /// <summary>
    /// 以正常的时间播放
    /// </summary>
    /// <param name="num"></param>
    public void Timer(int num)
    {
        // sum starts again from 0 whenever the ray moves to another position or away, so each
        // position needs 2 seconds of its own.
        sum += Time.deltaTime;
        if (sum >= 2)
        {
            // For example, num 0 plays "Take 000" and num 2 plays "Take 002".
            ani.Play("Take 00" + num);
            if (isPlay)
            {
                UnitySingleton<VoiceManager>.Instance.PlayVoice(audClip[num]);//不可反复调用，否则无法重置
                // isPlay stays false until BackBut. While the ray rests on a position, the
                // animation replays every 2 seconds but the voice does not.
                isPlay = false;
            }
            Mogoson.Handle.KnobSwitch.instance.isEnable = false;
            UnitySingleton<ARManager>.Instance.myARPage.SetActive(false);
            UnitySingleton<ARManager>.Instance.subPage.SetActive(true);

            //动画每放完一次，置0，为了一放的流畅
            sum = 0;
        }
    }

    /// <summary>
    /// 重置场景  
    /// </summary>
    public void BackBut()
    { 
        isPlay = true;
        Mogoson.Handle.KnobSwitch.instance.SpinButtonReset();
        Mogoson.Handle.KnobSwitch.instance.isEnable = true;
    }
}
