/*
 * Three input fields edit one Vector3 stored in mainData as JSON. Programmatic updates go through
 * the per-axis methods, which rewrite one component of the stored JSON and the field text while
 * _blockUpdate suppresses OnValueChange. User edits reach OnValueChange, which parses and clamps
 * all three fields and passes the result to the widget's callback. Initialize must run first,
 * since it creates the stored JSON and the callback that UpdateValue and OnValueChange call
 * without a null check.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using ZenneTra;
using ZenneTra.Serialization;
using Newtonsoft.Json;

public class WidgetProperty_Vector3 : WidgetProperty_Base
{
	private const float MAX_REASONABLE_VALUE = 9999f;

	[Tooltip("Input field for the vector's X value")]
	public InputField vector3X;

	[Tooltip("Input field for the vector's Y value")]
	public InputField vector3Y;

	[Tooltip("Input field for the vector's Z value")]
	public InputField vector3Z;


	protected Action<Vector3> _externalOnChangeCallback;

	public WidgetProperty_Vector3()
	{
	}

	public override PropertySubItemType propertyType {
		get {
			return PropertySubItemType.vector3;
		}
	}

	public override bool isEnabled {
		get {
			return _isEnabled;
		}
		set {
			vector3X.enabled = value;
			vector3Y.enabled = value;
			vector3Z.enabled = value;
			_isEnabled = value;
		}
	}

	public override PropertyData data {
		set {
			Vector3 vector = JsonConvert.DeserializeObject<Vector3>(value.mainData);
			UpdateValue(vector);
		}
	}

	public void Initialize(string propertyName, Action<Vector3> onChangeCallback)
	{
		_propertyName = propertyName;
		_data = new PropertyData(JsonConvert.SerializeObject(Vector3.zero), null);

		_externalOnChangeCallback = onChangeCallback;
	}

	/// <summary>
	/// Writes the three fields and the stored JSON without calling the widget callback.
	/// </summary>
	public void UpdateValueNoCallback(Vector3 newVector)
	{
		UpdateVector3X(newVector.x);
		UpdateVector3Y(newVector.y);
		UpdateVector3Z(newVector.z);
	}

	public void UpdateValue(Vector3 newVector)
	{
		UpdateVector3X(newVector.x);
		UpdateVector3Y(newVector.y);
		UpdateVector3Z(newVector.z);

		_externalOnChangeCallback(newVector);
	}

	public void UpdateVector3X(float newVal, bool updateText = true)
	{
		Vector3 vector = JsonConvert.DeserializeObject<Vector3>(_data.mainData);

		vector.x = newVal;
		// Rounds the value by formatting it with seven decimals and group separators and parsing
		// it back, e.g. 2.5 becomes "02.5000000" and then 2.5; both steps use the current culture.
		vector.x = float.Parse(string.Format("{0:0,0.0000000}", vector.x));
		_data.mainData = JsonConvert.SerializeObject(vector);

		_blockUpdate = true;

		vector3X.text = vector.x.ToString();
		vector3X.textComponent.text = vector.x.ToString();

		_blockUpdate = false;
	}

	public void UpdateVector3Y(float newVal, bool updateText = true)
	{
		Vector3 vector = JsonConvert.DeserializeObject<Vector3>(_data.mainData);

		vector.y = newVal;
		vector.y = float.Parse(string.Format("{0:0,0.0000000}", vector.y));
		_data.mainData = JsonConvert.SerializeObject(vector);

		_blockUpdate = true;

		vector3Y.text = vector.y.ToString();
		vector3Y.textComponent.text = vector.y.ToString();

		_blockUpdate = false;
	}

	public void UpdateVector3Z(float newVal, bool updateText = true)
	{
		Vector3 vector = JsonConvert.DeserializeObject<Vector3>(_data.mainData);

		vector.z = newVal;
		vector.z = float.Parse(string.Format("{0:0,0.0000000}", vector.z));
		_data.mainData = JsonConvert.SerializeObject(vector);

		_blockUpdate = true;

		vector3Z.text = vector.z.ToString();
		vector3Z.textComponent.text = vector.z.ToString();

		_blockUpdate = false;
	}
	
	public override void OnValueChange()
	{
		if(_blockUpdate)
		{
			return;
		}

		float v1, v2, v3;
		if(float.TryParse(vector3X.text, out v1) &&
		   float.TryParse(vector3Y.text, out v2) &&
		   float.TryParse(vector3Z.text, out v3))
		{
			// Each component is clamped to plus or minus 9999, so 12000 becomes 9999, but the
			// field text itself is not rewritten. If any field fails to parse, nothing is sent or
			// stored.
			v1 = Mathf.Clamp(v1, -MAX_REASONABLE_VALUE, MAX_REASONABLE_VALUE);
			v2 = Mathf.Clamp(v2, -MAX_REASONABLE_VALUE, MAX_REASONABLE_VALUE);
			v3 = Mathf.Clamp(v3, -MAX_REASONABLE_VALUE, MAX_REASONABLE_VALUE);

			_externalOnChangeCallback(new Vector3(v1, v2, v3));

			_data.mainData = JsonConvert.SerializeObject(new Vector3(v1, v2, v3));
		}
		else
		{
			_blockUpdate = false;
			return;
		}

		_blockUpdate = false;

	}

	public void OnFinishedEditValue()
	{
	}

	public void OnDeselect()
	{
		float parsed;
		// A field that fails to parse or equals zero is reset to the text "0".
		if(!float.TryParse(vector3X.text, out parsed) || parsed == 0)
		{
			vector3X.text = "0";
		}
		if(!float.TryParse(vector3Y.text, out parsed) || parsed == 0)
		{
			vector3Y.text = "0";
		}
		if(!float.TryParse(vector3Z.text, out parsed) || parsed == 0)
		{
			vector3Z.text = "0";
		}

		// OnFinalValueChange fires only when _tempValue holds something, and clearing it first
		// keeps a second deselect from firing it again.
		if(_tempValue != null)
		{
			_tempValue = null;

			if(OnFinalValueChange != null)
			{
				OnFinalValueChange();
			}
		}
	}
}
