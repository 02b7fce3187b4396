/// <summary>
/// 状态机中的一个状态
/// </summary>
public interface IState
{
    void OnEnter(string prevState);

    void OnExit(string nextState);

    void OnUpdate();
}
