/*
 * A read-only title row. It stores an empty value and clears _isSerializeable, so it carries only
 * its displayed text.
 */
using Creator.Localisation;
using UnityEngine;
using UnityEngine.UI;
using ZenneTra.Serialization;

public class WidgetProperty_Label : WidgetProperty_Base
{
	[Tooltip("Text label to display property name")]
	public Text nameLabel;	

	public override PropertySubItemType propertyType => PropertySubItemType.label;
    
	public void Initialize(string propertyName, string title)
	{
		_propertyName = propertyName;
		
		_data = new PropertyData(string.Empty, null);

		_isSerializeable = false;

		nameLabel.text = title;
	}
	
}
