using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Relays animation clip events on this object to handlers registered by windows and other
/// non-MonoBehaviour code.
/// </summary>
public class ClipEventAttach : MonoBehaviour
{
    private List<Action<AnimationEvent>> eventBacks = new List<Action<AnimationEvent>>();

    /// <summary>
    /// A handler already registered is not added again.
    /// </summary>
    public void SetEventBack(Action<AnimationEvent> back)
    {
        if (!eventBacks.Contains(back))
            eventBacks.Add(back);
    }

    public void RemoveEventBack(Action<AnimationEvent> back)
    {
        eventBacks.Remove(back);
    }

    // A clip event calls OnClipEvent with stringParameter set to the name of the handler method to run.
    public void OnClipEvent(AnimationEvent evt)
    {
        foreach (Action<AnimationEvent> back in eventBacks.ToArray())
        {
            if (back.Method.Name == evt.stringParameter)
                back(evt);
        }
    }
}
