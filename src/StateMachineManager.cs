/*
 * Keeps named finite state machines in a dictionary and updates each of them on every Update.
 * UIFSM is the machine that the UI states register with in Awake. UIFSM is assigned only in
 * InitUIFSM, so it stays null until that runs.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;

public class StateMachineManager : Singleton<StateMachineManager>
{
    

    public FiniteStateMachine UIFSM;                //针对所有的UIState的状态机

    //存储类的所有状态机
    protected Dictionary<string, FiniteStateMachine> m_FiniteStateMachineDic = new Dictionary<string, FiniteStateMachine>();

    public FiniteStateMachine GetFSM(string name)
    {
        FiniteStateMachine fsm;
        if (m_FiniteStateMachineDic.TryGetValue(name, out fsm))
        {
            return fsm;
        }
        // An unknown name gives null rather than throwing.
        return null;
    }

    public void InitUIFSM(string startStateName)
    {
        UIFSM = AddFSM("UIFSM");
        UIFSM.EntryPoint(startStateName);
        print("InitUIFSM");
    }

    public FiniteStateMachine AddFSM(string name)
    {
        // A repeated name returns the existing machine, so a second InitUIFSM keeps the same UIFSM
        // and only sets its entry point again.
        if (m_FiniteStateMachineDic.ContainsKey(name))
        {
            return m_FiniteStateMachineDic[name];
        }

        FiniteStateMachine fsm = new FiniteStateMachine();
        fsm.Name = name;
        m_FiniteStateMachineDic.Add(fsm.Name, fsm);

        return fsm;
    }

    public bool RemoveFSM(string name)
    {
        return m_FiniteStateMachineDic.Remove(name);
    }

    public void Update()
    {
        foreach (KeyValuePair<string, FiniteStateMachine> fsm in m_FiniteStateMachineDic)
        {
            fsm.Value.Update();
        }
    }

    public void OnDestroy()
    {
        // Clears the map, then clears UIFSM's states, then drops the field.
        m_FiniteStateMachineDic.Clear();
        UIFSM.ClearAllStates();
        UIFSM = null;
    }
}
