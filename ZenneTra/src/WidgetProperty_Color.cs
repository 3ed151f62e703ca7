/*
 * Edits a color through a ColorButton and keeps the value in _data.mainData as an RGBColor string
 * with alpha. Initialize connects the button to this class's handlers, which pass events on to the
 * caller's callbacks, and sets a starting value. After an OK or a cancel, the stored string is
 * read back from the button's current color.
 */
using Creator.Localisation;
using UnityEngine;
using UnityEngine.UI;
using ZenneTra.GUI;
using ZenneTra.Serialization;
using RGBColor = GalvoVo.RGBColor;

/// <summary>
/// All the properties that can be used must derive from the base class
/// </summary>
public class WidgetProperty_Color : WidgetProperty_Base
{
	[Tooltip("Text label to display property name")]
	public Text nameLabel;
	
	[Tooltip("The button that opens the color menu")]
	public ColorButton colorButton;

	/// <summary>
	/// OnEndEdit callback to be called on the external widget
	/// </summary>
	protected System.Action<RGBColor, string> _onColorChange;

	protected System.Action<RGBColor, RGBColor> _onColorCancel;
	protected System.Action<RGBColor, RGBColor> _onColorOK;

	public override PropertySubItemType propertyType => PropertySubItemType.color;

	/// <summary>
	/// Disabling turns off only the ColorButton component, and the state is kept in _isEnabled.
	/// </summary>
	public override bool isEnabled
	{
		get
		{
			return _isEnabled;
		}

		set 
		{
			colorButton.enabled = value;

            _isEnabled = value;
		}	
	}
	
	public override PropertyData data 
	{
		set
		{
			UpdateValue(value.mainData);
		}
	
	}
	
	public void Initialize(string propertyName, string displayName, System.Action<RGBColor, string> onColorChange, System.Action<RGBColor, RGBColor> onCancel, System.Action<RGBColor, RGBColor> onOK, RGBColor defaultColor)
	{
		_propertyName = propertyName;
		
		_onColorChange = onColorChange;
		_onColorCancel = onCancel;
		_onColorOK = onOK;

		colorButton.Initialize(OnChangeColor, OnColorCancel, OnColorOK);

		string colorString;
		// Without a default, the property starts at white, RGBColor(1, 1, 1).
		if (defaultColor != null) {
			colorString = defaultColor.ToStringWithAlpha ();
		} else {
			RGBColor col = new RGBColor (1, 1, 1);
			colorString = col.ToStringWithAlpha ();
		}
		UpdateValue (colorString);
		
		nameLabel.text = displayName;
	}

	/// <summary>
	/// Parses the string, stores it and shows it on the button. It then reports the color through
	/// OnColorOK with the same value as old and new, so _onColorOK also fires during Initialize and
	/// whenever data is assigned. Returns at once while _blockUpdate is set.
	/// </summary>
	public void UpdateValue(string newColor)
	{
		if (_blockUpdate)
		{
			return;
		}

		RGBColor col = new RGBColor();
		col.FromStringWithAlpha(newColor);

		_data.mainData = newColor;
			
		colorButton.ChangeColor(col, true);

        OnColorOK(col, col);
	}

	public void OnChangeColor(RGBColor newColor, string tag)
	{
		if (_onColorChange!=null)
		{
			_onColorChange(newColor, string.Empty);
		}
	}

	public void OnColorCancel(RGBColor oldColor, RGBColor newColor)
	{
		if(_onColorCancel !=null)
		{
			_onColorCancel(oldColor, newColor);
		}

		_data.mainData = colorButton.color.ToStringWithAlpha();
	}

	public void OnColorOK(RGBColor oldColor, RGBColor newColor)
	{
		if(_onColorOK !=null)
		{
			_onColorOK(oldColor, newColor);
		}			

		_data.mainData = colorButton.color.ToStringWithAlpha();
    }
	
}
