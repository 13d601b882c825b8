/*
 * On entering an Animator state, plays the Spine animation with the same name on that layer's
 * track. When a one-shot animation completes, it clears the idle trigger and sets OnceEnd. On
 * exit, the callbacks queued under callBackAni run.
 */
using Spine.Unity;
using UnityEngine;
using Spine;
using Spine.Unity.AnimationTools;

public class SpineStateMachine : StateMachineBehaviour
{
    bool initialized = false;
    SpineAniHandle handle;
    Animator animator;

    public bool loop;
    public string callBackAni;

    //进入
    public override void OnStateEnter(
        Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (!initialized)
        {
            this.animator = animator;
            handle = animator.GetComponent<SpineAniHandle>();
            initialized = true;
        }
        TrackEntry trackEntry = handle.PlayAnimation(layerIndex, stateInfo.shortNameHash, loop);
        if (!loop)
        {
            // Removed again in OnOnceAniEnd, so it fires once per play.
            trackEntry.Complete += OnOnceAniEnd;
        }
    }

    private void OnOnceAniEnd(TrackEntry trackEntry)
    {
        animator.ResetTrigger("idle");
        animator.SetTrigger("OnceEnd");
        trackEntry.Complete -= OnOnceAniEnd;
    }

    //退出
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateExit(animator, stateInfo, layerIndex);
        // Null when the state was never entered.
        if (handle == null)
        {
            return;
        }
        handle.OnAniEixt(callBackAni);
    }
}
