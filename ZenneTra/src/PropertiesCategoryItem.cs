/*
 * Holds one collapsible category of property editors for ownerWidget. Each Add method instantiates
 * a prefab from StageManager's propertiesGuiManager, places it under _propertiesParent,
 * initializes it and keeps it in itemsList. Every property created this way sends its final value
 * changes to the owner's AddWidgetToHistory. Serialize collects the items into a
 * WidgetPropertyCategoryData named by categorySerializationName, and GetProperty and RemoveSubItem
 * find items by propertyName. ownerWidget must be set before any Add call, because each call casts
 * it to WidgetBase.
 */
using System.Collections.Generic;
using Creator.Localisation;
using UnityEngine;
using UnityEngine.UI;
using GalvoVo;

public class PropertiesCategoryItem : MonoBehaviour
{
    public WidgetBase ownerWidget;

	public List<WidgetProperty_Base> itemsList;

	public string displayName {get{return propertyNameLabel.text;}}

	[SerializeField]
	private RectTransform _propertiesParent;

	public Text	propertyNameLabel;

	public Image 	openImage;
	public Image	closedImage;

	/// <summary>
	/// The name written into the serialized category data. It is separate from the label text shown
	/// on screen.
	/// </summary>
	public string categorySerializationName;
	
	/// <summary>
	/// Is the items list minimized
	/// </summary>
	private bool	isMinimized = true;
	   	
	/// <summary>
	/// Awake replaces the list, so any item added before Awake would not be kept. Add calls have to
	/// come after it.
	/// </summary>
	void Awake(){
		
		itemsList = new List<WidgetProperty_Base>();
	}


	/// <summary>
	/// Items are written in itemsList order, and any item whose isSerializeable is false is
	/// skipped. An empty category still returns a data object, holding an empty list.
	/// </summary>
	public ZenneTra.Serialization.WidgetPropertyCategoryData Serialize()
    {
        var properties = new List<ZenneTra.Serialization.WidgetPropertyData>();

        for (int i = 0; i < itemsList.Count; i++)
        {
            if(!itemsList[i].isSerializeable)
            {
                continue;
            }
            properties.Add(itemsList[i].Serialize());
        }

        return new ZenneTra.Serialization.WidgetPropertyCategoryData(categorySerializationName, properties);
    }

    /// <summary>
    /// Shared setup for every Add method. It clones the prefab, attaches it to _propertiesParent at
    /// anchored position zero, hands it the owner as dataParameter, hooks OnFinalValueChange to the
    /// owner's history and records it in itemsList. The caller then casts the result to the
    /// prefab's concrete type.
    /// </summary>
    private WidgetProperty_Base _CreateProperty(object ownerWidget, WidgetProperty_Base propertyPrefab)
    {
        var prop = GameObject.Instantiate(propertyPrefab);

        prop.transform.SetParent(_propertiesParent);
        prop.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;

        prop.dataParameter = ownerWidget;

        // The cast needs the owner to be a WidgetBase.
        prop.OnFinalValueChange = ((WidgetBase)ownerWidget).AddWidgetToHistory;

        Utilities.FixUIChildFromPrefabBug(prop);

        itemsList.Add(prop);

        return prop;
    }

    /// <summary>
    /// Removes only the first item with this name and destroys its GameObject at once. The loop
    /// stops right after RemoveAt, so the shifted indexes never matter. A name that matches nothing
    /// changes nothing.
    /// </summary>
    public void RemoveSubItem(string propertyName)
	{

		for (int i=0; i<itemsList.Count;i++)
		{
			if(itemsList[i].propertyName == propertyName)
			{
                GameObject.DestroyImmediate(itemsList[i].gameObject);
				itemsList.RemoveAt(i);
				break;
			}
		}
	}

    /// <summary>
    /// Searches the list in order and returns the first match, or null if there is none.
    /// </summary>
    public WidgetProperty_Base GetProperty(string name)
    {
        for (int i = 0; i < itemsList.Count; i++)
        {
            if (itemsList[i].propertyName == name)
            {
                return itemsList[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Writes localisationId into the LocalisedText found among the new item's children; most Add
    /// methods below do the same. Here the default is -1.
    /// </summary>
    public WidgetProperty_Label AddLabelProperty(string propertyName, string title, int localisationId = -1)
    {
        var label = (WidgetProperty_Label)_CreateProperty(ownerWidget, StageManager.instance.propertiesGuiManager.widgetProperty_Label_Prefab);

        label.Initialize(propertyName, title);

        label.GetComponentInChildren<LocalisedText>().recordIndex = localisationId;

        return label;
    }

    /// <summary>
    /// An asset property takes no display name or localisation ID, and its last Initialize argument
    /// is passed as null.
    /// </summary>
    public WidgetProperty_Asset AddSubItemAsAsset(string propertyName, AssetType assetType, System.Action<DataAsset> onChangeCallback = null)
	{
        var prop = (WidgetProperty_Asset)_CreateProperty(ownerWidget, StageManager.instance.propertiesGuiManager.widgetProperty_Asset_Prefab);

		prop.Initialize(propertyName, assetType, onChangeCallback, null);

		return prop;
	}

	public WidgetProperty_Toggle AddSubItemAsToggle(string propertyName, string displayText, int localisationId, System.Action<bool> onChangeCallback = null)
	{
		var prop = (WidgetProperty_Toggle)_CreateProperty(ownerWidget, StageManager.instance.propertiesGuiManager.widgetProperty_Toggle_Prefab);

		prop.Initialize(propertyName, displayText, onChangeCallback);

		prop.GetComponentInChildren<LocalisedText>().recordIndex = localisationId;

		return prop;
	}

    public WidgetProperty_Vector3 AddSubItemAsVector3D(string propertyName, System.Action<Vector3> onChangeCallback)
    {
        var prop = (WidgetProperty_Vector3)_CreateProperty(ownerWidget, StageManager.instance.propertiesGuiManager.widgetProperty_Vector3_Prefab);

        prop.Initialize(propertyName, onChangeCallback);

        return prop;
    }

    /// <summary>
    /// characterValidation is set on the inner InputField after Initialize and defaults to None.
    /// </summary>
    public WidgetProperty_TextField AddSubItemAsTextField(string propertyName, string displayName, int localisationId, System.Action<string, object> onChangeCallback, InputField.CharacterValidation characterValidation = InputField.CharacterValidation.None)
	{
        var prop = (WidgetProperty_TextField)_CreateProperty(ownerWidget, StageManager.instance.propertiesGuiManager.widgetProperty_TextField_Prefab);

        prop.Initialize(propertyName, displayName, onChangeCallback);

		prop.GetComponentInChildren<LocalisedText>().recordIndex = localisationId;

        prop.textField.characterValidation = characterValidation;

		return prop;
	}

	/// <summary>
	/// defaultColor may be null, in which case WidgetProperty_Color starts the value at white.
	/// </summary>
	public WidgetProperty_Color AddSubItemAsColor(string propertyName, string displayName, int localisationId, System.Action<RGBColor, string> onColorChange, System.Action<RGBColor, RGBColor> onCancel, System.Action<RGBColor, RGBColor> onOK, RGBColor defaultColor = null)
	{
        var prop = (WidgetProperty_Color)_CreateProperty(ownerWidget, StageManager.instance.propertiesGuiManager.widgetProperty_Color_Prefab);

        prop.Initialize(propertyName, displayName, onColorChange, onCancel, onOK, defaultColor);

		prop.GetComponentInChildren<LocalisedText>().recordIndex = localisationId;
		
		return prop;
	}

	public WidgetProperty_IconList AddSubItemAsIconList(string propertyName, string title, int localisationId, System.Action<object> onChangeCallback)
	{
		var prop = (WidgetProperty_IconList)_CreateProperty(ownerWidget, StageManager.instance.propertiesGuiManager.widgetProperty_IconList_Prefab);

		prop.Initialize(propertyName, title, onChangeCallback);

		prop.GetComponentInChildren<LocalisedText>().recordIndex = localisationId;

		return prop;
    }

    /// <summary>
    /// legacySerialization decides how AddListBoxItem later stores each item's value. onOpen runs
    /// each time the list is opened.
    /// </summary>
    public WidgetProperty_ListBox AddSubItemAsListBox(string propertyName, string title, int localisationId, System.Action<object> onChangeCallback, bool legacySerialization, System.Action<WidgetProperty_ListBox> onOpen = null)
	{
        var prop = (WidgetProperty_ListBox)_CreateProperty(ownerWidget, StageManager.instance.propertiesGuiManager.widgetProperty_ListBox_Prefab);

		prop.Initialize(propertyName, title, onChangeCallback, legacySerialization, onOpen);

		prop.GetComponentInChildren<LocalisedText>().recordIndex = localisationId;
		
		return prop;
	}

	public WidgetProperty_Slider AddSubItemAsSlider(string propertyName, string displayName, int localisationId, float min, float max, float defaultValue, System.Action<float> onChangeCallback)
	{
		var prop = (WidgetProperty_Slider)_CreateProperty(ownerWidget, StageManager.instance.propertiesGuiManager.widgetProperty_Slider_Prefab);

		prop.Initialize(propertyName, displayName, min, max, defaultValue, onChangeCallback);

		prop.GetComponentInChildren<LocalisedText>().recordIndex = localisationId;

		return prop;
	}

	/// <summary>
	/// The last argument tells the button whether onValueChange was given, so a button without it
	/// gets false.
	/// </summary>
	public WidgetProperty_Button AddSubItemAsButton(string propertyName, string displayName, int localisationId, System.Action<System.Object> onPressCallback, System.Action<string> onValueChange = null)
	{
        var prop = (WidgetProperty_Button)_CreateProperty(ownerWidget, StageManager.instance.propertiesGuiManager.widgetProperty_Button_Prefab);

        prop.Initialize(propertyName, displayName, onPressCallback, onValueChange, onValueChange != null);

		prop.GetComponentInChildren<LocalisedText>().recordIndex = localisationId;

		return prop;
	}

	/// <summary>
	/// Without a camera the viewer shows tex. With a camera it uses that camera's render texture,
	/// and tex is not passed on.
	/// </summary>
	public WidgetProperty_TextureViewer AddTextureViewerProperty(string propertyName, Texture tex, Camera cam = null)
	{
		var prop = (WidgetProperty_TextureViewer)_CreateProperty(ownerWidget, StageManager.instance.propertiesGuiManager.widgetProperty_TextureViewer_Prefab);

		if(cam == null)
		{
			prop.Initialize(propertyName, tex);
		}else{
			prop.InitializeWithCameraRenderTexture(propertyName, cam);
		}

		return prop;
	}

    /// <summary>
    /// Stores a value that has no visible editor. It still goes through _CreateProperty, so it
    /// joins itemsList and GetProperty can find it.
    /// </summary>
    public WidgetProperty_NoUI AddPropertyWithNoUI(string propertyName, object propertyData)
    {
        var prop = (WidgetProperty_NoUI)_CreateProperty(ownerWidget, StageManager.instance.propertiesGuiManager.widgetProperty_NoUi_Prefab);

        prop.Initialize(propertyName, propertyData);

        return prop;
    }

    /// <summary>
    /// Closes all the combo boxes from this category except the given one
    /// </summary>
    /// <param name="exceptThisOne"></param>
    public void CloseAllComboBoxes(ListBoxGUI exceptThisOne)
	{

		// Scans every category under this object's parent, this one included, and each of their
		// direct children for a child named "List box parent". Only menus that are active are
		// touched: their "List box" ListBoxGUI is closed unless it is exceptThisOne. Passing null
		// closes all of them.
		for (int Ch = 0; Ch < base.transform.parent.childCount; Ch++) 
		{					
			Transform otherCategory = base.transform.parent.GetChild(Ch);	
			for (int S=0;S < otherCategory.childCount; S++)
			{
				Transform subItem = otherCategory.GetChild(S);	
				
				Transform possibleMenu = subItem.FindChild("List box parent");
				if(possibleMenu!=null)
				{
					if(possibleMenu.gameObject.activeInHierarchy)
					{
						Transform listBox = possibleMenu.FindChild("List box");
						ListBoxGUI box = listBox.GetComponent<ListBoxGUI>();	
						
						if(exceptThisOne != box)
						{							
							box.CloseList();
						}
					}
				}
			}	
		}
	}

	/// <summary>
	/// Flips the state. Because isMinimized starts as true, the first call opens the category.
	/// </summary>
	public void ToggleMinimize()
	{
		ToggleMinimize(!isMinimized);
	}

    /// <summary>
    /// Shows or hides the property list and swaps the open and closed icons, so only one of the two
    /// icons is active.
    /// </summary>
    public void ToggleMinimize(bool minimize)
    {
        isMinimized = minimize;

        _propertiesParent.gameObject.SetActive(!isMinimized);

        openImage.gameObject.SetActive(!isMinimized);
        closedImage.gameObject.SetActive(isMinimized);

    }
}
