/*
 * Shows the AR scanning screen for the current book. Entering hides MainManager's UI and starts
 * ARManager scanning, and leaving shows that UI again. Back quits AR, returns to the book list and
 * uploads a usage event. The select button opens the image picker. The flash button toggles the
 * torch through ARManager.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ScanUIState : UGUIStateBehavier {

    public Button backBtn;

    public Button SelectBtn;

    public Button flashBtn;

    public Image torchImage;
    public Sprite TurnOnImage;
    public Sprite TurnOffImage;

    public Text bookTitle;

    /// <summary>
    /// Flash state, flipped only when SwitchFlash reports that the torch switched.
    /// </summary>
    private Boolean isOn = false;

    private void Awake()
    {
        Init(StateMachineManager.Instance.UIFSM);
        UIFSM.State("ScanUIState").On("BackToBooks").Enter("BookMainUIState")
             .On("ScanSuccess").Enter("ObbetiaARUIState").On("SelectImage").Enter("SelectImageUIState");
        backBtn.onClick.AddListener(Onclick_BackBtn);
        SelectBtn.onClick.AddListener(Onclick_SelectImageBtn);
        flashBtn.onClick.AddListener(Onclick_ToogleFlash);

        gameObject.SetActive(false);
        // The icon starts as TurnOnImage, which matches isOn being false.
        torchImage.sprite = TurnOnImage;
    }

    public override void OnEnter(string prevState)
    {
        gameObject.SetActive(true);

        bookTitle.text = UnitySingleton<MainManager>.Instance.curBookInfo.bookName;

        MainManager.Hide();
        UnitySingleton<ARManager>.Instance.StartScan();
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Onclick_BackBtn();
        }
    }

    public override void OnExit(string nextState)
    {
        MainManager.Show();
        gameObject.SetActive(false);
    }

    private void Onclick_BackBtn()
    {
        UnitySingleton<ARManager>.Instance.QuitAR();
        UIFSM.Trigger("BackToBooks");

        //数据统计埋点
        DataStatisticsManager.Instance.UploadbookUse(UnitySingleton<MainManager>.Instance.curBookId, "2");
    }

    private void Onclick_SelectImageBtn()
    {
        UIFSM.Trigger("SelectImage");
    }

    private void Onclick_ToogleFlash()
    {
        // Asks for the opposite of isOn. If the switch fails, the flag and the icon keep their old
        // values.
        if (UnitySingleton<ARManager>.Instance.SwitchFlash(!isOn))
        {
            isOn = !isOn;
            torchImage.sprite = isOn ? TurnOffImage : TurnOnImage;
        }

        //数据统计埋点
        if (isOn && UnitySingleton<MainManager>.Instance.myTarget != null)
            DataStatisticsManager.Instance.UploadmodelUse(UnitySingleton<MainManager>.Instance.curBookId + UnitySingleton<MainManager>.Instance.myTarget.name, "0");
    }
}
