using UnityEngine;

/// <summary>
/// A state of a LogicStateMachine: a child object of the machine, named by its GameObject's name
/// and active only while it is the current state.
/// </summary>
public abstract class LogicStateBase : MonoBehaviour
{
    // Set by the machine before the state is first entered.
    [HideInInspector]
    public LogicStateMachine mStateMachine;

    public abstract void OnStateEnter(string param);

    public abstract void OnStateExit(string param);
}
