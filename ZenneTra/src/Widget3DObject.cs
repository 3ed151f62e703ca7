/*
 * The 3D widget kind creates a TransformObject over its own Transform before base.Initialize runs.
 * RegisterProperties adds Position and Offset fields, plus Rotation and Scale unless the flags
 * exclude them. Each field edits the transform with updateProperties false. The TransformObject's
 * callbacks then refresh the fields without firing them, which keeps the two sides in step with no
 * feedback loop.
 */
using UnityEngine;

public class Widget3DObject : WidgetBase
{
	public override string widgetDefaultName { get { return "3D Object"; } }

	public override void Initialize()
	{
		transformObject = new TransformObject(transform);

		base.Initialize();
	}

	public override bool is3D()
	{
		return true;
	}

	public override void RegisterProperties()
	{
		base.RegisterProperties();

		PropertiesCategoryItem positionCategory = _AddPropertyCategory("position", "Position", 352);
		// Passing false keeps this edit from being sent back into the field that made it.
		WidgetProperty_Vector3 positionProperty = positionCategory.AddSubItemAsVector3D("position", (position) => transformObject.UpdatePosition(position, false));
		WidgetProperty_Vector3 offsetProperty = positionCategory.AddSubItemAsVector3D("offset", _ChangeOffset);
		// The fields start from the current values, and setting them without callback triggers no
		// edit.
		positionProperty.UpdateValueNoCallback(transform.localPosition);
		// Offset shows the anchor object's local position and is edited through _ChangeOffset.
		offsetProperty.UpdateValueNoCallback(anchor.transform.localPosition);
		// The callback is assigned with =, which replaces any listener set earlier.
		transformObject.onPosChange = positionProperty.UpdateValueNoCallback;

		// This bit test drops the whole category when noRotation is among the flags.
		if((propertiesFlags & PropertiesFlags.noRotation) != PropertiesFlags.noRotation)
		{
			PropertiesCategoryItem rotationCategory = _AddPropertyCategory("rotation", "Rotation", 353);
			WidgetProperty_Vector3 rotationProperty = rotationCategory.AddSubItemAsVector3D("rotation", (rotation) => transformObject.UpdateRotation(rotation, false));
			rotationProperty.UpdateValueNoCallback(transform.localEulerAngles);
			transformObject.onRotChange = rotationProperty.UpdateValueNoCallback;
		}

		// Scale is handled the same way, under noScale.
		if((propertiesFlags & PropertiesFlags.noScale) != PropertiesFlags.noScale)
		{
			PropertiesCategoryItem scaleCategory = _AddPropertyCategory("scale", "Scale", 354);
			WidgetProperty_Vector3 scaleProperty = scaleCategory.AddSubItemAsVector3D("scale", (scale) => transformObject.UpdateScale(scale, false));
			scaleProperty.UpdateValueNoCallback(transform.localScale);
			transformObject.onScaleChange = scaleProperty.UpdateValueNoCallback;
		}
	}
}
