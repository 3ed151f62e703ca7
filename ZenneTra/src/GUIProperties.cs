using UnityEngine;

public class GUIProperties : MonoBehaviour
{
	public RectTransform propertiesListParent;

	[Header("Prefabs")]
	public PropertiesCategoryItem propertiesCategory_Prefab;
	public WidgetProperty_Asset widgetProperty_Asset_Prefab;
	public WidgetProperty_Button widgetProperty_Button_Prefab;
	public WidgetProperty_Color widgetProperty_Color_Prefab;
	public WidgetProperty_IconList widgetProperty_IconList_Prefab;
	public WidgetProperty_Label widgetProperty_Label_Prefab;
	public WidgetProperty_ListBox widgetProperty_ListBox_Prefab;
	public WidgetProperty_NoUI widgetProperty_NoUi_Prefab;
	public WidgetProperty_Slider widgetProperty_Slider_Prefab;
	public WidgetProperty_TextField widgetProperty_TextField_Prefab;
	public WidgetProperty_TextureViewer widgetProperty_TextureViewer_Prefab;
	public WidgetProperty_Toggle widgetProperty_Toggle_Prefab;
	public WidgetProperty_Vector3 widgetProperty_Vector3_Prefab;

	/// <summary>
	/// Hides the categories shown in the panel; they stay with their widget
	/// </summary>
	public void Clear()
	{
		// Inactive categories are included, so categories hidden earlier are found again. They are
		// only deactivated, never destroyed.
		foreach(PropertiesCategoryItem category in propertiesListParent.GetComponentsInChildren<PropertiesCategoryItem>(true))
		{
			category.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Moves every category of the panel, in order, under the given list, which becomes the panel's list
	/// </summary>
	public void AssignCategories(RectTransform listParent)
	{
		// The array is collected before any reparenting and includes inactive categories, so
		// hidden ones move as well.
		foreach(PropertiesCategoryItem category in propertiesListParent.GetComponentsInChildren<PropertiesCategoryItem>(true))
		{
			// False keeps each category's local layout values instead of its world position.
			category.transform.SetParent(listParent, false);
		}

		propertiesListParent = listParent;
	}
}
