// Stand-in for Unity's coroutines and yield instructions (Coroutine, YieldInstruction, WaitForSeconds,
// AsyncOperation): only what this game and its tests use. Stepped by Engine.Frame after Update.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    /// <summary>Unity's operation object (scene activation, UnloadUnusedAssets); a coroutine yielding it waits until done.</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal bool m_Done;
        Action<AsyncOperation> m_Completed;
        public bool isDone { get { return m_Done; } }
        /// <summary>
        /// Progress is only ever 0 or 1 here, while Unity reports values in between as the
        /// operation runs.
        /// </summary>
        public float progress { get { return m_Done ? 1f : 0f; } }
        public event Action<AsyncOperation> completed
        {
            add { if (m_Done) value(this); else m_Completed += value; }
            remove { m_Completed -= value; }
        }
        internal void Finish() { if (m_Done) return; m_Done = true; var c = m_Completed; m_Completed = null; c?.Invoke(this); }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal static readonly List<Coroutine> s_All = new List<Coroutine>();
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Root;
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        object m_Wait;
        int m_WaitFrame;
        float m_WaitUntil;
        internal bool m_Done;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new ArgumentNullException(nameof(routine));
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { m_Owner = owner, m_Root = routine };
            co.m_Stack.Push(routine);
            owner.m_Coroutines.Add(co);
            s_All.Add(co);
            co.Step();
            return co;
        }

        internal void Stop()
        {
            m_Done = true;
            m_Stack.Clear();
            m_Owner.m_Coroutines.Remove(this);
        }

        bool Ready()
        {
            switch (m_Wait)
            {
                case null: return true;
                case WaitForSeconds _: return Time.time >= m_WaitUntil;
                case Coroutine c: return c.m_Done;
                case AsyncOperation op: return op.isDone;
                default: return Time.frameCount > m_WaitFrame;
            }
        }

        /// <summary>Runs the routine until it waits on something that is not ready yet.</summary>
        internal void Step()
        {
            while (!m_Done)
            {
                if (!Ready()) return;
                m_Wait = null;
                var top = m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Engine.LogException(e); Stop(); return; }
                if (m_Done) return;   // the routine stopped itself (StopCoroutine, or its object was deactivated)
                if (!moved)
                {
                    m_Stack.Pop();
                    if (m_Stack.Count == 0) { Stop(); return; }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested) { m_Stack.Push(nested); continue; }
                if (y is WaitForSeconds w) m_WaitUntil = Time.time + w.m_Seconds;
                m_Wait = y ?? NextFrame;
                m_WaitFrame = Time.frameCount;
                return;
            }
        }

        static readonly object NextFrame = new object();

        /// <summary>One coroutine pass of the player loop; coroutines of destroyed or inactive objects stop.</summary>
        internal static void StepAll()
        {
            foreach (var co in s_All.ToArray())
            {
                if (co.m_Done) continue;
                if (co.m_Owner == null || !co.m_Owner.gameObject.activeInHierarchy) { co.Stop(); continue; }
                co.Step();
            }
            s_All.RemoveAll(c => c.m_Done);
        }
    }
}
