/*
 * Provides the shared notification layer that other screens reach through UIManager.myTipsPnael.
 * Short tips are prefab copies that destroy themselves. The download, wait, error and confirm
 * panels are toggled by paired show and hide methods. The download and confirm panels remove their
 * old listeners before adding the caller's actions, so actions from an earlier use never fire
 * again.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class TipsPnael : MonoBehaviour {
    public GameObject downloadPanel;
    public GameObject waitforNetPanel;
    public GameObject errorTipsPanel;
    public GameObject confirmPanel;

    public GameObject tipPre;
	
    public Image downloadSlider;
    public Text downloadTitle;
    public Text downloadProcess;
    public Text waitNatText;
    public Text errorText;
    public Text confirmText;

    public Button confirmBtn;
    public Button cancelBtn;

    public UnityEvent downloadCancelEvent;

    public void ShowTip(string _tipInfo)
    {
        GameObject tempTip = Instantiate(tipPre, transform);
        tempTip.GetComponent<Tip>().infoText.text = _tipInfo;
        // Each call makes its own copy, so several tips can be on screen at once, each removed two
        // seconds after it was created.
        Destroy(tempTip, 2.0f);
    }

    public void DownloadPanelEnter(UnityAction action = null)
    {
        downloadPanel.SetActive(true);
        downloadCancelEvent.RemoveAllListeners();
        if (action != null)
        {
            downloadCancelEvent.AddListener(action);
        }
    }

    public void SetDownloadTitle(string _title)
    {
        downloadTitle.text = _title;
    }

    public void UpdataDownloadProcess(float _process)
    {
        // _process is a fraction from 0 to 1. A value of 0.456 shows "45%" because the cast
        // truncates, while the fill bar gets the exact 0.456.
        downloadProcess.text = (int)(_process * 100) + "%";
        downloadSlider.fillAmount = _process;
    }

    public void DownloadCancel()
    {
        // The caller's cancel action runs first. DownloadPanelExit then resets the book-main
        // download icons, hides the panel and calls DownLoadOver on the detail screen.
        downloadCancelEvent.Invoke();
        DownloadPanelExit();
    }

    public void DownloadPanelExit()
    {
        UnitySingleton<UIManager>.Instance.myBookMainUIState.BookDownloadIcon(false);
        if (UnitySingleton<UIManager>.Instance.myBookMainUIState.downloadAfterUpdateIcon != null && UnitySingleton<UIManager>.Instance.myBookMainUIState.downloadAfterUpdateIcon.activeSelf)
        {
            UnitySingleton<UIManager>.Instance.myBookMainUIState.downloadAfterUpdateIcon.SetActive(false);
        }
        downloadPanel.SetActive(false);
        UnitySingleton<UIManager>.Instance.myBookDetailUIState.DownLoadOver();
    }

    public void ShowWaitNatText(string _waitText)
    {
        waitforNetPanel.SetActive(true);
        waitNatText.text = _waitText;
    }

    public void HideWaitNatText()
    {
        waitforNetPanel.SetActive(false);
    }

    public void ShowErrorTips(string _errorText)
    {
        errorTipsPanel.SetActive(true);
        errorText.text = _errorText;
    }

    public void HideErrorTips()
    {
        errorTipsPanel.SetActive(false);
    }

    public void ShowConfirmPanel(string info, UnityAction actionConfirm = null, UnityAction actionCancel = null)
    {
        confirmPanel.SetActive(true);
        confirmText.text = info;
        confirmBtn.onClick.RemoveAllListeners();
        cancelBtn.onClick.RemoveAllListeners();
        if (actionConfirm != null)
        {
            confirmBtn.onClick.AddListener(actionConfirm);
        }
        if (actionCancel != null)
        {
            cancelBtn.onClick.AddListener(actionCancel);
        }
        // These are added after the caller's actions, so either button runs its action before the
        // panel hides. With null actions the buttons only hide the panel.
        confirmBtn.onClick.AddListener(HideConfirmPanel);
        cancelBtn.onClick.AddListener(HideConfirmPanel);
    }

    public void HideConfirmPanel()
    {
        confirmPanel.SetActive(false);
    }
}
