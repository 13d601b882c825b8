/*
 * Lets Animator states drive Spine: an animation is chosen by matching Animator.StringToHash of
 * its name against a state's short name hash, then set on the track numbered like the Animator
 * layer. It works with either a SkeletonAnimation or a SkeletonGraphic. It also holds a queue of
 * callbacks per name, which run once when the named animation is reported as exited. Start builds
 * the animation list and the queue table, so the other members only work after Start has run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Spine.Unity;

public class SpineAniHandle : MonoBehaviour
{
    public SkeletonAnimation skeletonAnimation;
    public SkeletonGraphic skeletonGraphic;
    private ExposedList<Spine.Animation> animations;
    /// <summary>
    /// Prefers skeletonAnimation when both are assigned, while Start reads animations from
    /// skeletonGraphic in that case.
    /// </summary>
    private Spine.AnimationState AnimationState
    {
        get
        {
            if (skeletonAnimation != null)
                return skeletonAnimation.AnimationState;
            return skeletonGraphic.AnimationState;
        }
    }
    public Dictionary<string, Queue<Action>> complateBacks;

    void Start()
    {
        if (skeletonGraphic == null)
        {
            animations = skeletonAnimation.SkeletonDataAsset.GetSkeletonData(true).Animations;
        }
        else
        {
            animations = skeletonGraphic.skeletonDataAsset.GetSkeletonData(true).Animations;
        }
        complateBacks = new Dictionary<string, Queue<Action>>();
    }

    int StringToHash(string s)
    {
        return Animator.StringToHash(s);
    }

    public TrackEntry PlayAnimation(int layer, int shortNameHash, bool loop)
    {
        Spine.Animation ani = GetAnimation(shortNameHash);
        if (ani != null)
        {
            TrackEntry trackEntry = AnimationState.SetAnimation(layer, ani, loop);
            trackEntry.AttachmentThreshold = 0.5f;
            return trackEntry;
        }
        else
        {
            // When nothing matches, the track is cleared by mixing to an empty animation over the
            // default mix time.
            return AnimationState.SetEmptyAnimation(layer, AnimationState.Data.DefaultMix);
        }
    }

    public Spine.Animation GetAnimation(int shortNameHash)
    {
        return animations.Find(value => StringToHash(value.Name) == shortNameHash);
    }

    public void OnAniEixt(string name)
    {
        Queue<Action> queue = null;
        if (complateBacks.TryGetValue(name, out queue))
        {
            // The count is taken first, so a callback that queues another under the same name
            // leaves it for the next exit.
            for (int i = queue.Count; i > 0; i--)
            {
                Action act = queue.Dequeue();
                act?.Invoke();
            }
        }
    }
    public void AddAniBack(string name, Action action)
    {
        if (action == null)
        {
            return;
        }
        Queue<Action> queue = null;
        if (complateBacks.TryGetValue(name, out queue))
        {
            queue.Enqueue(action);
        }
        else
        {
            queue = new Queue<Action>();
            queue.Enqueue(action);
            complateBacks.Add(name, queue);
        }
    }

    public float GetAnimationTime(string aniname)
    {
        // Matched by plain name here, not by hash; unknown names give 0.
        Spine.Animation ani = animations.Find(value => value.Name == aniname);
        if (ani != null)
        {
            return ani.Duration;
        }
        return 0;
    }

    public void PauseAni()
    {
        AnimationState.TimeScale = 0;
    }

    public void ResumeAni()
    {
        AnimationState.TimeScale = 1;
    }
}
