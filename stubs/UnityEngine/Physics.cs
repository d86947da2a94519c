// Stand-in for Unity's physics (plain, not Unity's code): Rigidbody integration, box/sphere colliders as world-space
// AABBs, trigger/collision messages with a simple push-out response, and raycasts against collider bounds.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1 }

    public class PhysicMaterial : Object
    {
        public PhysicMaterial() { }
        public PhysicMaterial(string name) { this.name = name; }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public float mass = 1f, drag, angularDrag = 0.05f, maxAngularVelocity = 7f;
        public bool useGravity = true, isKinematic;
        public Vector3 centerOfMass;
        Vector3 accel, deltaV, angAccel, deltaW; // accumulated until the next step

        /// <summary>
        /// Setting this moves the transform at once, whereas Unity moves the body and updates the
        /// transform only after the next physics step.
        /// </summary>
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }

        public void AddForce(Vector3 f, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force: accel += f / mass; break;
                case ForceMode.Acceleration: accel += f; break;
                case ForceMode.Impulse: deltaV += f / mass; break;
            }
        }

        public void AddTorque(Vector3 t, ForceMode mode = ForceMode.Force)
        {
            // world torque -> local, divide by the principal inertia, back to world
            Quaternion r = transform.rotation;
            Vector3 l = Quaternion.Inverse(r) * t;
            if (mode == ForceMode.Force || mode == ForceMode.Impulse)
            {
                Vector3 i = inertiaTensor;
                l = new Vector3(l.x / i.x, l.y / i.y, l.z / i.z);
            }
            Vector3 w = r * l;
            if (mode == ForceMode.Force || mode == ForceMode.Acceleration) angAccel += w; else deltaW += w;
        }
        public void AddRelativeTorque(Vector3 t, ForceMode mode = ForceMode.Force) { AddTorque(transform.rotation * t, mode); }

        // Inertia of a solid box the size of the attached colliders' bounds (1,1,1 without colliders).
        public Vector3 inertiaTensor
        {
            get
            {
                bool any = false;
                // The bounds used are world-space axis-aligned boxes, so this tensor changes as
                // the body turns, whereas Unity's inertia tensor stays fixed relative to the body.
                Bounds b = new Bounds();
                foreach (Collider c in Physics.Live())
                {
                    if (c.isTrigger || c.attachedRigidbody != this) continue;
                    if (!any) b = c.bounds; else b.Encapsulate(c.bounds);
                    any = true;
                }
                if (!any) return Vector3.one;
                Vector3 s = b.size;
                float k = mass / 12f;
                return new Vector3(Math.Max(1e-4f, k * (s.y * s.y + s.z * s.z)), Math.Max(1e-4f, k * (s.x * s.x + s.z * s.z)),
                    Math.Max(1e-4f, k * (s.x * s.x + s.y * s.y)));
            }
        }

        internal void Step(float dt)
        {
            if (isKinematic) { accel = deltaV = angAccel = deltaW = Vector3.zero; return; }
            velocity += deltaV + accel * dt;
            if (useGravity) velocity += Physics.gravity * dt;
            velocity *= Mathf.Clamp01(1f - drag * dt);
            angularVelocity += deltaW + angAccel * dt;
            angularVelocity *= Mathf.Clamp01(1f - angularDrag * dt);
            if (angularVelocity.magnitude > maxAngularVelocity) angularVelocity = angularVelocity.normalized * maxAngularVelocity;
            accel = deltaV = angAccel = deltaW = Vector3.zero;

            Transform t = transform;
            Vector3 pos = t.position + velocity * dt;
            float w = angularVelocity.magnitude;
            if (w > 0f)
            {
                // rotate about the centre of mass
                Quaternion dq = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angularVelocity);
                Vector3 com = t.TransformPoint(centerOfMass) + velocity * dt;
                pos = com + dq * (pos - com);
                t.rotation = dq * t.rotation;
            }
            t.position = pos;
        }
    }

    public class Collider : Component
    {
        public bool enabled = true, isTrigger;
        public PhysicMaterial sharedMaterial;

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody rb = t.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        // world AABB of a local box
        internal Bounds BoxBounds(Vector3 c, Vector3 size)
        {
            Vector3 h = size * 0.5f;
            Vector3 p = transform.TransformPoint(c);
            Bounds b = new Bounds(p, Vector3.zero);
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = transform.TransformPoint(c + new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z));
                b.SetMinMax(Vector3.Min(b.min, corner), Vector3.Max(b.max, corner));
            }
            return b;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        public override Bounds bounds { get { return BoxBounds(center, size); } }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public override Bounds bounds
        {
            get
            {
                Vector3 p = transform.TransformPoint(center);
                float s = 0f;
                foreach (Vector3 ax in new[] { Vector3.right, Vector3.up, Vector3.forward })
                    s = Math.Max(s, (transform.TransformPoint(center + ax) - p).magnitude);
                return new Bounds(p, Vector3.one * (2f * radius * s));
            }
        }
    }

    public struct ContactPoint
    {
        public Vector3 point, normal;
    }

    public class Collision
    {
        public Collider collider;
        public Vector3 relativeVelocity;
        public ContactPoint[] contacts = new ContactPoint[0];
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
        public Transform transform
        {
            get
            {
                if (collider == null) return null;
                Rigidbody rb = collider.attachedRigidbody;
                return rb != null ? rb.transform : collider.transform;
            }
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        const float contactOffset = 0.01f;

        // pairs touching after the last step: key (a, b) with a the collider of the lower instance id; value: trigger pair
        static Dictionary<(Collider, Collider), bool> touching = new Dictionary<(Collider, Collider), bool>();

        internal static List<Collider> Live()
        {
            List<Collider> list = new List<Collider>();
            foreach (Collider c in Engine.AllComponents<Collider>())
                if (c != null && c.enabled && c.gameObject.activeInHierarchy) list.Add(c);
            return list;
        }

        static bool Dynamic(Rigidbody rb) { return rb != null && !rb.isKinematic; }

        public static void Simulate(float step)
        {
            foreach (Rigidbody rb in new List<Rigidbody>(Engine.AllComponents<Rigidbody>()))
                if (rb != null && rb.gameObject.activeInHierarchy) rb.Step(step);

            List<Collider> cols = Live();
            cols.Sort((p, q) => p.GetInstanceID().CompareTo(q.GetInstanceID()));
            Rigidbody[] rbs = new Rigidbody[cols.Count];
            Bounds[] bs = new Bounds[cols.Count];
            for (int i = 0; i < cols.Count; i++) { rbs[i] = cols[i].attachedRigidbody; bs[i] = cols[i].bounds; }

            var now = new Dictionary<(Collider, Collider), bool>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider a = cols[i], b = cols[j];
                    Rigidbody ra = rbs[i], rb = rbs[j];
                    if (ra == rb) continue; // both static, or parts of one body
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!trigger && !Dynamic(ra) && !Dynamic(rb)) continue;
                    // Overlap is judged on world-space bounds, so spheres and rotated boxes touch
                    // here as boxes, unlike Unity, which uses the true shapes.
                    Bounds ba = bs[i], bb = bs[j];
                    // overlap per axis; the smallest one is the penetration axis
                    int axis = 0;
                    float depth = float.MaxValue;
                    for (int k = 0; k < 3; k++)
                    {
                        float o = Math.Min(ba.max[k], bb.max[k]) - Math.Max(ba.min[k], bb.min[k]);
                        if (o < depth) { depth = o; axis = k; }
                    }
                    if (depth <= (trigger ? 0f : -contactOffset)) continue;
                    now[(a, b)] = trigger;
                    bool stay = touching.ContainsKey((a, b));
                    if (trigger)
                    {
                        string m = stay ? "OnTriggerStay" : "OnTriggerEnter";
                        Send(a, ra, m, b);
                        Send(b, rb, m, a);
                        continue;
                    }
                    Vector3 n = Vector3.zero; // from b towards a
                    n[axis] = ba.center[axis] >= bb.center[axis] ? 1f : -1f;
                    Vector3 va = ra != null ? ra.velocity : Vector3.zero, vb = rb != null ? rb.velocity : Vector3.zero;
                    Vector3 lo = Vector3.Max(ba.min, bb.min), hi = Vector3.Min(ba.max, bb.max);
                    Vector3 point = (lo + hi) * 0.5f;
                    Respond(ra, rb, n, Math.Max(0f, depth), va, vb);
                    string cm = stay ? "OnCollisionStay" : "OnCollisionEnter";
                    Send(a, ra, cm, MakeCollision(b, vb - va, point, n));
                    Send(b, rb, cm, MakeCollision(a, va - vb, point, -n));
                }

            var live = new HashSet<Collider>(cols);
            // pairs that separated; pairs with a destroyed/disabled/inactive collider are dropped silently (as Unity does)
            foreach (var kv in touching)
            {
                Collider a = kv.Key.Item1, b = kv.Key.Item2;
                if (now.ContainsKey(kv.Key) || !live.Contains(a) || !live.Contains(b)) continue;
                Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                if (kv.Value)
                {
                    Send(a, ra, "OnTriggerExit", b);
                    Send(b, rb, "OnTriggerExit", a);
                }
                else
                {
                    Vector3 va = ra != null ? ra.velocity : Vector3.zero, vb = rb != null ? rb.velocity : Vector3.zero;
                    Send(a, ra, "OnCollisionExit", MakeCollision(b, vb - va, Vector3.zero, Vector3.zero, false));
                    Send(b, rb, "OnCollisionExit", MakeCollision(a, va - vb, Vector3.zero, Vector3.zero, false));
                }
            }
            touching = now;
        }

        // push the dynamic side(s) out along n and remove the approaching velocity (inelastic impulse by mass)
        static void Respond(Rigidbody ra, Rigidbody rb, Vector3 n, float depth, Vector3 va, Vector3 vb)
        {
            // Contacts here only push bodies apart and cancel the approaching velocity:
            // sharedMaterial plays no part and no spin results, whereas in Unity the colliders'
            // friction and bounciness apply and contacts can turn a body.
            float ia = Dynamic(ra) ? 1f / ra.mass : 0f, ib = Dynamic(rb) ? 1f / rb.mass : 0f;
            if (ia + ib == 0f) return;
            if (depth > 0f)
            {
                if (ia > 0f) ra.transform.position += n * (depth * ia / (ia + ib));
                if (ib > 0f) rb.transform.position -= n * (depth * ib / (ia + ib));
            }
            float vn = Vector3.Dot(va - vb, n);
            if (vn >= 0f) return;
            float j = -vn / (ia + ib);
            if (ia > 0f) ra.velocity += n * (j * ia);
            if (ib > 0f) rb.velocity -= n * (j * ib);
        }

        static Collision MakeCollision(Collider other, Vector3 relVel, Vector3 point, Vector3 normal, bool withContact = true)
        {
            Collision c = new Collision { collider = other, relativeVelocity = relVel };
            if (withContact)
                c.contacts = new[] { new ContactPoint { point = point, normal = normal } };
            return c;
        }

        // to the collider's object, and to its Rigidbody's object when that is another one
        static void Send(Collider c, Rigidbody rb, string method, object arg)
        {
            Engine.SendMessageTo(c, method, arg);
            if (rb != null && rb.gameObject != c.gameObject) Engine.SendMessageTo(rb, method, arg);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            Vector3 d = direction.normalized;
            if (d == Vector3.zero) return false;
            float best = maxDistance;
            bool found = false;
            foreach (Collider c in Live())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue; // triggers are hit too (Unity's default)
                // Each collider is tested as its world-space axis-aligned bounds, so a sphere or a
                // rotated box is hit where its bounding box lies, unlike Unity, which tests the
                // actual shape; unlike Unity, the hit also carries no surface normal.
                Bounds b = c.bounds;
                // slab test; a ray that starts inside a collider does not hit it
                float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
                int axis = -1;
                bool miss = false;
                for (int k = 0; k < 3 && !miss; k++)
                {
                    if (Math.Abs(d[k]) < 1e-9f)
                    {
                        miss = origin[k] < b.min[k] || origin[k] > b.max[k];
                        continue;
                    }
                    float t1 = (b.min[k] - origin[k]) / d[k], t2 = (b.max[k] - origin[k]) / d[k];
                    if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                    if (t1 > tmin) { tmin = t1; axis = k; }
                    tmax = Math.Min(tmax, t2);
                    miss = tmin > tmax;
                }
                if (miss || axis < 0 || tmin < 0f || tmin > best) continue;
                best = tmin;
                found = true;
                hitInfo = new RaycastHit { point = origin + d * tmin, distance = tmin, collider = c };
            }
            return found;
        }
    }
}
