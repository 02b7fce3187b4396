/*
 * Shows the charge agreement screen as one UI state. Both its back button and Escape fire
 * BackToPre, which this state maps to Pop, and entering or leaving only shows or hides the
 * GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChargeAgreementUIState : UGUIStateBehavier
{

    public Button backBtn;
    private void Awake()
    {
        Init(StateMachineManager.Instance.UIFSM);
        UIFSM
            .State("ChargeAgreementUIState")
            .On("BackToPre").Pop();
        backBtn.onClick.AddListener(Onclick_BackBtn);
        // The screen starts hidden until the state machine enters it.
        gameObject.SetActive(false);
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
        gameObject.SetActive(true);
    }

    public override void OnExit(string nextState)
    {
        gameObject.SetActive(false);
    }

    private void Onclick_BackBtn()
    {
        UIFSM.Trigger("BackToPre");
    }
}
