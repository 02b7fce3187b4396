/*
 * Base for UI states. Init keeps the given state machine and registers this component under its
 * runtime class name, so each subclass's State(...) string must match that name; the hooks do
 * nothing unless overridden.
 */
using UnityEngine;

public class UGUIStateBehavier : MonoBehaviour, IState {

	public FiniteStateMachine UIFSM {
		get;
		protected set;
	}

	public string StateName {
		get;
		protected set;
	}

	public virtual void Init(FiniteStateMachine ownFSm)
	{
		UIFSM = ownFSm;
		StateName = this.GetType ().Name;
		UIFSM.Register (StateName, this);
	}

	public virtual void OnEnter(string prevState)
	{
	}

	public virtual void OnExit(string nextState)
	{
	}

	public virtual void OnUpdate()
	{
	}

}
