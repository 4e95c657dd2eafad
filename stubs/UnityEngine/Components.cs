// Stand-in for the Unity engine's Animator, Camera and physics (UnityEngine): animator parameters and
// states with clip lengths and events set by the layout, camera projections, colliders, Physics.Raycast and
// trigger messages. No mesh, skeleton or image is computed.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        public float length { get; internal set; }
        public float normalizedTime { get; internal set; }
    }

    public class AnimatorEvent
    {
        public string state;
        public float time;
        public string message;
        public string arg;
    }

    /// <summary>A transition of the animator's state machine: from a state (any when null) to another when
    /// an integer parameter takes a value. As in Unity, the source stays the current state for the blend's
    /// duration (seconds of clip time), and the destination then starts that far in.</summary>
    public class AnimatorTransition
    {
        public string from;
        public string parameter;
        public int value;
        public string to;
        public float duration;
    }

    public class Animator : Behaviour
    {
        private static readonly Dictionary<int, string> names = new Dictionary<int, string>();

        /// <summary>Layout: each state's clip length in seconds, the events sent at a normalized time of a
        /// state (of any state when it names none), the transitions, and the state playing at the start.</summary>
        public Dictionary<string, float> clips = new Dictionary<string, float>();
        public List<AnimatorEvent> events = new List<AnimatorEvent>();
        public List<AnimatorTransition> transitions = new List<AnimatorTransition>();
        public string @default;

        public float speed = 1f;
        private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        private string state;
        private float normalizedTime;
        private AnimatorTransition transition;
        private float transitionTime;

        /// <summary>
        /// Not Unity's hash, so values differ from Unity's; only names hashed here map back in Play
        /// and SetBool.
        /// </summary>
        public static int StringToHash(string name)
        {
            int hash = 17;
            foreach (char ch in name) hash = hash * 31 + ch;
            names[hash] = name;
            return hash;
        }
        private static string Name(int hash) { string n; return names.TryGetValue(hash, out n) ? n : hash.ToString(); }

        void Awake() { if (@default != null) Play(@default, 0, 0); }

        public void SetFloat(string name, float value) { parameters[name] = value; }
        public float GetFloat(string name) { object v; return parameters.TryGetValue(name, out v) ? (float)v : 0f; }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public int GetInteger(string name) { object v; return parameters.TryGetValue(name, out v) ? (int)v : 0; }
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public void SetBool(int id, bool value) { SetBool(Name(id), value); }
        /// <summary>A trigger named as a state starts that state.</summary>
        public void SetTrigger(string name)
        {
            parameters[name] = true;
            // Unity does not do this: its triggers only drive transitions.
            if (clips.ContainsKey(name)) Play(name, 0, 0);
        }

        public void Play(string stateName, int layer, float time)
        {
            state = stateName;
            normalizedTime = float.IsNegativeInfinity(time) ? 0 : time;
            transition = null;
        }
        public void Play(int stateNameHash, int layer, float time) { Play(Name(stateNameHash), layer, time); }

        private float SpeedParameter()
        {
            object v;
            return parameters.TryGetValue("speed", out v) ? (float)v : 1f;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
        {
            float clip;
            if (state == null || !clips.TryGetValue(state, out clip)) return new AnimatorStateInfo();
            float multiplier = SpeedParameter();
            return new AnimatorStateInfo
            {
                length = multiplier == 0 ? float.PositiveInfinity : clip / multiplier,
                normalizedTime = normalizedTime
            };
        }

        void Update()
        {
            float clip;
            if (transition == null)
            {
                // One integer condition, no exit time, first match wins; Unity transitions can
                // have several conditions and exit times.
                transition = transitions.FirstOrDefault(t => (t.from == null || t.from == state) && t.to != state && GetInteger(t.parameter) == t.value);
                transitionTime = 0;
            }
            else transitionTime += Time.deltaTime * speed * SpeedParameter();
            if (transition != null && transitionTime >= transition.duration)
            {
                clips.TryGetValue(transition.to, out clip);
                Play(transition.to, 0, clip > 0 ? transition.duration / clip : 0);
            }
            if (state == null || !clips.TryGetValue(state, out clip) || clip <= 0) return;
            float before = normalizedTime;
            normalizedTime += Time.deltaTime * speed * SpeedParameter() / clip;
            string playing = state;
            foreach (AnimatorEvent e in events.ToList())
            {
                // Normalized time keeps rising, so an event at 0.5 fires once, not again at 1.5;
                // Unity fires it each loop of a looping clip.
                if (e.state != null && e.state != playing || !(before < e.time && e.time <= normalizedTime)) continue;
                if (e.arg == null) gameObject.SendMessage(e.message); else gameObject.SendMessage(e.message, e.arg);
                if (state != playing) break;
            }
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 5f;

        /// <summary>
        /// Read-only here, unlike Unity's settable aspect.
        /// </summary>
        public float aspect { get { return (float)Screen.width / Screen.height; } }

        /// <summary>A point in the camera's space (z forward), without its transform's scale.</summary>
        private Vector3 ToView(Vector3 world) { return Quaternion.Inverse(transform.rotation) * (world - transform.position); }

        private Vector2 HalfExtent(float depth)
        {
            float h = orthographic ? orthographicSize : depth * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(h * aspect, h);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 v = ToView(position);
            Vector2 half = HalfExtent(v.z);
            return new Vector3(0.5f + 0.5f * v.x / half.x, 0.5f + 0.5f * v.y / half.y, v.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector2 half = HalfExtent(position.z);
            Vector3 v = new Vector3((position.x - 0.5f) * 2 * half.x, (position.y - 0.5f) * 2 * half.y, position.z);
            return transform.position + transform.rotation * v;
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
    }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Vector3 center;

        /// <summary>Distance along the ray to the surface, or -1.</summary>
        internal abstract float Intersect(Ray ray);
        /// <summary>The point of this collider nearest to p.</summary>
        internal abstract Vector3 Closest(Vector3 p);
        internal Vector3 worldCenter { get { return transform.TransformPoint(center); } }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        internal float worldRadius
        {
            get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); }
        }

        internal override float Intersect(Ray ray)
        {
            Vector3 oc = ray.origin - worldCenter;
            float b = Vector3.Dot(oc, ray.direction), c = oc.sqrMagnitude - worldRadius * worldRadius;
            float disc = b * b - c;
            if (disc < 0) return -1;
            float t = -b - Mathf.Sqrt(disc);
            return t >= 0 ? t : (c <= 0 ? 0 : -1);
        }

        internal override Vector3 Closest(Vector3 p)
        {
            Vector3 d = p - worldCenter;
            return d.magnitude <= worldRadius ? p : worldCenter + d.normalized * worldRadius;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        private Vector3 half { get { return Vector3.Scale(size, transform.lossyScale) * 0.5f; } }
        private Vector3 ToLocal(Vector3 p) { return Quaternion.Inverse(transform.rotation) * (p - worldCenter); }

        internal override float Intersect(Ray ray)
        {
            Vector3 o = ToLocal(ray.origin), d = Quaternion.Inverse(transform.rotation) * ray.direction, h = half;
            float near = 0, far = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-8f) { if (Mathf.Abs(o[i]) > h[i]) return -1; continue; }
                float t1 = (-h[i] - o[i]) / d[i], t2 = (h[i] - o[i]) / d[i];
                near = Mathf.Max(near, Mathf.Min(t1, t2));
                far = Mathf.Min(far, Mathf.Max(t1, t2));
                if (near > far) return -1;
            }
            return near;
        }

        internal override Vector3 Closest(Vector3 p)
        {
            Vector3 l = ToLocal(p), h = half;
            Vector3 c = new Vector3(Mathf.Clamp(l.x, -h.x, h.x), Mathf.Clamp(l.y, -h.y, h.y), Mathf.Clamp(l.z, -h.z, h.z));
            return worldCenter + transform.rotation * c;
        }
    }

    public static class Physics
    {
        private static readonly HashSet<Tuple<Collider, Collider>> touching = new HashSet<Tuple<Collider, Collider>>();

        internal static void Reset() { touching.Clear(); }

        private static List<Collider> Active()
        {
            return EngineHost.Objects().Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<Collider>())
                .Where(c => c.enabled).ToList();
        }

        /// <summary>
        /// A ray starting inside a collider hits it at distance 0; Unity's Raycast ignores such
        /// colliders.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            float best = maxDistance;
            foreach (Collider c in Active())
            {
                if (((1 << c.gameObject.layer) & layerMask) == 0) continue;
                float t = c.Intersect(ray);
                if (t < 0 || t > best) continue;
                best = t;
                hitInfo = new RaycastHit { collider = c, distance = t, point = ray.GetPoint(t) };
            }
            return hitInfo.collider != null;
        }

        private static bool Overlap(Collider a, Collider b)
        {
            if (a is SphereCollider s) return (b.Closest(s.worldCenter) - s.worldCenter).magnitude <= s.worldRadius;
            if (b is SphereCollider) return Overlap(b, a);
            // Boxes count only when one's center lies inside the other; Unity reports any overlap.
            return (b.Closest(a.worldCenter) - a.worldCenter).magnitude <= 0 || (a.Closest(b.worldCenter) - b.worldCenter).magnitude <= 0;
        }

        /// <summary>Sends OnTriggerEnter/Stay/Exit to both objects of each pair that meets through a trigger.</summary>
        internal static void Step()
        {
            List<Collider> all = Active();
            HashSet<Tuple<Collider, Collider>> now = new HashSet<Tuple<Collider, Collider>>();
            // Needs no Rigidbody here, unlike Unity.
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                    if ((all[i].isTrigger || all[j].isTrigger) && all[i].gameObject != all[j].gameObject && Overlap(all[i], all[j]))
                        now.Add(Tuple.Create(all[i], all[j]));
            foreach (var pair in now) Notify(pair, touching.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter");
            foreach (var pair in touching.Where(p => !now.Contains(p) && p.Item1 && p.Item2).ToList()) Notify(pair, "OnTriggerExit");
            touching.Clear();
            touching.UnionWith(now);
        }

        private static void Notify(Tuple<Collider, Collider> pair, string message)
        {
            foreach (Component c in pair.Item1.gameObject.components.ToList())
                if (EngineHost.Method(c.GetType(), message) != null) EngineHost.Invoke(c, message, pair.Item2, true);
            foreach (Component c in pair.Item2.gameObject.components.ToList())
                if (EngineHost.Method(c.GetType(), message) != null) EngineHost.Invoke(c, message, pair.Item1, true);
        }
    }
}
