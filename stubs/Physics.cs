// Stand-in for Unity's physics (UnityEngine.Physics, Collider, Rigidbody, Collision, RaycastHit), kept plain:
// a collider is an axis-aligned box on its object; a rigidbody moves by its velocity with gravity and stops
// where its box meets another; OnCollisionEnter goes to both objects when their boxes begin to touch.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1, 1, 1);
        /// <summary>
        /// The box ignores the object's rotation and scale, unlike Unity's BoxCollider, which turns
        /// and scales with its transform.
        /// </summary>
        internal Vector3 min { get { return transform.position + center - size / 2; } }
        internal Vector3 max { get { return transform.position + center + size / 2; } }
    }

    public class Collision
    {
        public GameObject gameObject;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Collider collider;
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1;
        public bool useGravity = true;
        public bool freezeRotation;
        internal Vector3 angularVelocity;
        internal bool stepped;

        public void AddForce(Vector3 force) { velocity += force / mass * Time.deltaTime; }
        public void AddTorque(Vector3 torque) { angularVelocity += torque / mass * Time.deltaTime; }

        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier)
        {
            float distance = Vector3.Distance(transform.position, explosionPosition);
            if (distance > explosionRadius) return;
            Vector3 direction = (transform.position - explosionPosition + Vector3.up * upwardsModifier).normalized;
            AddForce(direction * explosionForce * (1 - distance / explosionRadius));
        }
    }

    public static class Physics
    {
        internal static readonly HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

        static IEnumerable<Collider> Colliders() { return Engine.Objects().SelectMany(g => g.components.OfType<Collider>()); }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            float nearest = float.MaxValue;
            foreach (Collider c in Colliders())
            {
                float t = Enter(origin, direction.normalized, c.min, c.max, out int axis);
                if (t < 0 || t >= nearest) continue;
                nearest = t;
                hitInfo.point = origin + direction.normalized * t;
                hitInfo.collider = c;
            }
            return hitInfo.collider != null;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            return Colliders().Where(c => Vector3.Distance(Closest(position, c.min, c.max), position) <= radius).ToArray();
        }

        static Vector3 Closest(Vector3 p, Vector3 min, Vector3 max)
        {
            return new Vector3(Math.Clamp(p.x, min.x, max.x), Math.Clamp(p.y, min.y, max.y), Math.Clamp(p.z, min.z, max.z));
        }

        // Where along the ray (in units of direction) it enters the box, and across which axis;
        // -1 when it misses or starts inside.
        static float Enter(Vector3 origin, Vector3 direction, Vector3 min, Vector3 max, out int axis)
        {
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            axis = 0;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(direction[i]) < 1e-9f)
                {
                    if (origin[i] < min[i] || origin[i] > max[i]) return -1;
                    continue;
                }
                float t1 = (min[i] - origin[i]) / direction[i], t2 = (max[i] - origin[i]) / direction[i];
                if (Math.Min(t1, t2) > near) { near = Math.Min(t1, t2); axis = i; }
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return near <= far && near >= 0 ? near : -1;
        }

        static bool Touch(Collider a, Collider b)
        {
            if (!a || !b) return false;
            Vector3 aMin = a.min, aMax = a.max, bMin = b.min, bMax = b.max;
            for (int i = 0; i < 3; i++)
                if (aMin[i] > bMax[i] + 0.01f || bMin[i] > aMax[i] + 0.01f) return false;
            return true;
        }

        // A new contact between the body's box and another sends OnCollisionEnter to both; the boxes that a body
        // stands in before its first step are taken as touching already.
        static void Contact(Collider own, Collider other)
        {
            if (contacts.Contains((other, own)) || !contacts.Add((own, other)) || !Stepped(own) || !Stepped(other)) return;
            foreach (var (to, with) in new[] { (own.gameObject, other.gameObject), (other.gameObject, own.gameObject) })
                foreach (MonoBehaviour behaviour in to.components.OfType<MonoBehaviour>().ToList())
                    behaviour.Call("OnCollisionEnter", new Collision { gameObject = with });
        }

        static bool Stepped(Collider c)
        {
            Rigidbody body = c.GetComponent<Rigidbody>();
            return !body || body.stepped;
        }

        internal static void Step(float dt)
        {
            List<Collider> colliders = Colliders().ToList();
            contacts.RemoveWhere(pair => !Touch(pair.Item1, pair.Item2));
            foreach (Rigidbody body in Engine.Objects().SelectMany(g => g.components.OfType<Rigidbody>()).ToList())
            {
                if (body.useGravity) body.velocity.y -= 9.81f * dt;
                if (!body.freezeRotation && body.angularVelocity.magnitude > 0)
                    body.transform.rotation = Quaternion.Euler(body.angularVelocity * (float)(180 / Math.PI) * dt) * body.transform.rotation;
                Vector3 move = body.velocity * dt;
                Collider own = body.GetComponent<Collider>();
                Collider hit = null;
                float first = 1;
                int hitAxis = 0;
                foreach (Collider c in own ? colliders.Where(c => c.gameObject != body.gameObject) : Enumerable.Empty<Collider>())
                {
                    if (Touch(own, c)) Contact(own, c);
                    float t = Enter(own.transform.position + own.center, move, c.min - own.size / 2, c.max + own.size / 2, out int axis);
                    if (t < 0 || t > first) continue;
                    first = t;
                    hit = c;
                    hitAxis = axis;
                }
                body.stepped = true;
                body.transform.position += move * first;
                if (hit == null) continue;
                // A hit only zeroes the velocity along the axis crossed and never changes spin,
                // unlike Unity, where bodies bounce, slide and tip according to their physics
                // materials.
                body.velocity[hitAxis] = 0;
                Contact(own, hit);
            }
        }
    }
}
