// Stand-in for Unity's UnityEngine.Rect, Bounds, Ray and LayerMask (plain geometry, Unity 5 ToString).
using System;
using System.Runtime.Serialization;

namespace UnityEngine
{
    [Serializable, DataContract]
    public struct Rect
    {
        [DataMember(Name = "x")] float m_XMin;
        [DataMember(Name = "y")] float m_YMin;
        [DataMember(Name = "width")] float m_Width;
        [DataMember(Name = "height")] float m_Height;

        public Rect(float x, float y, float width, float height) { m_XMin = x; m_YMin = y; m_Width = width; m_Height = height; }
        public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y) { }

        public float x { get => m_XMin; set => m_XMin = value; }
        public float y { get => m_YMin; set => m_YMin = value; }
        public float width { get => m_Width; set => m_Width = value; }
        public float height { get => m_Height; set => m_Height = value; }
        /// <summary>
        /// In this stub, xMin and xMax give the smaller and the larger edge, and yMin and yMax
        /// below do the same, so a negative width or height still spans a range. Unity's xMin
        /// returns x itself and its xMax returns x + width. There, Contains is false for every
        /// point when the width is negative.
        /// </summary>
        public float xMin => Math.Min(m_XMin, m_XMin + m_Width);
        public float xMax => Math.Max(m_XMin, m_XMin + m_Width);
        public float yMin => Math.Min(m_YMin, m_YMin + m_Height);
        public float yMax => Math.Max(m_YMin, m_YMin + m_Height);
        public Vector2 size => new Vector2(m_Width, m_Height);
        public Vector2 center => new Vector2(m_XMin + m_Width / 2f, m_YMin + m_Height / 2f);

        public bool Contains(Vector2 p) => p.x >= xMin && p.x < xMax && p.y >= yMin && p.y < yMax;

        public override string ToString() =>
            $"(x:{Fmt.Num(m_XMin, "F2")}, y:{Fmt.Num(m_YMin, "F2")}, width:{Fmt.Num(m_Width, "F2")}, height:{Fmt.Num(m_Height, "F2")})";
    }

    [Serializable, DataContract]
    public struct Bounds
    {
        [DataMember(Name = "center")] Vector3 m_Center;
        [DataMember(Name = "extents")] Vector3 m_Extents;

        public Bounds(Vector3 center, Vector3 size) { m_Center = center; m_Extents = size * 0.5f; }

        public Vector3 center => m_Center;
        public Vector3 size => m_Extents * 2f;
        public Vector3 min => m_Center - m_Extents;
        public Vector3 max => m_Center + m_Extents;

        void SetMinMax(Vector3 lo, Vector3 hi) { m_Extents = (hi - lo) * 0.5f; m_Center = lo + m_Extents; }

        public void Encapsulate(Vector3 p) => SetMinMax(Vector3.Min(min, p), Vector3.Max(max, p));
        public void Encapsulate(Bounds b) { Encapsulate(b.min); Encapsulate(b.max); }

        public bool Intersects(Bounds b) =>
            min.x <= b.max.x && max.x >= b.min.x && min.y <= b.max.y && max.y >= b.min.y && min.z <= b.max.z && max.z >= b.min.z;

        // slab test; distance is 0 when the origin is inside
        public bool IntersectRay(Ray ray, out float distance)
        {
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            Vector3 o = ray.origin, d = ray.direction, lo = min, hi = max;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-12f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i]) { distance = 0f; return false; }
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                tMin = Math.Max(tMin, Math.Min(t1, t2));
                tMax = Math.Min(tMax, Math.Max(t1, t2));
            }
            bool hit = tMax >= Math.Max(tMin, 0f);
            distance = hit ? Math.Max(tMin, 0f) : 0f;
            return hit;
        }

        public override string ToString() => $"Center: {m_Center}, Extents: {m_Extents}";
    }

    public struct Ray
    {
        Vector3 m_Origin;
        Vector3 m_Direction;

        public Ray(Vector3 origin, Vector3 direction) { m_Origin = origin; m_Direction = direction.normalized; }

        public Vector3 origin => m_Origin;
        public Vector3 direction => m_Direction;

        public override string ToString() => $"Origin: {m_Origin}, Dir: {m_Direction}";
    }

    [Serializable, DataContract]
    public struct LayerMask
    {
        [DataMember(Name = "value")] int m_Mask;

        public int value { get => m_Mask; set => m_Mask = value; }

        // the engine's built-in layers; the project's own layers were set in the editor and are unknown here (-1)
        public static int NameToLayer(string layerName) =>
            layerName switch { "Default" => 0, "TransparentFX" => 1, "Ignore Raycast" => 2, "Water" => 4, "UI" => 5, _ => -1 };

        public static implicit operator int(LayerMask m) => m.m_Mask;
    }
}
