/*
 * Registers a UI state whose BackToScan event pops it off the state machine; the state shows or
 * hides its GameObject as the machine enters or leaves it, and starts hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class ObbetiaARUIState : UGUIStateBehavier {
    public GameObject targetPrefab;
    public Button backBtn;    

    void Awake () {

        Init(StateMachineManager.Instance.UIFSM);

        UIFSM.State("ObbetiaARUIState").On("BackToScan").Pop();

        backBtn.onClick.AddListener(Onclick_BackBtn);

        gameObject.SetActive(false);

    }

    public override void OnEnter(string prevState)
    {
        gameObject.SetActive(true);        

    }

    public override void OnExit(string nextState)
    {                
        gameObject.SetActive(false);

    }

    void Onclick_BackBtn()
    {        
    }
}
