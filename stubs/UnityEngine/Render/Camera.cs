// Stand-in for Unity's UnityEngine.Camera (headless: no rendering; projection maths from transform, fov and Screen size).
namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        public int cullingMask = -1;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
        public RenderTexture targetTexture;

        /// <summary>
        /// Unlike Unity, which gives null when no enabled camera carries the MainCamera tag, this
        /// stub then falls back to the first active and enabled camera it finds.
        /// </summary>
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (var c in FindObjectsOfType<Camera>())
                {
                    if (!c.isActiveAndEnabled) continue;
                    if (c.gameObject.tag == "MainCamera") return c;
                    if (first == null) first = c;
                }
                return first;
            }
        }

        Vector2 TargetSize => targetTexture != null ? new Vector2(targetTexture.width, targetTexture.height) : new Vector2(Screen.width, Screen.height);

        public Rect pixelRect
        {
            get { var s = TargetSize; return new Rect(rect.x * s.x, rect.y * s.y, rect.width * s.x, rect.height * s.y); }
            set { var s = TargetSize; rect = new Rect(value.x / s.x, value.y / s.y, value.width / s.x, value.height / s.y); }
        }

        float Aspect { get { var r = pixelRect; return r.height > 0f ? r.width / r.height : 1f; } }

        // Half extents of the view at distance 1 (perspective) or absolute (orthographic).
        Vector2 HalfExtents(float depth)
        {
            float h = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * depth;
            return new Vector2(h * Aspect, h);
        }

        Vector3 ViewportToLocal(Vector3 v)
        {
            var h = HalfExtents(v.z);
            return new Vector3((v.x * 2f - 1f) * h.x, (v.y * 2f - 1f) * h.y, v.z);
        }

        Vector3 ScreenToViewport(Vector3 p)
        {
            var r = pixelRect;
            return new Vector3((p.x - r.x) / r.width, (p.y - r.y) / r.height, p.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position) => transform.position + transform.rotation * ViewportToLocal(ScreenToViewport(position));

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            var h = HalfExtents(local.z);
            return new Vector3((local.x / h.x + 1f) * 0.5f, (local.y / h.y + 1f) * 0.5f, local.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var v = WorldToViewportPoint(position);
            var r = pixelRect;
            return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            var v = ScreenToViewport(position);
            var rot = transform.rotation;
            var near = ViewportToLocal(new Vector3(v.x, v.y, nearClipPlane));
            var origin = transform.position + rot * near;
            var dir = orthographic ? rot * Vector3.forward : rot * near;
            return new Ray(origin, dir);
        }
    }
}
