/*
 * Shows a grid of IconListItem choices with one selected at a time, and the selected item's
 * PropertyData becomes this property's value. Selection goes through UpdateValue, which highlights
 * the item whose mainData string matches, calls the external callback and then OnFinalValueChange.
 * Initialize must run before AddItem, because AddItem needs _rTransform.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ZenneTra.Serialization;

public class WidgetProperty_IconList : WidgetProperty_Base
{
	[Tooltip("Text label to display property name")]
	[SerializeField]
	private Text _nameLabel;

	[Tooltip("Grid to parent all the icon items")]
	[SerializeField]
	private GridLayoutGroup	_grid;

	[SerializeField]
	private IconListItem	_iconItemPrefab;

	private RectTransform	_rTransform;
    /// <summary>
    /// OnEndEdit callback to be called on the external script
    /// </summary>
    protected System.Action<object> _externalOnChangeCallback;
	private List<IconListItem> _iconItems = new List<IconListItem>();

	public override PropertySubItemType propertyType => PropertySubItemType.listBox;
	
	public override PropertyData data 
	{ 
		set
		{
			UpdateValue(value);
		}
	}

	public void Initialize(string propertyName, string title, System.Action<object> onChange)
	{
		_propertyName = propertyName;
		_externalOnChangeCallback = onChange;

		_nameLabel.text = title;

		_rTransform = this.GetComponent<RectTransform>();
	}

	/// <summary>
	/// The first item added is selected at once, which already fires the external callback. The
	/// height grows by 40 for every three items: 4 items give CeilToInt(4/3f) = 2 rows, so 80.
	/// </summary>
	public void AddItem(object data, Sprite icon, string tooltip = "",int toolTipLocalizationID = -1)
	{
		var item = GameObject.Instantiate(_iconItemPrefab);
		item.transform.SetParent(_grid.transform, false);

		_iconItems.Add(item);

		item.Initialize(data, icon, SelecItem, tooltip, toolTipLocalizationID);

		if (_iconItems.Count == 1) 
		{
			SelecItem(item);
		}

		_rTransform.sizeDelta = new Vector2(_rTransform.sizeDelta.x, 40*Mathf.CeilToInt(_iconItems.Count/3f));
    }

	public void SelecItem(IconListItem itemToSelect)
	{
		foreach (var item in _iconItems) 
		{
			item.DisplayAsSelected(item == itemToSelect);
			UpdateValue (itemToSelect.data);
		}
	}

	private void DisplayItemAsSelected(PropertyData data)
	{
		foreach (var item in _iconItems) 
		{
			item.DisplayAsSelected(item.data.mainData == data.mainData);
		}
	}

	/// <summary>
	/// The callback passed to Initialize is called without a null check, so it must not be null.
	/// </summary>
	public void UpdateValue(PropertyData newVal)
	{
        if (_blockUpdate)
        {
            return;
        }

		_data = newVal;

		DisplayItemAsSelected(data);

        _externalOnChangeCallback(newVal);

        if (OnFinalValueChange != null)
        {
            OnFinalValueChange();
        }
    }
}
