// Stands in for Unity's physics: rigidbodies and box/mesh colliders as world AABBs, axis-by-axis
// movement with gravity, collision and trigger messages, and overlap/ray queries.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Colliders here are world axis-aligned boxes that ignore rotation, and a MeshCollider is only
    /// the box around its triangles' vertices, where Unity collides with the rotated box or with
    /// the mesh itself; bodies never rotate, and a body stops dead on a blocked axis, with none of
    /// the friction or bounce that Unity's physics materials add.
    /// </summary>
    [Flags]
    public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezeRotation = 112, FreezePosition = 14, FreezeAll = 126 }
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool useGravity = true, isKinematic;
        public float mass = 1f;
        public RigidbodyConstraints constraints;
        internal Vector3 velocityChange;

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                // Forces act over one fixed physics step, whatever the frame's length.
                case ForceMode.Force: velocityChange += force / mass * Time.fixedDeltaTime; break;
                case ForceMode.Acceleration: velocityChange += force * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: velocityChange += force / mass; break;
                default: velocityChange += force; break;
            }
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger;

        public Bounds bounds { get { TryBounds(out Bounds b); return b; } }
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parentValue)
                {
                    Rigidbody rb = t.gameObject.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        // False when the collider has no shape and so collides with nothing.
        internal virtual bool TryBounds(out Bounds b) { b = new Bounds(transform.position, Vector3.zero); return false; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;

        internal override bool TryBounds(out Bounds b)
        {
            Vector3 s = Vector3.Scale(size, transform.lossyScale);
            b = new Bounds(transform.TransformPoint(center), new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
            return true;
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;

        internal override bool TryBounds(out Bounds b)
        {
            int[] tris = sharedMesh == null ? null : sharedMesh.triangles;
            if (tris == null || tris.Length == 0) return base.TryBounds(out b);
            Vector3[] v = sharedMesh.vertices;
            Vector3 min = transform.TransformPoint(v[tris[0]]), max = min;
            foreach (int i in tris.Distinct())
            {
                Vector3 p = transform.TransformPoint(v[i]);
                min = Vector3.Min(min, p);
                max = Vector3.Max(max, p);
            }
            b = new Bounds((min + max) * 0.5f, max - min);
            return true;
        }
    }

    public struct ContactPoint { public Vector3 point, normal; }

    public class Collision
    {
        public Collider collider;
        public ContactPoint[] contacts;
        public GameObject gameObject { get { return collider.gameObject; } }
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        const float Skin = 1e-4f, TouchGap = 0.01f;
        static HashSet<Pair> ignored = new HashSet<Pair>(), touching = new HashSet<Pair>(), overlapping = new HashSet<Pair>();
        static bool[,] ignoredLayers = new bool[32, 32];

        // An unordered pair of colliders, compared by reference (a destroyed Object equals null).
        struct Pair : IEquatable<Pair>
        {
            public readonly Collider a, b;
            public Pair(Collider a, Collider b) { this.a = a; this.b = b; }
            public bool Equals(Pair o) { return ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b) || ReferenceEquals(a, o.b) && ReferenceEquals(b, o.a); }
            public override int GetHashCode() { return a.GetHashCode() ^ b.GetHashCode(); }
        }

        class Shape { public Collider c; public Rigidbody rb; public Vector3 min, max; public bool solid; }

        internal static void Reset()
        {
            ignored.Clear(); touching.Clear(); overlapping.Clear();
            ignoredLayers = new bool[32, 32];
            gravity = new Vector3(0, -9.81f, 0);
        }

        public static void IgnoreCollision(Collider a, Collider b, bool ignore = true)
        {
            if (ignore) ignored.Add(new Pair(a, b)); else ignored.Remove(new Pair(a, b));
        }
        public static bool GetIgnoreCollision(Collider a, Collider b) { return ignored.Contains(new Pair(a, b)); }
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) { ignoredLayers[layer1, layer2] = ignoredLayers[layer2, layer1] = ignore; }
        static bool Ignored(Collider a, Collider b) { return ignoredLayers[a.gameObject.layer, b.gameObject.layer] || ignored.Contains(new Pair(a, b)); }

        static float A(Vector3 v, int i) { return i == 0 ? v.x : i == 1 ? v.y : v.z; }
        static Vector3 Axis(int i, float d) { return new Vector3(i == 0 ? d : 0, i == 1 ? d : 0, i == 2 ? d : 0); }

        // Whether the boxes overlap by more than -margin on every axis but skip.
        static bool Overlap(Shape a, Shape b, float margin, int skip = -1)
        {
            for (int i = 0; i < 3; i++)
                if (i != skip && (A(a.min, i) >= A(b.max, i) + margin || A(b.min, i) >= A(a.max, i) + margin)) return false;
            return true;
        }

        static List<Shape> Shapes()
        {
            List<Shape> list = new List<Shape>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
                if (c.enabled && c.TryBounds(out Bounds b))
                    list.Add(new Shape { c = c, rb = c.attachedRigidbody, min = b.min, max = b.max, solid = !c.isTrigger });
            return list;
        }

        static bool Query(Shape s, int layerMask, QueryTriggerInteraction q)
        {
            // UseGlobal is treated here like Ignore, so triggers are skipped; in Unity it follows
            // Physics.queriesHitTriggers, which is true by default, so triggers are hit.
            return (layerMask & (1 << s.c.gameObject.layer)) != 0 && (s.solid || q == QueryTriggerInteraction.Collide);
        }

        /// <summary>
        /// The orientation argument is ignored here and the query box stays axis-aligned, whereas
        /// Unity rotates the box by it.
        /// </summary>
        public static int OverlapBoxNonAlloc(Vector3 center, Vector3 halfExtents, Collider[] results, Quaternion orientation, int layerMask, QueryTriggerInteraction q)
        {
            Shape box = new Shape { min = center - halfExtents, max = center + halfExtents };
            int n = 0;
            foreach (Shape s in Shapes())
                if (n < results.Length && Query(s, layerMask, q) && Overlap(s, box, 0f)) results[n++] = s.c;
            return n;
        }

        /// <summary>
        /// The default layerMask of -1 includes every layer here, while Unity's default,
        /// DefaultRaycastLayers, leaves out the Ignore Raycast layer.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask = -1, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            hit = new RaycastHit();
            Vector3 d = direction.normalized;
            float best = maxDistance;
            foreach (Shape s in Shapes())
            {
                if (!Query(s, layerMask, q)) continue;
                float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
                int axis = -1;
                for (int i = 0; i < 3 && enter <= exit; i++)
                {
                    float o = A(origin, i), di = A(d, i), lo = A(s.min, i), hi = A(s.max, i);
                    if (di == 0) { if (o < lo || o > hi) exit = float.NegativeInfinity; continue; }
                    float t1 = (lo - o) / di, t2 = (hi - o) / di;
                    if (Mathf.Min(t1, t2) > enter) { enter = Mathf.Min(t1, t2); axis = i; }
                    exit = Mathf.Min(exit, Mathf.Max(t1, t2));
                }
                if (axis < 0 || enter > exit || enter < 0 || enter > best) continue;
                best = enter;
                hit = new RaycastHit { point = origin + d * enter, normal = Axis(axis, -Mathf.Sign(A(d, axis))), distance = enter, collider = s.c };
            }
            return hit.collider != null;
        }

        internal static void Simulate(float dt)
        {
            if (dt <= 0) return;
            ignored.RemoveWhere(p => p.a.destroyed || p.b.destroyed);
            List<Shape> shapes = Shapes();
            foreach (Rigidbody rb in shapes.Where(s => s.solid && Dynamic(s)).Select(s => s.rb).Distinct().ToList())
                Move(rb, shapes, dt);
            Events(shapes);
        }

        static bool Dynamic(Shape s) { return s.rb != null && !s.rb.isKinematic; }
        static bool Related(Rigidbody rb, Collider c) { return c.transform.IsChildOf(rb.transform) || rb.transform.IsChildOf(c.transform); }

        static void Move(Rigidbody rb, List<Shape> shapes, float dt)
        {
            Vector3 v = rb.velocity + rb.velocityChange;
            if (rb.useGravity) v += gravity * dt;
            rb.velocityChange = Vector3.zero;
            bool[] free = new bool[3];
            for (int i = 0; i < 3; i++)
            {
                free[i] = ((int)rb.constraints & (2 << i)) == 0;
                if (!free[i]) v -= Axis(i, A(v, i));
            }
            List<Shape> own = shapes.Where(s => s.rb == rb).ToList();
            List<Shape> body = own.Where(s => s.solid).ToList();
            List<Shape> others = shapes.Where(s => s.solid && s.rb != rb && !Related(rb, s.c)).ToList();

            // Push out of anything already overlapping (e.g. a platform that moved up into the body),
            // along the free axis that needs the least movement.
            foreach (Shape m in body)
                foreach (Shape s in others)
                {
                    if (!Overlap(m, s, -Skin) || Ignored(m.c, s.c)) continue;
                    float least = float.PositiveInfinity;
                    Vector3 push = Vector3.zero;
                    for (int i = 0; i < 3; i++)
                    {
                        if (!free[i]) continue;
                        float up = A(s.max, i) - A(m.min, i), down = A(m.max, i) - A(s.min, i);
                        if (up < least) { least = up; push = Axis(i, up); }
                        if (down < least) { least = down; push = Axis(i, -down); }
                    }
                    Shift(rb, own, push);
                }

            foreach (int i in new[] { 1, 0, 2 })
            {
                float d = A(v, i) * dt;
                if (d == 0) continue;
                bool positive = d > 0, stopped = false;
                foreach (Shape m in body)
                    foreach (Shape s in others)
                    {
                        if (!Overlap(m, s, -Skin, i) || Ignored(m.c, s.c)) continue;
                        float gap = positive ? A(s.min, i) - A(m.max, i) : A(s.max, i) - A(m.min, i);
                        if (positive ? gap >= -Skin && gap < d : gap <= Skin && gap > d) { d = gap; stopped = true; }
                    }
                Shift(rb, own, Axis(i, d));
                if (stopped) v -= Axis(i, A(v, i));
            }
            rb.velocity = v;
        }

        static void Shift(Rigidbody rb, List<Shape> own, Vector3 delta)
        {
            rb.position += delta;
            foreach (Shape s in own) { s.min += delta; s.max += delta; }
        }

        /// <summary>
        /// Only Enter and Exit messages are sent here; Unity also sends OnCollisionStay and
        /// OnTriggerStay on every physics step while a pair stays in contact.
        /// </summary>
        static void Events(List<Shape> shapes)
        {
            HashSet<Pair> nowTouching = new HashSet<Pair>(), nowOverlapping = new HashSet<Pair>();
            List<Action> send = new List<Action>();
            for (int i = 0; i < shapes.Count; i++)
                for (int j = i + 1; j < shapes.Count; j++)
                {
                    Shape a = shapes[i], b = shapes[j];
                    if (a.rb == null && b.rb == null || a.rb != null && a.rb == b.rb) continue;
                    bool trigger = !a.solid || !b.solid;
                    if (trigger ? !Overlap(a, b, 0f)
                        : !Dynamic(a) && !Dynamic(b) || !Overlap(a, b, TouchGap) || a.rb != null && Related(a.rb, b.c) || b.rb != null && Related(b.rb, a.c))
                        continue;
                    if (Ignored(a.c, b.c)) continue;
                    Pair p = new Pair(a.c, b.c);
                    if (trigger)
                    {
                        nowOverlapping.Add(p);
                        if (!overlapping.Contains(p)) send.Add(() => { Send(a.c, "OnTriggerEnter", b.c); Send(b.c, "OnTriggerEnter", a.c); });
                    }
                    else
                    {
                        nowTouching.Add(p);
                        if (!touching.Contains(p)) send.Add(() => { Send(a.c, "OnCollisionEnter", Contact(a, b)); Send(b.c, "OnCollisionEnter", Contact(b, a)); });
                    }
                }
            foreach (Pair p in overlapping.Where(p => !nowOverlapping.Contains(p)))
                send.Add(() => { Send(p.a, "OnTriggerExit", p.b); Send(p.b, "OnTriggerExit", p.a); });
            foreach (Pair p in touching.Where(p => !nowTouching.Contains(p)))
                send.Add(() => { Send(p.a, "OnCollisionExit", Parted(p.b)); Send(p.b, "OnCollisionExit", Parted(p.a)); });
            overlapping = nowOverlapping;
            touching = nowTouching;
            foreach (Action action in send) action();
        }

        // The collision as self sees it: the normal points from other toward self, along the axis
        // where the boxes are closest to separating.
        static Collision Contact(Shape self, Shape other)
        {
            float best = float.NegativeInfinity;
            Vector3 n = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                float above = A(self.min, i) - A(other.max, i), below = A(other.min, i) - A(self.max, i);
                if (above > best) { best = above; n = Axis(i, 1); }
                if (below > best) { best = below; n = Axis(i, -1); }
            }
            Vector3 point = (Vector3.Max(self.min, other.min) + Vector3.Min(self.max, other.max)) * 0.5f;
            return new Collision
            {
                collider = other.c,
                contacts = new[] { new ContactPoint { point = point, normal = n } }
            };
        }
        static Collision Parted(Collider other) { return new Collision { collider = other, contacts = new ContactPoint[0] }; }

        // Sends to the collider's object and, if elsewhere, its rigidbody's; only while it is live.
        static void Send(Collider c, string message, object arg)
        {
            if (c.destroyed || !c.enabled || !c.gameObject.activeInHierarchy) return;
            Rigidbody rb = c.attachedRigidbody;
            Call(c.gameObject, message, arg);
            if (rb != null && rb.gameObject != c.gameObject) Call(rb.gameObject, message, arg);
        }
        static void Call(GameObject g, string message, object arg)
        {
            foreach (Component x in g.components.ToArray())
                if (x is MonoBehaviour mb && !mb.destroyed) Engine.Call(mb, message, new[] { arg });
        }
    }
}
