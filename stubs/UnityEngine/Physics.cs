// Stand-in for Unity's physics (UnityEngine): Rigidbody, Box/Mesh/Wheel colliders, ray, sphere and capsule queries, and the fixed step with axis-aligned contacts, wheels, collision and trigger messages.
// Written from Unity's documentation and the game's callers. Shapes are their world axis-aligned bounds.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public enum RigidbodyInterpolation { None = 0, Interpolate = 1, Extrapolate = 2 }

    public class Rigidbody : Component
    {
        public float mass = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        public bool useGravity = true;
        public bool isKinematic;
        public bool freezeRotation;
        public RigidbodyInterpolation interpolation;
        /// <summary>Local point the body turns about; the transform's origin unless set.</summary>
        public Vector3 centerOfMass;

        [field: NonSerialized] public Vector3 velocity { get; set; }
        [field: NonSerialized] public Vector3 angularVelocity { get; set; }

        // Sums since the last step: accelerations (per second) and velocity changes (at once).
        [NonSerialized] Vector3 m_Accel, m_DeltaV, m_AngAccel, m_DeltaW;

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        internal override void EngineEnable() { Physics.s_Bodies.Add(this); }
        internal override void EngineDisable() { Physics.s_Bodies.Remove(this); }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            Vector3 a = mode == ForceMode.Force || mode == ForceMode.Impulse ? force / mass : force;
            if (mode == ForceMode.Force || mode == ForceMode.Acceleration) m_Accel += a;
            else m_DeltaV += a;
        }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            Vector3 a = mode == ForceMode.Force || mode == ForceMode.Impulse ? Vector3.Scale(InverseInertia(), torque) : torque;
            if (mode == ForceMode.Force || mode == ForceMode.Acceleration) m_AngAccel += a;
            else m_DeltaW += a;
        }

        /// <summary>Pushes away from the position; falls off linearly to nothing at the radius (0: full force anywhere).</summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
        {
            Vector3 away = transform.TransformPoint(centerOfMass) - explosionPosition;
            float distance = away.magnitude;
            if (explosionRadius > 0f && distance > explosionRadius) return;
            float scale = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
            AddForce((distance > 1e-6f ? away / distance : Vector3.up) * (explosionForce * scale));
        }

        /// <summary>World-axis inverse inertia of a solid box of the body's colliders' bounds, about the centre of mass.</summary>
        internal Vector3 InverseInertia()
        {
            if (freezeRotation) return Vector3.zero;
            bool any = false;
            var box = new Bounds();
            foreach (Collider c in GetComponentsInChildren<Collider>())
                if (c.enabled && !c.isTrigger && c.HasShape && c.attachedRigidbody == this)
                {
                    if (any) box.Encapsulate(c.WorldBounds());
                    else box = c.WorldBounds();
                    any = true;
                }
            Vector3 s = box.size.sqrMagnitude > 1e-6f ? box.size : Vector3.one;
            Vector3 d = any ? box.center - transform.TransformPoint(centerOfMass) : Vector3.zero;
            float m = mass / 12f, floor = mass * 1e-3f;
            return new Vector3(
                1f / Mathf.Max(m * (s.y * s.y + s.z * s.z) + mass * (d.y * d.y + d.z * d.z), floor),
                1f / Mathf.Max(m * (s.x * s.x + s.z * s.z) + mass * (d.x * d.x + d.z * d.z), floor),
                1f / Mathf.Max(m * (s.x * s.x + s.y * s.y) + mass * (d.x * d.x + d.y * d.y), floor));
        }

        /// <summary>One step of a non-kinematic body: forces, gravity and drag into velocity, then velocity into the pose.</summary>
        internal void Integrate(float dt)
        {
            Vector3 v = velocity + m_Accel * dt + m_DeltaV + (useGravity ? Physics.gravity * dt : Vector3.zero);
            velocity = v * Mathf.Max(0f, 1f - drag * dt);
            Vector3 w = freezeRotation ? Vector3.zero : (angularVelocity + m_AngAccel * dt + m_DeltaW) * Mathf.Max(0f, 1f - angularDrag * dt);
            angularVelocity = Vector3.ClampMagnitude(w, Physics.MaxAngularSpeed);

            Transform t = transform;
            Vector3 com = t.TransformPoint(centerOfMass) + velocity * dt;
            t.position += velocity * dt;
            float angle = angularVelocity.magnitude * dt * Mathf.Rad2Deg;
            if (angle > 0f)
            {
                Quaternion q = Quaternion.AngleAxis(angle, angularVelocity);
                t.rotation = q * t.rotation;
                t.position = com + q * (t.position - com);
            }
        }

        internal void ClearForces() { m_Accel = m_DeltaV = m_AngAccel = m_DeltaW = Vector3.zero; }
    }

    public class Collider : Component
    {
        public bool isTrigger;

        public bool enabled { get { return EnabledFlag; } set { EnabledFlag = value; } }

        internal override bool IsEnabledSelf { get { return EnabledFlag; } }
        internal override void EngineEnable() { Physics.s_Colliders.Add(this); }
        internal override void EngineDisable() { Physics.s_Colliders.Remove(this); }

        /// <summary>The nearest Rigidbody on this object or up its hierarchy.</summary>
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody body = t.GetComponent<Rigidbody>();
                    if (body != null) return body;
                }
                return null;
            }
        }

        /// <summary>World axis-aligned bounds.</summary>
        public Bounds bounds { get { return WorldBounds(); } }

        internal virtual Bounds WorldBounds() { return new Bounds(transform.position, Vector3.zero); }
        internal virtual bool HasShape { get { return true; } }

        /// <summary>World bounds of a local box turned and scaled by the transform (one walk up the hierarchy).</summary>
        internal static Bounds BoxBounds(Transform t, Vector3 center, Vector3 size)
        {
            Vector3 p = center, s = size * 0.5f;
            Quaternion r = Quaternion.identity;
            for (Transform x = t; !ReferenceEquals(x, null); x = x.m_Parent)
            {
                p = x.m_LocalPosition + x.m_LocalRotation * Vector3.Scale(x.m_LocalScale, p);
                r = x.m_LocalRotation * r;
                s = Vector3.Scale(x.m_LocalScale, s);
            }
            Vector3 e = Abs(r * new Vector3(s.x, 0f, 0f)) + Abs(r * new Vector3(0f, s.y, 0f)) + Abs(r * new Vector3(0f, 0f, s.z));
            return new Bounds(p, e * 2f);
        }

        static Vector3 Abs(Vector3 v) { return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z)); }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override Bounds WorldBounds() { return BoxBounds(transform, center, size); }
    }

    public class MeshCollider : Collider
    {
        public bool convex;
        public Mesh sharedMesh;

        /// <summary>As in Unity, a new MeshCollider takes its object's MeshFilter mesh.</summary>
        internal override void EngineAwake()
        {
            MeshFilter filter = GetComponent<MeshFilter>();
            if (sharedMesh == null && filter != null) sharedMesh = filter.sharedMesh;
        }

        internal override bool HasShape { get { return sharedMesh != null; } }

        internal override Bounds WorldBounds()
        {
            return sharedMesh == null ? base.WorldBounds() : BoxBounds(transform, sharedMesh.bounds.center, sharedMesh.bounds.size);
        }
    }

    public struct WheelFrictionCurve
    {
        public float stiffness;
    }

    public class WheelCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float brakeTorque;
        /// <summary>Degrees about the wheel's up axis; positive turns right.</summary>
        public float steerAngle;
        public WheelFrictionCurve forwardFriction = new WheelFrictionCurve { stiffness = 1f };
        public WheelFrictionCurve sidewaysFriction = new WheelFrictionCurve { stiffness = 1f };

        [NonSerialized] internal bool m_Grounded;

        public bool isGrounded { get { return m_Grounded; } }

        internal override void EngineDisable()
        {
            base.EngineDisable();
            m_Grounded = false;
        }

        internal Vector3 WorldCenter { get { return transform.TransformPoint(center); } }

        internal override Bounds WorldBounds() { return new Bounds(WorldCenter, Vector3.one * (2f * radius)); }
    }

    public struct ContactPoint
    {
        public Vector3 point { get; set; }
        /// <summary>Points away from the other collider.</summary>
        public Vector3 normal { get; internal set; }
        public Collider thisCollider { get; internal set; }
        public Collider otherCollider { get; internal set; }
    }

    public class Collision
    {
        /// <summary>The other collider.</summary>
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
        public GameObject gameObject { get { return collider.gameObject; } }
        /// <summary>This body's velocity minus the other's.</summary>
        public Vector3 relativeVelocity { get; internal set; }
        public ContactPoint[] contacts { get; internal set; }
    }

    public struct RaycastHit
    {
        public float distance { get; internal set; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; internal set; }
        public Collider collider { get; internal set; }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
        public Rigidbody rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        const int DefaultRaycastLayers = ~(1 << 2);
        internal const float MaxAngularSpeed = 7f;   // Unity's default maxAngularVelocity, rad/s
        const float Skin = 0.005f;                   // gap still counted as touching
        const float Friction = 0.6f;                 // Unity's default material, for box contacts
        const float RollingResistance = 0.02f;       // of a free wheel, times its load
        const int Iterations = 20;                   // of the wheel solver

        static readonly int[] s_IgnoredLayers = new int[32];  // per layer, the mask of layers it does not collide with
        internal static readonly List<Collider> s_Colliders = new List<Collider>();
        internal static readonly List<Rigidbody> s_Bodies = new List<Rigidbody>();
        static Dictionary<(int, int), Touch> s_Touching = new Dictionary<(int, int), Touch>();

        /// <summary>A collider taking part in this step, with its body and world bounds.</summary>
        sealed class Shape
        {
            public Collider c;
            public Rigidbody body;
            public bool hasBody, dynamic;
            public Bounds b;
        }

        /// <summary>Two colliders touching; a is the body side, normal points from b to a.</summary>
        sealed class Touch
        {
            public Collider a, b;
            public bool trigger;
            public Vector3 point, normal, relativeVelocity;
        }

        sealed class WheelContact
        {
            public WheelCollider wheel;
            public Vector3 r, forward, side;
            public float sink, lift, load, roll, slide;
        }

        /// <summary>Unity's layer collision matrix (a project setting): contacts, wheels and triggers between the layers are skipped.</summary>
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            s_IgnoredLayers[layer1] = ignore ? s_IgnoredLayers[layer1] | 1 << layer2 : s_IgnoredLayers[layer1] & ~(1 << layer2);
            s_IgnoredLayers[layer2] = ignore ? s_IgnoredLayers[layer2] | 1 << layer1 : s_IgnoredLayers[layer2] & ~(1 << layer1);
        }

        static bool Ignored(Collider a, Collider b) { return (s_IgnoredLayers[a.gameObject.layer] & (1 << b.gameObject.layer)) != 0; }

        #region Queries
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(ray, 0f, maxDistance, layerMask, out hitInfo);
        }

        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(ray, radius, maxDistance, layerMask, out hitInfo);
        }

        public static bool CheckCapsule(Vector3 start, Vector3 end, float radius, int layerMask = DefaultRaycastLayers)
        {
            foreach (Collider c in s_Colliders)
            {
                if (!Queried(c, layerMask)) continue;
                Bounds b = c.WorldBounds();
                b.Expand(2f * radius);
                float t;
                Vector3 n;
                if (b.Contains(start) || (RayBox(start, end - start, b, out t, out n) && t <= 1f))
                    return true;
            }
            return false;
        }

        static bool Queried(Collider c, int mask)
        {
            return !c.isTrigger && !(c is WheelCollider) && c.HasShape && (mask & (1 << c.gameObject.layer)) != 0;
        }

        /// <summary>Nearest collider met by a sphere of the radius moving along the ray; ones it starts in are skipped, as in Unity.</summary>
        static bool Cast(Ray ray, float radius, float maxDistance, int mask, out RaycastHit hit)
        {
            hit = new RaycastHit();
            bool found = false;
            foreach (Collider c in s_Colliders)
            {
                if (!Queried(c, mask)) continue;
                Bounds shape = c.WorldBounds(), b = shape;
                b.Expand(2f * radius);
                float t;
                Vector3 n;
                if (!RayBox(ray.origin, ray.direction, b, out t, out n) || t > maxDistance || (found && t >= hit.distance)) continue;
                Vector3 at = ray.GetPoint(t);
                hit = new RaycastHit { collider = c, distance = t, point = radius > 0f ? shape.ClosestPoint(at) : at, normal = n };
                found = true;
            }
            return found;
        }

        /// <summary>Where o + d*t enters the box (t >= 0, not starting inside), and the face's normal.</summary>
        static bool RayBox(Vector3 o, Vector3 d, Bounds b, out float t, out Vector3 normal)
        {
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            t = 0f;
            normal = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                float oi = Get(o, i), di = Get(d, i), lo = Get(b.min, i), hi = Get(b.max, i);
                if (Mathf.Abs(di) < 1e-12f)
                {
                    if (oi < lo || oi > hi) return false;
                    continue;
                }
                float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
                if (Mathf.Min(t1, t2) > near)
                {
                    near = Mathf.Min(t1, t2);
                    normal = Axis(i) * (di > 0f ? -1f : 1f);
                }
                far = Mathf.Min(far, Mathf.Max(t1, t2));
            }
            if (near > far || near < 0f) return false;
            t = near;
            return true;
        }

        static float Get(Vector3 v, int i) { return i == 0 ? v.x : i == 1 ? v.y : v.z; }
        static Vector3 Axis(int i) { return i == 0 ? Vector3.right : i == 1 ? Vector3.up : Vector3.forward; }
        #endregion

        #region Step
        /// <summary>One fixed step: integrate the bodies, resolve contacts and wheels, then send the messages.</summary>
        internal static void Step(float dt)
        {
            if (s_Bodies.Count == 0 && s_Touching.Count == 0) return;
            foreach (Rigidbody body in s_Bodies.ToArray())
            {
                if (!body.isKinematic) body.Integrate(dt);
                body.ClearForces();
            }

            var shapes = new List<Shape>();
            foreach (Collider c in s_Colliders)
            {
                if (!c.HasShape) continue;
                Rigidbody body = c.attachedRigidbody;
                shapes.Add(new Shape { c = c, body = body, hasBody = body != null, dynamic = body != null && !body.isKinematic, b = c.WorldBounds() });
            }

            // Pairs with at least one body; body-body pairs once.
            var touching = new Dictionary<(int, int), Touch>();
            for (int i = 0; i < shapes.Count; i++)
            {
                if (!shapes[i].hasBody || shapes[i].c is WheelCollider) continue;
                for (int j = 0; j < shapes.Count; j++)
                {
                    Shape p = shapes[i], q = shapes[j];
                    if ((q.hasBody && j <= i) || ReferenceEquals(p.body, q.body) || q.c is WheelCollider || !Near(p.b, q.b) || Ignored(p.c, q.c))
                        continue;
                    if (!p.dynamic && q.dynamic)
                    {
                        p = shapes[j];
                        q = shapes[i];
                    }
                    Touch touch = null;
                    if (p.c.isTrigger || q.c.isTrigger)
                    {
                        if (p.b.Intersects(q.b)) touch = new Touch { a = p.c, b = q.c, trigger = true };
                    }
                    else if (p.dynamic)
                        touch = Resolve(p, q, shapes);
                    if (touch != null) touching[Key(touch)] = touch;
                }
            }

            Wheels(shapes, touching, dt);
            SendMessages(touching);
        }

        /// <summary>Overlapping or within the skin of each other.</summary>
        static bool Near(Bounds a, Bounds b)
        {
            Vector3 d = a.center - b.center, e = a.extents + b.extents;
            return Mathf.Abs(d.x) <= e.x + Skin && Mathf.Abs(d.y) <= e.y + Skin && Mathf.Abs(d.z) <= e.z + Skin;
        }

        static (int, int) Key(Touch t)
        {
            int a = t.a.GetInstanceID(), b = t.b.GetInstanceID();
            return a < b ? (a, b) : (b, a);
        }

        /// <summary>Pushes the dynamic p out of q along the axis of least penetration and removes its velocity into q.</summary>
        static Touch Resolve(Shape p, Shape q, List<Shape> shapes)
        {
            Bounds a = p.b, b = q.b;
            int axis = 0;
            float depth = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                float overlap = Mathf.Min(Get(a.max, i), Get(b.max, i)) - Mathf.Max(Get(a.min, i), Get(b.min, i));
                if (overlap < -Skin) return null;
                if (overlap < depth)
                {
                    depth = overlap;
                    axis = i;
                }
            }
            Vector3 n = Axis(axis) * (Get(a.center, axis) >= Get(b.center, axis) ? 1f : -1f);
            var touch = new Touch
            {
                a = p.c, b = q.c, normal = n,
                point = (Vector3.Max(a.min, b.min) + Vector3.Min(a.max, b.max)) * 0.5f,
                relativeVelocity = p.body.velocity - (q.body != null ? q.body.velocity : Vector3.zero),
            };
            if (depth <= 0f) return touch;

            if (q.dynamic)
            {
                Move(p.body, n * (depth * 0.5f), shapes);
                Move(q.body, n * (-depth * 0.5f), shapes);
                float closing = Vector3.Dot(touch.relativeVelocity, n);
                if (closing < 0f)
                {
                    float j = -closing / (1f / p.body.mass + 1f / q.body.mass);
                    p.body.velocity += n * (j / p.body.mass);
                    q.body.velocity -= n * (j / q.body.mass);
                }
            }
            else
            {
                Move(p.body, n * depth, shapes);
                Vector3 v = p.body.velocity;
                float into = Vector3.Dot(v, n);
                if (into < 0f)
                {
                    v -= n * into;
                    Vector3 slide = v - n * Vector3.Dot(v, n);
                    float speed = slide.magnitude;
                    if (speed > 0f) v -= slide * Mathf.Min(1f, Friction * -into / speed);
                    p.body.velocity = v;
                }
            }
            return touch;
        }

        static void Move(Rigidbody body, Vector3 delta, List<Shape> shapes)
        {
            body.transform.position += delta;
            foreach (Shape s in shapes)
                if (ReferenceEquals(s.body, body)) s.b.center += delta;
        }

        /// <summary>
        /// Grounds the wheels; for each dynamic body, lifts and turns it so no wheel sinks into the ground, then solves
        /// its wheels' support, sideways grip and rolling/brake resistance as impulses at the contacts, limited by friction.
        /// </summary>
        static void Wheels(List<Shape> shapes, Dictionary<(int, int), Touch> touching, float dt)
        {
            var perBody = new Dictionary<Rigidbody, List<WheelContact>>();
            foreach (Shape s in shapes)
            {
                var wheel = s.c as WheelCollider;
                if (wheel == null) continue;
                wheel.m_Grounded = false;
                Vector3 c = wheel.WorldCenter;
                Shape ground = Ground(s, c, wheel.radius, shapes);
                if (ground == null) continue;
                wheel.m_Grounded = true;
                Vector3 bottom = new Vector3(c.x, c.y - wheel.radius, c.z);
                var touch = new Touch
                {
                    a = wheel, b = ground.c, normal = Vector3.up, point = new Vector3(c.x, ground.b.max.y, c.z),
                    relativeVelocity = (s.body != null ? s.body.velocity : Vector3.zero) - (ground.body != null ? ground.body.velocity : Vector3.zero),
                };
                touching[Key(touch)] = touch;
                if (!s.dynamic) continue;

                Transform t = wheel.transform;
                Vector3 forward = Quaternion.AngleAxis(wheel.steerAngle, t.up) * t.forward;
                forward = new Vector3(forward.x, 0f, forward.z).normalized;
                List<WheelContact> list;
                if (!perBody.TryGetValue(s.body, out list)) perBody[s.body] = list = new List<WheelContact>();
                list.Add(new WheelContact
                {
                    wheel = wheel, forward = forward, side = Vector3.Cross(Vector3.up, forward),
                    sink = ground.b.max.y - bottom.y,
                    r = bottom - s.body.transform.TransformPoint(s.body.centerOfMass),
                });
            }

            foreach (var pair in perBody)
            {
                Rigidbody body = pair.Key;
                float invM = 1f / body.mass;
                Vector3 invI = body.InverseInertia();

                // The smallest move and turn that takes every wheel out of the ground (without pushing any into it).
                Vector3 move = Vector3.zero, turn = Vector3.zero;
                for (int it = 0; it < Iterations; it++)
                    foreach (WheelContact k in pair.Value)
                        k.lift = Push(ref move, ref turn, invM, invI, k.r, Vector3.up, k.lift, 0f, float.MaxValue, k.sink);
                if (move != Vector3.zero || turn != Vector3.zero) Place(body, move, turn, shapes);

                Vector3 v = body.velocity, w = body.angularVelocity;
                for (int it = 0; it < Iterations; it++)
                    foreach (WheelContact k in pair.Value)
                    {
                        k.load = Push(ref v, ref w, invM, invI, k.r, Vector3.up, k.load, 0f, float.MaxValue, 0f);
                        float grip = k.wheel.sidewaysFriction.stiffness * k.load;
                        k.slide = Push(ref v, ref w, invM, invI, k.r, k.side, k.slide, -grip, grip, 0f);
                        float resist = Mathf.Min(k.wheel.forwardFriction.stiffness * k.load,
                            Mathf.Max(0f, k.wheel.brakeTorque) / k.wheel.radius * dt + RollingResistance * k.load);
                        k.roll = Push(ref v, ref w, invM, invI, k.r, k.forward, k.roll, -resist, resist, 0f);
                    }
                body.velocity = v;
                body.angularVelocity = w;
            }
        }

        /// <summary>Moves the body and turns it about its centre of mass by the angle vector (radians).</summary>
        static void Place(Rigidbody body, Vector3 move, Vector3 turn, List<Shape> shapes)
        {
            Transform t = body.transform;
            Vector3 com = t.TransformPoint(body.centerOfMass) + move;
            t.position += move;
            Quaternion q = Quaternion.AngleAxis(turn.magnitude * Mathf.Rad2Deg, turn);
            t.rotation = q * t.rotation;
            t.position = com + q * (t.position - com);
            foreach (Shape s in shapes)
                if (ReferenceEquals(s.body, body)) s.b = s.c.WorldBounds();
        }

        /// <summary>The highest non-trigger, non-wheel collider of another body (or none) within the radius below the centre.</summary>
        static Shape Ground(Shape wheel, Vector3 c, float radius, List<Shape> shapes)
        {
            Shape best = null;
            foreach (Shape g in shapes)
            {
                if (g.c.isTrigger || g.c is WheelCollider || g.body == wheel.body || Ignored(g.c, wheel.c)) continue;
                Bounds b = g.b;
                if (c.x < b.min.x || c.x > b.max.x || c.z < b.min.z || c.z > b.max.z || b.min.y > c.y || b.max.y < c.y - radius - Skin)
                    continue;
                if (best == null || b.max.y > best.b.max.y) best = g;
            }
            return best;
        }

        /// <summary>
        /// The impulse along dir at r (from the centre of mass) that brings the point's motion along dir to the target,
        /// keeping the step's accumulated impulse within [lo, hi]; returns the new accumulated impulse.
        /// </summary>
        static float Push(ref Vector3 v, ref Vector3 w, float invM, Vector3 invI, Vector3 r, Vector3 dir, float total, float lo, float hi, float target)
        {
            Vector3 rn = Vector3.Cross(r, dir);
            float k = invM + Vector3.Dot(rn, Vector3.Scale(invI, rn));
            float along = Vector3.Dot(v + Vector3.Cross(w, r), dir) - target;
            float next = Mathf.Clamp(total - along / k, lo, hi);
            float j = next - total;
            v += dir * (j * invM);
            w += Vector3.Scale(invI, rn) * j;
            return next;
        }

        static void SendMessages(Dictionary<(int, int), Touch> touching)
        {
            Dictionary<(int, int), Touch> previous = s_Touching;
            s_Touching = touching;
            var sends = new List<KeyValuePair<Touch, string>>();
            foreach (var pair in touching)
            {
                Touch before;
                bool fresh = !previous.TryGetValue(pair.Key, out before) || before.trigger != pair.Value.trigger;
                if (pair.Value.trigger)
                {
                    if (fresh) sends.Add(new KeyValuePair<Touch, string>(pair.Value, "OnTriggerEnter"));
                }
                else sends.Add(new KeyValuePair<Touch, string>(pair.Value, fresh ? "OnCollisionEnter" : "OnCollisionStay"));
            }
            foreach (var pair in previous)
                if (!touching.ContainsKey(pair.Key) && s_Colliders.Contains(pair.Value.a) && s_Colliders.Contains(pair.Value.b))
                    sends.Add(new KeyValuePair<Touch, string>(pair.Value, pair.Value.trigger ? "OnTriggerExit" : "OnCollisionExit"));

            foreach (var send in sends)
            {
                Touch t = send.Key;
                bool exit = send.Value == "OnCollisionExit";
                Deliver(t.a, send.Value, t.trigger ? (object)t.b : Hit(t.a, t.b, t.relativeVelocity, t.point, t.normal, exit));
                Deliver(t.b, send.Value, t.trigger ? (object)t.a : Hit(t.b, t.a, -t.relativeVelocity, t.point, -t.normal, exit));
            }
        }

        static Collision Hit(Collider self, Collider other, Vector3 relativeVelocity, Vector3 point, Vector3 normal, bool exit)
        {
            var contact = new ContactPoint { point = point, normal = normal, thisCollider = self, otherCollider = other };
            return new Collision { collider = other, relativeVelocity = relativeVelocity, contacts = exit ? new ContactPoint[0] : new[] { contact } };
        }

        /// <summary>Sends to the collider's object and, when it differs, its body's object.</summary>
        static void Deliver(Collider c, string message, object value)
        {
            if (c == null) return;
            Rigidbody body = c.attachedRigidbody;
            c.gameObject.SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
            if (body != null && body.gameObject != c.gameObject)
                body.gameObject.SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
        }
        #endregion
    }
}
