// Stand-in for Unity's Renderer, MeshRenderer, SkinnedMeshRenderer, LineRenderer, MeshFilter, Mesh and the UnityEngine.Rendering enums (headless: state kept, nothing drawn).
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
    public enum BlendMode { Zero = 0, One = 1, DstColor = 2, SrcColor = 3, OneMinusDstColor = 4, SrcAlpha = 5, OneMinusSrcColor = 6, DstAlpha = 7, OneMinusDstAlpha = 8, SrcAlphaSaturate = 9, OneMinusSrcAlpha = 10 }
}

namespace UnityEngine
{
    using UnityEngine.Rendering;

    public class Mesh : Object
    {
        Vector3[] _vertices = new Vector3[0];

        public Bounds bounds { get; set; }

        public Vector3[] vertices
        {
            get => (Vector3[])_vertices.Clone();
            set { _vertices = (Vector3[])value.Clone(); RecalculateBounds(); }
        }

        public void RecalculateBounds()
        {
            if (_vertices.Length == 0) { bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
            Vector3 min = _vertices[0], max = _vertices[0];
            foreach (var v in _vertices) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }
    }

    // One mesh reference: the stand-in's meshes are not instanced per filter.
    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
    }

    public class Renderer : Component
    {
        Material[] _materials = new Material[0];
        // Materials this renderer made for itself (through .material / .materials), as Unity's instancing does.
        [System.NonSerialized] List<Material> _own = new List<Material>();

        public bool enabled = true;
        public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;
        public bool receiveShadows = true;

        public Material sharedMaterial
        {
            get => _materials.Length > 0 ? _materials[0] : null;
            set { if (_materials.Length == 0) _materials = new Material[1]; _materials[0] = value; }
        }

        public Material[] sharedMaterials
        {
            get => (Material[])_materials.Clone();
            set => _materials = (Material[])value.Clone();
        }

        public Material material
        {
            get { if (_materials.Length == 0) return null; Own(0); return _materials[0]; }
            set { sharedMaterial = value; _own.Add(value); }
        }

        public Material[] materials
        {
            get { for (int i = 0; i < _materials.Length; i++) Own(i); return (Material[])_materials.Clone(); }
            set { _materials = (Material[])value.Clone(); _own.AddRange(value); }
        }

        void Own(int i)
        {
            var m = _materials[i];
            if (m == null || _own.Contains(m)) return;
            _materials[i] = new Material(m) { name = m.name + " (Instance)" };
            _own.Add(_materials[i]);
        }

        internal virtual Mesh BoundsMesh => null;

        public Bounds bounds
        {
            get
            {
                var mesh = BoundsMesh;
                return mesh != null ? WorldAABB(transform, mesh.bounds.center, mesh.bounds.size) : new Bounds(transform.position, Vector3.zero);
            }
        }

        // The world axis-aligned box around a local box of this transform.
        internal static Bounds WorldAABB(Transform t, Vector3 center, Vector3 size)
        {
            Vector3 h = size * 0.5f, min = Vector3.zero, max = Vector3.zero;
            for (int i = 0; i < 8; i++)
            {
                var p = t.TransformPoint(center + new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z));
                min = i == 0 ? p : Vector3.Min(min, p);
                max = i == 0 ? p : Vector3.Max(max, p);
            }
            return new Bounds((min + max) * 0.5f, max - min);
        }
    }

    public class MeshRenderer : Renderer
    {
        internal override Mesh BoundsMesh => GetComponent<MeshFilter>()?.sharedMesh;
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
        public bool updateWhenOffscreen;

        internal override Mesh BoundsMesh => sharedMesh;
    }

    /// <summary>
    /// Its bounds stay a zero-size box at the transform's position, since it gives no mesh, where
    /// Unity's line renderer bounds enclose its points.
    /// </summary>
    public class LineRenderer : Renderer
    {
        Vector3[] _positions = new Vector3[2];

        public float startWidth = 1f, endWidth = 1f;
        public Color startColor = Color.white, endColor = Color.white;

        public Vector3 GetPosition(int index) => _positions[index];

        // Like Unity's, fills the existing positions (two by default) from the array.
        public void SetPositions(Vector3[] positions)
        {
            for (int i = 0; i < _positions.Length && i < positions.Length; i++) _positions[i] = positions[i];
        }

        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
    }
}
