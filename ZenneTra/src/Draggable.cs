using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A UI element that is picked up by a press and dropped on release; while dragged it follows the pointer.
/// </summary>
public class Draggable : MonoBehaviour, IPointerDownHandler
{
	private bool _isHeld;
	private bool _isDragging;
	private Vector2 _positionOffset;

	public void OnPointerDown(PointerEventData eventData)
	{
		_isHeld = true;
		StartDragging();
	}

	public virtual void StartDragging()
	{
		// Keeping the offset between the element and the pointer stops the element jumping so that
		// its anchor point sits under the pointer.
		_positionOffset = GetComponent<RectTransform>().anchoredPosition - InputManager.mousePosition;
		_isDragging = true;
	}

	public virtual void StopDragging()
	{
		_isDragging = false;
	}

	private void Update()
	{
		if (!_isHeld)
		{
			return;
		}

		// Release is polled here rather than handled as a pointer-up event, so releasing the left
		// button anywhere ends the drag.
		if (!Input.GetMouseButton(0))
		{
			_isHeld = false;
			StopDragging();
			return;
		}

		if (_isDragging)
		{
			GetComponent<RectTransform>().anchoredPosition = InputManager.mousePosition + _positionOffset;
		}
	}
}
