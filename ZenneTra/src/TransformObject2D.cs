/*
 * Maps the base transform calls onto a RectTransform: anchored position, rotation around Z only,
 * and sizeDelta as the size. Values are reported through the per-axis callbacks.
 */
using UnityEngine;

// A 2D widget's transform: position relative to its anchor, rotation around Z and width/height as its "scale".
public class TransformObject2D : TransformObject
{
	private RectTransform _rectTransform;

	public TransformObject2D(RectTransform rectTransform) : base(rectTransform)
	{
		_rectTransform = rectTransform;
	}

	public override void UpdatePosition(Vector3 position, bool updateProperties = true)
	{
		// The Vector3 converts to Vector2 here, so z is dropped.
		_rectTransform.anchoredPosition = position;

		if(updateProperties)
			_OnPositionChanged();
	}

	public override void UpdateRotation(Vector3 rotation, bool updateProperties)
	{
		// Any X and Y rotation passed in is discarded.
		_rectTransform.localEulerAngles = new Vector3(0, 0, rotation.z);

		if(updateProperties && onRotChangeZ != null)
			onRotChangeZ(rotation.z);
	}

	public override void UpdateScale(Vector3 scale, bool updateProperties)
	{
		// Width and height are read back from the rect. They equal sizeDelta only when anchorMin
		// equals anchorMax, as UpdateAnchor sets them. With sizeDelta (200,100), the rect is then
		// 200 by 100.
		_rectTransform.sizeDelta = new Vector2(scale.x, scale.y);

		if(updateProperties && onScaleChangeX != null)
			onScaleChangeX(_rectTransform.rect.width);
		if(updateProperties && onScaleChangeY != null)
			onScaleChangeY(_rectTransform.rect.height);
	}

	/// <summary>
	/// Both anchors are set to one point, so the rect does not stretch with its parent.
	/// </summary>
	public void UpdateAnchor(Vector2 anchorPoint)
	{
		_rectTransform.anchorMin = anchorPoint;
		_rectTransform.anchorMax = anchorPoint;
	}

	protected override void _OnPositionChanged()
	{
		if(onPosChangeX != null)
			onPosChangeX(_rectTransform.anchoredPosition.x);
		if(onPosChangeY != null)
			onPosChangeY(_rectTransform.anchoredPosition.y);
	}
}
