/*
 * Runs a model's hotspot animations. Clicking a configured button resets the model, plays the
 * Animator state named after that button's GameObject and its optional voice clip, and swaps the
 * AR page for the sub page with the play button showing pause. BackBut is attached to the sub
 * page's back button while this component is enabled. It returns the model to its Appear state,
 * restores the play icon, marks the target as playing, and shows 0.00 on the JSQScript display.
 */
using UnityEngine;
using UnityEngine.UI;
using ObroVex.Common;
using UnityEngine.Events;

public class AmperemeterButton : MonoBehaviour
{

    //操作按钮类
    [System.Serializable]
    public class AnimationButton
    {
        public Button hotpoint;
        public AudioClip voice;
    }
    public AnimationButton[] animationButton;

    private void Start()
    {
        //添加按钮监听
        foreach (AnimationButton item in animationButton)
        {          
            // Each loop iteration captures its own item, so every listener passes its own button.
            item.hotpoint.onClick.AddListener(delegate { AnimationButtonOnClick(item.hotpoint); });
        }        
    }
    private void OnEnable()
    {
        // Adding in OnEnable and removing in OnDisable keeps exactly one BackBut listener while
        // this object is enabled; it relies on subPage's first child Button being the back button,
        // looked up with includeInactive because subPage is hidden while the model is shown.
        UnitySingleton<ARManager>.Instance.subPage.GetComponentInChildren<Button>(true).onClick.AddListener(BackBut);//可以移入Start里面
    }
    private void OnDisable()
    {
        UnitySingleton<ARManager>.Instance.subPage.GetComponentInChildren<Button>(true).onClick.RemoveListener(BackBut);//可以移入Start里面
    }
    private void AnimationButtonOnClick(Button btn)
    {
        int btnNum = FindBtnNum(btn);
        UnitySingleton<ScaleAndRotate>.Instance.ModelReset();
        UnitySingleton<JSQScript>.Instance.isRandom = true;
        // The hotspot's GameObject name must match an Animator state name on this object.
        GetComponent<Animator>().Play(animationButton[btnNum].hotpoint.transform.name);
        
        if (animationButton[btnNum].voice != null)
        {
            UnitySingleton<VoiceManager>.Instance.PlayVoice(animationButton[btnNum].voice);
        }
        UnitySingleton<ARManager>.Instance.myARPage.SetActive(false);
        UnitySingleton<ARManager>.Instance.subPage.SetActive(true);
        UnitySingleton<ARPage>.Instance.ButtonReset("Onclick_Play");
        UnitySingleton<ARPage>.Instance.playBtn.image.sprite = UnitySingleton<ARPage>.Instance.pauseImage;
    }
    private void DisplayDigitsNumberEvent(string str)
    {
        UnitySingleton<JSQScript>.Instance.isRandom = false;
        UnitySingleton<JSQScript>.Instance.DisplayDigitsNumber(str);
    }
    public void BackBut()
    {
        //再还原所有属性
        UnitySingleton<ScaleAndRotate>.Instance.ModelReset();
        GetComponent<Animator>().Play("Appear");
        UnitySingleton<ARPage>.Instance.playBtn.image.sprite = UnitySingleton<ARPage>.Instance.playImage;
        UnitySingleton<MainManager>.Instance.myTarget.GetComponentInChildren<ObbetiaARTarget>().isPlay = true;
        DisplayDigitsNumberEvent("0.00");
    }
    /// <summary>
    /// Searches the configured buttons by reference, in Inspector order.
    /// </summary>
    private int FindBtnNum(Button Btn)
    {
        for (int i = 0; i < animationButton.Length; i++)
        {
            if (animationButton[i].hotpoint == Btn)
            {
                return i;
            }
        }
        Debug.LogError("执行到这里表示找不到按钮,点击的按钮并没有关联到Inspector面板");
        return ushort.MaxValue;
    }
}
