// Stand-in for Unity's Collider, BoxCollider, SphereCollider, CapsuleCollider and MeshCollider (headless: world bounds only, no shapes).
namespace UnityEngine
{
    /// <summary>
    /// Colliders without shapes: each subclass gives a local box, and the base class turns it into
    /// a world axis-aligned box. The sphere instead scales its radius by the largest absolute
    /// lossy-scale axis, and ClosestPointOnBounds clamps the point to that box.
    /// </summary>
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        internal virtual Bounds LocalBox => new Bounds(Vector3.zero, Vector3.zero);

        // Like Unity's, an empty box at the origin while the collider is off.
        public virtual Bounds bounds => enabled && gameObject.activeInHierarchy
            ? Renderer.WorldAABB(transform, LocalBox.center, LocalBox.size)
            : new Bounds(Vector3.zero, Vector3.zero);

        public Vector3 ClosestPointOnBounds(Vector3 position)
        {
            var b = bounds;
            return Vector3.Min(Vector3.Max(position, b.min), b.max);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        internal override Bounds LocalBox => new Bounds(center, size);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;

        public override Bounds bounds
        {
            get
            {
                if (!enabled || !gameObject.activeInHierarchy) return new Bounds(Vector3.zero, Vector3.zero);
                var s = transform.lossyScale;
                float r = radius * System.MathF.Max(Mathf.Abs(s.x), System.MathF.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
                return new Bounds(transform.TransformPoint(center), Vector3.one * (2f * r));
            }
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        public float height = 2f;
        public int direction = 1;

        internal override Bounds LocalBox
        {
            get
            {
                var size = Vector3.one * (2f * radius);
                float h = System.MathF.Max(height, 2f * radius);
                size = direction == 0 ? new Vector3(h, size.y, size.z) : direction == 1 ? new Vector3(size.x, h, size.z) : new Vector3(size.x, size.y, h);
                return new Bounds(center, size);
            }
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;

        internal override Bounds LocalBox => sharedMesh != null ? sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.zero);
    }
}
