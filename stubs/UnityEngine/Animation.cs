// Stand-in for the Unity engine (UnityEngine): only the types and members the game calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    // Legacy Animation: states per clip, time advanced each frame (EngineHost.FrameSystems), clip events sent as messages.
    public sealed class Animation : Behaviour, IEnumerable
    {
        public static float Host_DefaultClipLength = 1f;
        static bool s_Hooked;
        List<AnimationState> m_States = new List<AnimationState>();
        WrapMode m_Wrap;
        bool m_Started;
        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        /// <summary>
        /// Stored but never read here, so animations advance whether or not anything is visible,
        /// unlike Unity with this set.
        /// </summary>
        public bool animateOnlyIfVisible { get; set; } = true;

        public Animation() { if (!s_Hooked) { s_Hooked = true; EngineHost.FrameSystems += TickAll; } }

        public WrapMode wrapMode { get { return m_Wrap; } set { m_Wrap = value; foreach (AnimationState s in m_States) s.wrapMode = value; } }
        public bool isPlaying { get { return m_States.Any(s => s.m_On); } }
        public AnimationState this[string name] { get { return State(name, true); } }
        public IEnumerator GetEnumerator() { return m_States.ToList().GetEnumerator(); }

        AnimationState State(string name, bool create)
        {
            if (name == null) return null;
            AnimationState st = m_States.FirstOrDefault(s => !s.m_Queued && s.name == name);
            // An unknown name gets a new shared clip of Host_DefaultClipLength seconds, so the
            // indexer and Play always find a state. Unity's indexer gives null for such a name and
            // Play returns false.
            if (st == null && create) { AddClip(AnimationClip.Named(name), name); st = m_States[m_States.Count - 1]; }
            return st;
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            RemoveClip(newName);
            m_States.Add(new AnimationState(this, clip, newName));
            if (this.clip == null) this.clip = clip;
        }
        public void RemoveClip(string name) { foreach (AnimationState s in m_States.Where(s => s.name == name || s.m_Base == name).ToList()) s.Kill(); }

        public bool Play() { return clip != null && Play(clip.name); }
        public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer)
        {
            AnimationState st = State(animation, true);
            if (st == null) return false;
            StopOthers(st, mode);
            st.weight = 1f;
            st.Begin(false);
            return true;
        }
        /// <summary>
        /// fadeLength is ignored: the state starts at full weight at once and others on its layer
        /// stop at once, where Unity blends the weights over that time.
        /// </summary>
        public void CrossFade(string animation, float fadeLength = 0.3f, PlayMode mode = PlayMode.StopSameLayer) { Play(animation, mode); }

        // Queued copy of the named state: starts now (PlayNow) or once its layer has nothing else playing.
        public AnimationState CrossFadeQueued(string animation, float fadeLength = 0.3f, QueueMode queue = QueueMode.CompleteOthers, PlayMode mode = PlayMode.StopSameLayer)
        {
            AnimationState src = State(animation, true);
            if (src == null) return null;
            AnimationState q = src.QueuedCopy();
            m_States.Add(q);
            if (queue == QueueMode.PlayNow || !LayerBusy(q)) { StopOthers(q, mode); q.Begin(true); }
            else q.m_Pending = true;
            return q;
        }

        public void Stop() { foreach (AnimationState s in m_States.ToList()) s.Halt(); }

        bool LayerBusy(AnimationState q) { return m_States.Any(s => s != q && s.m_On && s.layer == q.layer); }
        void StopOthers(AnimationState keep, PlayMode mode)
        {
            foreach (AnimationState s in m_States.ToList())
                if (s != keep && s.m_On && (mode == PlayMode.StopAll || s.layer == keep.layer)) s.Halt();
        }
        internal void Remove(AnimationState s) { m_States.Remove(s); }
        internal WrapMode DefaultWrap { get { return m_Wrap; } }

        static void TickAll(float dt)
        {
            foreach (Object o in FindObjectsOfType(typeof(Animation)))
            {
                Animation a = o as Animation;
                if (a != null && a.enabled) a.Advance(dt);
            }
        }

        void Advance(float dt)
        {
            if (!m_Started) { m_Started = true; if (playAutomatically && clip != null && !isPlaying) Play(); }
            foreach (AnimationState s in m_States.ToList())
            {
                if (this == null) return;
                if (s.m_On) s.Step(dt);
            }
            foreach (AnimationState s in m_States.ToList())
                if (s.m_Pending && !LayerBusy(s)) { s.m_Pending = false; s.Begin(true); }
        }
    }

    public sealed class AnimationState
    {
        internal Animation m_Anim;
        internal string m_Base;
        internal bool m_Queued, m_Pending, m_On, m_Dead;
        internal int m_Gen;
        float m_Time;

        internal AnimationState(Animation anim, AnimationClip clip, string name) { m_Anim = anim; this.clip = clip; this.name = name; m_Base = name; }
        internal AnimationState QueuedCopy()
        {
            return new AnimationState(m_Anim, clip, name + " - Queued Clone") { m_Base = m_Base, m_Queued = true, layer = layer, speed = speed, wrapMode = wrapMode, weight = weight };
        }

        public string name { get; set; }
        public AnimationClip clip { get; private set; }
        public float speed { get; set; } = 1f;
        public float weight { get; set; }
        public int layer { get; set; }
        public WrapMode wrapMode { get; set; }
        public float length { get { return clip != null ? clip.length : 0f; } }
        public float time { get { return m_Time; } set { m_Time = value; m_Gen++; } }
        public bool enabled { get { return m_On; } set { if (value) Begin(m_Queued); else if (m_On) { m_On = false; m_Gen++; } } }

        WrapMode Mode
        {
            get
            {
                WrapMode w = wrapMode != WrapMode.Default ? wrapMode : clip != null && clip.wrapMode != WrapMode.Default ? clip.wrapMode : m_Anim.DefaultWrap;
                return w == WrapMode.Default ? WrapMode.Once : w;
            }
        }

        internal void Begin(bool fromStart)
        {
            if (m_Dead || m_On) return;
            m_Pending = false; m_On = true; m_Gen++;
            if (fromStart) m_Time = 0f;
            if (weight == 0f) weight = 1f;
        }
        internal void Halt() { if (m_Queued) Kill(); else { m_On = false; m_Time = 0f; m_Gen++; } }
        internal void Kill() { m_Dead = true; m_On = false; m_Pending = false; m_Gen++; m_Anim.Remove(this); }

        // Advance by dt; fire the clip's events whose time falls in the span covered; Once ends, Loop wraps, ClampForever holds.
        internal void Step(float dt)
        {
            float t0 = m_Time, t1 = t0 + dt * speed, len = length;
            WrapMode w = Mode;
            // PingPong counts as Loop: time keeps rising and wraps, never running backwards as it
            // does in Unity.
            bool loop = w == WrapMode.Loop || w == WrapMode.PingPong;
            int gen = ++m_Gen;
            m_Time = t1;
            if (clip != null && t1 > t0 && len > 0f)
            {
                List<KeyValuePair<float, AnimationEvent>> due = new List<KeyValuePair<float, AnimationEvent>>();
                foreach (AnimationEvent e in clip.events)
                {
                    if (loop)
                        for (float k = (float)Math.Ceiling((t0 - e.time) / len), at = k * len + e.time; at < t1; k++, at = k * len + e.time) due.Add(new KeyValuePair<float, AnimationEvent>(at, e));
                    else if (e.time >= t0 && (e.time < t1 || (t1 >= len && e.time <= len)) && t0 < len)
                        due.Add(new KeyValuePair<float, AnimationEvent>(e.time, e));
                }
                foreach (KeyValuePair<float, AnimationEvent> d in due.OrderBy(d => d.Key))
                {
                    if (m_Gen != gen || m_Anim == null) return;
                    if (string.IsNullOrEmpty(d.Value.functionName)) continue;
                    d.Value.animationState = this;
                    m_Anim.gameObject.SendMessage(d.Value.functionName, d.Value, SendMessageOptions.DontRequireReceiver);
                }
            }
            if (m_Gen != gen || loop || w == WrapMode.ClampForever || t1 < len) return;
            if (m_Queued) Kill(); else { m_On = false; m_Time = 0f; m_Gen++; }
        }

        public static implicit operator bool(AnimationState s) { return (object)s != null && !s.m_Dead; }
        public static bool operator ==(AnimationState a, AnimationState b)
        {
            object oa = a, ob = b;
            if (oa == null) return ob == null || b.m_Dead;
            if (ob == null) return a.m_Dead;
            return oa == ob;
        }
        public static bool operator !=(AnimationState a, AnimationState b) { return !(a == b); }
        public override bool Equals(object o) { return o is AnimationState ? this == (AnimationState)o : o == null && m_Dead; }
        public override int GetHashCode() { return base.GetHashCode(); }
    }

    public sealed class AnimationClip : Object
    {
        static readonly Dictionary<string, AnimationClip> s_Named = new Dictionary<string, AnimationClip>();
        readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();
        // Clips asked for by name are shared like assets: every Animation naming the same clip sees its events.
        internal static AnimationClip Named(string name)
        {
            AnimationClip c;
            if (!s_Named.TryGetValue(name, out c)) s_Named[name] = c = new AnimationClip { name = name };
            return c;
        }
        /// <summary>
        /// A new clip lasts Host_DefaultClipLength seconds (1 unless the host changes it), while a
        /// new empty clip in Unity has length 0.
        /// </summary>
        public AnimationClip() { length = Animation.Host_DefaultClipLength; }
        public float length { get; set; }
        public WrapMode wrapMode { get; set; }
        public AnimationEvent[] events { get { return m_Events.ToArray(); } set { m_Events.Clear(); AddEvents(value); } }
        public void AddEvent(AnimationEvent evt) { AddEvents(new[] { evt }); }
        void AddEvents(IEnumerable<AnimationEvent> evts) { m_Events.AddRange(evts); m_Events.Sort((a, b) => a.time.CompareTo(b.time)); }
    }

    public sealed class AnimationEvent
    {
        public float time;
        public string functionName;
        public int intParameter;
        public float floatParameter;
        public string stringParameter;
        public Object objectReferenceParameter;
        public AnimationState animationState { get; internal set; }
    }

    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8 }
    public enum QueueMode { CompleteOthers, PlayNow }
    public enum PlayMode { StopSameLayer, StopAll }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        internal virtual bool Host_Contains(Vector3 p) { return false; }
        public virtual bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { hitInfo = default(RaycastHit); return false; }
    }
    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = new Vector3(1f, 1f, 1f);
        public Vector3 extents { get { return size * 0.5f; } set { size = value * 2f; } }
        internal override bool Host_Contains(Vector3 p) { Vector3 l = transform.InverseTransformPoint(p); return Mathf.Abs(l.x) <= size.x * 0.5f && Mathf.Abs(l.y) <= size.y * 0.5f && Mathf.Abs(l.z) <= size.z * 0.5f; }
        // The ray in the box's own space (its transform's position, rotation and scale), cut against the box's three slabs.
        public override bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            Vector3 o = transform.InverseTransformPoint(ray.origin), d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, half = { size.x * 0.5f, size.y * 0.5f, size.z * 0.5f };
            float near = 0f, far = maxDistance;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(ds[i]) < 1e-6f) { if (Mathf.Abs(os[i]) > half[i]) return false; continue; }
                float t1 = (-half[i] - os[i]) / ds[i], t2 = (half[i] - os[i]) / ds[i];
                near = Mathf.Max(near, Mathf.Min(t1, t2));
                far = Mathf.Min(far, Mathf.Max(t1, t2));
                if (near > far) return false;
            }
            // The normal is the reversed ray direction, not the normal of the face that was hit as
            // in Unity.
            hitInfo = new RaycastHit { point = ray.origin + ray.direction * near, normal = -ray.direction, distance = near, collider = this };
            return true;
        }
    }
    /// <summary>
    /// Sphere and capsule colliders keep the base members, so their Raycast always misses and
    /// Host_Contains is always false. They never block a CharacterController or fire triggers.
    /// </summary>
    public class SphereCollider : Collider { public float radius { get; set; } = 0.5f; }
    public class CapsuleCollider : Collider { public float radius { get; set; } = 0.5f; }

    // Moves its transform; the ground is the plane y = 0. A move into another non-trigger collider keeps its place
    // across the ground, and another controller is kept at the two radii (along the ground).
    public class CharacterController : Collider
    {
        public bool detectCollisions { get; set; } = true;
        public float radius { get; set; } = 0.5f;
        public Vector3 velocity { get; private set; }
        public CollisionFlags collisionFlags { get; private set; }
        public CollisionFlags Move(Vector3 motion)
        {
            Vector3 from = transform.position, to = from + motion;
            CollisionFlags f = CollisionFlags.None;
            // Below comes only from reaching y = 0; Sides and Above are never reported, unlike
            // Unity's controller.
            if (to.y <= 0f) { to.y = 0f; f = CollisionFlags.Below; }
            foreach (Collider c in FindObjectsOfType(typeof(Collider)).OfType<Collider>().Where(c => c != this && c.enabled && !c.isTrigger && c.gameObject.activeInHierarchy))
            {
                CharacterController other = c as CharacterController;
                Vector3 away = Vector3.Scale(to - c.transform.position, new Vector3(1f, 0f, 1f));
                if (other != null && away.magnitude < radius + other.radius)
                    to += away.normalized * (radius + other.radius - away.magnitude);
                else if (other == null && c.Host_Contains(to))
                    to = new Vector3(from.x, to.y, from.z);
            }
            transform.position = to;
            float dt = Time.deltaTime;
            velocity = dt > 0f ? (to - from) / dt : Vector3.zero;
            return collisionFlags = f;
        }

        // Each frame a controller that has come inside a trigger collider (however it was moved) sends OnTriggerEnter
        // to the trigger's object, once until it leaves.
        static bool s_Hooked;
        readonly HashSet<Collider> m_Inside = new HashSet<Collider>();
        public CharacterController() { if (!s_Hooked) { s_Hooked = true; EngineHost.FrameSystems += Triggers; } }
        static void Triggers(float dt)
        {
            Collider[] triggers = FindObjectsOfType(typeof(Collider)).OfType<Collider>().Where(c => c.isTrigger && c.enabled && c.gameObject.activeInHierarchy).ToArray();
            foreach (CharacterController cc in FindObjectsOfType(typeof(CharacterController)).OfType<CharacterController>().ToList())
                foreach (Collider c in triggers)
                {
                    if (cc == null || !cc.gameObject.activeInHierarchy) break;
                    // Leaving only drops the trigger from m_Inside: no OnTriggerStay or
                    // OnTriggerExit is sent. The controller's own object gets no message either,
                    // where Unity tells both sides.
                    if (!c.Host_Contains(cc.transform.position)) cc.m_Inside.Remove(c);
                    else if (c && cc.m_Inside.Add(c)) c.gameObject.SendMessage("OnTriggerEnter", cc, SendMessageOptions.DontRequireReceiver);
                }
        }
    }
    public enum CollisionFlags { None = 0, Above = 2, Below = 4, CollidedBelow = 4 }

    // The scene has no physics world: casts hit nothing (a BoxCollider's own Raycast tests its box).
    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { hitInfo = default(RaycastHit); return false; }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) { return false; }
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance) { hitInfo = default(RaycastHit); return false; }
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance) { return new RaycastHit[0]; }
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }
}
