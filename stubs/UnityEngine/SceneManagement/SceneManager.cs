// Stand-in for Unity's UnityEngine.SceneManagement (Scene, SceneManager, LoadSceneMode): only the members
// this game calls. Scenes are loaded through Addressables.LoadSceneAsync; see Engine.ActivateScene.
using System;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    internal sealed class SceneData
    {
        public int handle;
        public string name;
        public bool loaded, activating;
    }

    public struct Scene : IEquatable<Scene>
    {
        readonly int m_Handle;
        internal Scene(int handle) { m_Handle = handle; }

        public string name { get { return Engine.SceneInfo(m_Handle)?.name; } }
        public bool isLoaded { get { var d = Engine.SceneInfo(m_Handle); return d != null && d.loaded; } }
        public bool IsValid() { return Engine.SceneInfo(m_Handle) != null; }

        public bool Equals(Scene other) { return m_Handle == other.m_Handle; }
        public override bool Equals(object obj) { return obj is Scene s && Equals(s); }
        public override int GetHashCode() { return m_Handle; }
        public static bool operator ==(Scene a, Scene b) { return a.m_Handle == b.m_Handle; }
        public static bool operator !=(Scene a, Scene b) { return a.m_Handle != b.m_Handle; }
    }

    public static class SceneManager
    {
        /// <summary>
        /// Only these two events exist here; Unity's SceneManager also raises sceneLoaded.
        /// </summary>
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        public static Scene GetActiveScene() { return new Scene(Engine.ActiveScene); }

        internal static void RaiseUnloaded(Scene s)
        {
            try { sceneUnloaded?.Invoke(s); } catch (Exception e) { Engine.LogException(e); }
        }
        internal static void RaiseActiveChanged(Scene from, Scene to)
        {
            try { activeSceneChanged?.Invoke(from, to); } catch (Exception e) { Engine.LogException(e); }
        }
        internal static void ClearEvents() { sceneUnloaded = null; activeSceneChanged = null; }
    }
}
