// Stand-in for Unity's physics (UnityEngine.Rigidbody, Collider, Collision, Physics): every collider is a
// sphere; each step moves the rigidbodies by their velocity, forces and gravity, and sends
// OnCollisionEnter when a rigidbody's collider starts to touch another. Not Unity's code.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [System.Flags]
    public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8 }

    public class Collider : Component
    {
        public bool enabled = true;
        public float radius = 0.5f;
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1;
        public RigidbodyConstraints constraints;
        internal Vector3 force;

        public void AddForce(Vector3 f) => force += f;

        // Pushes away from the centre, less the farther off; nothing at the centre or beyond the radius.
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
        {
            var away = transform.position - explosionPosition;
            if (away.magnitude < explosionRadius) AddForce(away.normalized * explosionForce * (1 - away.magnitude / explosionRadius));
        }
    }

    public class Collision
    {
        public GameObject gameObject;
        public Vector3 relativeVelocity;
        public Transform transform => gameObject.transform;
    }

    public static class Physics
    {
        internal static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        static readonly Vector3 gravity = new Vector3(0, -9.81f, 0);

        static Collider[] Live() => Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Collider>()).Where(c => c.enabled).ToArray();

        // In the order the objects were made.
        public static Collider[] OverlapSphere(Vector3 position, float radius) =>
            Live().Where(c => Vector3.Distance(c.transform.position, position) <= radius + c.radius).ToArray();

        internal static void Step()
        {
            float dt = Time.deltaTime;
            foreach (var rb in Engine.objects.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Rigidbody>()).Where(rb => rb != null).ToList())
            {
                var v = rb.velocity + (rb.force / rb.mass + gravity) * dt;
                rb.force = Vector3.zero;
                if ((rb.constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0;
                if ((rb.constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0;
                if ((rb.constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0;
                rb.velocity = v;
                rb.transform.position += v * dt;
            }

            // Contacts are only reported. Colliders are never pushed apart, so bodies pass through
            // each other, where Unity keeps solid colliders from overlapping.
            var all = Live();
            var at = all.Select(c => c.transform.position).ToArray();
            var now = new HashSet<(Collider, Collider)>();
            var starts = new List<(Collider, Collider)>();
            for (int i = 0; i < all.Length; i++)
                if (all[i].GetComponent<Rigidbody>() != null)
                    for (int j = 0; j < all.Length; j++)
                    {
                        var pair = i < j ? (all[i], all[j]) : (all[j], all[i]);
                        if (all[i].gameObject != all[j].gameObject && Vector3.Distance(at[i], at[j]) < all[i].radius + all[j].radius && now.Add(pair) && !touching.Contains(pair))
                            starts.Add(pair);
                    }
            touching = now;
            foreach (var (a, b) in starts)
            {
                Hit(a, b);
                Hit(b, a);
            }
        }

        static void Hit(Collider self, Collider other)
        {
            var hit = new Collision { gameObject = other.gameObject, relativeVelocity = Velocity(self) - Velocity(other) };
            foreach (var b in self.gameObject.components.OfType<MonoBehaviour>().ToList()) Engine.Send(b, "OnCollisionEnter", hit);
        }

        static Vector3 Velocity(Collider c) => c.GetComponent<Rigidbody>()?.velocity ?? Vector3.zero;
    }
}
