/*
 * A property whose value is picked from a popup list. AddListBoxItem stores each choice as a
 * PropertyData with a title and a localisation ID, OnListBoxClick opens PopupManager's selector,
 * and the confirmed choice goes through UpdateValue. UpdateValue stores the value, relabels the
 * button from the matching item, then calls the external callback and OnFinalValueChange.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Creator.Localisation;
using ZenneTra.Serialization;

public class WidgetProperty_ListBox : WidgetProperty_Base
{
	private class ItemData
	{
		public object		data;
		
		public string		title;
		public int			localizationID;
	}

	[Tooltip("Text label to display property name")]
	public Text		nameLabel;
	
	[Tooltip("The button that opens the list window")]
	public 	Button 	listButton;
	
	private List<ItemData>	_listBoxDataList;
	
	/// <summary>
	/// OnEndEdit callback to be called on the external script
	/// </summary>
	protected System.Action<object> _externalOnChangeCallback;
	protected System.Action<WidgetProperty_ListBox>	_onOpen;

    private bool _legacySerialization;

    public override PropertySubItemType propertyType => PropertySubItemType.listBox;

    public override PropertyData data 
	{
		set
		{
			UpdateValue(value);
		}
	}

	public override bool isEnabled
	{
		get
		{
			return listButton.enabled;
		}

		set 
		{
			if(listButton !=null)
			{
				listButton.enabled = value;
			}
		}	
	}

    public void Initialize(string propertyName, string listBoxTitle, System.Action<object> onChange, bool legacySerialization, System.Action<WidgetProperty_ListBox> onOpen)
	{
		_propertyName = propertyName;
		_listBoxDataList = new List<ItemData>();
		_externalOnChangeCallback = onChange;
		_onOpen = onOpen;

		nameLabel.text = listBoxTitle;

        _legacySerialization = legacySerialization;

		listButton.transform.FindChild("Text").GetComponent<Text>().text = "Select";


    }

	public void UpdateValue(PropertyData newVal)
	{
        if (_blockUpdate)
        {
            return;
        }

        _data = newVal;

		_ChangeListBoxText();

		_externalOnChangeCallback(newVal);

        if (OnFinalValueChange != null)
        {
            OnFinalValueChange();
        }
    }

	/// <summary>
	/// Matches items by their mainData string. On a match the button's LocalisedText takes that
	/// item's ID; with no match the button text stays as it is.
	/// </summary>
	private void _ChangeListBoxText()
	{
		for (int i=0; i< _listBoxDataList.Count; i++)
		{
			if (((PropertyData)_listBoxDataList[i].data).mainData == _data.mainData)
			{
				listButton.transform.FindChild("Text").GetComponent<LocalisedText>().recordIndex = _listBoxDataList[i].localizationID;
				break;
			}
		}
	}

	/// <summary>
	/// With triggerCallback, the value goes through the data setter and so fires every callback.
	/// Without it, only the value and the button text change. An index outside the list throws.
	/// </summary>
	public void SelectListBoxIndex(int index, bool triggerCallback = true)
	{
		if (triggerCallback) 
		{
			data = (PropertyData)_listBoxDataList [index].data;
		} 
		else 
		{
			_data = (PropertyData)_listBoxDataList [index].data;
			_ChangeListBoxText ();
		}
	}

	/// <summary>
	/// _onOpen runs before the list is built, so any items it adds or clears are what the popup
	/// shows. Each title is looked up in LocalisationDatabase by its ID, and the stored title is
	/// passed along with it.
	/// </summary>
	public void OnListBoxClick(){
		
		if (_onOpen != null) 
		{
			_onOpen (this);
		}

		List<KeyValuePair<object, string>> list = new List<KeyValuePair<object, string>>();
		LocalisationDatabase database = OMap.Get<LocalisationDatabase>();
		foreach (var item in _listBoxDataList) 
		{
			list.Add (new KeyValuePair<object, string>(item.data, database.Get(item.localizationID, item.title)));
		}

		PopupManager.instance.ShowListSelector("Select target", OnListBoxConfirmed, null, list, this.data);
    }
	
	public void OnListBoxConfirmed(System.Object selectedData)
	{
		UpdateValue((PropertyData)selectedData);
	}

	/// <summary>
	/// A non-legacy list stores ZenneTraSerializer output, while a legacy list stores
	/// mainData.ToString(). Values later compared against these strings must be made the same way.
	/// The method always returns true.
	/// </summary>
	public bool AddListBoxItem(string title, int localizationID, object mainData, object secondaryData=null)
	{
		ItemData data 	= new ItemData();
        data.data       = new PropertyData(!_legacySerialization ? ZenneTraSerializer.Serialize(mainData) : mainData.ToString(), secondaryData);
		data.title 		= title;
		data.localizationID = localizationID;
		
		_listBoxDataList.Add(data);
		
		return true;
	}

	public void EmptyListBox()
	{
		_listBoxDataList.Clear();
	}
	
	
}
