// Stand-in for the Unity engine (UnityEngine): only the types and members the game calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId;
        internal int m_Id;
        internal string m_Name = "";
        internal bool m_Destroyed;

        public Object() { Host_Init(); }
        internal void Host_Init() { m_Id = ++s_NextId; m_Name = m_Name ?? ""; }
        internal Object Host_Clone() { Object o = (Object)MemberwiseClone(); o.m_Destroyed = false; o.Host_Init(); return o; }

        public string name
        {
            get { Component c = this as Component; return c != null && !ReferenceEquals(c.m_GO, null) ? c.m_GO.m_Name : m_Name; }
            set { Component c = this as Component; if (c != null && !ReferenceEquals(c.m_GO, null)) c.m_GO.m_Name = value; else m_Name = value; }
        }
        public HideFlags hideFlags { get; set; }
        public int GetInstanceID() { return m_Id; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && m_Destroyed); }
        public override int GetHashCode() { return m_Id; }

        public static bool operator ==(Object a, Object b)
        {
            if (ReferenceEquals(a, b)) return true;
            if (ReferenceEquals(a, null)) return b.m_Destroyed;
            if (ReferenceEquals(b, null)) return a.m_Destroyed;
            return false;
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.m_Destroyed; }

        public static void Destroy(Object obj) { EngineHost.QueueDestroy(obj, 0); }
        public static void Destroy(Object obj, float t) { EngineHost.QueueDestroy(obj, t); }
        public static void DestroyObject(Object obj) { EngineHost.QueueDestroy(obj, 0); }
        public static void DestroyObject(Object obj, float t) { EngineHost.QueueDestroy(obj, t); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component) go = ((Component)target).m_GO;
            // Marks the root of the given object's hierarchy, so a child keeps its whole tree;
            // Unity applies DontDestroyOnLoad only to root objects and warns for any other.
            if (go != null) go.m_Transform.root.m_GO.m_Keep = true;
        }

        public static Object Instantiate(Object original) { return EngineHost.Instantiate(original, false, Vector3.zero, Quaternion.identity); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return EngineHost.Instantiate(original, true, position, rotation); }

        public static Object FindObjectOfType(Type type) { Object[] a = FindObjectsOfType(type); return a.Length > 0 ? a[0] : null; }
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static T[] FindObjectsOfType<T>() where T : Object { return (T[])FindObjectsOfType(typeof(T)); }
        public static Object[] FindObjectsOfType(Type type) { return Typed(type, Live(type, false)); }

        internal static List<Object> Live(Type type, bool all)
        {
            List<Object> r = new List<Object>();
            foreach (GameObject go in EngineHost.s_Objects)
            {
                if (go.m_Destroyed || (!all && !go.activeInHierarchy)) continue;
                if (type.IsInstanceOfType(go)) r.Add(go);
                foreach (Component c in go.m_Comps) if (!c.m_Destroyed && type.IsInstanceOfType(c)) r.Add(c);
            }
            return r;
        }

        internal static Object[] Typed(Type type, List<Object> list)
        {
            Object[] a = typeof(Object).IsAssignableFrom(type) ? (Object[])Array.CreateInstance(type, list.Count) : new Object[list.Count];
            list.CopyTo(a);
            return a;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Comps = new List<Component>();
        internal Transform m_Transform;
        internal bool m_Active = true, m_Asset, m_Keep;
        internal string m_Tag = "Untagged";
        public int layer;

        public GameObject() : this(null) { }
        public GameObject(string name, params Type[] components)
        {
            m_Name = name ?? "New Game Object";
            m_Asset = EngineHost.s_AssetMode > 0;
            m_Transform = new Transform();
            m_Transform.m_GO = this;
            m_Comps.Add(m_Transform);
            if (!m_Asset) EngineHost.s_Objects.Add(this);
            if (components != null) foreach (Type t in components) AddComponent(t);
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return m_Transform; } }
        public string tag { get { return m_Tag; } set { m_Tag = value; } }
        public bool activeSelf { get { return m_Active; } }
        public bool activeInHierarchy { get { return m_Active && (m_Transform.m_Parent == null || m_Transform.m_Parent.m_GO.activeInHierarchy); } }
        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

        public void SetActive(bool value)
        {
            if (m_Active == value) return;
            EngineHost.ChangeActivation(this, () => m_Active = value);
        }

        public void SetActiveRecursively(bool state)
        {
            List<GameObject> tree = new List<GameObject>();
            EngineHost.Collect(this, tree);
            EngineHost.ChangeActivation(this, () => { foreach (GameObject g in tree) g.m_Active = state; });
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(string className) { Type t = Component.FindType(className); return t != null ? AddComponent(t) : null; }
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return m_Transform;
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type need in new[] { r.m_Type0, r.m_Type1 })
                    if (need != null && GetComponent(need) == null) AddComponent(need);
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_GO = this;
            m_Comps.Add(c);
            EngineHost.Register(c);
            EngineHost.Activated(c);
            return c;
        }

        public Component GetComponent(Type type) { foreach (Component c in m_Comps) if (type.IsInstanceOfType(c)) return c; return null; }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(string type) { foreach (Component c in m_Comps) if (c.GetType().Name == type) return c; return null; }
        public Component[] GetComponents(Type type) { return Comps(type, m_Comps); }
        public T[] GetComponents<T>() { return As<T>(GetComponents(typeof(T))); }
        public Component GetComponentInChildren(Type type) { Component[] a = GetComponentsInChildren(type, false); return a.Length > 0 ? a[0] : null; }
        public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }
        public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            List<Component> list = new List<Component>();
            InChildren(this, includeInactive, list);
            return Comps(type, list);
        }
        public T[] GetComponentsInChildren<T>() { return As<T>(GetComponentsInChildren(typeof(T), false)); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return As<T>(GetComponentsInChildren(typeof(T), includeInactive)); }

        internal static T[] As<T>(Component[] a) { T[] r = new T[a.Length]; for (int i = 0; i < a.Length; i++) r[i] = (T)(object)a[i]; return r; }

        static void InChildren(GameObject go, bool inactive, List<Component> list)
        {
            if (!inactive && !go.activeInHierarchy) return;
            list.AddRange(go.m_Comps);
            foreach (Transform t in go.m_Transform.m_Children) InChildren(t.m_GO, inactive, list);
        }

        static Component[] Comps(Type type, List<Component> from)
        {
            List<Component> r = new List<Component>();
            foreach (Component c in from) if (!c.m_Destroyed && type.IsInstanceOfType(c)) r.Add(c);
            Component[] a = typeof(Component).IsAssignableFrom(type) ? (Component[])Array.CreateInstance(type, r.Count) : new Component[r.Count];
            r.CopyTo(a);
            return a;
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver, false); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver, true); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options, false); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { SendMessage(methodName, value, options, true); }
        void SendMessage(string name, object value, SendMessageOptions options, bool hasArg) { EngineHost.NoReceiver(name, options, EngineHost.Message(this, name, value, hasArg), this); }

        public void SendMessageUpwards(string methodName) { SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessageUpwards(string methodName, object value) { SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }
        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
        {
            bool any = false;
            for (Transform t = m_Transform; t != null; t = t.m_Parent) any |= EngineHost.Message(t.m_GO, methodName, value, value != null);
            EngineHost.NoReceiver(methodName, options, any, this);
        }

        public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            List<GameObject> tree = new List<GameObject>();
            EngineHost.Collect(this, tree);
            bool any = false;
            foreach (GameObject g in tree) any |= EngineHost.Message(g, methodName, parameter, parameter != null);
            EngineHost.NoReceiver(methodName, options, any, this);
        }

        public static GameObject Find(string name)
        {
            if (name == null) return null;
            if (name.IndexOf('/') < 0)
            {
                foreach (GameObject go in EngineHost.s_Objects) if (go.m_Name == name && !go.m_Destroyed && go.activeInHierarchy) return go;
                return null;
            }
            string path = name.TrimStart('/');
            int slash = path.IndexOf('/');
            string first = slash < 0 ? path : path.Substring(0, slash);
            foreach (GameObject go in EngineHost.s_Objects)
            {
                if (go.m_Name != first || go.m_Transform.m_Parent != null || go.m_Destroyed) continue;
                Transform t = slash < 0 ? go.m_Transform : go.m_Transform.Find(path.Substring(slash + 1));
                if (t != null && t.m_GO.activeInHierarchy) return t.m_GO;
            }
            return null;
        }
        public static GameObject FindWithTag(string tag) { GameObject[] a = FindGameObjectsWithTag(tag); return a.Length > 0 ? a[0] : null; }
        public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }
        /// <summary>
        /// A tag that was never defined gives an empty array here, and null from FindWithTag,
        /// unlike Unity, which throws for an undefined tag.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> r = new List<GameObject>();
            foreach (GameObject go in EngineHost.s_Objects) if (go.m_Tag == tag && !go.m_Destroyed && go.activeInHierarchy) r.Add(go);
            return r.ToArray();
        }
    }

    public class Component : Object
    {
        internal GameObject m_GO;
        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

        public GameObject gameObject { get { return m_GO; } }
        public Transform transform { get { return m_GO.m_Transform; } }
        public string tag { get { return m_GO.tag; } set { m_GO.tag = value; } }
        public bool CompareTag(string tag) { return m_GO.tag == tag; }

        internal static Type FindType(string name)
        {
            Type t;
            if (s_Types.TryGetValue(name, out t)) return t;
            foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = a.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { types = e.Types; }
                foreach (Type x in types)
                    if (x != null && (x.Name == name || x.FullName == name) && typeof(Component).IsAssignableFrom(x)) { t = x; break; }
                if (t != null) break;
            }
            return s_Types[name] = t;
        }

        public Component GetComponent(Type type) { return m_GO.GetComponent(type); }
        public T GetComponent<T>() { return m_GO.GetComponent<T>(); }
        public Component GetComponent(string type) { return m_GO.GetComponent(type); }
        public Component[] GetComponents(Type type) { return m_GO.GetComponents(type); }
        public T[] GetComponents<T>() { return m_GO.GetComponents<T>(); }
        public Component GetComponentInChildren(Type type) { return m_GO.GetComponentInChildren(type); }
        public T GetComponentInChildren<T>() { return m_GO.GetComponentInChildren<T>(); }
        public Component[] GetComponentsInChildren(Type type) { return m_GO.GetComponentsInChildren(type, false); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return m_GO.GetComponentsInChildren(type, includeInactive); }
        public T[] GetComponentsInChildren<T>() { return m_GO.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GO.GetComponentsInChildren<T>(includeInactive); }

        public void SendMessage(string methodName) { m_GO.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { m_GO.SendMessage(methodName, value); }
        public void SendMessage(string methodName, SendMessageOptions options) { m_GO.SendMessage(methodName, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { m_GO.SendMessage(methodName, value, options); }
        public void SendMessageUpwards(string methodName) { m_GO.SendMessageUpwards(methodName); }
        public void SendMessageUpwards(string methodName, object value) { m_GO.SendMessageUpwards(methodName, value); }
        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { m_GO.SendMessageUpwards(methodName, value, options); }
        public void BroadcastMessage(string methodName) { m_GO.BroadcastMessage(methodName); }
        public void BroadcastMessage(string methodName, object parameter) { m_GO.BroadcastMessage(methodName, parameter); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { m_GO.BroadcastMessage(methodName, options); }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { m_GO.BroadcastMessage(methodName, parameter, options); }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;
        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                MonoBehaviour mb = this as MonoBehaviour;
                if (mb == null) return;
                if (value) EngineHost.Enable(mb); else EngineHost.Disable(mb);
            }
        }
        public bool isActiveAndEnabled { get { return m_Enabled && m_GO.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken, m_Started, m_Live;
        internal bool IsLive { get { return m_Live && !m_Destroyed; } }
        public bool useGUILayout { get; set; } = true;

        public static void print(object message) { Debug.Log(message); }

        public Coroutine StartCoroutine(IEnumerator routine) { return Start(routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            System.Reflection.MethodInfo[] ms = EngineHost.Methods(GetType(), methodName);
            if (ms.Length == 0) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            object[] args = ms[0].GetParameters().Length == 1 ? new[] { value } : null;
            IEnumerator it;
            try { it = (IEnumerator)ms[0].Invoke(this, System.Reflection.BindingFlags.DoNotWrapExceptions, null, args, null); }
            catch (Exception e) { Debug.LogException(e); return null; }
            return Start(it, methodName);
        }

        Coroutine Start(IEnumerator routine, string method)
        {
            if (routine == null) return null;
            if (!m_GO.activeInHierarchy || m_Destroyed)
            {
                Debug.LogWarning("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { m_Owner = this, m_Method = method, m_Root = routine };
            co.m_Stack.Push(routine);
            EngineHost.s_Coroutines.Add(co);
            EngineHost.Step(co);
            return co;
        }

        public void StopCoroutine(string methodName) { EngineHost.StopCoroutines(this, c => c.m_Method == methodName); }
        public void StopCoroutine(IEnumerator routine) { EngineHost.StopCoroutines(this, c => c.m_Root == routine); }
        public void StopCoroutine(Coroutine routine) { EngineHost.StopCoroutines(this, c => c == routine); }
        public void StopAllCoroutines() { EngineHost.StopCoroutines(this, null); }

        public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, -1); }
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            EngineHost.s_Invokes.Add(new EngineHost.Invocation { Owner = this, Method = methodName, Time = Time.time + Math.Max(time, 0), Rate = repeatRate });
        }
        public void CancelInvoke() { EngineHost.s_Invokes.RemoveAll(i => i.Owner == this); }
        public void CancelInvoke(string methodName) { EngineHost.s_Invokes.RemoveAll(i => i.Owner == this && i.Method == methodName); }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Only runs the constructor, so Awake and OnEnable are not called on the new instance as
        /// they are in Unity.
        /// </summary>
        public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
    }

    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal string m_Method;
        internal IEnumerator m_Root;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal int m_Frame;
        internal float m_Until;
        internal bool m_Done;
    }
    public sealed class WaitForSeconds : YieldInstruction { internal float m_Seconds; public WaitForSeconds(float seconds) { m_Seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSave = 4, NotEditable = 8, HideAndDontSave = 13 }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
    }
    public sealed class SerializeField : Attribute { }
    public sealed class HideInInspector : Attribute { }
    public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
    /// <summary>
    /// The min and max arguments are dropped; Unity's RangeAttribute keeps them as public fields.
    /// </summary>
    public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

    public struct LayerMask
    {
        static readonly List<string> s_Names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Model" };
        public int value;
        public static implicit operator int(LayerMask m) { return m.value; }
        public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
        // The project's layers: Unity's built-in ones and the game's "Model"; any other name is -1.
        public static int NameToLayer(string layerName)
        {
            return string.IsNullOrEmpty(layerName) ? -1 : s_Names.IndexOf(layerName);
        }
    }
}
