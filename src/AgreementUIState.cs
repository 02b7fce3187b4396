/*
 * Runs an agreement screen as one state of the shared UI state machine. Entering the state shows
 * the object and reports a view statistic. The back button or Escape fires "BackToPre", which pops
 * back to the previous state.
 */
using UnityEngine;
using UnityEngine.UI;

public class AgreementUIState : UGUIStateBehavier
{
    public Button backBtn;

    private void Awake()
    {
        Init(Singleton<StateMachineManager>.Instance.UIFSM);
        UIFSM.State("AgreementUIState").On("BackToPre").Pop();
        backBtn.onClick.AddListener(Onclick_BackBtn);    
        // The screen starts hidden; OnEnter is what shows it.
        this.gameObject.SetActive(false);  
    }
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Onclick_BackBtn();
        }
    }
    public override void OnEnter(string prevState)
    {  
        this.gameObject.SetActive(true);   
        Singleton<DataStatisticsManager>.Instance.UploadseeProtocols ("1");   
    }
    public override void OnExit(string nextState)
    {
        this.gameObject.SetActive(false);
    }    
    private void Onclick_BackBtn()
    {
        UIFSM.Trigger("BackToPre");
    }
}
