/*
 * Common base for property-panel items: it holds the item's name and PropertyData, packs them into
 * WidgetPropertyData for saving, and shows or hides the item from a value the widget passes.
 * Subclasses override propertyType, data and isEnabled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ZenneTra;
using ZenneTra.Serialization;

[RequireComponent(typeof(RectTransform))]
public class WidgetProperty_Base : MonoBehaviour
{
	public object dataParameter;

	public List<object> visibilityValues = new List<object>();


	private PropertySubItemType _subItemType;

	protected PropertyData _data;
	protected string _propertyName;
	protected bool _blockUpdate;
	protected bool _isEnabled;
	protected string _tempValue;
	protected bool _isSerializeable = true;


	public Action OnFinalValueChange;

	public virtual PropertySubItemType propertyType {
		get {
			return _subItemType;
		}
	}

	public string propertyName {
		get {
			return _propertyName;
		}
	}

	public bool isSerializeable {
		get {
			return _isSerializeable;
		}
	}

	public virtual PropertyData data {
		get {
			return _data;
		}
		set {
			_data = value;
		}
	}

	/// <summary>
	/// Always reports enabled and ignores writes; subclasses with real controls override both.
	/// </summary>
	public virtual bool isEnabled {
		get {
			return true;
		}
		set {
		}
	}

	public virtual void OnValueChange()
	{
	}
	
	public WidgetPropertyData Serialize()
	{
		return new WidgetPropertyData(propertyName, data, propertyType);
	}

	/// <summary>
	/// Check if this sub item is enabled, given the parameter passed by the widget
	/// </summary>
	/// <param name="param"></param>
	public void CheckVisibility(System.Object param)
	{
		// The item is active only when param equals one of visibilityValues, so an empty list
		// always hides it; param must be non-null because Equals is called on it.
		bool shouldBeVisible = false;

		foreach(System.Object value in visibilityValues)
		{
			if(param.Equals(value))
			{
				shouldBeVisible = true;
				break;
			}
		}

		gameObject.SetActive(shouldBeVisible);
	}
}
