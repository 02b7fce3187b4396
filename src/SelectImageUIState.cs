/*
 * Shows the image picker reached from the scan screen. Entering stops ARManager scanning and calls
 * SpawnContent. Back or Escape returns to the scan state, and SelectSuccess leads to the AR
 * screen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SelectImageUIState : UGUIStateBehavier
{
    List<List<string>> chapterStruc;
    string[] chapterName;
    Dictionary<string, string> targetPair;

    public Button backBtn;
    public RectTransform contentNode;
        
    void Awake()
    {
        Init(StateMachineManager.Instance.UIFSM);
        UIFSM.State("SelectImageUIState").On("BackToScan").Enter("ScanUIState").On("SelectSuccess").Enter("ObbetiaARUIState");
        backBtn.onClick.AddListener(Onclick_BackBtn);

        gameObject.SetActive(false);
    }

    public override void OnEnter(string prevState)
    {
        gameObject.SetActive(true);
        UnitySingleton<ARManager>.Instance.StopScan();
        SpawnContent();
        
    }

    public override void OnExit(string nextState)
    {
        // The catalogue object is destroyed whichever transition leaves this state.
        UnitySingleton<ARManager>.Instance.DestroyCatalogueObj();

        gameObject.SetActive(false);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Onclick_BackBtn();
        }
    }

    private void SpawnContent()
    {
    }


    public void Onclick_BackBtn()
    {
        UIFSM.Trigger("BackToScan");
    }


}
