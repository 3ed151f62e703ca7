// Stand-in for Unity's Canvas, CanvasGroup, CanvasRenderer, RenderMode and RectTransformUtility (headless: plain state; the screen-point test is real maths).
namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public float planeDistance { get; set; } = 100f;
        public bool pixelPerfect { get; set; }
        public float scaleFactor { get; set; } = 1f;
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    public sealed class CanvasRenderer : Component { }

    public static class RectTransformUtility
    {
        // A ray from the screen point (straight into the screen without a camera) meets the rect's plane; the hit must fall inside rect.rect.
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector3 origin = cam == null ? new Vector3(screenPoint.x, screenPoint.y, -100f) : cam.ScreenPointToRay(screenPoint).origin;
            Vector3 dir = cam == null ? Vector3.forward : cam.ScreenPointToRay(screenPoint).direction;
            Vector3 normal = rect.rotation * Vector3.back;
            float denom = Vector3.Dot(dir, normal);
            if (Mathf.Abs(denom) < 1e-6f) return false;
            float enter = Vector3.Dot(rect.position - origin, normal) / denom;
            if (enter < 0f) return false;
            Vector3 local = rect.InverseTransformPoint(origin + dir * enter);
            return rect.rect.Contains(new Vector2(local.x, local.y));
        }
    }
}
