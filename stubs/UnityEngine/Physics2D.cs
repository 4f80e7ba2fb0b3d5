// Stand-in for Unity's 2D physics: box and circle colliders scaled and turned with their transform, trigger
// messages from the fixed step, the project's layer table, raycasts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public Vector2 offset;

        internal Vector2 Center => transform.TransformPoint(offset);
        /// <summary>The world half size along the transform's right and up axes.</summary>
        internal virtual Vector2 HalfSize => Vector2.zero;
        internal Vector2 Right { get { Vector3 r = transform.right; return new Vector2(r.x, r.y); } }
        internal Vector2 Up { get { Vector3 u = transform.up; return new Vector2(u.x, u.y); } }

        /// <summary>The world box around the collider.</summary>
        public Bounds bounds
        {
            get
            {
                Vector2 h = HalfSize, r = Right * h.x, u = Up * h.y;
                var size = new Vector3(2f * (Math.Abs(r.x) + Math.Abs(u.x)), 2f * (Math.Abs(r.y) + Math.Abs(u.y)), 0f);
                return new Bounds(Center, size);
            }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);
        internal override Vector2 HalfSize
        {
            get { Vector3 s = transform.lossyScale; return new Vector2(Math.Abs(size.x * s.x) / 2f, Math.Abs(size.y * s.y) / 2f); }
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal float WorldRadius
        {
            get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); }
        }
        internal override Vector2 HalfSize => new Vector2(WorldRadius, WorldRadius);
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class Physics2D
    {
        static readonly bool[,] ignored = new bool[32, 32];
        static readonly HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook() => PlayerLoop.FixedStep += Step;

        /// <summary>The layer table: whether colliders of these two layers pass through each other.</summary>
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            ignored[layer1, layer2] = ignore;
            ignored[layer2, layer1] = ignore;
        }

        static List<Collider2D> LiveColliders() =>
            PlayerLoop.Objects().Where(go => go.activeInHierarchy)
                .SelectMany(go => go.GetComponents<Collider2D>()).Where(c => c.enabled).ToList();

        static bool Live(Collider2D c) => c && c.isActiveAndEnabled && !PlayerLoop.IsTemplate(c.gameObject);

        static bool IsAncestor(Transform a, Transform b)
        {
            for (Transform t = b.parent; t is not null; t = t.parent) if (t == a) return true;
            return false;
        }

        /// <summary>One fixed step: OnTriggerEnter2D for the pairs that started to overlap, OnTriggerExit2D for
        /// the pairs that parted or lost a collider. A child's collider is part of its parent's body.</summary>
        static void Step()
        {
            List<Collider2D> all = LiveColliders();
            var now = new HashSet<(Collider2D, Collider2D)>();
            var entered = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider2D a = all[i], b = all[j];
                    // Every overlapping pair on layers the table does not ignore gets trigger
                    // messages, and neither collider needs an isTrigger flag or a Rigidbody2D.
                    // Unity sends OnTriggerEnter2D and OnTriggerExit2D only when one of the two
                    // colliders is a trigger and a Rigidbody2D takes part. Pairs that are not
                    // triggers get no OnCollisionEnter2D here.
                    if (a.gameObject == b.gameObject || ignored[a.gameObject.layer, b.gameObject.layer]) continue;
                    if (IsAncestor(a.transform, b.transform) || IsAncestor(b.transform, a.transform)) continue;
                    if (!Overlap(a, b)) continue;
                    var pair = a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
                    now.Add(pair);
                    if (!contacts.Contains(pair)) entered.Add(pair);
                }
            foreach (var pair in contacts.Where(p => !now.Contains(p)).ToList())
            {
                contacts.Remove(pair);
                Notify(pair.Item1, pair.Item2, "OnTriggerExit2D");
            }
            foreach (var pair in entered)
            {
                if (!Live(pair.Item1) || !Live(pair.Item2)) continue;
                contacts.Add(pair);
                Notify(pair.Item1, pair.Item2, "OnTriggerEnter2D");
            }
        }

        static void Notify(Collider2D a, Collider2D b, string message)
        {
            Send(a, b, message);
            Send(b, a, message);
        }

        static void Send(Collider2D to, Collider2D other, string message)
        {
            if (!to || !to.gameObject.activeInHierarchy) return;
            foreach (MonoBehaviour mb in to.gameObject.GetComponents<MonoBehaviour>())
                if (to.gameObject.activeInHierarchy) PlayerLoop.Send(mb, message, other);
        }

        // ---------- shapes ----------

        static bool Overlap(Collider2D a, Collider2D b)
        {
            if (a is CircleCollider2D ca && b is CircleCollider2D cb)
            {
                float r = ca.WorldRadius + cb.WorldRadius;
                return (ca.Center - cb.Center).sqrMagnitude <= r * r;
            }
            if (a is CircleCollider2D c1) return CircleBox(c1, b);
            if (b is CircleCollider2D c2) return CircleBox(c2, a);
            return BoxBox(a, b);
        }

        static float Dot(Vector2 a, Vector2 b) => a.x * b.x + a.y * b.y;

        static bool CircleBox(CircleCollider2D c, Collider2D box)
        {
            Vector2 d = c.Center - box.Center, h = box.HalfSize;
            float x = Mathf.Clamp(Dot(d, box.Right), -h.x, h.x), y = Mathf.Clamp(Dot(d, box.Up), -h.y, h.y);
            Vector2 nearest = box.Right * x + box.Up * y;
            float r = c.WorldRadius;
            return (d - nearest).sqrMagnitude <= r * r;
        }

        /// <summary>Separating axes of two turned boxes.</summary>
        static bool BoxBox(Collider2D a, Collider2D b)
        {
            Vector2 d = b.Center - a.Center, ha = a.HalfSize, hb = b.HalfSize;
            foreach (Vector2 axis in new[] { a.Right, a.Up, b.Right, b.Up })
            {
                float ra = ha.x * Math.Abs(Dot(a.Right, axis)) + ha.y * Math.Abs(Dot(a.Up, axis));
                float rb = hb.x * Math.Abs(Dot(b.Right, axis)) + hb.y * Math.Abs(Dot(b.Up, axis));
                if (Math.Abs(Dot(d, axis)) > ra + rb) return false;
            }
            return true;
        }

        /// <summary>Distance along the ray to where it enters the collider, 0 when it starts inside, -1 for a miss.</summary>
        static float Enter(Collider2D c, Vector2 origin, Vector2 dir)
        {
            Vector2 o = origin - c.Center;
            if (c is CircleCollider2D circle)
            {
                float r = circle.WorldRadius, b = Dot(o, dir), q = Dot(o, o) - r * r;
                if (q <= 0f) return 0f;
                float disc = b * b - q;
                if (b > 0f || disc < 0f) return -1f;
                return -b - (float)Math.Sqrt(disc);
            }
            Vector2 h = c.HalfSize;
            float tMin = 0f, tMax = float.MaxValue;
            foreach ((Vector2 axis, float half) in new[] { (c.Right, h.x), (c.Up, h.y) })
            {
                float p = Dot(o, axis), v = Dot(dir, axis);
                if (Math.Abs(v) < 1e-7f)
                {
                    if (Math.Abs(p) > half) return -1f;
                    continue;
                }
                float t1 = (-half - p) / v, t2 = (half - p) / v;
                tMin = Math.Max(tMin, Math.Min(t1, t2));
                tMax = Math.Min(tMax, Math.Max(t1, t2));
                if (tMin > tMax) return -1f;
            }
            return tMin;
        }

        /// <summary>The nearest collider on the ray within the distance whose layer is in the mask, triggers included.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            Vector2 dir = direction.normalized;
            var hit = new RaycastHit2D();
            float best = float.MaxValue;
            foreach (Collider2D c in LiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                float t = Enter(c, origin, dir);
                if (t < 0f || t > distance || t >= best) continue;
                best = t;
                hit = new RaycastHit2D { collider = c, point = origin + dir * t, distance = t };
            }
            return hit;
        }
    }

    public static class LayerMask
    {
        static readonly string[] names = new string[32];
        /// <summary>
        /// Only layer 0 has a name until SetLayerName fills the others. In Unity the built-in
        /// layers such as Water and UI are always named, but here NameToLayer gives -1 for them
        /// until a builder names them.
        /// </summary>
        static LayerMask() => names[0] = "Default";

        /// <summary>The layer table's names, as the project's settings give them (the scene builders fill it).</summary>
        public static void SetLayerName(int layer, string name) => names[layer] = name;

        public static int NameToLayer(string layerName) => Array.IndexOf(names, layerName);

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer >= 0) mask |= 1 << layer;
            }
            return mask;
        }
    }
}
