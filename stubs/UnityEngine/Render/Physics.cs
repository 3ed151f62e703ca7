// Stand-in for Unity's Physics, Rigidbody, RaycastHit, Collision and ContactPoint (headless: rays and contacts against collider bounds, bodies moved by their velocity).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
        // As in Unity: the body's transform when the collider belongs to a rigidbody.
        public Transform transform => collider == null ? null : collider.attachedRigidbody != null ? collider.attachedRigidbody.transform : collider.transform;
    }

    public struct ContactPoint
    {
        public Vector3 point;
        public Collider otherCollider;
    }

    public class Collision
    {
        /// <summary>
        /// Holds one contact point only, at the middle of the two bounds' overlap, where Unity
        /// reports the contact points its solver finds.
        /// </summary>
        internal Collision(Collider other, Vector3 point)
        {
            collider = other;
            contacts = new[] { new ContactPoint { point = point, otherCollider = other } };
        }

        public Collider collider { get; }
        public GameObject gameObject => collider.gameObject;
        public ContactPoint[] contacts { get; }
    }

    public class Rigidbody : Component
    {
        Vector3 _force;

        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float mass = 1f;
        public float maxAngularVelocity = 7f;
        public bool useGravity = true;
        public bool isKinematic;

        // ForceMode.Force, as Unity's default: the force acts over the next step. Linear falloff to the edge of the radius.
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
        {
            var away = transform.position - explosionPosition;
            float d = away.magnitude;
            if (explosionRadius > 0f && d > explosionRadius) return;
            float falloff = explosionRadius > 0f ? 1f - d / explosionRadius : 1f;
            _force += (d > 0f ? away / d : Vector3.up) * (explosionForce * falloff);
        }

        /// <summary>
        /// Only the pending force, gravity and velocity act here: there is no drag, no angular drag
        /// and no collision response, so bodies pass through each other where Unity's push them
        /// apart.
        /// </summary>
        internal void Step(float dt)
        {
            if (isKinematic) { _force = Vector3.zero; return; }
            velocity += _force * (dt / mass);
            _force = Vector3.zero;
            if (useGravity) velocity += Physics.gravity * dt;
            angularVelocity = Vector3.ClampMagnitude(angularVelocity, maxAngularVelocity);
            transform.position += velocity * dt;
            float w = angularVelocity.magnitude;
            if (w > 0f) transform.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angularVelocity / w) * transform.rotation;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        const int AllLayers = -1;
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        static readonly Dictionary<(Collider, Collider), bool> _touching = new Dictionary<(Collider, Collider), bool>();

        static IEnumerable<Collider> Live(int layerMask) =>
            Object.FindObjectsOfType<Collider>().Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0);

        public static RaycastHit[] RaycastAll(Ray ray) => RaycastAll(ray.origin, ray.direction, Mathf.Infinity, DefaultRaycastLayers);

        // Colliders the ray enters within maxDistance; one that holds the origin is not hit, as in Unity.
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            var ray = new Ray(origin, direction);
            var hits = new List<RaycastHit>();
            foreach (var c in Live(layerMask))
                if (c.bounds.IntersectRay(ray, out float d) && d > 0f && d <= maxDistance)
                    hits.Add(new RaycastHit { point = origin + ray.direction * d, distance = d, collider = c });
            return hits.ToArray();
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray, out hitInfo, Mathf.Infinity, DefaultRaycastLayers);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            var hits = RaycastAll(ray.origin, ray.direction, maxDistance, layerMask);
            hitInfo = hits.OrderBy(h => h.distance).FirstOrDefault();
            return hits.Length > 0;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius) =>
            Live(AllLayers).Where(c => (c.ClosestPointOnBounds(position) - position).sqrMagnitude <= radius * radius).ToArray();

        // One physics step for the frame loop: moves the bodies, then sends the trigger and collision messages
        // for collider pairs whose bounds overlap (at least one with a rigidbody; collisions need a non-kinematic one).
        internal static void StepAll(float dt)
        {
            foreach (var rb in Object.FindObjectsOfType<Rigidbody>()) rb.Step(dt);

            var colliders = Live(AllLayers).ToArray();
            var now = new Dictionary<(Collider, Collider), bool>();
            for (int i = 0; i < colliders.Length; i++)
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if ((ra == null && rb == null) || ra == rb || !a.bounds.Intersects(b.bounds)) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!trigger && (ra == null || ra.isKinematic) && (rb == null || rb.isKinematic)) continue;
                    var key = _touching.ContainsKey((b, a)) ? (b, a) : (a, b);
                    now[key] = trigger;
                    Contact(key.Item1, key.Item2, trigger, _touching.ContainsKey(key) ? "Stay" : "Enter");
                }
            foreach (var gone in _touching.Where(p => !now.ContainsKey(p.Key)).ToArray())
                if (gone.Key.Item1 != null && gone.Key.Item2 != null) Contact(gone.Key.Item1, gone.Key.Item2, gone.Value, "Exit");
            _touching.Clear();
            foreach (var p in now) _touching[p.Key] = p.Value;
        }

        static void Contact(Collider a, Collider b, bool trigger, string phase)
        {
            Send(a, trigger ? "OnTrigger" + phase : "OnCollision" + phase, trigger ? b : (object)new Collision(b, OverlapCenter(a, b)));
            Send(b, trigger ? "OnTrigger" + phase : "OnCollision" + phase, trigger ? a : (object)new Collision(a, OverlapCenter(a, b)));
        }

        static Vector3 OverlapCenter(Collider a, Collider b)
        {
            Bounds x = a.bounds, y = b.bounds;
            return (Vector3.Max(x.min, y.min) + Vector3.Min(x.max, y.max)) * 0.5f;
        }

        // To the collider's object and, when the body sits elsewhere in the hierarchy, to the body's object too.
        static void Send(Collider to, string message, object arg)
        {
            to.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            var body = to.attachedRigidbody;
            if (body != null && body.gameObject != to.gameObject) body.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }
    }
}
