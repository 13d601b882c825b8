/*
 * Wraps the Animator and SpineAniHandle found on one GameObject, so Init must run before any other
 * method. Play fires an Animator trigger and registers the optional callback with the handle under
 * the same name. Timing, pause and resume all go to the handle.
 */
using System;
using UnityEngine;
    public class AniControl
    {
        private Animator animator;
        private SpineAniHandle aniHandle;
        private string lastAni;
        
        public void Init(GameObject obj)
        {
            animator = obj.GetComponent<Animator>();
            aniHandle = obj.GetComponent<SpineAniHandle>();
            aniHandle.ResumeAni();
        }

        public void Play(string name, Action callback = null)
        {
            // Clears the previous trigger if it was never consumed, so it cannot fire after the
            // new one; replaying the same name keeps its trigger.
            if (!string.IsNullOrEmpty(lastAni) && lastAni != name)
            {
                animator.ResetTrigger(lastAni);
            }
            animator.SetTrigger(name);
            lastAni = name;
            aniHandle.AddAniBack(name,callback);
        }

        public float GetAnimationTime(string aniname)
        {
            return aniHandle.GetAnimationTime(aniname);
        }
        
        public void Pause()
        {
            aniHandle.PauseAni();
        }
    
        public void Resume()
        {
            aniHandle.ResumeAni();
        }
    }
