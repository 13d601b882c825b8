// Stand-in for Unity's Animator, AnimatorStateInfo and StateMachineBehaviour: only the members this game calls.
// No controller asset exists here: a trigger (or Play) moves the Animator to the state of that name on its next
// tick; a state lasts one second a pass. A test may give a state behaviours through EngineAnimator.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal string m_Name;
        public int shortNameHash => Animator.StringToHash(m_Name ?? "");
        public float normalizedTime { get; internal set; }
        public float length => 1f;
    }

    public abstract class StateMachineBehaviour : Object
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMachineExit(Animator animator, int stateMachinePathHash) { }
        internal StateMachineBehaviour Copy() => (StateMachineBehaviour)MemberwiseClone();
    }

    public class Animator : Behaviour
    {
        [SerializeField] float m_Speed = 1f;
        [SerializeField] internal List<string> m_BehaviourStates = new List<string>();
        [SerializeField] internal List<StateMachineBehaviour> m_Behaviours = new List<StateMachineBehaviour>();
        readonly List<string> triggers = new List<string>();
        List<StateMachineBehaviour> instances;   // this Animator's own copies of the behaviours, made on first use
        string state, pendingPlay;
        float stateTime;

        static Animator()
        {
            Engine.Tick += dt =>
            {
                foreach (var a in Live<Animator>.All())
                    if (a.enabled && Live<Animator>.Active(a)) a.Advance(dt);
            };
        }

        public float speed { get => m_Speed; set => m_Speed = value; }

        // A copy made by Instantiate starts in no state, with its own behaviour copies and no triggers set.
        internal override void OnInstantiated(Component original) { instances = null; state = pendingPlay = null; triggers.Clear(); stateTime = 0; }

        /// <summary>CRC-32 of the name, as Unity's hashes of state and parameter names.</summary>
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return unchecked((int)~crc);
        }

        public void SetTrigger(string name) { if (!triggers.Contains(name)) triggers.Add(name); Live<Animator>.Add(this); }
        public void ResetTrigger(string name) { triggers.Remove(name); }
        public void Play(string stateName) { pendingPlay = stateName; Live<Animator>.Add(this); }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            new AnimatorStateInfo { m_Name = state, normalizedTime = stateTime };

        void Advance(float dt)
        {
            string next = pendingPlay;
            pendingPlay = null;
            if (next == null && triggers.Count > 0) { next = triggers[0]; triggers.RemoveAt(0); }
            if (next != null) Switch(next);
            else stateTime += dt * m_Speed;
        }

        void Switch(string next)
        {
            if (instances == null) { instances = new List<StateMachineBehaviour>(); foreach (var b in m_Behaviours) instances.Add(b.Copy()); }
            if (state != null)
            {
                var old = GetCurrentAnimatorStateInfo(0);
                for (int i = 0; i < instances.Count; i++) if (m_BehaviourStates[i] == state) instances[i].OnStateExit(this, old, 0);
            }
            state = next;
            stateTime = 0;
            var info = GetCurrentAnimatorStateInfo(0);
            for (int i = 0; i < instances.Count; i++) if (m_BehaviourStates[i] == state) instances[i].OnStateEnter(this, info, 0);
        }
    }

    /// <summary>Stand-in only, not Unity's API: what an Animator Controller asset would hold, supplied by a test.</summary>
    public static class EngineAnimator
    {
        /// <summary>Gives the state of that name a behaviour (each Animator, and each copy made by Instantiate,
        /// runs its own copy of it). OnStateEnter runs when the state is entered, OnStateExit when it is left.</summary>
        public static void AddStateBehaviour(Animator animator, string state, StateMachineBehaviour behaviour)
        {
            animator.m_BehaviourStates.Add(state);
            animator.m_Behaviours.Add(behaviour);
        }
    }
}
