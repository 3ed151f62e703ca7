/*
 * Scene list selector with an added delete button, which deletes the selected scene after
 * confirmation and is unavailable when only one scene remains.
 */
using Creator.Localisation;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ZenneTra.Serialization;

public class SceneSelectWindow : ListSelectorWindow
{
    public Button DeleteButton;

    public override void FillData(string title, Action<object> confirmCallback, Action<object> cancelCallback, List<KeyValuePair<object, string>> list, object itemToSelect = null)
    {
        base.FillData(title, confirmCallback, cancelCallback, list, itemToSelect);
        // Deleting is disabled when the list holds one item or fewer.
        DeleteButton.interactable = (ItemList.Count > 1);
    }

    public void DeleteItem()
    {
        if (ItemList.Count == 1)
        {
            return;
        }

        // The labels are given as No then Yes, and the deletion callback sits in the second slot,
        // paired with Yes; No has no callback.
        PopupManager.instance.ShowBinaryChooseDialog(OMap.Get<LocalisationDatabase>().Get(Localisation.WARNING), OMap.Get<LocalisationDatabase>().Get(Localisation.CONFIRM_SCENE_DELETION), OMap.Get<LocalisationDatabase>().Get(Localisation.NO), OMap.Get<LocalisationDatabase>().Get(Localisation.YES), null, OnDeleteSceneConfirmed);
    }

    private void OnDeleteSceneConfirmed(object param)
    {
        // The selected item's payload must be SceneData.
        OMap.Get<GUISceneSelector>().DeleteScene((SceneData)SelectedItem.Payload);
        Close();
    }
}
