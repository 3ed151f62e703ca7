/*
 * Wraps a RectTransform-based UI element as an editable 2D widget. Initialize builds a
 * TransformObject2D over the RectTransform, and RegisterProperties adds position, anchor, rotation
 * and size fields to the property panel and wires the transform's change callbacks back into those
 * fields. The Change* methods turn edited text into transform updates. Anchoring sets anchorMin
 * and anchorMax to one normalized point and places the element just inside that corner or edge.
 * During a scene load, position edits are recorded so a later anchor change restores them, so
 * position must be applied before the anchor.
 */
using System;
using UnityEngine;
using ZenneTra;
using ZenneTra.Serialization;
using Newtonsoft.Json;

public class Widget2DObject : WidgetBase
{
	private const int SELECTED_FRAME_SIZE = 5;

	public UnityEngine.UI.Outline outline;

	public AnchorType anchorType;
	public Vector3 marginFromAnchor;
	public bool isSnapped;

	/// <summary>
	/// Normalized anchor point, 0 to 1 on each axis, written to both anchorMin and anchorMax so the
	/// anchor is a single point; (.5, .5) when there is no anchor.
	/// </summary>
	protected Vector2 _anchorPoint;

	// properties
	protected WidgetProperty_TextField _posXProperty;
	protected WidgetProperty_TextField _posYProperty;
	protected WidgetProperty_ListBox _anchorProperty;

	/// <summary>
	/// Position recorded by ChangePosX and ChangePosY while a scene is loading; ChangeAnchor
	/// applies it instead of its computed offset during the load.
	/// </summary>
	protected Vector2 _anchoredPositionFromLoad;




	public Widget2DObject()
	{
	}

	public override void Initialize()
	{
		// Creating transformObject ahead of base.Initialize means it is already set for anything
		// the base step does, and RegisterProperties needs it to hook up its callbacks.
		transformObject = new TransformObject2D(GetComponent<RectTransform>());

		// May be null when no Outline is attached; the selection display methods check for that.
		outline = GetComponent<UnityEngine.UI.Outline>();

		base.Initialize();
	}

	public override string widgetDefaultName {
		get {
			return "2D Object";
		}
	}

	public override bool is3D()
	{
		return false;
	}

	/// <summary>
	/// Display the object as being selected
	/// </summary>
	public override void DisplayAsSelected()
	{
		if(outline != null)
		{
			outline.enabled = true;
		}
	}

	/// <summary>
	/// Display the object as being unselected 
	/// </summary>
	public override void DisplayUnselected()
	{
		if(outline != null)
		{
			outline.enabled = false;
		}

	}

	/// <summary>
	/// Get the min and max points of the widget in world space in the X-Y plane
	/// </summary>
	/// <param name="minPoint"></param>
	/// <param name="maxPoint"></param>
	public void GetAxisAlignedStageCorners(out Vector3 minPoint, out Vector3 maxPoint)
	{
		// Takes the four world-space corners of the rect and keeps the extremes on each axis, so a
		// rotated rect yields the box around its corners; z of both outputs stays zero. Example:
		// corners (10,20), (10,60), (50,60), (50,20) give min (10,20) and max (50,60).
		minPoint = Vector3.zero;
		maxPoint = Vector3.zero;

		Vector3[] worldCorners = new Vector3[4];
		RectTransform rectTransform = GetComponent<RectTransform>();
		float xMax = 0;
		float yMax = 0;
		float xMin = 1000000000;
		float yMin = 1000000000;

		rectTransform.GetWorldCorners(worldCorners);

		// find right-most, top-most, left-most, and bottom-most x values
		for(int i = 0; i < 4; ++i)
		{
			if(worldCorners[i].x > xMax)
			{
				xMax = worldCorners[i].x;
			}
			if(worldCorners[i].y > yMax)
			{
				yMax = worldCorners[i].y;
			}
			if(worldCorners[i].x < xMin)
			{
				xMin = worldCorners[i].x;
			}
			if(worldCorners[i].y < yMin)
			{
				yMin = worldCorners[i].y;
			}
		}
		
		minPoint.x = xMin;
		minPoint.y = yMin;

		maxPoint.x = xMax;
		maxPoint.y = yMax;
	}

	/// <summary>
	/// Builds the position, rotation and size categories, and a set bit in propertiesFlags drops
	/// the anchor, rotation or scale part. Each field's UpdateValue is assigned as a
	/// transformObject change callback and then called once with the current value, so the panel
	/// starts in sync and later transform changes keep it updated.
	/// </summary>
	public override void RegisterProperties()
	{
		base.RegisterProperties();

		RectTransform rectTransform = GetComponent<RectTransform>();

		PropertiesCategoryItem positionCategory = _AddPropertyCategory("position", "Position", 352);

		// Masking with the flag and comparing to it builds the list box only when the noAnchor bit
		// is clear; otherwise _anchorProperty stays null and ChangeAnchor does nothing.
		if((this.propertiesFlags & WidgetBase.PropertiesFlags.noAnchor) != WidgetBase.PropertiesFlags.noAnchor)
		{
			_anchorProperty = positionCategory.AddSubItemAsListBox("anchor", "Select anchor", 384, ChangeAnchorCallback, true, null);
			// The order of these items must match the indexes ChangeAnchor selects, from 0 for
			// None to 8 for Bottom right.
			_anchorProperty.AddListBoxItem("None", 417, AnchorType.none, null);
			_anchorProperty.AddListBoxItem("Top left", 418, AnchorType.topLeft, null);
			_anchorProperty.AddListBoxItem("Top", 419, AnchorType.top, null);
			_anchorProperty.AddListBoxItem("Top right", 420, AnchorType.topRight, null);
			_anchorProperty.AddListBoxItem("Left", 421, AnchorType.left, null);
			_anchorProperty.AddListBoxItem("Right", 422, AnchorType.right, null);
			_anchorProperty.AddListBoxItem("Bottom left", 423, AnchorType.bottomLeft, null);
			_anchorProperty.AddListBoxItem("Bottom", 424, AnchorType.bottom, null);
			_anchorProperty.AddListBoxItem("Bottom right", 425, AnchorType.bottomRight, null);

			_anchorProperty.SelectListBoxIndex(0, false);
		}

		_posXProperty = positionCategory.AddSubItemAsTextField("X", "X", -1, _ChangePosXPropertyWrapper);
		_posYProperty = positionCategory.AddSubItemAsTextField("Y", "Y", -1, _ChangePosYPropertyWrapper);

		transformObject.onPosChangeX = _posXProperty.UpdateValue;
		transformObject.onPosChangeY = _posYProperty.UpdateValue;

		// Seeds the X and Y fields with the anchored position, which is measured from the anchor
		// point rather than from the parent's origin.
		transformObject.onPosChangeX(rectTransform.anchoredPosition.x);
		transformObject.onPosChangeY(rectTransform.anchoredPosition.y);

		if((this.propertiesFlags & WidgetBase.PropertiesFlags.noRotation) != WidgetBase.PropertiesFlags.noRotation)
		{
			PropertiesCategoryItem rotationCategory = _AddPropertyCategory("rotation", "Rotation", 353);
			WidgetProperty_TextField rotationProperty = rotationCategory.AddSubItemAsTextField("rotation", "Rotation", 352, _ChangeRotationPropertyWrapper);

			transformObject.onRotChangeZ = rotationProperty.UpdateValue;

			transformObject.onRotChangeZ(rectTransform.localEulerAngles.z);
		}


		if((this.propertiesFlags & WidgetBase.PropertiesFlags.noScale) != WidgetBase.PropertiesFlags.noScale)
		{
			PropertiesCategoryItem scaleCategory = _AddPropertyCategory("scale", "Scale", 354);
			WidgetProperty_TextField scaleXProperty = scaleCategory.AddSubItemAsTextField("scale x", "X", -1, _ChangeScaleXPropertyWrapper);
			WidgetProperty_TextField scaleYProperty = scaleCategory.AddSubItemAsTextField("scale y", "Y", -1, _ChangeScaleYPropertyWrapper);

			transformObject.onScaleChangeX = scaleXProperty.UpdateValue;
			transformObject.onScaleChangeY = scaleYProperty.UpdateValue;

			// The scale fields show and edit the rect's width and height, not transform scale;
			// ChangeScaleX and ChangeScaleY pass sizes in the same form.
			transformObject.onScaleChangeX(rectTransform.rect.width);
			transformObject.onScaleChangeY(rectTransform.rect.height);
		}
	}

	protected override void _ToggleVisibility(bool visible)
	{
		// Shows or hides by enabling the RawImage on this object, so the GameObject itself stays
		// active; a RawImage must be present.
		transform.GetComponent<UnityEngine.UI.RawImage>().enabled = visible;
	}

	private void _ChangePosXPropertyWrapper(string val, System.Object param)
	{
		ChangePosX(val);
	}

	public void ChangePosX(string val)
	{
		// Empty text counts as 0, while text that fails to parse is ignored and leaves the
		// position unchanged.
		if(val == string.Empty)
		{
			val = "0";
		}

		float posVal = 0;
		if(float.TryParse(val, out posVal))
		{
			// Only x is replaced; y and z come from the current anchored position, so editing one
			// axis keeps the other.
			Vector3 v = GetComponent<RectTransform>().anchoredPosition;

			v.x = posVal;

			transformObject.UpdatePosition(v, false);

			// Recording the loaded value lets ChangeAnchor restore it later in the load instead of
			// snapping to its computed offset.
			if(StageManager.instance.isLoadingScene)
			{
				_anchoredPositionFromLoad.x = posVal;
			}
		}
	}

	private void _ChangePosYPropertyWrapper(string val, System.Object param)
	{
		ChangePosY(val);
	}

	/// <summary>
	/// Mirrors ChangePosX for the y axis, with the same rules for empty and unparseable input.
	/// </summary>
	public void ChangePosY(string val)
	{
		if(val == string.Empty)
		{
			val = "0";
		}

		float posVal = 0;
		if(float.TryParse(val, out posVal))
		{
			Vector3 v = GetComponent<RectTransform>().anchoredPosition;

			v.y = posVal;

			transformObject.UpdatePosition(v, false);

			if(StageManager.instance.isLoadingScene)
			{
				_anchoredPositionFromLoad.y = posVal;
			}
		}
	}

	private void _ChangeRotationPropertyWrapper(string val, System.Object param)
	{
		ChangeRotation(val);
	}

	public void ChangeRotation(string val)
	{
		if(val == string.Empty)
		{
			val = "0";
		}

		float rotVal = 0;
		if(float.TryParse(val, out rotVal))
		{
			RectTransform _trans = GetComponent<RectTransform>();
			// Keeps the current x and y Euler angles and replaces only z, the in-plane rotation;
			// for example "45" turns the element to 45 degrees about z.
			Vector3 v = _trans.localEulerAngles;

			v.z = rotVal;

			transformObject.UpdateRotation(v, true);
		}
	}

	private void _ChangeScaleXPropertyWrapper(string val, System.Object param)
	{
		ChangeScaleX(val);
	}

	public void ChangeScaleX(string val)
	{
		if(val == string.Empty)
		{
			val = "0";
		}

		float scaleVal = 0;
		if(float.TryParse(val, out scaleVal))
		{
			// Starts from Vector3.one so z is 1, then pairs the new width with the current height;
			// for example "120" on a 200x50 rect passes (120, 50, 1).
			Vector3 v = Vector3.one;

			v.x = scaleVal;
			v.y = GetComponent<RectTransform>().rect.height;

			transformObject.UpdateScale(v, false);
		}
	}

	private void _ChangeScaleYPropertyWrapper(string val, System.Object param)
	{
		ChangeScaleY(val);
	}

	public void ChangeScaleY(string val)
	{
		if(val == string.Empty)
		{
			val = "0";
		}

		float scaleVal = 0;
		if(float.TryParse(val, out scaleVal))
		{
			Vector3 v = Vector3.one;

			// Pairs the current width with the new height, the counterpart of ChangeScaleX.
			v.x = GetComponent<RectTransform>().rect.width;
			v.y = scaleVal;

			transformObject.UpdateScale(v, false);
		}
	}

	public void ChangeAnchorCallback(object data)
	{
		// The item's mainData is expected to hold an AnchorType name as text, which Enum.Parse
		// maps back to the enum; a name outside the enum makes Enum.Parse throw ArgumentException.
		AnchorType t = (AnchorType)Enum.Parse(typeof(AnchorType), ((PropertyData)data).mainData.ToString());
		ChangeAnchor(t);
	}

	/// <summary>
	/// Change the anchor
	/// </summary>
	/// <param name="anchorType"></param>
	public void ChangeAnchor(AnchorType anchorType)
	{
		// _anchorProperty is null when the noAnchor flag skipped the list box or before
		// RegisterProperties runs, and the call is then ignored.
		if(_anchorProperty == null)
		{
			return;
		}

		RectTransform rect = GetComponent<RectTransform>();
		this.anchorType = anchorType;

		Vector2 offset = Vector2.zero;
		// Each case picks the anchor point, selects the matching list box item, and computes an
		// offset of half the rect's size pointing inward from that anchor. Example: topLeft on a
		// 200x100 rect gives anchor (0,1) and offset (100,-50), so with a centered pivot the
		// top-left corners meet.
		switch(anchorType)
		{
			case AnchorType.none:

				_anchorPoint = new Vector2(.5f, .5f);
				_anchorProperty.SelectListBoxIndex(0, false);
			
				break;

			case AnchorType.topLeft:
			
				_anchorPoint = new Vector2(0f, 1f);

				offset = new Vector2(rect.rect.width / 2, -rect.rect.height / 2);
				_anchorProperty.SelectListBoxIndex(1, false);

				break;

			case AnchorType.top:

				_anchorPoint = new Vector2(.5f, 1f);

				offset = new Vector2(0, -rect.rect.height / 2);
				_anchorProperty.SelectListBoxIndex(2, false);

				break;

			case AnchorType.topRight:

				_anchorPoint = new Vector2(1f, 1f);

				offset = new Vector2(-rect.rect.width / 2, -rect.rect.height / 2);
				_anchorProperty.SelectListBoxIndex(3, false);

				break;

			case AnchorType.left:

				_anchorPoint = new Vector2(0, .5f);

				offset = new Vector2(rect.rect.width / 2, 0);
				_anchorProperty.SelectListBoxIndex(4, false);

				break;

			case AnchorType.right:

				_anchorPoint = new Vector2(1, .5f);

				offset = new Vector2(-rect.rect.width / 2, 0);
				_anchorProperty.SelectListBoxIndex(5, false);

				break;

			case AnchorType.bottomLeft:

				_anchorPoint = new Vector2(0, 0);

				offset = new Vector2(rect.rect.width / 2, rect.rect.height / 2);
				_anchorProperty.SelectListBoxIndex(6, false);

				break;

			case AnchorType.bottom:

				_anchorPoint = new Vector2(.5f, 0);

				offset = new Vector2(0, rect.rect.height / 2);
				_anchorProperty.SelectListBoxIndex(7, false);

				break;

			case AnchorType.bottomRight:

				_anchorPoint = new Vector2(1, 0);

				offset = new Vector2(-rect.rect.width / 2, rect.rect.height / 2);
				_anchorProperty.SelectListBoxIndex(8, false);

				break;
		}

		// Setting min and max to the same point keeps the rect's size fixed rather than stretching
		// with the parent.
		rect.anchorMax = _anchorPoint;
		rect.anchorMin = _anchorPoint;

		// if we're loading a scene, use the value from the data, rather than offset since 
		// the anchor offset calculations we're using are off by a pixel or two 
		if(StageManager.instance.isLoadingScene)
		{
			rect.anchoredPosition = _anchoredPositionFromLoad;
		}
		else
		{
			rect.anchoredPosition = offset;
		}

		// Refreshes the X and Y fields from the new position, which is now measured from the new
		// anchor.
		_posXProperty.UpdateValue(rect.anchoredPosition.x);
		_posYProperty.UpdateValue(rect.anchoredPosition.y);

		((TransformObject2D)transformObject).UpdateAnchor(_anchorPoint);
	}
}
