// Stand-in for Unity's built-in primitives behind GameObject.CreatePrimitive (headless: box-shaped meshes of Unity's sizes).
namespace UnityEngine
{
    public enum PrimitiveType { Sphere = 0, Capsule = 1, Cylinder = 2, Cube = 3, Plane = 4, Quad = 5 }

    internal static class PrimitiveFactory
    {
        // Adds what Unity's primitive carries: a mesh of the primitive's extent, a renderer with the default material and the matching collider.
        internal static void Build(GameObject go, PrimitiveType type)
        {
            Vector3 size = type switch
            {
                PrimitiveType.Capsule or PrimitiveType.Cylinder => new Vector3(1f, 2f, 1f),
                PrimitiveType.Plane => new Vector3(10f, 0f, 10f),
                PrimitiveType.Quad => new Vector3(1f, 1f, 0f),
                _ => Vector3.one,
            };
            var h = size * 0.5f;
            var mesh = new Mesh { name = type.ToString() };
            mesh.vertices = new[] { -h, h };

            ((MeshFilter)go.AddComponentRaw(typeof(MeshFilter))).sharedMesh = mesh;
            var material = new Material(Shader.Find("Standard")) { name = "Default-Material" };
            material.SetColor("_Color", Color.white);
            ((MeshRenderer)go.AddComponentRaw(typeof(MeshRenderer))).sharedMaterial = material;

            switch (type)
            {
                case PrimitiveType.Cube: go.AddComponentRaw(typeof(BoxCollider)); break;
                case PrimitiveType.Sphere: go.AddComponentRaw(typeof(SphereCollider)); break;
                case PrimitiveType.Capsule:
                case PrimitiveType.Cylinder: go.AddComponentRaw(typeof(CapsuleCollider)); break;
                default: ((MeshCollider)go.AddComponentRaw(typeof(MeshCollider))).sharedMesh = mesh; break;
            }
        }
    }
}
