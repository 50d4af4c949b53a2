using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Switches between the states held by its child objects, one active at a time.
/// </summary>
public class LogicStateMachine : MonoBehaviour
{
    public string mStartupStateName;

    private Dictionary<string, LogicStateBase> mStateDic = new Dictionary<string, LogicStateBase>();
    private LogicStateBase mCurState;

    protected virtual void Start()
    {
        // Every state starts hidden; only the startup state is then entered.
        for (int i = 0; i < transform.childCount; ++i)
        {
            LogicStateBase state = transform.GetChild(i).GetComponent<LogicStateBase>();
            if (state != null)
            {
                state.mStateMachine = this;
                mStateDic[state.gameObject.name] = state;
                state.gameObject.SetActive(false);
            }
        }

        ChangeState(mStartupStateName, string.Empty);
    }

    public void ChangeState(string name, string param)
    {
        if (mCurState != null)
        {
            mCurState.OnStateExit(param);
            mCurState.gameObject.SetActive(false);
        }

        // Activated before it is entered, so the state has had Awake and OnEnable by then.
        mCurState = mStateDic[name];
        mCurState.gameObject.SetActive(true);
        mCurState.OnStateEnter(param);
    }
}
