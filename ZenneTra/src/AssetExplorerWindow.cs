/*
 * Fills a list with one button per matching library asset, remembers the last one clicked, and
 * reports it through the Setup callback when the window closes by OK, Submit or Cancel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ZenneTra.Library;

/// <summary>
/// Lists the library's assets of the asked types; OK gives back the selected one, Cancel gives back null
/// </summary>
public class AssetExplorerWindow : PopupBase
{
	public RectTransform container;
	public Button assetButtonPrefab;
	public Color colorNormal = new Color(0.157f, 0.161f, 0.176f, 1f);
	public Color colorSelected = new Color(0.257f, 0.261f, 0.276f, 1f);

	private Action<DataAsset> _onSelect;
	private DataAsset _selectedAsset;
	private Dictionary<DataAsset, Button> _buttons = new Dictionary<DataAsset, Button>();

	public void Setup(AssetType assetType, Action<DataAsset> onSelect)
	{
		Setup(new List<AssetType> { assetType }, onSelect);
	}

	public void Setup(List<AssetType> assetTypes, Action<DataAsset> onSelect)
	{
		_onSelect = onSelect;

		// Buttons follow the library dictionary's enumeration order; assets of types not asked for
		// get no button.
		foreach(DataAsset asset in OMap.Get<LibraryManager>().assets.Values)
		{
			if(!assetTypes.Contains(asset.assetType))
			{
				continue;
			}

			Button button = Instantiate(assetButtonPrefab);
			button.transform.SetParent(container, false);
			button.GetComponentInChildren<Text>().text = asset.name;
			button.onClick.AddListener(() => SelectAsset(asset));
			// Calling Setup twice on one window would throw here for assets already listed,
			// because Dictionary.Add rejects a repeated key.
			_buttons.Add(asset, button);
		}
	}

	public void SelectAsset(DataAsset asset)
	{
		_selectedAsset = asset;

		foreach(KeyValuePair<DataAsset, Button> entry in _buttons)
		{
			entry.Value.GetComponent<Image>().color = entry.Key == asset ? colorSelected : colorNormal;
		}
	}

	/// <summary>
	/// If nothing was clicked, _selectedAsset is still null and OK reports null just like Cancel.
	/// </summary>
	public void OnConfirm()
	{
		owner.Hide(this);
		_onSelect(_selectedAsset);
	}

	public void OnCancel()
	{
		owner.Hide(this);
		_onSelect(null);
	}

	public override void Submit()
	{
		OnConfirm();
	}

	public override void Hide()
	{
		// Hiding destroys the window, so each instance serves a single pick.
		Destroy(gameObject);
	}
}
