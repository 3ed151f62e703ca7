/*
 * Edits a float through a Slider and an optional InputField kept in step, storing the value as a
 * string in _data.mainData. _blockUpdate stops UpdateValue while this class is moving the slider
 * itself. Only UpdateValue calls OnFinalValueChange; the two change handlers call just the
 * external callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using ZenneTra.Serialization;

/// <summary>
/// All the properties that can be used must derive from the base class
/// </summary>
public class WidgetProperty_Slider : WidgetProperty_Base
{
	[Tooltip("Text label to display property name")]
	public Text			nameLabel;
	
	[Tooltip("Used for seeing and writing a value in the slider")]
	public InputField	inputField;

	public Slider		slider;
	/// <summary>
	/// OnEndEdit callback to be called on the external widget
	/// </summary>
	protected System.Action<float>	_externalOnChangeCallback;

    public override PropertySubItemType propertyType => PropertySubItemType.slider;

    public override bool isEnabled
	{
		get
		{
			return slider.enabled;
		}

		set 
		{
			slider.enabled = value;
			inputField.enabled = value;
		}	
	}
	
	/// <summary>
	/// float.Parse throws on text that is not a number.
	/// </summary>
	public override PropertyData data 
	{
		set
		{
			UpdateValue(float.Parse(value.mainData));
		}	
    }
	
	/// <summary>
	/// Initialize the specified propertie.
	/// </summary>
	/// <param name="propertyName">Property name.</param>
	/// <param name="displayName">Display name.</param>
	/// <param name="min">Minimum.</param>
	/// <param name="max">Max.</param>
	/// <param name="defaultVal">Default value.</param>
	/// <param name="onChangeCallback">Function on change.</param>
	public void Initialize(string propertyName, string displayName, float min, float max, float defaultVal, System.Action<float> onChangeCallback)
	{
		// Raised so that setting slider.value below cannot run UpdateValue.
		_blockUpdate = true;

		_propertyName = propertyName;
		_externalOnChangeCallback = onChangeCallback;
		
		slider.minValue = min;
		slider.maxValue = max;

        _data = new PropertyData(defaultVal.ToString(), null);

		slider.value = defaultVal;
		
		nameLabel.text = displayName;

        _blockUpdate = false;
    }

	public void UpdateValue(float newVal)
	{
		if (_blockUpdate)
		{
			return;
		}

		_data.mainData = newVal.ToString();

		if (inputField != null)
		{
			inputField.text = _data.mainData;
		}

		slider.value = newVal;

		if (_externalOnChangeCallback != null)
		{
			_externalOnChangeCallback(newVal);
		}
		
		if (OnFinalValueChange != null)
		{
			OnFinalValueChange();
		}

    }

	public void OnValueChangeTextField()
	{
		float newValue = 0;

		// Empty text counts as 0, because && is evaluated before ||. Text ending in '.' is
		// skipped, so "2." can still be typed on toward "2.5", and text that does not parse is
		// ignored.
		if (inputField.text.Length == 0 || inputField.text[inputField.text.Length - 1] != '.' && float.TryParse(inputField.text, out newValue))
		{
			_blockUpdate = true;

			slider.value = newValue;

			if (_externalOnChangeCallback != null)
			{
				_externalOnChangeCallback(newValue);
			}

			_blockUpdate = false;
		}
	}

	/// <summary>
	/// Copies the slider's value into the input field and moves the caret to the end. It then
	/// stores the value and passes it to the external callback, parsed back from the stored string.
	/// </summary>
	public override void OnValueChange()
	{
		_blockUpdate = true;

		if (inputField != null)
		{
			inputField.text = slider.value.ToString();
			
			inputField.MoveTextEnd(false);
		}
		
		_data.mainData = slider.value.ToString();

		if (_externalOnChangeCallback != null)
		{
			_externalOnChangeCallback(float.Parse(_data.mainData));
		}

		_blockUpdate = false;
	}
	
}
