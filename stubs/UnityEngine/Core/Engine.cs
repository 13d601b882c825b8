// Stand-in: not Unity's API. The stand-in engine's own runtime entry points, which the host (Example/)
// and the tests call: one player-loop frame, the per-frame hook of the packages, the reset between tests,
// and the small registry through which a test supplies authored content (prefab assets, scene builders).
// It also holds the runtime the object model needs: lifecycle messages, destroy queue, Instantiate,
// blank placeholders for content nothing supplies, deferred operations and scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>Raised once a frame after Update and the coroutines, with Time.deltaTime:
        /// DOTween, Spine, Animation/Animator and audio advance here.</summary>
        public static event Action<float> Tick;

        /// <summary>Raised at the start of each frame, before Start and Update (input steps here).</summary>
        public static event Action BeforeUpdate;

        /// <summary>Raised by Reset(): each package clears its static state.</summary>
        public static event Action Resetting;

        /// <summary>Prefab assets by address (Resources path or Addressables key), registered by a test.</summary>
        public static readonly Dictionary<string, GameObject> Prefabs = new Dictionary<string, GameObject>();

        /// <summary>Scene builders by scene address; run when that scene loads, while it is the scene being built.</summary>
        public static readonly Dictionary<string, Action> SceneBuilders = new Dictionary<string, Action>();

        /// <summary>The host's boot root: the object that holds the boot scene's components.</summary>
        public static GameObject BootRoot { get; internal set; }

        /// <summary>Creates the boot root (a root object of the boot scene) and makes it BootRoot.</summary>
        public static GameObject CreateBootRoot(string name) { BootRoot = new GameObject(name); return BootRoot; }

        /// <summary>Creates a prefab asset registered under address in Prefabs: never active, never updated; a
        /// placeholder, so Find/GetComponent on it (and on its copies) create what they ask for.</summary>
        public static GameObject CreatePrefab(string address)
        {
            var go = Placeholder(LastSegment(address), true);
            Prefabs[address] = go;
            return go;
        }

        /// <summary>Sends a message (e.g. OnApplicationPause(bool), OnApplicationFocus(bool)) to every active and
        /// enabled component that has it.</summary>
        public static void Broadcast(string method, object arg)
        {
            foreach (var c in s_Live.ToArray())
                if (!c.m_Destroyed && (c is Behaviour b ? b.isActiveAndEnabled : c.m_GO.activeInHierarchy)) Send(c, method, arg, true);
        }

        /// <summary>The root objects of the loaded scenes (DontDestroyOnLoad ones included), oldest first.</summary>
        public static GameObject[] Roots()
        {
            return s_All.FindAll(g => !g.m_Destroyed && !g.m_Asset && g.m_Transform.m_Parent == null && SceneInfo(g.m_Scene)?.loaded == true).ToArray();
        }

        /// <summary>The object at a '/'-separated path of names from a root (inactive ones too), or null; unlike
        /// Find it never creates anything.</summary>
        public static GameObject Lookup(string path)
        {
            var segs = (path ?? "").Trim('/').Split(new[] { '/' }, 2);
            foreach (var r in Roots())
            {
                if (r.name != segs[0]) continue;
                var t = segs.Length > 1 ? r.m_Transform.FindPath(segs[1], false) : r.m_Transform;
                if (t != null) return t.m_GO;
            }
            return null;
        }

        /// <summary>Runs one frame of the player loop with the given delta time.</summary>
        public static void Frame(float deltaTime)
        {
            Time.Advance(deltaTime);
            RaiseBeforeUpdate();
            RunDeferred();
            RunStarts();
            foreach (var c in s_Live.ToArray())
                if (c.m_Started && !c.m_Destroyed && c is Behaviour b && b.isActiveAndEnabled) Send(c, "Update", null, false);
            Coroutine.StepAll();
            foreach (var type in Event.FrameEvents())   // the GUI phase: OnGUI once for each of the frame's events
            {
                Event.sending = type;
                foreach (var c in s_Live.ToArray())
                    if (c.m_Started && !c.m_Destroyed && c is Behaviour b && b.isActiveAndEnabled) Send(c, "OnGUI", null, false);
            }
            Event.sending = null;
            RaiseTick(Time.deltaTime);
            ProcessDestroys();
        }

        /// <summary>Destroys every object, clears the registries and all static state of the stand-in.</summary>
        public static void Reset()
        {
            foreach (var go in s_All)
            {
                go.m_Destroyed = true;
                foreach (var c in go.m_Components) c.m_Destroyed = true;
            }
            s_All.Clear(); s_Live.Clear(); s_PendingStart.Clear(); s_DestroyQueue.Clear(); s_Deferred.Clear();
            Coroutine.s_All.Clear(); s_Assets.Clear(); s_FillDepth = 0;
            Prefabs.Clear(); SceneBuilders.Clear(); BootRoot = null;
            InitScenes();
            Time.Reset();
            PlayerPrefs.ResetCache();
            SceneManager.ClearEvents();
            Application.targetFrameRate = -1;
            Resetting?.Invoke();
        }

        internal static void RaiseTick(float dt)
        {
            if (Tick == null) return;
            foreach (Action<float> h in Tick.GetInvocationList())
                try { h(dt); } catch (Exception e) { LogException(e); }
        }
        internal static void RaiseBeforeUpdate()
        {
            if (BeforeUpdate == null) return;
            foreach (Action h in BeforeUpdate.GetInvocationList())
                try { h(); } catch (Exception e) { LogException(e); }
        }

        // ---------------------------------------------------------------- objects and messages

        static readonly List<GameObject> s_All = new List<GameObject>();        // every live GameObject, creation order
        static readonly List<Component> s_Live = new List<Component>();         // awoken components, Awake order
        static readonly List<Component> s_PendingStart = new List<Component>();
        static readonly List<Object> s_DestroyQueue = new List<Object>();
        static List<Action> s_Deferred = new List<Action>();
        static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();
        static readonly Dictionary<(Type, string, bool), MethodInfo> s_Methods = new Dictionary<(Type, string, bool), MethodInfo>();
        static readonly Assembly s_StubAssembly = typeof(Engine).Assembly;
        static int s_FillDepth;

        internal static void Register(GameObject go) { go.m_Scene = s_ActiveScene; s_All.Add(go); }

        internal static List<GameObject> AllObjects() { return s_All.FindAll(g => !g.m_Destroyed); }

        internal static void LogException(Exception e)
        {
            if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
            Debug.Write(LogType.Exception, e.GetType().Name + ": " + e.Message, e.StackTrace ?? "");
        }

        static MethodInfo FindMethod(Type type, string name, bool allowArg)
        {
            var key = (type, name, allowArg);
            if (s_Methods.TryGetValue(key, out var m)) return m;
            for (var t = type; t != null && t != typeof(Component) && m == null; t = t.BaseType)
                foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && !mi.IsGenericMethodDefinition && mi.GetParameters().Length <= (allowArg ? 1 : 0)) { m = mi; break; }
            s_Methods[key] = m;
            return m;
        }

        /// <summary>Calls the named method on c if its class has one; exceptions are logged, as Unity does.</summary>
        internal static void Send(Component c, string method, object arg, bool allowArg)
        {
            var m = FindMethod(c.GetType(), method, allowArg);
            if (m == null) return;
            try
            {
                var r = m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg });
                if (r is IEnumerator routine && c is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
            catch (Exception e) { LogException(e); }
        }

        /// <summary>Calls the named method (0 or 1 parameter) on every component of go that has it
        /// (animation events, OnMouseDown/OnMouseUp).</summary>
        internal static void SendMessage(GameObject go, string method, object arg = null)
        {
            if (go == null) return;
            foreach (var c in go.m_Components.ToArray()) if (!c.m_Destroyed) Send(c, method, arg, true);
        }

        static void Activate(Component c)
        {
            if (c.m_Destroyed || c is Transform) return;
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                s_Live.Add(c);
                Send(c, "Awake", null, false);
                if (c.m_Destroyed || !c.m_GO.activeInHierarchy) return;
            }
            if (!(c is Behaviour b) || !b.m_Enabled || c.m_EnableSent) return;
            c.m_EnableSent = true;
            Send(c, "OnEnable", null, false);
            if (!c.m_Started && !s_PendingStart.Contains(c)) s_PendingStart.Add(c);
        }

        static void Deactivate(Component c)
        {
            if (c.m_EnableSent) { c.m_EnableSent = false; Send(c, "OnDisable", null, false); }
            if (c is MonoBehaviour mb) mb.StopAllCoroutines();
        }

        /// <summary>go became active (or inactive) in the hierarchy: Awake/OnEnable (or OnDisable) on its subtree.</summary>
        internal static void HierarchyActiveChanged(GameObject go, bool active) { Visit(go.m_Transform, active, true); }

        static void Visit(Transform t, bool active, bool root)
        {
            if (!root && !t.m_GO.m_Active) return;
            foreach (var c in t.m_GO.m_Components.ToArray())
            {
                if (active != t.m_GO.activeInHierarchy) return;   // a message changed the activation again
                if (active) Activate(c); else Deactivate(c);
            }
            foreach (var ch in t.m_Children.ToArray()) Visit(ch, active, false);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!b.m_Awoken || b.m_Destroyed || !b.m_GO.activeInHierarchy) return;
            if (b.m_Enabled) Activate(b);
            else if (b.m_EnableSent) { b.m_EnableSent = false; Send(b, "OnDisable", null, false); }
        }

        static void RunStarts()
        {
            for (int round = 0; round < 10 && s_PendingStart.Count > 0; round++)
            {
                var list = s_PendingStart.ToArray();
                s_PendingStart.Clear();
                foreach (var c in list)
                {
                    if (c.m_Destroyed || c.m_Started || !((Behaviour)c).isActiveAndEnabled) continue;
                    c.m_Started = true;
                    Send(c, "Start", null, false);
                }
            }
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (go == null || type == null) return null;
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract) throw new ArgumentException("AddComponent: " + type + " is not a concrete Component");
            if (typeof(Transform).IsAssignableFrom(type)) return typeof(RectTransform).IsAssignableFrom(type) ? MakeRect(go) : null;
            foreach (var attr in type.GetCustomAttributes(true))
            {
                if (attr.GetType().Name != "RequireComponent") continue;
                foreach (var f in attr.GetType().GetFields()) if (f.GetValue(attr) is Type req && typeof(Component).IsAssignableFrom(req) && go.GetComponentNoCreate(req) == null) AddComponent(go, req);
                foreach (var p in attr.GetType().GetProperties()) if (p.GetValue(attr) is Type req && typeof(Component).IsAssignableFrom(req) && go.GetComponentNoCreate(req) == null) AddComponent(go, req);
            }
            for (var t = type; t != null; t = t.BaseType)   // UI components live on RectTransforms
                if (t.Namespace == "UnityEngine.UI" || t.Namespace == "UnityEngine.EventSystems") { MakeRect(go); break; }
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GO = go;
            go.m_Components.Add(c);
            if (go.m_Placeholder) FillSerialized(c);
            if (go.activeInHierarchy) Activate(c);
            return c;
        }

        /// <summary>Gives go a RectTransform in place of its Transform, keeping hierarchy and position.</summary>
        internal static RectTransform MakeRect(GameObject go)
        {
            if (go.m_Transform is RectTransform r0) return r0;
            var old = go.m_Transform;
            var r = new RectTransform
            {
                m_GO = go, m_Parent = old.m_Parent, m_Children = old.m_Children, m_LocalPosition = old.m_LocalPosition,
                m_LocalScale = old.m_LocalScale, m_LocalEuler = old.m_LocalEuler, m_Awoken = old.m_Awoken
            };
            foreach (var ch in r.m_Children) ch.m_Parent = r;
            if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = r;
            go.m_Components[go.m_Components.IndexOf(old)] = r;
            go.m_Transform = r;
            return r;
        }

        static bool HasAttribute(MemberInfo m, string name)
        {
            foreach (var a in m.GetCustomAttributes(true)) { var n = a.GetType().Name; if (n == name || n == name + "Attribute") return true; }
            return false;
        }

        /// <summary>A field Unity would serialize: public or [SerializeField], not static/readonly/[NonSerialized], not a delegate.</summary>
        static bool IsSerializedField(FieldInfo f)
        {
            return !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute), false) && !typeof(Delegate).IsAssignableFrom(f.FieldType)
                && (f.IsPublic || HasAttribute(f, "SerializeField"));
        }

        static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && IsSerializableType(t.GetGenericArguments()[0]);
            return t.Assembly == s_StubAssembly || (!t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false));
        }

        static IEnumerable<FieldInfo> InstanceFields(Type type)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component)
                 && t != typeof(Transform) && t != typeof(RectTransform); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }

        /// <summary>On a placeholder, null serialized references get blank objects (as a prefab's fields are
        /// loaded before Awake): each under its own blank holder, both named after the field. Null arrays and
        /// lists become empty.</summary>
        static void FillSerialized(Component c)
        {
            if (s_FillDepth > 3) return;
            s_FillDepth++;
            try
            {
                foreach (var f in InstanceFields(c.GetType()))
                {
                    if (!IsSerializedField(f) || f.GetValue(c) != null) continue;
                    var ft = f.FieldType;
                    if (ft == typeof(GameObject) || (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract))
                    {
                        var holder = c.m_GO.m_Transform.FindPath(f.Name, false) ?? BlankChild(c.m_GO.m_Transform, f.Name);
                        var go = (holder.FindPath(f.Name, false) ?? BlankChild(holder, f.Name)).m_GO;
                        f.SetValue(c, ft == typeof(GameObject) ? (object)go : go.GetComponent(ft));
                    }
                    else if (ft.IsArray) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(ft));
                }
            }
            finally { s_FillDepth--; }
        }

        /// <summary>A blank placeholder object. It has a RectTransform from the start, as it may stand for UI, so
        /// that a transform cached by the game never goes stale when a RectTransform is asked for.</summary>
        static GameObject Placeholder(string name, bool asset)
        {
            var go = new GameObject(name) { m_Placeholder = true, m_Asset = asset };
            MakeRect(go);
            return go;
        }

        /// <summary>A blank child object (a placeholder when its parent is one).</summary>
        internal static Transform BlankChild(Transform parent, string name)
        {
            var go = parent.m_GO.m_Placeholder ? Placeholder(name, false) : new GameObject(name);
            go.m_Active = false;
            go.m_Transform.SetParent(parent, false);
            go.SetActive(true);
            return go.m_Transform;
        }

        // ---------------------------------------------------------------- destroy

        internal static void Destroy(Object obj)
        {
            if (obj == null || s_DestroyQueue.Contains(obj)) return;
            s_DestroyQueue.Add(obj);
        }

        static void ProcessDestroys()
        {
            for (int round = 0; round < 100 && s_DestroyQueue.Count > 0; round++)
            {
                var list = s_DestroyQueue.ToArray();
                s_DestroyQueue.Clear();
                foreach (var o in list) DestroyNow(o);
            }
            s_All.RemoveAll(g => g.m_Destroyed);
            s_Live.RemoveAll(c => c.m_Destroyed);
        }

        internal static void DestroyNow(Object o)
        {
            if (o == null) return;
            if (o is GameObject go)
            {
                if (go.activeInHierarchy) { go.m_Active = false; HierarchyActiveChanged(go, false); }
                SendDestroy(go.m_Transform);
                if (go.m_Transform.m_Parent != null) go.m_Transform.m_Parent.m_Children.Remove(go.m_Transform);
                MarkDestroyed(go.m_Transform);
                if (go == BootRoot) BootRoot = null;
            }
            else if (o is Transform) Debug.LogError("Destroying the transform component is not allowed.");
            else if (o is Component c)
            {
                Deactivate(c);
                if (c.m_Awoken) Send(c, "OnDestroy", null, false);
                c.m_Destroyed = true;
                c.m_GO.m_Components.Remove(c);
            }
            else o.m_Destroyed = true;
        }

        static void SendDestroy(Transform t)
        {
            foreach (var c in t.m_GO.m_Components.ToArray()) if (c.m_Awoken && !c.m_Destroyed) Send(c, "OnDestroy", null, false);
            foreach (var ch in t.m_Children.ToArray()) SendDestroy(ch);
        }

        static void MarkDestroyed(Transform t)
        {
            t.m_GO.m_Destroyed = true;
            foreach (var c in t.m_GO.m_Components) { c.m_Destroyed = true; if (c is MonoBehaviour mb) mb.StopAllCoroutines(); }
            foreach (var ch in t.m_Children) MarkDestroyed(ch);
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.m_GO;
            if (go != null) go.m_Transform.RootGO.m_Scene = DdolScene;
        }

        // ---------------------------------------------------------------- instantiate

        internal static Object Instantiate(Object original, Transform parent, bool worldStays, bool noParent)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var src = original as GameObject ?? (original as Component)?.m_GO;
            if (src == null) return original.CloneAsset();
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var clone = CloneTree(src.m_Transform, map);
            clone.m_Active = false;   // no messages while it is being built
            clone.name = src.name + "(Clone)";
            var st = src.m_Transform; var ct = clone.m_Transform;
            if (noParent || parent == null || worldStays)
            {
                ct.m_LocalPosition = st.position; ct.m_LocalScale = st.WorldScale; ct.m_LocalEuler = st.eulerAngles;
            }
            if (parent != null) ct.SetParent(parent, worldStays);
            foreach (var kv in map)
            {
                if (!(kv.Key is Component sc) || kv.Key is Transform) continue;
                var dc = (Component)kv.Value;
                foreach (var f in InstanceFields(sc.GetType()))
                    if (f.DeclaringType.Assembly == s_StubAssembly ? !f.IsLiteral : IsSerializedField(f) && IsSerializableType(f.FieldType))
                        f.SetValue(dc, Remap(f.GetValue(sc), map));
                if (sc is Behaviour sb) ((Behaviour)dc).m_Enabled = sb.m_Enabled;
            }
            foreach (var kv in map) if (kv.Key is Component sc2) ((Component)kv.Value).OnInstantiated(sc2);
            clone.m_Active = src.m_Active;
            if (clone.activeInHierarchy) HierarchyActiveChanged(clone, true);
            return original is Component oc ? map[oc] : clone;
        }

        static GameObject CloneTree(Transform st, Dictionary<Object, Object> map)
        {
            var sgo = st.m_GO;
            var go = new GameObject(sgo.name) { m_Active = sgo.m_Active, m_Placeholder = sgo.m_Placeholder };
            go.tag = sgo.tag;
            if (st is RectTransform sr) { var r = MakeRect(go); r.m_SizeDelta = sr.m_SizeDelta; r.m_Pivot = sr.m_Pivot; }
            var t = go.m_Transform;
            t.m_LocalPosition = st.m_LocalPosition; t.m_LocalScale = st.m_LocalScale; t.m_LocalEuler = st.m_LocalEuler;
            map[sgo] = go; map[st] = t;
            foreach (var c in sgo.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var dc = (Component)Activator.CreateInstance(c.GetType(), true);
                dc.m_GO = go;
                go.m_Components.Add(dc);
                map[c] = dc;
            }
            foreach (var ch in st.m_Children)
            {
                var cc = CloneTree(ch, map);
                cc.m_Transform.m_Parent = t;
                t.m_Children.Add(cc.m_Transform);
            }
            return go;
        }

        static readonly MethodInfo s_MemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>A copied field value: references into the copied tree point at the copies; arrays and collections
        /// are new; UnityEvents are new and empty (runtime listeners are not copied); [Serializable] classes are
        /// copied one level deep.</summary>
        static object Remap(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case Delegate _: return v;
                case Array a when a.Rank == 1:
                    var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(Remap(a.GetValue(i), map), i);
                    return na;
            }
            var t = v.GetType();
            if (t.IsValueType) return v;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) nl.Add(Remap(e, map));
                return nl;
            }
            if (t.Namespace == "System.Collections.Generic")   // other collections: a shallow copy
                try { return Activator.CreateInstance(t, v); } catch (MissingMethodException) { return v; }
            for (var b = t; b != null; b = b.BaseType) if (b.Namespace == "UnityEngine.Events" && t.GetConstructor(Type.EmptyTypes) != null) return Activator.CreateInstance(t);
            if (t.Assembly != s_StubAssembly && t.IsDefined(typeof(SerializableAttribute), false)) return s_MemberwiseClone.Invoke(v, null);
            return v;
        }

        // ---------------------------------------------------------------- placeholders and assets

        internal static string LastSegment(string path)
        {
            var s = path ?? "";
            int i = s.LastIndexOf('/');
            return i >= 0 ? s.Substring(i + 1) : s;
        }

        /// <summary>The active object with this name ('/'-path from a root when it holds a '/'), or null.</summary>
        internal static GameObject FindActive(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (name.IndexOf('/') >= 0)
            {
                var segs = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (var go in s_All)
                {
                    if (go.m_Destroyed || go.m_Transform.m_Parent != null || go.name != segs[0]) continue;
                    var t = segs.Length > 1 ? go.m_Transform.FindPath(segs[1], false) : go.m_Transform;
                    if (t != null && t.m_GO.activeInHierarchy) return t.m_GO;
                }
                return null;
            }
            foreach (var go in s_All) if (!go.m_Destroyed && go.name == name && go.activeInHierarchy) return go;
            return null;
        }

        /// <summary>A scene object looked up by name (or by tag when tag is given): the active one that exists,
        /// else a new blank placeholder, under the boot root while the boot scene is active.</summary>
        internal static GameObject SceneObject(string name, string tag = null)
        {
            GameObject found = null;
            if (tag == null) found = FindActive(name);
            else foreach (var go in s_All) if (!go.m_Destroyed && go.tag == tag && go.activeInHierarchy) { found = go; break; }
            if (found != null) return found;
            var ph = Placeholder(LastSegment(name), false);
            if (tag != null) ph.tag = tag;
            if (s_ActiveScene == BootScene && BootRoot != null) ph.m_Transform.SetParent(BootRoot.m_Transform, false);
            return ph;
        }

        static void MakeAsset(GameObject go)
        {
            if (go.m_Asset) return;
            if (go.m_Transform.m_Parent != null) go.m_Transform.SetParent(null, false);
            bool was = go.activeInHierarchy;
            go.m_Asset = true;
            if (was) HierarchyActiveChanged(go, false);
        }

        /// <summary>The asset at an address (Resources path or Addressables key): a registered prefab, a text
        /// file under the game's folder, or a blank placeholder; null (or an exception when throwIfMissing)
        /// for a text asset whose file does not exist.</summary>
        internal static object LoadAsset(Type type, string key, bool throwIfMissing)
        {
            key = key ?? "";
            if (Prefabs.TryGetValue(key, out var pf) && pf != null)
            {
                MakeAsset(pf);
                if (type.IsAssignableFrom(typeof(GameObject))) return pf;
                if (typeof(Component).IsAssignableFrom(type)) return pf.GetComponent(type);
            }
            var file = Path.Combine(AppContext.BaseDirectory, key);
            if (type == typeof(TextAsset) || (type == typeof(object) && File.Exists(file)))
            {
                if (s_Assets.TryGetValue("T|" + key, out var ta)) return ta;
                if (!File.Exists(file))
                {
                    if (throwIfMissing) throw new FileNotFoundException("No text asset at address " + key, file);
                    return null;
                }
                var asset = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
                s_Assets["T|" + key] = asset;
                return asset;
            }
            if (type.IsAssignableFrom(typeof(GameObject)) || typeof(Component).IsAssignableFrom(type))
            {
                if (!s_Assets.TryGetValue("G|" + key, out var g))
                    s_Assets["G|" + key] = g = Placeholder(LastSegment(key), true);
                var go = (GameObject)g;
                return type.IsAssignableFrom(typeof(GameObject)) ? go : (object)go.GetComponent(type);
            }
            if (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract)
            {
                var k = type.FullName + "|" + key;
                if (!s_Assets.TryGetValue(k, out var o))
                {
                    o = (Object)Activator.CreateInstance(type, true);
                    o.name = Path.GetFileNameWithoutExtension(LastSegment(key));
                    s_Assets[k] = o;
                }
                return o;
            }
            if (throwIfMissing) throw new InvalidOperationException("No asset of type " + type + " at address " + key);
            return null;
        }

        // ---------------------------------------------------------------- deferred operations and scenes

        /// <summary>Runs the action at the start of the next frame (operations finish on the next frame).</summary>
        internal static void Defer(Action a) { s_Deferred.Add(a); }

        static void RunDeferred()
        {
            var list = s_Deferred;
            s_Deferred = new List<Action>();
            foreach (var a in list) try { a(); } catch (Exception e) { LogException(e); }
        }

        internal const int DdolScene = 1, BootScene = 2;
        static readonly Dictionary<int, SceneData> s_Scenes = new Dictionary<int, SceneData>();
        static int s_ActiveScene = BootScene, s_NextScene;

        static Engine() { InitScenes(); }

        static void InitScenes()
        {
            s_Scenes.Clear();
            s_Scenes[DdolScene] = new SceneData { handle = DdolScene, name = "DontDestroyOnLoad", loaded = true };
            s_Scenes[BootScene] = new SceneData { handle = BootScene, name = "Boot", loaded = true };
            s_ActiveScene = BootScene;
            s_NextScene = BootScene + 1;
        }

        internal static int ActiveScene { get { return s_ActiveScene; } }
        internal static SceneData SceneInfo(int handle) { return s_Scenes.TryGetValue(handle, out var d) ? d : null; }

        internal static SceneData NewScene(string key)
        {
            var d = new SceneData { handle = s_NextScene++, name = LastSegment(key) };
            s_Scenes[d.handle] = d;
            return d;
        }

        /// <summary>Makes a loaded scene active: a Single load destroys the old scene's objects (those kept by
        /// DontDestroyOnLoad stay), runs the scene's builder, then raises sceneUnloaded and activeSceneChanged.</summary>
        internal static void ActivateScene(SceneData scene, string key, LoadSceneMode mode)
        {
            if (scene.loaded) return;
            var old = s_ActiveScene;
            if (mode == LoadSceneMode.Single)
            {
                foreach (var go in s_All.ToArray())
                    if (!go.m_Destroyed && !go.m_Asset && go.m_Transform.m_Parent == null && go.m_Scene == old) DestroyNow(go);
                s_Scenes[old].loaded = false;
            }
            scene.loaded = true;
            s_ActiveScene = scene.handle;
            if (key != null && SceneBuilders.TryGetValue(key, out var build) && build != null)
                try { build(); } catch (Exception e) { LogException(e); }
            if (mode == LoadSceneMode.Single) SceneManager.RaiseUnloaded(new Scene(old));
            SceneManager.RaiseActiveChanged(new Scene(old), new Scene(scene.handle));
        }
    }
}
