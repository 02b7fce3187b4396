/*
 * Steps a model through numbered assembly animations. In disassemble mode the next button plays
 * clips "1", "2" and so on up to maxNum; in install mode it plays reversed clips "N-" counting
 * down to minNum. aniNum is the step counter both modes share, and each mode switch nudges it by
 * one so the first click replays the step just shown, in the other direction. Disabling the
 * component resets the counter, button sprites, animation and step title.
 */
using UnityEngine;
using UnityEngine.UI;

public class AssembleParent : UnitySingleton<AssembleParent>
{
    [Tooltip("安装按钮")]
    public Button installBtn;
    public Sprite openInstallbtnImage;
    public Sprite closeInstallbtnImage;
    [Tooltip("拆解按钮")]
    public Button dismantleBtn;
    public Sprite openDismantlebtnImage;
    public Sprite closeDismantlebtnImage;
    [Tooltip("下一步按钮")]
    public Button nextBtn;
    public Sprite openNextBtnImage;
    public Sprite closeNextBtnImage;

    [HideInInspector]
    public int aniNum=0;
    [HideInInspector]
    public int maxNum = 16;
    [HideInInspector]
    public int minNum = 1;

    private void Start()
    {
        // Replaces the default of 16 with the step count set on the current AR target, so
        // DisassemblePartNext stops at that model's last clip.
        maxNum = UnitySingleton<MainManager>.Instance.myTarget.GetComponentInChildren<ObbetiaARTarget>().assembleMaxNum;    //拆解步骤成都
    }

    void OnDisable()
    {
        nextBtn.onClick.RemoveAllListeners();   //解除下一步按钮绑定
        // With the counter back at 0, neither mode switch adjusts it, and the next steps start
        // from the first clip.
        aniNum = 0;

        //初始化动画
        UnitySingleton<MainManager>.Instance.myTarget.GetComponentInChildren<Animator>().Play("Appear");
        installBtn.image.sprite = openInstallbtnImage;
        dismantleBtn.image.sprite = openDismantlebtnImage;
        nextBtn.image.sprite = openNextBtnImage;
        UnitySingleton<MainManager>.Instance.myTarget.GetComponentInChildren<Animator>().speed = 1;  //默认动画速度为1

        //步骤名称显示设置
        UnitySingleton<ARPage>.Instance.FunctionNameDefinition(" ");
    }
    public void InstallPart()
    {
        nextBtn.onClick.RemoveAllListeners();
        nextBtn.onClick.AddListener(InstallPartNext); 
        dismantleBtn.image.sprite = openDismantlebtnImage;
        installBtn.image.sprite = closeInstallbtnImage;
        UnitySingleton<ARPage>.Instance.FunctionNameDefinition("安装步骤");
        if (aniNum != 0)
        {
            // Example: after disassembling to step 5 (clip "5"), this makes 6, so the first
            // install click decrements to 5 and plays "5-", undoing that step.
            aniNum += 1;      //解决安装和拆卸进入时的动画bug
        }
    }

    public void DisassembleParts()
    {
        nextBtn.onClick.RemoveAllListeners();
        nextBtn.onClick.AddListener(DisassemblePartNext);
        installBtn.image.sprite = openInstallbtnImage;
        dismantleBtn.image.sprite = closeDismantlebtnImage;
        UnitySingleton<ARPage>.Instance.FunctionNameDefinition("拆卸步骤");
        if (aniNum != 0)
        {
            // Mirror of InstallPart: after install played "5-", this makes 4, so the next
            // disassemble click plays "5" again.
            aniNum -= 1;

        }
    }
    

    public void InstallPartNext()
    {
        NextBtnClickChange();
        aniNum=aniNum-1;
        // From a fresh start aniNum is 0, so the first install click gives -1, which is clamped to
        // 1 and plays "1-".
        if (aniNum<minNum)
        {
            aniNum = minNum;
            UnitySingleton<MainManager>.Instance.myTarget.GetComponentInChildren<AnimationEvents>().NextButtonImageReset();
        }
        UnitySingleton<MainManager>.Instance.myTarget.GetComponentInChildren<Animator>().Play(aniNum.ToString() + "-");
    }
    public void DisassemblePartNext()
    {
        NextBtnClickChange();
        aniNum = aniNum + 1;
        if (aniNum > maxNum)
        {
            aniNum = maxNum;
            UnitySingleton<MainManager>.Instance.myTarget.GetComponentInChildren<AnimationEvents>().NextButtonImageReset();
        }
        UnitySingleton<MainManager>.Instance.myTarget.GetComponentInChildren<Animator>().Play(aniNum.ToString());
    }

    public void NextBtnClickChange()
    {
        nextBtn.image.sprite = closeNextBtnImage;
        // Blocks further clicks while a clip plays; nothing in this class turns the button back
        // on.
        nextBtn.enabled = false;
    }
}
