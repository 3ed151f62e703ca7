/*
 * Keeps a serialized value under a property name with no editor. UpdateValue replaces the string
 * without firing any callback.
 */
using UnityEngine;
using ZenneTra.Serialization;

public class WidgetProperty_NoUI : WidgetProperty_Base
{
	public override PropertySubItemType propertyType => PropertySubItemType.noUi;

    public void Initialize(string propertyName, object propertyData)
    {
        _propertyName = propertyName;
        _data.mainData = ZenneTraSerializer.Serialize(propertyData);
    }
	
	public void UpdateValue(string mainData)
	{
		_data.mainData = mainData;
	}

}
