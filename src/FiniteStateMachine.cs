/*
 * Transitions are stored, not called directly: State(name) returns a table for that state, and
 * On(event) followed by Enter, Push, Pop or PopToTarget files a closure in it. Trigger then runs
 * the closure filed under the event in the top state's table. Register maps names to IState
 * objects, which receive OnEnter, OnExit and OnUpdate. EntryPoint only records a name; the next
 * Update enters it, and each Update then calls OnUpdate on the top state.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 状态栈式的有限状态机：栈顶为当前状态，事件按当前状态的表执行 Enter / Push / Pop / PopToTarget
/// </summary>
public class FiniteStateMachine
{
    /// <summary>
    /// 一个状态的事件表：On(事件) 之后跟一个动作，可链式调用
    /// </summary>
    public class StateTable
    {
        private FiniteStateMachine fsm;
        /// <summary>
        /// Set by On and used as the key by the action methods; with no On before them it is null,
        /// and the dictionary indexer throws ArgumentNullException.
        /// </summary>
        private string curEvent;
        private Dictionary<string, System.Action> actions = new Dictionary<string, System.Action>();

        public StateTable(FiniteStateMachine _fsm)
        {
            fsm = _fsm;
        }

        public StateTable On(string eventName)
        {
            curEvent = eventName;
            return this;
        }

        public StateTable Enter(string stateName)
        {
            // Only the name is captured, so the state may be registered after the table is built
            // and is checked when the event fires; a second action under the same event replaces
            // the first.
            actions[curEvent] = () => fsm.Enter(stateName);
            return this;
        }

        public StateTable Push(string stateName)
        {
            actions[curEvent] = () => fsm.Push(stateName);
            return this;
        }

        public StateTable Pop()
        {
            actions[curEvent] = () => fsm.Pop();
            return this;
        }

        public StateTable PopToTarget(string stateName)
        {
            actions[curEvent] = () => fsm.PopToTarget(stateName);
            return this;
        }

        public void Run(string eventName)
        {
            System.Action action;
            if (actions.TryGetValue(eventName, out action))
            {
                action();
            }
        }
    }

    public string Name { get; set; }

    private Dictionary<string, IState> states = new Dictionary<string, IState>();
    private Dictionary<string, StateTable> tables = new Dictionary<string, StateTable>();
    private List<string> stack = new List<string>();
    private string entryPoint;

    /// <summary>
    /// 当前（栈顶）状态名，栈空时为 null
    /// </summary>
    private string CurrentState
    {
        get { return stack.Count > 0 ? stack[stack.Count - 1] : null; }
    }

    public void Register(string stateName, IState state)
    {
        states[stateName] = state;
    }

    public StateTable State(string stateName)
    {
        StateTable table;
        if (!tables.TryGetValue(stateName, out table))
        {
            table = new StateTable(this);
            tables.Add(stateName, table);
        }
        return table;
    }

    public void EntryPoint(string stateName)
    {
        entryPoint = stateName;
    }

    /// <summary>
    /// 当前状态的表里没有这个事件时忽略
    /// </summary>
    public void Trigger(string eventName)
    {
        StateTable table;
        if (CurrentState != null && tables.TryGetValue(CurrentState, out table))
        {
            table.Run(eventName);
        }
    }

    /// <summary>
    /// 退出栈顶状态，用新状态替换它
    /// </summary>
    public void Enter(string stateName)
    {
        if (!states.ContainsKey(stateName))
        {
            Debug.LogError(Name + ": no state " + stateName);
            return;
        }
        // The old top is removed and told the new name before the new one is pushed and told the
        // old name; on an empty stack only OnEnter(null) runs.
        string prev = CurrentState;
        if (prev != null)
        {
            stack.RemoveAt(stack.Count - 1);
            states[prev].OnExit(stateName);
        }
        stack.Add(stateName);
        states[stateName].OnEnter(prev);
    }

    /// <summary>
    /// 新状态压在栈顶，下面的状态保持原样
    /// </summary>
    public void Push(string stateName)
    {
        if (!states.ContainsKey(stateName))
        {
            Debug.LogError(Name + ": no state " + stateName);
            return;
        }
        string prev = CurrentState;
        stack.Add(stateName);
        states[stateName].OnEnter(prev);
    }

    /// <summary>
    /// 退出栈顶状态，回到下面的状态（不再次进入）
    /// </summary>
    public void Pop()
    {
        if (stack.Count == 0)
        {
            return;
        }
        string top = CurrentState;
        stack.RemoveAt(stack.Count - 1);
        // CurrentState is read after the removal, so OnExit gets the newly exposed name, or null
        // when the stack is now empty.
        states[top].OnExit(CurrentState);
    }

    public void PopToTarget(string stateName)
    {
        if (!stack.Contains(stateName))
        {
            Debug.LogError(Name + ": " + stateName + " is not on the stack");
            return;
        }
        // Stops at the topmost copy of the name: for stack A, B, C and target A, C exits with "B"
        // and then B exits with "A"; a target already on top pops nothing.
        while (CurrentState != stateName)
        {
            Pop();
        }
    }

    public void Update()
    {
        if (entryPoint != null)
        {
            string first = entryPoint;
            // Cleared before Enter, so the entry is tried only once, even when the name is
            // unknown.
            entryPoint = null;
            Enter(first);
        }
        if (CurrentState != null)
        {
            states[CurrentState].OnUpdate();
        }
    }

    public void ClearAllStates()
    {
        // States removed here get no OnExit, and a pending entryPoint stays.
        stack.Clear();
        states.Clear();
        tables.Clear();
    }
}
