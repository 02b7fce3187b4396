/*
 * Sub-page component that starts hidden and, through BackToTarget, stops voice playback, restores
 * the AR view and hides itself.
 */
using UnityEngine;

public class SubPage : MonoBehaviour
{
    private void Start()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 回到目标页面
    /// </summary>
    public void BackToTarget()
    {
        UnitySingleton<VoiceManager>.Instance.PauseStopVoice();
        // Only with this flag set is the sub part destroyed and the target shown again, replaying
        // "open" if its first child ObbetiaARTarget has openBtn set.
        if (UnitySingleton<MainManager>.Instance.myOpenTheSecondaryInterface)
        {
            Destroy(UnitySingleton<MainManager>.Instance.subPart);
            UnitySingleton<MainManager>.Instance.myTarget.SetActive(true);
            if (UnitySingleton<MainManager>.Instance.myTarget.GetComponentInChildren<ObbetiaARTarget>().openBtn)
            {
                UnitySingleton<MainManager>.Instance.myTarget.GetComponentInChildren<Animator>().Play("open");
            }
        }
        // The AR page comes back whether or not the flag was set.
        UnitySingleton<ARManager>.Instance.myARPage.SetActive(true);

        gameObject.SetActive(false);
    }
}
