using UnityEngine;

/// <summary>
/// Logs state and sub-state-machine exits by hash; the enter override only calls the base method.
/// </summary>
public class AnimatorStateEx : StateMachineBehaviour
{
    // OnStateEnter is called before OnStateEnter is called on any state inside this state machine
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateEnter(animator, stateInfo, layerIndex);
    }

    // OnStateExit is called before OnStateExit is called on any state inside this state machine
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        ZLogger.Log("OnStateExit:" + stateInfo.shortNameHash);
        base.OnStateExit(animator, stateInfo, layerIndex);
    }

    // OnStateMachineExit is called when exiting a state machine via its Exit Node
    override public void OnStateMachineExit(Animator animator, int stateMachinePathHash)
    {
        base.OnStateMachineExit(animator, stateMachinePathHash);
        ZLogger.Log("OnStateMachineExit:");
    }
}
