using UnityEngine;

/// <summary>
/// Make a window a draggable window
/// </summary>
[RequireComponent(typeof(RectTransform))]
public class DragWindow : MonoBehaviour, UnityEngine.EventSystems.IEventSystemHandler, UnityEngine.EventSystems.IPointerDownHandler
{
    /// <summary>
    /// The window to move when the drag window drags.
    /// </summary>
    public PopupBase TargetWindow;
    public RectTransform targetRect;

    /// <summary>
    /// 0 = left button | 1 = right button
    /// </summary>
    private const int LEFT_MOUSE = 0;
    private const int RIGHT_MOUSE = 1;

    private bool _isDragging;

    private Vector2 _positionOffset;

    // -- METHODS ------------------------------------------------------------

    private void Awake()
    {
        if (targetRect == null)
        {
            // TargetWindow must be set whenever targetRect is left empty.
            targetRect = TargetWindow.GetComponent<RectTransform>();
        }
    }

    private void Update()
    {
        if (_isDragging)
        {
            // Dragging ends only on left-button release, read by polling since only pointer-down
            // arrives as an event.
            if(Input.GetMouseButtonUp(LEFT_MOUSE))
            {
                _isDragging = false;
                // Clamp again on release, because DoDrag does not run on the frame the button
                // comes up.
                FixWindowPosition();
                return;
            }
            DoDrag();
        }
    }

    private void FixWindowPosition()
    {
        // Keeps each edge within half the screen size of the anchor by shifting the window back by
        // the overshoot, e.g. width 1000 and offsetMin.x -620 moves it right by 120.
        if (targetRect.offsetMin.x < 0 && Mathf.Abs(targetRect.offsetMin.x) > Screen.width * 0.5f)
        {
            targetRect.anchoredPosition += new Vector2(Mathf.Abs(targetRect.offsetMin.x) - Screen.width * 0.5f, 0);
        }
        if (targetRect.offsetMax.x > 0 && targetRect.offsetMax.x > Screen.width * 0.5f)
        {
            targetRect.anchoredPosition -= new Vector2(targetRect.offsetMax.x - Screen.width * 0.5f, 0);
        }
        if (targetRect.offsetMin.y < 0 && Mathf.Abs(targetRect.offsetMin.y) > Screen.height * 0.5f)
        {
            targetRect.anchoredPosition += new Vector2(0, Mathf.Abs(targetRect.offsetMin.y) - Screen.height * 0.5f);
        }
        if (targetRect.offsetMax.y > 0 && targetRect.offsetMax.y > Screen.height * 0.5f)
        {
            targetRect.anchoredPosition -= new Vector2(0, targetRect.offsetMax.y - Screen.height * 0.5f);
        }
    }

    /// <summary>
    /// Does the drag.
    /// </summary>
    private void DoDrag()
    {
        targetRect.anchoredPosition = InputManager.mousePosition + _positionOffset;
        FixWindowPosition();
    }

    /// <summary>
    /// Raises the pointer down event.
    /// </summary>
    /// <param name="eventData">Event data.</param>
    public void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (Input.GetMouseButton(RIGHT_MOUSE))
            return; // exit if the event is for right mouse, because this is for dragging, not context menus.

        // Store the pointer-to-window offset so the window keeps its grab point instead of jumping
        // to the cursor.
        _positionOffset = targetRect.anchoredPosition - InputManager.mousePosition;
        _isDragging = true;
    }
}
