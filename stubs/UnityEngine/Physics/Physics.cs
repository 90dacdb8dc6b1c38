// Stand-in for the Unity engine's Physics: ray, sphere-cast and overlap queries answered from the enabled
// colliders' world bounds, and trigger/collision messages for overlapping colliders after each FixedUpdate.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal = 0,
        Ignore = 1,
        Collide = 2
    }

    public struct RaycastHit
    {
        internal Collider m_Collider;

        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get { return m_Collider; } }
        public Rigidbody rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }
    }

    public struct ContactPoint
    {
        internal Vector3 m_Point, m_Normal;

        public Vector3 point { get { return m_Point; } }
        public Vector3 normal { get { return m_Normal; } }
    }

    public class Collision
    {
        internal Collider m_Collider;
        internal ContactPoint[] m_Contacts;

        public Collider collider { get { return m_Collider; } }
        public Rigidbody rigidbody { get { return m_Collider.attachedRigidbody; } }
        /// <summary>The object hit: the body's object when the collider belongs to a rigidbody, as in Unity.</summary>
        public GameObject gameObject { get { Rigidbody body = m_Collider.attachedRigidbody; return body != null ? body.gameObject : m_Collider.gameObject; } }
        /// <summary>
        /// Returns the stored array itself, unlike Unity, which builds a new array on each read, so
        /// writes into it show on later reads.
        /// </summary>
        public ContactPoint[] contacts { get { return m_Contacts; } }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~4;
        static Vector3 s_Gravity = new Vector3(0f, -9.81f, 0f);
        static readonly Dictionary<long, KeyValuePair<Collider, Collider>> s_Pairs = new Dictionary<long, KeyValuePair<Collider, Collider>>();

        static readonly bool[] s_IgnoreLayers = new bool[32 * 32];

        public static Vector3 gravity { get { return s_Gravity; } set { s_Gravity = value; } }

        /// <summary>Colliders of the two layers get no trigger or collision messages for each other.</summary>
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
        {
            // ignore has no default here, unlike Unity, where it defaults to true.
            s_IgnoreLayers[layer1 * 32 + layer2] = s_IgnoreLayers[layer2 * 32 + layer1] = ignore;
        }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2) { return s_IgnoreLayers[layer1 * 32 + layer2]; }

        internal static void Reset()
        {
            s_Gravity = new Vector3(0f, -9.81f, 0f);
            s_Pairs.Clear();
            Array.Clear(s_IgnoreLayers, 0, s_IgnoreLayers.Length);
        }

        static bool Eligible(Collider c, int layerMask, QueryTriggerInteraction q)
        {
            if (c.m_Destroyed || !c.enabled || !c.gameObject.activeInHierarchy) return false;
            if ((layerMask & (1 << c.gameObject.layer)) == 0) return false;
            // UseGlobal hits triggers just as Collide does, which matches Unity's default
            // queriesHitTriggers, but there is no such setting to change it.
            return !c.isTrigger || q != QueryTriggerInteraction.Ignore;
        }

        /// <summary>Every eligible collider met by a sphere of the radius (0: a ray) moving from origin along
        /// direction up to maxDistance, nearest first. Colliders the cast starts inside are not met.</summary>
        static List<RaycastHit> Cast(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction q)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            Ray ray = new Ray(origin, direction);
            if (direction.sqrMagnitude < 1E-12f) return hits;
            foreach (Collider c in World.AllComponents<Collider>())
            {
                if (!Eligible(c, layerMask, q)) continue;
                Bounds b = c.bounds;
                b.extents += new Vector3(radius, radius, radius);
                float d;
                if (b.Contains(origin) || !b.IntersectRay(ray, out d) || d > maxDistance) continue;
                Vector3 at = ray.GetPoint(d);
                Vector3 normal = FaceNormal(b, at);
                hits.Add(new RaycastHit { m_Collider = c, distance = d, point = at - normal * radius, normal = normal });
            }
            // Nearest first, and the All and NonAlloc queries keep this order, unlike Unity, which
            // gives their results in no set order.
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        static Vector3 FaceNormal(Bounds b, Vector3 p)
        {
            Vector3 n = Vector3.zero, min = b.min, max = b.max;
            float best = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(p[i] - min[i]) < best) { best = Math.Abs(p[i] - min[i]); n = Vector3.zero; n[i] = -1f; }
                if (Math.Abs(p[i] - max[i]) < best) { best = Math.Abs(p[i] - max[i]); n = Vector3.zero; n[i] = 1f; }
            }
            return n;
        }

        static bool First(List<RaycastHit> hits, out RaycastHit hitInfo)
        {
            hitInfo = hits.Count > 0 ? hits[0] : new RaycastHit();
            return hits.Count > 0;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(origin, 0f, direction, maxDistance, layerMask, queryTriggerInteraction).Count > 0;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return First(Cast(origin, 0f, direction, maxDistance, layerMask, queryTriggerInteraction), out hitInfo);
        }

        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Raycast(ray.origin, ray.direction, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layermask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(origin, 0f, direction, maxDistance, layermask, queryTriggerInteraction).ToArray();
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return RaycastAll(ray.origin, ray.direction, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return First(Cast(origin, radius, direction, maxDistance, layerMask, queryTriggerInteraction), out hitInfo);
        }

        public static bool SphereCast(Ray ray, float radius, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(ray.origin, radius, ray.direction, maxDistance, layerMask, queryTriggerInteraction).Count > 0;
        }

        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return First(Cast(ray.origin, radius, ray.direction, maxDistance, layerMask, queryTriggerInteraction), out hitInfo);
        }

        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(origin, radius, direction, maxDistance, layerMask, queryTriggerInteraction).ToArray();
        }

        /// <summary>Fills results with the hits that fit; returns how many were stored.</summary>
        public static int SphereCastNonAlloc(Vector3 origin, float radius, Vector3 direction, RaycastHit[] results, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            List<RaycastHit> hits = Cast(origin, radius, direction, maxDistance, layerMask, queryTriggerInteraction);
            int n = Math.Min(hits.Count, results.Length);
            for (int i = 0; i < n; i++) results[i] = hits[i];
            return n;
        }

        static List<Collider> Overlap(Vector3 position, float radius, int layerMask, QueryTriggerInteraction q)
        {
            List<Collider> list = new List<Collider>();
            foreach (Collider c in World.AllComponents<Collider>())
                if (Eligible(c, layerMask, q) && c.bounds.SqrDistance(position) <= radius * radius) list.Add(c);
            return list;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Overlap(position, radius, layerMask, queryTriggerInteraction).ToArray();
        }

        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = -1, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            List<Collider> list = Overlap(position, radius, layerMask, queryTriggerInteraction);
            int n = Math.Min(list.Count, results.Length);
            for (int i = 0; i < n; i++) results[i] = list[i];
            return n;
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Overlap(position, radius, layerMask, queryTriggerInteraction).Count > 0;
        }

        /// <summary>After each FixedUpdate: sends OnTriggerEnter/Stay/Exit (a trigger is involved) or
        /// OnCollisionEnter/Stay/Exit (a moving rigidbody is involved) for pairs whose bounds overlap.</summary>
        internal static void ContactStep()
        {
            List<Collider> all = World.AllComponents<Collider>().FindAll(c => c.enabled && c.gameObject.activeInHierarchy);
            Dictionary<long, KeyValuePair<Collider, Collider>> now = new Dictionary<long, KeyValuePair<Collider, Collider>>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider a = all[i], b = all[j];
                    Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if (ra == null && rb == null || ra == rb || GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer)) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!trigger && (ra == null || ra.isKinematic) && (rb == null || rb.isKinematic)) continue;
                    if (!a.bounds.Intersects(b.bounds)) continue;
                    now[PairKey(a, b)] = new KeyValuePair<Collider, Collider>(a, b);
                }
            foreach (KeyValuePair<long, KeyValuePair<Collider, Collider>> p in now)
                Notify(p.Value.Key, p.Value.Value, s_Pairs.ContainsKey(p.Key) ? "Stay" : "Enter");
            foreach (KeyValuePair<long, KeyValuePair<Collider, Collider>> p in s_Pairs)
                if (!now.ContainsKey(p.Key) && p.Value.Key && p.Value.Value) Notify(p.Value.Key, p.Value.Value, "Exit");
            s_Pairs.Clear();
            foreach (KeyValuePair<long, KeyValuePair<Collider, Collider>> p in now) s_Pairs[p.Key] = p.Value;
        }

        static long PairKey(Collider a, Collider b) { return ((long)a.GetInstanceID() << 32) ^ (uint)b.GetInstanceID(); }

        static void Notify(Collider a, Collider b, string stage)
        {
            bool trigger = a.isTrigger || b.isTrigger;
            Send(a, b, trigger, stage);
            Send(b, a, trigger, stage);
        }

        static void Send(Collider self, Collider other, bool trigger, string stage)
        {
            if (!self || !other) return;
            object arg = other;
            if (!trigger)
            {
                Bounds sb = self.bounds, ob = other.bounds;
                Vector3 point = ob.ClosestPoint(sb.center);
                ContactPoint cp = new ContactPoint { m_Point = point, m_Normal = (sb.center - ob.center).normalized };
                arg = new Collision { m_Collider = other, m_Contacts = new[] { cp } };
            }
            string message = (trigger ? "OnTrigger" : "OnCollision") + stage;
            World.SendPhysicsMessage(self.gameObject, message, arg);
            Rigidbody body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject) World.SendPhysicsMessage(body.gameObject, message, arg);
        }
    }
}
