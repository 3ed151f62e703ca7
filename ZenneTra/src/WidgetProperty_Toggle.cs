/*
 * A checkbox property: UpdateValue stores the state as text in mainData, sets the Toggle, and
 * notifies the widget callback and OnFinalValueChange, while OnValueChange forwards user clicks
 * into UpdateValue.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using ZenneTra;
using ZenneTra.Serialization;

public class WidgetProperty_Toggle : WidgetProperty_Base
{
	[Tooltip("Text label to display property name")]
	public Text nameLabel;

	[Tooltip("Input field for the vector's X value")]
	public Toggle toggle;


	protected Action<bool> _externalOnChangeCallback;

	public WidgetProperty_Toggle()
	{
	}

	public override PropertySubItemType propertyType {
		get {
			return PropertySubItemType.toggle;
		}
	}

	public override bool isEnabled {
		get {
			return _isEnabled;
		}
		set {
			toggle.enabled = value;
			_isEnabled = value;
		}
	}

	public override PropertyData data {
		set {
			// Any casing of "true" turns it on and anything else off, which reads back the "True"
			// written by bool.ToString.
			bool isOn = value.mainData.ToLower() == "true";
			UpdateValue(isOn);
		}
	}


	public void Initialize(string propertyName, string displayText, Action<bool> onChangeCallback)
	{
		_propertyName = propertyName;
		nameLabel.text = displayText;
		_data = new PropertyData("true", null);

		_externalOnChangeCallback = onChangeCallback;
	}

	public void UpdateValue(bool isOn)
	{
		// While set, OnValueChange returns at once, so a change event raised by setting
		// toggle.isOn below does not rerun this method.
		_blockUpdate = true;

		_data.mainData = isOn.ToString();
		toggle.isOn = isOn;

		if(_externalOnChangeCallback != null)
		{
			_externalOnChangeCallback(toggle.isOn);
		}

		if(OnFinalValueChange != null)
		{
			OnFinalValueChange();
		}

		_blockUpdate = false;
	}
	
	public override void OnValueChange()
	{
		if(_blockUpdate)
		{
			return;
		}

		UpdateValue(toggle.isOn);
	}
}
