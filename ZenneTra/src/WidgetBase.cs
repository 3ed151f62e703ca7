/*
 * Holds the shared behaviour of a scene widget: it gives the widget an id and a free name, builds
 * its property categories in the stage's properties panel, and shows, moves and measures it
 * through its anchor object. Initialize names the widget, lets the overridable RegisterProperties
 * add categories through _AddPropertyCategory, and hides them until PropertiesToGUI re-parents and
 * shows them. Serialize writes the categories into WidgetData, and Load writes saved values back
 * into properties found by category and property name, so the categories must exist before Load
 * runs. SaveState keeps a snapshot, AddWidgetToHistory records the widget unless it is dead or
 * loading, and OnDestroy destroys the category objects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Creator.Localisation;
using ZenneTra.Serialization;

public class WidgetBase : MonoBehaviour, ISceneSelectable
{
	[Flags]
	public enum PropertiesFlags
	{
		/// <summary>
		/// Each flag is its own power of two so flags combine, e.g. noAnchor | noScale is 5.
		/// </summary>
		noAnchor = 1,
		noRotation = 2,
		noScale = 4
	}

	public Guid guid;
	public string widgetName;
	public bool isAlive;
	public bool isInteractable = true;
	public bool IsLogicIgnore;

	public TransformObject transformObject;

	public event Action<Vector3> onOffsetChange;

	[SerializeField]
	private GameObject _anchor;

	protected bool _canBeCopied = true;

	private List<PropertiesCategoryItem> _categories = new List<PropertiesCategoryItem>();
	private HashSet<string> _hiddenCategories = new HashSet<string>();
	/// <summary>
	/// The widget's own visibility, set by its "visible" toggle; ToggleVisibility shows the anchor
	/// only while this is also true.
	/// </summary>
	private bool _isVisibleLocaly = true;
	/// <summary>
	/// True only inside Load, so AddWidgetToHistory records nothing while saved values are written
	/// in.
	/// </summary>
	private bool _isLoading;
	private WidgetState _savedState;

	public GameObject anchor {
		get { return _anchor; }
		set { _anchor = value; }
	}

	public bool canBeCopied { get { return _canBeCopied; } }

	public bool isVisibleLocaly {
		get { return _isVisibleLocaly; }
		// Setting true shows the anchor at once, and setting false hides it.
		set {
			_isVisibleLocaly = value;
			ToggleVisibility(value);
		}
	}

	public WidgetState savedState { get { return _savedState; } }

	protected DataManager dataManager { get { return DataManager.instance; } }

	public virtual string widgetDefaultName { get { return "Object"; } }
	public virtual bool canBeDeleted { get { return true; } }
	public virtual bool isDisplayableObject { get { return true; } }
	/// <summary>
	/// Zero means no flag is set.
	/// </summary>
	public virtual PropertiesFlags propertiesFlags { get { return 0; } }
	public virtual SupportedProjectTypes supportedProjetTypes { get { return SupportedProjectTypes.All; } }

	public virtual void Initialize()
	{
		guid = Guid.NewGuid();

		widgetName = widgetDefaultName;
		// Counts up from 2 until a name is free: if "Object" and "Object 2" are taken, the widget
		// becomes "Object 3".
		for(int i = 2; StageManager.instance.IsWidgetNameTaken(widgetName); i++)
		{
			widgetName = widgetDefaultName + " " + i;
		}

		// Categories must be registered before the loop below so that the ones just added are
		// hidden.
		RegisterProperties();

		// The panel shows a widget's categories only while it is selected.
		foreach(PropertiesCategoryItem category in _categories)
		{
			category.gameObject.SetActive(false);
		}

		// AddWidgetToHistory ignores the widget until this is set.
		isAlive = true;
	}

	public virtual void RegisterProperties()
	{
		if(isDisplayableObject)
		{
			PropertiesCategoryItem objectCategory = _AddPropertyCategory("object", "Object", -1);
			// The toggle's handler drives isVisibleLocaly, and UpdateValue(true) starts it
			// checked.
			objectCategory.AddSubItemAsToggle("visible", "Visible", -1, (visible) => isVisibleLocaly = visible).UpdateValue(true);
		}
	}

	public virtual bool is3D()
	{
		return true;
	}

	public virtual void DisplayAsSelected()
	{
	}

	public virtual void DisplayUnselected()
	{
	}

	public virtual void OnDoubleClick()
	{
	}

	public virtual void UpdateImageAssets()
	{
	}

	public virtual void UpdateSoundAssets()
	{
	}

	public virtual void UpdateVideoAssets()
	{
	}

	public virtual void UpdateModelAssets()
	{
	}

	public virtual void destroyVisualColliders()
	{
	}

	/// <summary>
	/// Shows the widget as the stage's 2D/3D view asks, unless the widget itself is hidden
	/// </summary>
	public void ToggleVisibility(bool visible)
	{
		_ToggleVisibility(visible && _isVisibleLocaly);
	}

	protected virtual void _ToggleVisibility(bool visible)
	{
		// The anchor must be assigned before visibility, offset or height is used.
		anchor.SetActive(visible);
	}

	protected void _ChangeOffset(Vector3 offset)
	{
		anchor.transform.localPosition = offset;

		// Subscribers get the new offset only after the anchor has moved.
		if(onOffsetChange != null)
			onOffsetChange(offset);
	}

	public float GetHeight()
	{
		Renderer[] renderers = anchor.GetComponentsInChildren<Renderer>();
		if(renderers.Length == 0)
			return 0;

		// Starting from the first renderer's bounds, not an empty Bounds, keeps the world origin
		// out of the union; renderers spanning y 0..1 and 0.5..3 give a height of 3.
		Bounds bounds = renderers[0].bounds;
		foreach(Renderer r in renderers)
			bounds.Encapsulate(r.bounds);

		return bounds.size.y;
	}

	#region Properties
	protected PropertiesCategoryItem _AddPropertyCategory(string categoryName, string displayName, int localisationId)
	{
		GUIProperties gui = StageManager.instance.propertiesGuiManager;
		PropertiesCategoryItem category = Instantiate(gui.propertiesCategory_Prefab);

		// Passing false keeps the prefab's local layout instead of its world position.
		category.transform.SetParent(gui.propertiesListParent, false);
		category.ownerWidget = this;
		category.categorySerializationName = categoryName;
		category.propertyNameLabel.text = displayName;
		category.propertyNameLabel.GetComponent<LocalisedText>().recordIndex = localisationId;
		category.ToggleMinimize(false);

		// Registration order is the order the panel shows and the order Serialize writes.
		_categories.Add(category);

		return category;
	}

	protected PropertiesCategoryItem _GetPropertyCategory(string categoryName)
	{
		// Gives the first category with that name, or null when there is none.
		return _categories.Find(category => category.categorySerializationName == categoryName);
	}

	public WidgetProperty_Base GetPropertyInCategory(string categoryName, string propertyName)
	{
		// Several categories can share a name, so each one is searched and the first property
		// found is returned.
		foreach(PropertiesCategoryItem category in _categories)
		{
			if(category.categorySerializationName != categoryName)
				continue;

			WidgetProperty_Base property = category.GetProperty(propertyName);
			if(property != null)
				return property;
		}

		return null;
	}

	public void HideCategory(string categoryName)
	{
		// The category must exist; the name is remembered so PropertiesToGUI keeps it hidden.
		_GetPropertyCategory(categoryName).gameObject.SetActive(false);
		_hiddenCategories.Add(categoryName);
	}

	protected void _CleanPropertyIfAssetIsNull(WidgetProperty_Asset assetProperty)
	{
		if(!string.IsNullOrEmpty(assetProperty.data.mainData))
			assetProperty.CheckIfAssetExists();
	}

	public void PropertiesToGUI()
	{
		RectTransform list = StageManager.instance.propertiesGuiManager.propertiesListParent;

		foreach(PropertiesCategoryItem category in _categories)
		{
			// Moving each category to the end in list order keeps the panel in registration order,
			// after anything already in the list.
			category.transform.SetParent(list, false);
			category.transform.SetAsLastSibling();
			category.gameObject.SetActive(!_hiddenCategories.Contains(category.categorySerializationName));
		}
	}

	public List<string> GetAssetsUsedByThisWidget()
	{
		List<string> assets = new List<string>();

		foreach(PropertiesCategoryItem category in _categories)
		{
			foreach(WidgetProperty_Base property in category.itemsList)
			{
				// Only asset properties with a set id count, and an asset used twice is listed
				// twice.
				if(property is WidgetProperty_Asset && !string.IsNullOrEmpty(property.data.mainData))
					assets.Add(property.data.mainData);
			}
		}

		return assets;
	}
	#endregion

	#region Serialization
	public WidgetData Serialize()
	{
		WidgetData data = new WidgetData();
		data.guid = guid;
		data.widgetName = widgetName;
		data.widgetType = GetType().ToString();
		data.isInteractable = isInteractable;

		// Categories registered under one name (the camera's post-process groups) are saved as one.
		foreach(PropertiesCategoryItem category in _categories)
		{
			WidgetPropertyCategoryData categoryData = category.Serialize();
			// Two categories named alike with 2 and 3 properties end up as one entry holding 5.
			int index = data.properties.FindIndex(c => c.categoryName == categoryData.categoryName);

			if(index < 0)
				data.properties.Add(categoryData);
			else
				data.properties[index].properties.AddRange(categoryData.properties);
		}

		return data;
	}

	public void Load(WidgetData data)
	{
		// Property writes below can set off change handlers; this flag keeps them out of the
		// history.
		_isLoading = true;

		guid = data.guid;
		widgetName = data.widgetName;
		isInteractable = data.isInteractable;

		foreach(WidgetPropertyCategoryData categoryData in data.properties)
		{
			foreach(WidgetPropertyData propertyData in categoryData.properties)
			{
				WidgetProperty_Base property = GetPropertyInCategory(categoryData.categoryName, propertyData.propertyName);
				// Saved properties that no longer exist on the widget are skipped.
				if(property == null)
					continue;

				property.data = propertyData.data;

				// A text field's value reaches the widget only through its change handler.
				if(property is WidgetProperty_TextField)
					property.OnValueChange();
			}
		}

		_isLoading = false;
	}

	public void SaveState()
	{
		// The snapshot holds the serialized data, whether the widget is the selected one, and
		// whether it is alive.
		_savedState = new WidgetState(Serialize(), StageManager.instance.selectedWidget == this, isAlive);
	}

	public void AddWidgetToHistory()
	{
		// Dead widgets, a widget being loaded, and a scene being loaded add no history entry.
		if(!isAlive || _isLoading || StageManager.instance.isLoadingScene)
			return;

		WidgetHistory history = new WidgetHistory();
		history.AddWidget(this);
		HistoryManager.instance.SaveWidgetHistory(history, false);
	}
	#endregion

	public void OnDestroy()
	{
		foreach(PropertiesCategoryItem category in _categories)
		{
			// Unity's null check also catches category objects that were already destroyed.
			if(category != null)
				Destroy(category.gameObject);
		}

		_categories.Clear();
	}
}
