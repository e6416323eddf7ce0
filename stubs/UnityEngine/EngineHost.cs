// Stand-in for the Unity engine (UnityEngine): the host's side of the engine (settings, frame loop, scene loading, messages).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static string ResourcesPath, DataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "glib_data");
        public static RuntimePlatform Platform = RuntimePlatform.WindowsPlayer;
        public static Func<string, bool> SceneBuilder;
        public static Func<string, Type, Object> PrefabProvider;
        public static float DeltaTime = 1f / 30f;
        public static event Action<float> FrameSystems;
        public static List<string> Log = new List<string>();
        public static bool EchoLog = true, DebugBuild = true, Quit;
        public static List<string> SceneNames = new List<string>();
        public static List<string> OpenedURLs = new List<string>();
        static string s_PrefsPath;
        public static string PrefsPath { get { return s_PrefsPath; } set { PlayerPrefs.Host_Flush(); s_PrefsPath = value; PlayerPrefs.Host_Reload(); } }

        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> s_StartPending = new List<MonoBehaviour>();
        static readonly List<Component> s_Deferred = new List<Component>();
        internal static int s_Defer, s_AssetMode;
        static readonly List<KeyValuePair<Object, float>> s_DestroyQueue = new List<KeyValuePair<Object, float>>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal class Invocation { public MonoBehaviour Owner; public string Method; public float Time, Rate; }
        internal static readonly List<Invocation> s_Invokes = new List<Invocation>();
        internal class PendingLoad { public string Name; public bool Additive; public AsyncOperation Op; }
        static readonly List<PendingLoad> s_Loads = new List<PendingLoad>();
        static float s_FixedAcc;

        // Type names qualified with the engine's assembly (UnityEngine) or the plug-ins' (Assembly-CSharp-firstpass) find this one.
        static EngineHost()
        {
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) => new AssemblyName(e.Name).Name == "UnityEngine" || new AssemblyName(e.Name).Name == "Assembly-CSharp-firstpass" ? typeof(EngineHost).Assembly : null;
            // As in the engine, an exception left on a worker thread (a socket callback) is printed and ends only that callback.
            System.Runtime.ExceptionServices.ExceptionHandling.SetUnhandledExceptionHandler(e => { Console.WriteLine("[Exception] (worker thread) " + e.GetType().Name + ": " + e.Message); return true; });
        }

        // Lets the last requests land, destroys every object (OnDestroy runs, as when the app closes) and clears every timer,
        // queue and engine state (sign-in, server, GUI, random seed; host settings stay), so each test starts fresh.
        public static void Reset()
        {
            WWW.Host_Settle();
            foreach (GameObject go in s_Objects.ToArray()) if (go.m_Transform.m_Parent == null) DestroyNow(go);
            foreach (GameObject go in s_Objects) { go.m_Destroyed = true; foreach (Component c in go.m_Comps) c.m_Destroyed = true; }
            s_Objects.Clear(); s_Behaviours.Clear(); s_StartPending.Clear(); s_Deferred.Clear(); s_DestroyQueue.Clear();
            s_Coroutines.Clear(); s_Invokes.Clear(); s_Loads.Clear(); s_Defer = s_AssetMode = 0; s_FixedAcc = 0;
            Time.Host_Reset(); Resources.Host_Clear(); PlayerPrefs.Host_Flush(); PlayerPrefs.Host_Reload();
            Application.loadedLevelName = ""; Application.loadedLevel = -1; Application.s_Quitting = false;
            Quit = false; OpenedURLs.Clear(); Log.Clear();
            Social.Active = new SocialPlatforms.Local(); Social.Host_Achievements.Clear(); Social.Host_Scores.Clear();
            Network.Disconnect(); GUIUtility.hotControl = GUIUtility.keyboardControl = 0; GUI.Host_Drawn.Clear(); Random.s_Rng = new System.Random(0);
            GUI.s_NextName = null; GUI.s_Named.Clear(); GUILayout.s_Mem.Clear(); GUILayout.s_Frames.Clear();
        }

        // Builds objects as assets (prefabs): not in the scene, no messages; Instantiate makes live copies.
        public static T MakeAsset<T>(Func<T> build)
        {
            s_AssetMode++;
            try { return build(); } finally { s_AssetMode--; }
        }

        // Loads a scene at once (Application.LoadLevel* wait for the end of the frame).
        public static void LoadScene(string name, bool additive = false)
        {
            if (!additive)
            {
                foreach (GameObject go in s_Objects.ToArray())
                    if (!go.m_Destroyed && go.m_Transform.m_Parent == null && !go.m_Keep) DestroyNow(go);
                Time.timeSinceLevelLoad = 0;
            }
            Console.WriteLine("[Scene] " + name);
            s_Defer++;
            try { if (SceneBuilder == null || !SceneBuilder(name)) Debug.LogWarning("Scene '" + name + "' has no builder"); }
            catch (Exception e) { Debug.LogException(e); }
            finally { EndDefer(); }
            int index = SceneNames.IndexOf(name);
            Application.loadedLevelName = name; Application.loadedLevel = index;
            SendToAll("OnLevelWasLoaded", index, true);
        }

        internal static void SendToAll(string msg, object arg, bool hasArg)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                if (mb.m_Awoken && !mb.m_Destroyed && mb.m_GO.activeInHierarchy) Send(mb, msg, arg, hasArg);
        }

        internal static void QueueLoad(string name, bool additive, AsyncOperation op)
        {
            if (!Application.CanStreamedLevelBeLoaded(name)) { Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings."); if (op != null) op.m_Done = true; return; }
            s_Loads.Add(new PendingLoad { Name = name, Additive = additive, Op = op });
        }

        public static void Frame()
        {
            WWW.Host_Settle();
            Input.Host_BeginFrame();
            Time.Host_Advance(DeltaTime);
            RunStarts();
            if (Time.timeScale > 0)
            {
                float dt = Time.deltaTime;
                s_FixedAcc += dt;
                // At most 10 FixedUpdate steps run in one frame, and a leftover longer than one
                // step is then dropped. With a fixedDeltaTime of 0.02 and a 0.5 s frame, 10 steps
                // cover 0.2 s and the other 0.3 s is lost. Unity bounds catch-up by
                // Time.maximumDeltaTime instead.
                for (int n = 0; s_FixedAcc >= Time.fixedDeltaTime && n < 10; n++)
                {
                    s_FixedAcc -= Time.fixedDeltaTime;
                    Time.deltaTime = Time.fixedDeltaTime;
                    CallAll("FixedUpdate");
                    ResumeCoroutines(1);
                }
                if (s_FixedAcc > Time.fixedDeltaTime) s_FixedAcc = 0;
                Time.deltaTime = dt;
            }
            CallAll("Update");
            RunInvokes();
            ResumeCoroutines(0);
            if (FrameSystems != null) FrameSystems(Time.deltaTime);
            CallAll("LateUpdate");
            List<Action> gui = new List<Action>();
            foreach (MonoBehaviour mb in s_Behaviours)
            {
                MethodInfo[] m = Methods(mb.GetType(), "OnGUI");
                if (m.Length > 0 && mb.m_Started && mb.IsLive) { MonoBehaviour b = mb; gui.Add(() => { if (b.IsLive) Call(b, m[0], null); }); }
            }
            GUI.Host_RunOnGUI(gui);
            ResumeCoroutines(2);
            Input.Host_EndFrame();
            for (int i = 0; i < s_DestroyQueue.Count; i++)
                if (s_DestroyQueue[i].Value <= Time.time) { Object o = s_DestroyQueue[i].Key; s_DestroyQueue.RemoveAt(i--); DestroyNow(o); }
            s_Behaviours.RemoveAll(b => b.m_Destroyed);
            s_Coroutines.RemoveAll(c => c.m_Done);
            PlayerPrefs.Host_Flush();
            while (s_Loads.Count > 0)
            {
                PendingLoad l = s_Loads[0]; s_Loads.RemoveAt(0);
                LoadScene(l.Name, l.Additive);
                if (l.Op != null) l.Op.m_Done = true;
            }
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 8 && s_StartPending.Count > 0; pass++)
            {
                MonoBehaviour[] list = s_StartPending.ToArray();
                s_StartPending.Clear();
                bool any = false;
                foreach (MonoBehaviour mb in list)
                {
                    if (mb.m_Destroyed || mb.m_Started) continue;
                    if (!mb.IsLive) { s_StartPending.Add(mb); continue; }
                    mb.m_Started = any = true;
                    Send(mb, "Start", null, false);
                }
                if (!any) break;
            }
        }

        static void CallAll(string msg)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (!mb.m_Started || !mb.IsLive) continue;
                MethodInfo[] m = Methods(mb.GetType(), msg);
                if (m.Length > 0) Call(mb, m[0], null);
            }
        }

        static void RunInvokes()
        {
            foreach (Invocation inv in s_Invokes.ToArray())
            {
                if (inv.Owner.m_Destroyed) { s_Invokes.Remove(inv); continue; }
                if (inv.Time > Time.time || !s_Invokes.Contains(inv)) continue;
                if (inv.Rate < 0) s_Invokes.Remove(inv); else inv.Time += Math.Max(inv.Rate, 0.0001f);
                if (!Send(inv.Owner, inv.Method, null, false)) Debug.LogError("Trying to Invoke method: " + inv.Owner.GetType().Name + "." + inv.Method + " couldn't be called.");
            }
        }

        // phase 0: after Update (null, WaitForSeconds, Coroutine, WWW, AsyncOperation), 1: after FixedUpdate, 2: end of frame.
        static void ResumeCoroutines(int phase)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Done) continue;
                if (co.m_Owner.m_Destroyed || !co.m_Owner.gameObject.activeInHierarchy) { co.m_Done = true; continue; }
                object w = co.m_Wait;
                bool ready;
                if (w is WaitForFixedUpdate) ready = phase == 1;
                else if (w is WaitForEndOfFrame) ready = phase == 2;
                else if (phase != 0 || co.m_Frame >= Time.frameCount) ready = false;
                else if (w is WaitForSeconds) ready = Time.time >= co.m_Until;
                else if (w is Coroutine) ready = ((Coroutine)w).m_Done;
                else if (w is WWW) ready = ((WWW)w).isDone;
                else if (w is AsyncOperation) ready = ((AsyncOperation)w).isDone;
                else ready = true;
                if (ready) Step(co);
            }
        }

        internal static void Step(Coroutine co)
        {
            while (!co.m_Done)
            {
                IEnumerator top = co.m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.m_Done = true; return; }
                if (!moved) { co.m_Stack.Pop(); if (co.m_Stack.Count == 0) co.m_Done = true; continue; }
                object cur = top.Current;
                if (cur is IEnumerator) { co.m_Stack.Push((IEnumerator)cur); continue; }
                co.m_Wait = cur; co.m_Frame = Time.frameCount;
                if (cur is WaitForSeconds) co.m_Until = Time.time + ((WaitForSeconds)cur).m_Seconds;
                return;
            }
        }

        // ---- object life cycle ----

        internal static void Activated(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null || c.m_Destroyed || c.m_GO.m_Asset) return;
            if (s_Defer > 0) { if (!s_Deferred.Contains(c)) s_Deferred.Add(c); return; }
            if (!c.m_GO.activeInHierarchy) return;
            if (!mb.m_Awoken) { mb.m_Awoken = true; s_StartPending.Add(mb); Send(mb, "Awake", null, false); }
            Enable(mb);
        }

        internal static void Enable(MonoBehaviour mb)
        {
            if (mb.m_Live || !mb.m_Awoken || mb.m_Destroyed || !mb.m_Enabled || !mb.m_GO.activeInHierarchy) return;
            mb.m_Live = true;
            Send(mb, "OnEnable", null, false);
        }

        internal static void Disable(MonoBehaviour mb)
        {
            if (!mb.m_Live) return;
            mb.m_Live = false;
            Send(mb, "OnDisable", null, false);
        }

        internal static void EndDefer()
        {
            if (--s_Defer > 0) return;
            while (s_Deferred.Count > 0)
            {
                Component[] list = s_Deferred.ToArray();
                s_Deferred.Clear();
                foreach (Component c in list) Activated(c);
            }
        }

        // Runs change (which may alter activeSelf or parents under root) and sends OnEnable/OnDisable where activeInHierarchy changed.
        internal static void ChangeActivation(GameObject root, Action change)
        {
            List<GameObject> tree = new List<GameObject>();
            Collect(root, tree);
            bool[] before = new bool[tree.Count];
            for (int i = 0; i < tree.Count; i++) before[i] = tree[i].activeInHierarchy;
            change();
            for (int i = 0; i < tree.Count; i++)
            {
                GameObject go = tree[i];
                if (go.m_Destroyed || go.m_Asset || go.activeInHierarchy == before[i]) continue;
                foreach (Component c in go.m_Comps.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb == null) continue;
                    if (before[i]) { Disable(mb); StopCoroutines(mb, null); }
                    else Activated(mb);
                }
            }
        }

        internal static void Collect(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform t in go.m_Transform.m_Children.ToArray()) Collect(t.m_GO, list);
        }

        internal static void Register(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && !c.m_GO.m_Asset) s_Behaviours.Add(mb);
        }

        internal static void QueueDestroy(Object o, float t)
        {
            if (o == null) return;
            foreach (KeyValuePair<Object, float> e in s_DestroyQueue) if (ReferenceEquals(e.Key, o)) return;
            s_DestroyQueue.Add(new KeyValuePair<Object, float>(o, Time.time + Math.Max(t, 0)));
        }

        internal static void DestroyNow(Object o)
        {
            if (ReferenceEquals(o, null) || o.m_Destroyed) return;
            GameObject go = o as GameObject;
            Component comp = o as Component;
            if (go != null)
            {
                List<GameObject> tree = new List<GameObject>();
                Collect(go, tree);
                foreach (GameObject g in tree) foreach (Component c in g.m_Comps.ToArray()) if (c is MonoBehaviour) Disable((MonoBehaviour)c);
                foreach (GameObject g in tree) foreach (Component c in g.m_Comps.ToArray()) if (c is MonoBehaviour && ((MonoBehaviour)c).m_Awoken && !c.m_Destroyed) Send((MonoBehaviour)c, "OnDestroy", null, false);
                if (go.m_Transform.m_Parent != null) go.m_Transform.m_Parent.m_Children.Remove(go.m_Transform);
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.m_Comps) Dead(c);
                    g.m_Destroyed = true;
                    s_Objects.Remove(g);
                }
            }
            else if (comp != null)
            {
                if (comp is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
                MonoBehaviour mb = comp as MonoBehaviour;
                if (mb != null) { Disable(mb); if (mb.m_Awoken) Send(mb, "OnDestroy", null, false); }
                Dead(comp);
                comp.m_GO.m_Comps.Remove(comp);
            }
            else o.m_Destroyed = true;
        }

        static void Dead(Component c)
        {
            c.m_Destroyed = true;
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null) return;
            StopCoroutines(mb, null);
            s_Invokes.RemoveAll(i => i.Owner == mb);
            s_StartPending.Remove(mb);
        }

        internal static void StopCoroutines(MonoBehaviour mb, Func<Coroutine, bool> which)
        {
            foreach (Coroutine co in s_Coroutines) if (co.m_Owner == mb && (which == null || which(co))) co.m_Done = true;
        }

        // ---- messages: methods found by name on the script's class and its bases, any visibility ----

        static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> s_Methods = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static MethodInfo[] Methods(Type t, string name)
        {
            Dictionary<string, MethodInfo[]> d;
            if (!s_Methods.TryGetValue(t, out d)) s_Methods[t] = d = new Dictionary<string, MethodInfo[]>();
            MethodInfo[] r;
            if (d.TryGetValue(name, out r)) return r;
            List<MethodInfo> found = new List<MethodInfo>();
            for (Type b = t; b != null && b != typeof(MonoBehaviour) && found.Count == 0; b = b.BaseType)
                foreach (MethodInfo m in b.GetMethods(All))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1) found.Add(m);
            return d[name] = found.ToArray();
        }

        internal static bool Send(MonoBehaviour mb, string name, object arg, bool hasArg)
        {
            MethodInfo[] ms = Methods(mb.GetType(), name);
            if (ms.Length == 0) return false;
            MethodInfo pick = null;
            object[] args = null;
            if (hasArg)
                foreach (MethodInfo m in ms)
                {
                    ParameterInfo[] p = m.GetParameters();
                    object v;
                    if (p.Length == 1 && Fit(arg, p[0].ParameterType, out v)) { pick = m; args = new[] { v }; break; }
                }
            if (pick == null) foreach (MethodInfo m in ms) if (m.GetParameters().Length == 0) { pick = m; break; }
            if (pick == null) Debug.LogError("Failed to call function " + name + " of class " + mb.GetType().Name + ": " + (hasArg ? "the argument (" + (arg != null ? arg.GetType().Name : "null") + ") does not fit its parameter" : "the function requires 1 parameter"));
            else Call(mb, pick, args);
            return true;
        }

        static bool Fit(object arg, Type pt, out object v)
        {
            v = arg;
            if (arg == null) return !pt.IsValueType;
            if (pt.IsInstanceOfType(arg)) return true;
            AnimationEvent ae = arg as AnimationEvent;
            if (ae != null)
            {
                v = pt == typeof(int) ? ae.intParameter : pt == typeof(float) ? ae.floatParameter : pt == typeof(string) ? ae.stringParameter : (object)ae.objectReferenceParameter;
                return v == null ? !pt.IsValueType : pt.IsInstanceOfType(v);
            }
            try
            {
                if (pt.IsEnum && arg is IConvertible) { v = Enum.ToObject(pt, arg); return true; }
                if (pt.IsPrimitive && arg is IConvertible) { v = Convert.ChangeType(arg, pt); return true; }
            }
            catch (Exception) { }
            return false;
        }

        internal static object Call(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            object r;
            try { r = m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, args, null); }
            catch (Exception e) { Debug.LogException(e); return null; }
            IEnumerator it = r as IEnumerator;
            // Any message whose method returns an IEnumerator is started as a coroutine, Update,
            // LateUpdate, FixedUpdate and OnGUI included, where Unity refuses those as coroutines.
            if (it != null) mb.StartCoroutine(it);
            return r;
        }

        internal static bool Message(GameObject go, string name, object arg, bool hasArg)
        {
            if (go == null || !go.activeInHierarchy) return false;
            bool any = false;
            foreach (Component c in go.m_Comps.ToArray())
                if (c is MonoBehaviour && !c.m_Destroyed && Send((MonoBehaviour)c, name, arg, hasArg)) any = true;
            return any;
        }

        internal static void NoReceiver(string name, SendMessageOptions opt, bool any, GameObject go)
        {
            if (!any && opt == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + name + " has no receiver! (" + (go != null ? go.name : "null") + ")");
        }

        // ---- Instantiate: copies a GameObject tree; scripts get their serialized fields, engine parts all fields ----

        internal static Object Instantiate(Object original, bool place, Vector3 pos, Quaternion rot)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject;
            Component srcComp = original as Component;
            if (srcGo == null && srcComp == null)
            {
                Object o = original.Host_Clone();
                o.name = original.name + "(Clone)";
                return o;
            }
            if (srcGo == null) srcGo = srcComp.m_GO;
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            s_Defer++;
            try
            {
                GameObject copy = CopyTree(srcGo, null, map, pairs);
                copy.name = srcGo.name + "(Clone)";
                copy.m_Transform.position = place ? pos : srcGo.m_Transform.position;
                copy.m_Transform.rotation = place ? rot : srcGo.m_Transform.rotation;
                foreach (KeyValuePair<Component, Component> p in pairs) CopyFields(p.Key, p.Value, map);
                foreach (KeyValuePair<Component, Component> p in pairs) Activated(p.Value);
                return srcComp != null ? (Object)map[srcComp] : copy;
            }
            finally { EndDefer(); }
        }

        static GameObject CopyTree(GameObject s, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject g = new GameObject(s.name);
            g.m_Active = s.m_Active; g.m_Tag = s.m_Tag; g.layer = s.layer; g.hideFlags = s.hideFlags;
            map[s] = g; map[s.m_Transform] = g.m_Transform;
            Transform t = g.m_Transform;
            t.m_LocalPosition = s.m_Transform.m_LocalPosition; t.m_LocalRotation = s.m_Transform.m_LocalRotation; t.m_LocalScale = s.m_Transform.m_LocalScale;
            if (parent != null) { t.m_Parent = parent; parent.m_Children.Add(t); }
            foreach (Component c in s.m_Comps)
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.m_GO = g; g.m_Comps.Add(n); Register(n);
                map[c] = n; pairs.Add(new KeyValuePair<Component, Component>(c, n));
            }
            foreach (Transform child in s.m_Transform.m_Children.ToArray()) CopyTree(child.m_GO, t, map, pairs);
            return g;
        }

        static readonly Assembly s_Engine = typeof(Object).Assembly, s_Core = typeof(object).Assembly;

        static void CopyFields(Component o, Component c, Dictionary<object, object> map)
        {
            bool all = o.GetType().Assembly == s_Engine;
            if (o is Behaviour) ((Behaviour)c).m_Enabled = ((Behaviour)o).m_Enabled;
            for (Type t = o.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(All))
                    if (all || ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && Serializable(f.FieldType)))
                        f.SetValue(c, CloneValue(f.GetValue(o), map));
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (t.IsInterface || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t) || t.Assembly == s_Core || t.IsGenericType) return false;
            return t.Assembly == s_Engine || t.IsDefined(typeof(SerializableAttribute), false);
        }

        static object CloneValue(object v, Dictionary<object, object> map)
        {
            // A null field stays null in the copy, where Unity's serializer fills a null field of
            // a serializable class with a new instance.
            if (v == null) return null;
            Type t = v.GetType();
            if (t.IsValueType || v is string || v is Delegate || v is MemberInfo) return v;
            object r;
            if (map.TryGetValue(v, out r)) return r;
            if (v is Object) return v;
            Array a = v as Array;
            if (a != null)
            {
                if (a.Rank != 1) return a.Clone();
                Array na = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = na;
                for (int i = 0; i < a.Length; i++) na.SetValue(CloneValue(a.GetValue(i), map), i);
                return na;
            }
            if (t.Assembly == s_Core)
            {
                if (v is IList && t.GetConstructor(Type.EmptyTypes) != null)
                {
                    IList nl = (IList)Activator.CreateInstance(t); map[v] = nl;
                    foreach (object e in (IList)v) nl.Add(CloneValue(e, map));
                    return nl;
                }
                if (v is IDictionary && t.GetConstructor(Type.EmptyTypes) != null)
                {
                    IDictionary nd = (IDictionary)Activator.CreateInstance(t); map[v] = nd;
                    foreach (DictionaryEntry e in (IDictionary)v) nd[CloneValue(e.Key, map)] = CloneValue(e.Value, map);
                    return nd;
                }
                return v;
            }
            // Plain nested objects are copied field by field, private fields included, and an
            // object reached twice stays shared through map. Unity's serializer copies only the
            // serialized fields of such objects and gives each field its own copy.
            object n = RuntimeHelpers.GetUninitializedObject(t);
            map[v] = n;
            for (Type b = t; b != null && b != typeof(object); b = b.BaseType)
                foreach (FieldInfo f in b.GetFields(All)) f.SetValue(n, CloneValue(f.GetValue(v), map));
            return n;
        }

        // A blank object of an engine type (Texture2D, Font, ...) named as asked.
        internal static Object Placeholder(Type t, string name)
        {
            Object o;
            try { o = (Object)Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { o = (Object)RuntimeHelpers.GetUninitializedObject(t); o.Host_Init(); }
            o.name = name;
            return o;
        }
    }
}
