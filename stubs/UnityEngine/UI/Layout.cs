// Stand-in for Unity's UI layout and canvas helpers (ScrollRect, LayoutElement, layout groups, CanvasScaler, GraphicRaycaster, Outline); headless: no layout pass.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        public RectTransform content { get; set; }
    }

    public class LayoutElement : UIBehaviour
    {
        public float minHeight { get; set; } = -1f;
    }

    public abstract class LayoutGroup : UIBehaviour { }
    public class HorizontalLayoutGroup : LayoutGroup { }
    public class VerticalLayoutGroup : LayoutGroup { }
    public class GridLayoutGroup : LayoutGroup { }

    public class Outline : UIBehaviour { }

    // Sets its Canvas's scaleFactor each frame from the screen size, as Unity's scaler does.
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public enum ScreenMatchMode { MatchWidthOrHeight, Expand, Shrink }

        public ScaleMode uiScaleMode { get; set; }
        public ScreenMatchMode screenMatchMode { get; set; }
        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
        public float matchWidthOrHeight { get; set; }
        public float referencePixelsPerUnit { get; set; } = 100f;

        void Update()
        {
            var canvas = GetComponent<Canvas>();
            if (canvas == null) return;
            // Any mode other than ScaleWithScreenSize gives a scale factor of 1 in this stub,
            // whereas Unity uses the scaler's own scaleFactor for ConstantPixelSize and the screen
            // DPI for ConstantPhysicalSize.
            if (uiScaleMode != ScaleMode.ScaleWithScreenSize) { canvas.scaleFactor = 1f; return; }
            float w = Screen.width / referenceResolution.x, h = Screen.height / referenceResolution.y;
            canvas.scaleFactor = screenMatchMode == ScreenMatchMode.Expand ? Mathf.Min(w, h)
                : screenMatchMode == ScreenMatchMode.Shrink ? Mathf.Max(w, h)
                : Mathf.Pow(2f, Mathf.Lerp(Mathf.Log(w, 2f), Mathf.Log(h, 2f), matchWidthOrHeight));
        }

        void OnDisable() { var canvas = GetComponent<Canvas>(); if (canvas != null) canvas.scaleFactor = 1f; }
    }

    // Finds the raycast-target Graphics under its canvas that contain the pointer, topmost first.
    public class GraphicRaycaster : UIBehaviour
    {
        public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var canvas = GetComponent<Canvas>();
            // Only world-space canvases get a camera here, while Unity also uses the canvas's
            // worldCamera for screen-space camera canvases.
            Camera cam = canvas != null && canvas.renderMode == RenderMode.WorldSpace ? Camera.main : null;
            foreach (var g in GetComponentsInChildren<Graphic>().Reverse())
            {
                if (!g.isActiveAndEnabled || !g.raycastTarget || g.rectTransform == null || Blocked(g.transform)) continue;
                if (RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, eventData.position, cam))
                    resultAppendList.Add(new RaycastResult { gameObject = g.gameObject });
            }
        }

        static bool Blocked(Transform t)
        {
            for (; t != null; t = t.parent)
                foreach (var group in t.GetComponents<CanvasGroup>())
                    if (group.enabled && !group.blocksRaycasts) return true;
            return false;
        }
    }
}
