/*
 * Wraps a Transform, writes its local position, rotation and scale, and passes the new values to
 * the onPosChange, onRotChange and onScaleChange callbacks. Passing updateProperties as false lets
 * a property field that made the edit set the transform without having the value echoed back to
 * it. The per-axis callbacks are used only by the 2D subclass.
 */
using System;
using UnityEngine;

// Moves, turns and sizes a widget and tells its property panel (the on*Change callbacks) what changed.
public class TransformObject
{
	public Action<float> onPosChangeX;
	public Action<float> onPosChangeY;
	public Action<float> onRotChangeZ;
	public Action<float> onScaleChangeX;
	public Action<float> onScaleChangeY;

	public Action<Vector3> onPosChange;
	public Action<Vector3> onRotChange;
	public Action<Vector3> onScaleChange;

	protected Transform _transform;

	public TransformObject(Transform transform)
	{
		_transform = transform;
	}

	public virtual void UpdatePosition(Vector3 position, bool updateProperties = true)
	{
		_transform.localPosition = position;

		if(updateProperties)
			_OnPositionChanged();
	}

	/// <summary>
	/// This sets the world position but always reports the resulting local position, with no flag
	/// to suppress it.
	/// </summary>
	public void UpdateWorldPosition(Vector3 position)
	{
		_transform.position = position;
		_OnPositionChanged();
	}

	public virtual void UpdateRotation(Vector3 rotation, bool updateProperties)
	{
		_transform.localEulerAngles = rotation;

		// Every callback is optional and is called only when assigned.
		if(updateProperties && onRotChange != null)
			onRotChange(rotation);
	}

	public virtual void UpdateScale(Vector3 scale, bool updateProperties)
	{
		_transform.localScale = scale;

		if(updateProperties && onScaleChange != null)
			onScaleChange(scale);
	}

	/// <summary>
	/// This is virtual so the 2D subclass can report the anchored x and y instead.
	/// </summary>
	protected virtual void _OnPositionChanged()
	{
		if(onPosChange != null)
			onPosChange(_transform.localPosition);
	}
}
