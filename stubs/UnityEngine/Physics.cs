// Plain stand-in for Unity's physics (Physics, Collider, BoxCollider, CapsuleCollider, Rigidbody,
// Ray, RaycastHit): not the engine. Every shape is its axis-aligned world bounds (rotation is
// ignored); bodies fall, move by their velocity and are pushed out of static colliders, without
// friction or bounce; triggers send OnTriggerEnter when a pair starts to overlap.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force,
        Acceleration,
        Impulse,
        VelocityChange,
    }

    public struct Ray
    {
        private Vector3 m_Origin;
        private Vector3 m_Direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            m_Origin = origin;
            m_Direction = direction.normalized;
        }

        public Vector3 origin
        {
            get { return m_Origin; }
            set { m_Origin = value; }
        }

        public Vector3 direction
        {
            get { return m_Direction; }
            set { m_Direction = value.normalized; }
        }

        public Vector3 GetPoint(float distance)
        {
            return m_Origin + m_Direction * distance;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
        public Transform transform => collider == null ? null : collider.transform;
    }

    /// <summary>
    /// An axis-aligned box in world space, given by its corners.
    /// </summary>
    internal struct Box
    {
        public Vector3 min;
        public Vector3 max;

        public Box(Vector3 center, Vector3 extents)
        {
            min = center - extents;
            max = center + extents;
        }

        public Vector3 center => (min + max) * 0.5f;

        public Box Grow(Vector3 extents)
        {
            return new Box { min = min - extents, max = max + extents };
        }

        public Vector3 Clamp(Vector3 p)
        {
            return new Vector3(Mathf.Clamp(p.x, min.x, max.x), Mathf.Clamp(p.y, min.y, max.y), Mathf.Clamp(p.z, min.z, max.z));
        }

        /// <summary>
        /// True when the boxes overlap or their faces touch (a small tolerance absorbs rounding).
        /// </summary>
        public bool Touches(Box other)
        {
            const float tolerance = 1e-4f;
            return min.x <= other.max.x + tolerance && other.min.x <= max.x + tolerance
                && min.y <= other.max.y + tolerance && other.min.y <= max.y + tolerance
                && min.z <= other.max.z + tolerance && other.min.z <= max.z + tolerance;
        }

        /// <summary>
        /// Slab test of the line origin + t * direction: the parameters where it enters and leaves
        /// the box (enter may be negative when the origin is inside), and the axis it enters by.
        /// </summary>
        public bool Slabs(Vector3 origin, Vector3 direction, out float enter, out float exit, out int axis)
        {
            enter = float.NegativeInfinity;
            exit = float.PositiveInfinity;
            axis = -1;
            for (int i = 0; i < 3; i++)
            {
                float o = Axis(origin, i), d = Axis(direction, i), lo = Axis(min, i), hi = Axis(max, i);
                if (d == 0)
                {
                    if (o < lo || o > hi)
                        return false;
                    continue;
                }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                if (t1 > t2)
                    (t1, t2) = (t2, t1);
                if (t1 > enter)
                {
                    enter = t1;
                    axis = i;
                }
                exit = Mathf.Min(exit, t2);
            }
            return enter <= exit;
        }

        public static float Axis(Vector3 v, int axis)
        {
            return axis == 0 ? v.x : axis == 1 ? v.y : v.z;
        }

        public static Vector3 Unit(int axis, float value)
        {
            return axis == 0 ? new Vector3(value, 0, 0) : axis == 1 ? new Vector3(0, value, 0) : new Vector3(0, 0, value);
        }
    }

    public class Collider : Component
    {
        private static int s_NextId;

        [NonSerialized]
        internal readonly int id = ++s_NextId;

        /// <summary>
        /// Bumped each time the collider starts running, so remembered trigger pairs start afresh.
        /// </summary>
        [NonSerialized]
        internal int activation;

        private bool m_IsTrigger;

        public bool enabled
        {
            get { return m_Enabled; }
            set { SetEnabled(value); }
        }

        public bool isTrigger
        {
            get { return m_IsTrigger; }
            set { m_IsTrigger = value; }
        }

        /// <summary>
        /// The Rigidbody on this object or the nearest parent that has one.
        /// </summary>
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody body = t.gameObject.GetComponent<Rigidbody>();
                    if (body != null)
                        return body;
                }
                return null;
            }
        }

        // The shape's box in local space: its centre, and its half size before scaling.
        internal virtual Vector3 LocalCenter => Vector3.zero;

        internal virtual Vector3 LocalExtents => Vector3.zero;

        internal Box WorldBox
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                Vector3 e = Vector3.Scale(LocalExtents, scale);
                return new Box(transform.TransformPoint(LocalCenter), new Vector3(Mathf.Abs(e.x), Mathf.Abs(e.y), Mathf.Abs(e.z)));
            }
        }

        internal bool InMask(int layerMask)
        {
            return (layerMask & (1 << gameObject.layer)) != 0;
        }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            if (!running)
                return false;
            Box box = WorldBox;
            // A ray starting strictly inside (enter < 0) does not hit; one on the surface hits at 0.
            if (!box.Slabs(ray.origin, ray.direction, out float enter, out float exit, out int axis) || enter < 0 || axis < 0 || enter > maxDistance)
                return false;
            hitInfo.distance = enter;
            hitInfo.point = box.Clamp(ray.GetPoint(enter));
            hitInfo.normal = Box.Unit(axis, Box.Axis(ray.direction, axis) > 0 ? -1 : 1);
            hitInfo.collider = this;
            return true;
        }

        public Vector3 ClosestPoint(Vector3 position)
        {
            return WorldBox.Clamp(position);
        }

        internal override void EngineEnable()
        {
            base.EngineEnable();
            activation++;
        }
    }

    public class BoxCollider : Collider
    {
        private Vector3 m_Center;
        private Vector3 m_Size = Vector3.one;

        public Vector3 center
        {
            get { return m_Center; }
            set { m_Center = value; }
        }

        public Vector3 size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }

        internal override Vector3 LocalCenter => m_Center;

        internal override Vector3 LocalExtents => m_Size * 0.5f;
    }

    /// <summary>
    /// A vertical capsule, treated as the box around it.
    /// </summary>
    public class CapsuleCollider : Collider
    {
        private Vector3 m_Center;
        private float m_Radius = 0.5f;
        private float m_Height = 2f;

        public Vector3 center
        {
            get { return m_Center; }
            set { m_Center = value; }
        }

        public float radius
        {
            get { return m_Radius; }
            set { m_Radius = value; }
        }

        public float height
        {
            get { return m_Height; }
            set { m_Height = value; }
        }

        internal override Vector3 LocalCenter => m_Center;

        internal override Vector3 LocalExtents => new Vector3(m_Radius, Mathf.Max(m_Height * 0.5f, m_Radius), m_Radius);
    }

    public class Rigidbody : Component
    {
        [NonSerialized]
        private Vector3 m_Velocity;

        private bool m_IsKinematic;
        private bool m_UseGravity = true;
        private float m_Mass = 1f;
        private float m_MaxDepenetrationVelocity = 10f;

        public Vector3 velocity
        {
            get { return m_Velocity; }
            set { m_Velocity = value; }
        }

        /// <summary>
        /// A kinematic body is not moved by the simulation; making it kinematic drops its velocity.
        /// </summary>
        public bool isKinematic
        {
            get { return m_IsKinematic; }
            set
            {
                m_IsKinematic = value;
                if (value)
                    m_Velocity = Vector3.zero;
            }
        }

        public bool useGravity
        {
            get { return m_UseGravity; }
            set { m_UseGravity = value; }
        }

        public float mass
        {
            get { return m_Mass; }
            set { m_Mass = value; }
        }

        /// <summary>
        /// Stored only; push-outs are applied in full.
        /// </summary>
        public float maxDepenetrationVelocity
        {
            get { return m_MaxDepenetrationVelocity; }
            set { m_MaxDepenetrationVelocity = value; }
        }

        /// <summary>
        /// Applied at once; forces as if spread over one fixed step. Ignored on kinematic bodies.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (m_IsKinematic)
                return;
            float mass = m_Mass > 0 ? m_Mass : 1f;
            switch (mode)
            {
                case ForceMode.Force:
                    m_Velocity += force / mass * Time.fixedDeltaTime;
                    break;
                case ForceMode.Acceleration:
                    m_Velocity += force * Time.fixedDeltaTime;
                    break;
                case ForceMode.Impulse:
                    m_Velocity += force / mass;
                    break;
                case ForceMode.VelocityChange:
                    m_Velocity += force;
                    break;
            }
        }
    }

    public static class Physics
    {
        public const int AllLayers = -1;
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        /// <summary>
        /// Trigger pairs that overlapped at the last step, keyed by the colliders' ids and activations.
        /// </summary>
        private static HashSet<(int, int, int, int)> s_Pairs = new HashSet<(int, int, int, int)>();

        /// <summary>
        /// The layer collision matrix of the project's physics settings: pairs of layers that
        /// neither push each other nor trigger.
        /// </summary>
        private static readonly HashSet<(int, int)> s_IgnoredLayers = new HashSet<(int, int)>();

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            var key = (Math.Min(layer1, layer2), Math.Max(layer1, layer2));
            if (ignore)
                s_IgnoredLayers.Add(key);
            else
                s_IgnoredLayers.Remove(key);
        }

        private static bool Collide(Collider a, Collider b)
        {
            int layerA = a.gameObject.layer, layerB = b.gameObject.layer;
            return !s_IgnoredLayers.Contains((Math.Min(layerA, layerB), Math.Max(layerA, layerB)));
        }

        private static Collider[] Colliders()
        {
            return Host.Running<Collider>().ToArray();
        }

        /// <summary>
        /// One fixed step: moves the bodies, pushes them out of static colliders, then sends
        /// OnTriggerEnter for trigger pairs that have just started to overlap.
        /// </summary>
        internal static void Simulate(float step)
        {
            Collider[] colliders = Colliders();
            var statics = new List<Collider>();
            var attached = new Dictionary<Rigidbody, List<Collider>>();
            foreach (Collider collider in colliders)
            {
                if (collider.isTrigger)
                    continue;
                Rigidbody owner = collider.attachedRigidbody;
                if (owner == null)
                    statics.Add(collider);
                else
                {
                    if (!attached.TryGetValue(owner, out List<Collider> list))
                        attached[owner] = list = new List<Collider>();
                    list.Add(collider);
                }
            }
            foreach (Rigidbody body in Host.Running<Rigidbody>())
            {
                if (!body.running || body.isKinematic)
                    continue;
                if (body.useGravity)
                    body.velocity += gravity * step;
                body.transform.position += body.velocity * step;
                if (attached.TryGetValue(body, out List<Collider> own))
                {
                    foreach (Collider collider in own)
                    {
                        foreach (Collider ground in statics)
                        {
                            if (Collide(collider, ground))
                                PushOut(body, collider, ground.WorldBox);
                        }
                    }
                }
            }
            SendTriggerEnters(colliders);
        }

        /// <summary>
        /// Moves the body out of the box along the axis of least penetration and removes the
        /// velocity going into it.
        /// </summary>
        private static void PushOut(Rigidbody body, Collider collider, Box box)
        {
            Box own = collider.WorldBox;
            float best = float.PositiveInfinity;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                float depth = Mathf.Min(Box.Axis(own.max, i), Box.Axis(box.max, i)) - Mathf.Max(Box.Axis(own.min, i), Box.Axis(box.min, i));
                if (depth <= 0)
                    return;
                if (depth < best)
                {
                    best = depth;
                    axis = i;
                }
            }
            float sign = Box.Axis(own.center, axis) >= Box.Axis(box.center, axis) ? 1f : -1f;
            float push = sign > 0 ? Box.Axis(box.max, axis) - Box.Axis(own.min, axis) : Box.Axis(box.min, axis) - Box.Axis(own.max, axis);
            body.transform.position += Box.Unit(axis, push);
            Vector3 v = body.velocity;
            if (Box.Axis(v, axis) * sign < 0)
                body.velocity = v - Box.Unit(axis, Box.Axis(v, axis));
        }

        private static void SendTriggerEnters(Collider[] colliders)
        {
            var pairs = new HashSet<(int, int, int, int)>();
            var entered = new List<(Collider, Collider)>();
            var boxes = colliders.Select(x => x.WorldBox).ToArray();
            for (int i = 0; i < colliders.Length; i++)
            {
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    if (!a.isTrigger && !b.isTrigger || a.gameObject == b.gameObject || !Collide(a, b) || !boxes[i].Touches(boxes[j]))
                        continue;
                    if (a.id > b.id)
                        (a, b) = (b, a);
                    var key = (a.id, a.activation, b.id, b.activation);
                    pairs.Add(key);
                    if (!s_Pairs.Contains(key))
                        entered.Add((a, b));
                }
            }
            s_Pairs = pairs;
            foreach (var (a, b) in entered)
            {
                a.gameObject.SendMessage("OnTriggerEnter", b);
                b.gameObject.SendMessage("OnTriggerEnter", a);
            }
        }

        /// <summary>
        /// The stand-in's nav mesh is the top of the solid static colliders: the highest point of
        /// it from one unit above the point to two below.
        /// </summary>
        internal static bool NavMeshBelow(Vector3 point, out Vector3 onMesh)
        {
            onMesh = point;
            float nearest = 3;
            var ray = new Ray(point + Vector3.up, Vector3.down);
            foreach (Collider collider in Colliders())
            {
                if (!collider.isTrigger && collider.attachedRigidbody == null && collider.Raycast(ray, out RaycastHit hit, nearest))
                {
                    onMesh = hit.point;
                    nearest = hit.distance;
                }
            }
            return nearest < 3;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default(RaycastHit);
            bool found = false;
            var ray = new Ray(origin, direction);
            foreach (Collider collider in Colliders())
            {
                if (collider.InMask(layerMask) && collider.Raycast(ray, out RaycastHit hit, maxDistance) && (!found || hit.distance < hitInfo.distance))
                {
                    hitInfo = hit;
                    found = true;
                }
            }
            return found;
        }

        /// <summary>
        /// The colliders touching the axis-aligned box that encloses the rotated box.
        /// </summary>
        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = AllLayers)
        {
            var box = new Box(center, Enclose(halfExtents, orientation));
            return Colliders().Where(x => x.InMask(layerMask) && x.WorldBox.Touches(box)).ToArray();
        }

        /// <summary>
        /// Sweeps the box enclosing the rotated box along direction. Colliders already touching it
        /// are hit at distance 0; the point is the collider's closest point to the box centre there.
        /// </summary>
        public static RaycastHit[] BoxCastAll(Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation, float maxDistance = float.PositiveInfinity, int layerMask = AllLayers)
        {
            Vector3 extents = Enclose(halfExtents, orientation);
            Vector3 dir = direction.normalized;
            var hits = new List<RaycastHit>();
            foreach (Collider collider in Colliders())
            {
                if (!collider.InMask(layerMask))
                    continue;
                Box grown = collider.WorldBox.Grow(extents);
                if (!grown.Slabs(center, dir, out float enter, out float exit, out int axis) || exit < 0 || enter > maxDistance)
                    continue;
                float distance = Mathf.Max(enter, 0f);
                Vector3 normal = enter <= 0 || axis < 0 ? -dir : Box.Unit(axis, Box.Axis(dir, axis) > 0 ? -1 : 1);
                hits.Add(new RaycastHit
                {
                    point = collider.ClosestPoint(center + dir * distance),
                    normal = normal,
                    distance = distance,
                    collider = collider,
                });
            }
            return hits.ToArray();
        }

        /// <summary>
        /// Writes into results the colliders within radius of the segment point0-point1; returns
        /// how many were written.
        /// </summary>
        public static int OverlapCapsuleNonAlloc(Vector3 point0, Vector3 point1, float radius, Collider[] results, int layerMask = AllLayers)
        {
            int count = 0;
            foreach (Collider collider in Colliders())
            {
                if (count >= results.Length)
                    break;
                if (collider.InMask(layerMask) && SegmentDistance(point0, point1, collider.WorldBox) <= radius)
                    results[count++] = collider;
            }
            return count;
        }

        /// <summary>
        /// Distance from a segment to a box: the distance to the box is convex along the segment,
        /// so a ternary search finds its minimum.
        /// </summary>
        private static float SegmentDistance(Vector3 a, Vector3 b, Box box)
        {
            float lo = 0f, hi = 1f;
            for (int i = 0; i < 60; i++)
            {
                float m1 = lo + (hi - lo) / 3f, m2 = hi - (hi - lo) / 3f;
                if (PointDistance(Vector3.Lerp(a, b, m1), box) <= PointDistance(Vector3.Lerp(a, b, m2), box))
                    hi = m2;
                else
                    lo = m1;
            }
            return PointDistance(Vector3.Lerp(a, b, (lo + hi) * 0.5f), box);
        }

        private static float PointDistance(Vector3 p, Box box)
        {
            return Vector3.Distance(p, box.Clamp(p));
        }

        /// <summary>
        /// Half extents of the axis-aligned box enclosing a box of these half extents so rotated.
        /// </summary>
        private static Vector3 Enclose(Vector3 halfExtents, Quaternion orientation)
        {
            Vector3 x = orientation * new Vector3(halfExtents.x, 0, 0);
            Vector3 y = orientation * new Vector3(0, halfExtents.y, 0);
            Vector3 z = orientation * new Vector3(0, 0, halfExtents.z);
            return new Vector3(
                Mathf.Abs(x.x) + Mathf.Abs(y.x) + Mathf.Abs(z.x),
                Mathf.Abs(x.y) + Mathf.Abs(y.y) + Mathf.Abs(z.y),
                Mathf.Abs(x.z) + Mathf.Abs(y.z) + Mathf.Abs(z.z));
        }
    }
}
