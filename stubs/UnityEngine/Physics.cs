// Stand-in for Unity's Physics: queries test the colliders' world bounds (AABB, slab test), and on
// each fixed step the loop calls RunTriggers, which moves the rigidbodies and sends
// OnTriggerEnter/Stay/Exit for overlapping bounds.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public partial class Physics
    {
        public const int DefaultRaycastLayers = -5;

        public static bool queriesHitTriggers = true;

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = default;
            List<RaycastHit> hits = Cast(new Ray(origin, direction), maxDistance, layerMask, queryTriggerInteraction);
            if (hits.Count == 0) return false;
            hitInfo = hits[0];
            return true;
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask, queryTriggerInteraction);

        static bool Matches(Collider c, int layerMask, QueryTriggerInteraction q)
        {
            if ((layerMask & (1 << c.gameObject.layer)) == 0) return false;
            return !c.isTrigger || q == QueryTriggerInteraction.Collide || q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers;
        }

        // Hits sorted by distance; a ray starting inside a collider's bounds does not hit it.
        static List<RaycastHit> Cast(Ray ray, float maxDistance, int layerMask, QueryTriggerInteraction q)
        {
            var hits = new List<RaycastHit>();
            if (ray.direction == Vector3.zero) return hits;
            foreach (Collider c in LiveColliders())
                if (Matches(c, layerMask, q) && Slab(c.bounds, ray, out float distance, out Vector3 normal) && distance <= maxDistance)
                    hits.Add(new RaycastHit { m_Collider = c, m_Distance = distance, m_Point = ray.GetPoint(distance), m_Normal = normal });
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        static bool Slab(Bounds b, Ray ray, out float distance, out Vector3 normal)
        {
            Vector3 o = ray.origin, d = ray.direction, lo = b.min, hi = b.max;
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            int axis = -1;
            distance = 0f;
            normal = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1E-8f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i]) return false;
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
                if (t1 > tMin) { tMin = t1; axis = i; }
                tMax = Mathf.Min(tMax, t2);
                if (tMin > tMax) return false;
            }
            if (axis < 0 || tMin < 0f) return false;
            distance = tMin;
            normal[axis] = d[axis] > 0f ? -1f : 1f;
            return true;
        }

        static IEnumerable<Collider> LiveColliders()
        {
            foreach (GameObject go in EngineLoop.s_objects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.m_components)
                    if (c is Collider col && col.IsLive) yield return col;
            }
        }

        // ---- fixed step: bodies and trigger messages ----

        static HashSet<(Collider, Collider)> s_pairs = new HashSet<(Collider, Collider)>();
        static readonly Dictionary<(Type, string), MethodInfo> s_messages = new Dictionary<(Type, string), MethodInfo>();

        internal static void RunTriggers()
        {
            foreach (GameObject go in EngineLoop.s_objects.ToArray())
                if (go.activeInHierarchy)
                    foreach (Component c in go.m_components.ToArray())
                        if (c is Rigidbody rb) rb.Integrate(Time.fixedDeltaTime);

            var colliders = new List<Collider>(LiveColliders());
            int n = colliders.Count;
            var bounds = new Bounds[n];
            var bodies = new Rigidbody[n];
            var moving = new bool[n];
            for (int i = 0; i < n; i++)
            {
                bounds[i] = colliders[i].bounds;
                bodies[i] = colliders[i].attachedRigidbody;
                moving[i] = bodies[i] != null || colliders[i].GetComponentInParent<CharacterController>() != null;
            }
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < n; i++)
                for (int j = i + 1; j < n; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    if (!a.isTrigger && !b.isTrigger || !moving[i] && !moving[j]) continue;
                    if (bodies[i] != null && bodies[i] == bodies[j] || !bounds[i].Intersects(bounds[j])) continue;
                    now.Add(a.m_id <= b.m_id ? (a, b) : (b, a));
                }

            HashSet<(Collider, Collider)> before = s_pairs;
            s_pairs = now;
            foreach ((Collider a, Collider b) in before)
                if (!now.Contains((a, b)) && !a.m_destroyed && !b.m_destroyed && !a.gameObject.m_destroyed && !b.gameObject.m_destroyed)
                    Send(a, b, "OnTriggerExit");
            foreach ((Collider a, Collider b) in now)
                Send(a, b, before.Contains((a, b)) ? "OnTriggerStay" : "OnTriggerEnter");
        }

        static void Send(Collider a, Collider b, string message)
        {
            SendTo(a, b, message);
            SendTo(b, a, message);
        }

        // The message goes to every MonoBehaviour (enabled or not, as in Unity) on the collider's
        // GameObject and on its Rigidbody's GameObject.
        static void SendTo(Collider self, Collider other, string message)
        {
            GameObject go = self.gameObject;
            Rigidbody rb = self.attachedRigidbody;
            Invoke(go, other, message);
            if (rb != null && rb.gameObject != go) Invoke(rb.gameObject, other, message);
        }

        static void Invoke(GameObject go, Collider other, string message)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.m_destroyed) continue;
                MethodInfo m = Message(mb.GetType(), message);
                if (m == null) continue;
                try
                {
                    if (m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, new object[] { other }, null) is IEnumerator routine)
                        mb.StartCoroutine(routine);
                }
                catch (Exception e) { EngineLoop.Report(e); }
            }
        }

        static MethodInfo Message(Type type, string name)
        {
            if (s_messages.TryGetValue((type, name), out MethodInfo found)) return found;
            MethodInfo m = null;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, new[] { typeof(Collider) }, null);
            return s_messages[(type, name)] = m;
        }
    }
}
