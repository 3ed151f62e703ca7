/*
 * Edits a string through an InputField. The value lives in _data.mainData, and typing goes through
 * OnValueChange to the external callback along with dataParameter. _tempValue records that a value
 * was written since the last deselect, and OnDeselect turns that into one OnFinalValueChange call.
 */
using UnityEngine;
using UnityEngine.UI;
using ZenneTra.Serialization;
using System;

/// <summary>
/// All the properties that can be used must derive from the base class
/// </summary>
public class WidgetProperty_TextField : WidgetProperty_Base
{	
	[Tooltip("Text label to display property name")]
	public Text			nameLabel;

	[Tooltip("Input field that is linked to the data value")]
	public InputField	textField;
	
	/// <summary>
	/// OnEndEdit callback to be called on the external widget
	/// </summary>
	protected System.Action<string, System.Object> _externalOnChangeCallback;

    public override PropertySubItemType propertyType => PropertySubItemType.textField;

    public override bool isEnabled
	{
		get
		{
			return textField.enabled;
		}

		set 
		{
			if(textField !=null)
			{
				textField.enabled = value;
			}
		}	
    }

    public override PropertyData data 
	{
		set
		{
			UpdateValue(value.mainData);
		}		
	}
		
	public void Initialize(string propertyName, string displayName, System.Action<string, object> onChangeCallback, TouchScreenKeyboardType keyboard = TouchScreenKeyboardType.Default)
	{
		_propertyName = propertyName;

        _data = new PropertyData(string.Empty, null);

        textField.keyboardType = keyboard;

		nameLabel.text = displayName;
		
		_externalOnChangeCallback = onChangeCallback;
	}

	/// <summary>
	/// _blockUpdate is held while the field text is set, so an OnValueChange raised by that
	/// assignment returns early. _tempValue keeps the first value written since the last deselect.
	/// </summary>
	public void UpdateValue(string newVal)
	{
		_data.mainData = newVal;

		_blockUpdate = true;

		textField.text = _data.mainData;
        textField.textComponent.text = _data.mainData;

        _blockUpdate = false;

        if (_tempValue == null)
        {
            _tempValue = _data.mainData;
        }

    }

	/// <summary>
	/// Works like the string overload, storing the number through float.ToString().
	/// </summary>
	public void UpdateValue(float newVal)
	{
		_data.mainData = newVal.ToString();

		_blockUpdate = true;

		textField.text = _data.mainData;
        textField.textComponent.text = _data.mainData;

        _blockUpdate = false;

        if (_tempValue == null)
        {
            _tempValue = _data.mainData;
        }
	}

	public override void OnValueChange()
	{
		if (_blockUpdate)
		{
			return;
		}

		UpdateValue(textField.text);

		if (_externalOnChangeCallback != null)
		{
			_externalOnChangeCallback(textField.text, this.dataParameter);
		}
    }

    /// <summary>
    /// Calls OnFinalValueChange only if a value was written since the last deselect, then clears
    /// the marker so the next deselect needs a new edit.
    /// </summary>
    public void OnDeselect()
    {
        if (_tempValue != null)
        {
            _tempValue = null;

            if (OnFinalValueChange != null)
            {
                OnFinalValueChange();
            }
        }
    }

}
