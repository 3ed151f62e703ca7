/*
 * Popup that lists label and payload pairs as ListSelectorItem rows, tracks one selected row and
 * passes its payload to a confirm or cancel callback. FillData must run before use; it rebuilds
 * the rows from the prefab under Container and may preselect one. Closing goes through the
 * PopupManager, and Hide destroys the window.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Collections.Generic;

public class ListSelectorWindow : PopupBase
{
    public Text	 	Title;

    public Action<object> ConfirmCallback;
    public Action<object> CancelCallback;

    public ListSelectorItem ListItemPrefab;
    public RectTransform    Container;

    protected List<ListSelectorItem>    ItemList = new List<ListSelectorItem>();
	protected ListSelectorItem			SelectedItem;
        
    public void Clear()
    {
        for (int i = 0; i < ItemList.Count; i++)
        {
            Destroy(ItemList[i].gameObject);
        }

        ItemList.Clear();
    }

    public virtual void FillData(string title, Action<object> confirmCallback, Action<object> cancelCallback, List<KeyValuePair<object, string>> list, object itemToSelect = null)
    {
        Clear();

        Title.text		= title;

        ConfirmCallback = confirmCallback;
        CancelCallback  = cancelCallback;

        for (int i = 0; i < list.Count; i++)
        {
            ListSelectorItem item = Instantiate(ListItemPrefab);
            item.gameObject.SetActive(true);

            item.transform.SetParent(Container, false);
            item.Initialize(this, list[i].Key, list[i].Value);

            ItemList.Add(item);
        }

        for (int i = 0; i < ItemList.Count; i++)
        {
            // Payloads are compared as object references, so a boxed value matches only the same
            // box. A freshly boxed 5 does not select a row whose payload is another boxed 5. With
            // no match, no row starts selected.
            if (itemToSelect == ItemList[i].Payload)
            {
                SelectItem(ItemList[i]);
                break;
            }
        }
    }

    public void SelectItem(ListSelectorItem item)
    {
        SelectedItem = item;
        ItemList.ForEach(i => i.DisplayAsSelected(i == SelectedItem));
    }

    public void OnConfirmCallback()
    {
        // The window is hidden and removed from the manager's open list before the callback runs.
        // Each callback runs only when a row is selected.
        owner.Hide(this);

        if (ConfirmCallback != null && SelectedItem != null)
        {
            ConfirmCallback(SelectedItem.Payload);
        }
    }

    public void OnCancelCallback()
    {
        owner.Hide(this);

        if (CancelCallback != null && SelectedItem != null)
        {
            CancelCallback(SelectedItem.Payload);
        }
    }
		
	public override void Hide() {
		Destroy( gameObject );
	}

	public override void Submit() {
		base.Submit();

		OnConfirmCallback();
	}
}
