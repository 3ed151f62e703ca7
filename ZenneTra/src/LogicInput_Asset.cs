/*
 * Edits an asset-typed socket through the asset explorer popup rather than an inline field.
 * OpenForEdit saves the current value and the attribute-display setting, hides and disables
 * tooltips, highlights the node, and sets up the explorer for the asset type named by the socket
 * parameter. When the explorer reports a choice, _OnAssetBrowserSelect applies it to the socket,
 * or treats a null choice as a cancel. It then calls FinishUp from the base class. Submit adds one
 * history step only when the value changed, and FinishInputEditing then reverses OpenForEdit's
 * side effects. The base Update returns early while a popup is open, so clicks inside the explorer
 * do not end the edit.
 */
using System;
using UnityEngine;
using System.Linq;
using ZenneTra.Logic;

public class LogicInput_Asset : LogicInput_Base
{
    #region variables

    /// <summary>
    /// The chosen asset id, or the previous value after a cancel or a rejected asset; Submit
    /// compares it with valueBeforeEdit.
    /// </summary>
    string valueSelected;
    #endregion //variables

    #region methods
    #region UI
    /// <summary>
    /// Restores what OpenForEdit changed: it re-enables tooltips, removes the node highlight,
    /// restores the attribute-value display setting and resets the camera pan.
    /// </summary>
    public override void FinishInputEditing()
    {
        LogicModule.inst.toolTipSinglton.toolTipsDisabled = false;

        inputNode.SetInnerColor();

        if (inputSocket != null)
        {
            inputSocket.ShowAttributeValue(showAttributeValuesBeforeEdit);
        }

        LogicModule.inst.logicCamera.ResetPan();
    }
    #endregion //UI

    #region input 
    public override void OpenForEdit(object target)
    {
        Socket socket = target as Socket;
        if (socket == null)
            return;
        Exists = true;
        LogicModule.inst.toolTipSinglton.HideToolTip(true);
        LogicModule.inst.toolTipSinglton.toolTipsDisabled = true;

        showAttributeValuesBeforeEdit = Toolbox.showAttributeValues;
        // Captured before any change; this becomes the "from" value of the history record.
        valueBeforeEdit = socket.data.GetValue();

        socket.ShowAttributeValue(false);
        inputSocket = socket;
        inputNode = socket.GetNode();
        inputNode.SetInnerColorSelected();
        AssetExplorerWindow assetExplorer = PopupManager.instance.CreatePopup<AssetExplorerWindow>(true);
        // Only "texture", "model" and "sound" set up the explorer; for any other parameter, Setup
        // is not called.
        switch (socket.info.parameter)
        {
            case "texture":
                {
                    assetExplorer.Setup(AssetType.Image, _OnAssetBrowserSelect);
                }
                break;
            case "model":
                {
                    assetExplorer.Setup(AssetType.Model, _OnAssetBrowserSelect);
                }
                break;
            case "sound":
                {
                    assetExplorer.Setup(AssetType.Sound, _OnAssetBrowserSelect);
                }
                break;
        }
    }
    /// <summary>
    /// The record gets both strings so that undo can restore the old asset, and SaveState closes
    /// the group so the change is a single undo step.
    /// </summary>
    internal override void Submit()
    {
        string vFrom = valueBeforeEdit;
        string vTo = valueSelected;
        if (!string.Equals(vFrom, vTo))
        {
            HistoryEngine.inst.AddRecord(new HistoryRecSetAsset(inputNode, inputSocket, vFrom, vTo));
            HistoryEngine.inst.SaveState();
        }
        FinishInputEditing();
    }
    #endregion //input


    /// <summary>
    /// A null selection counts as a cancel: valueSelected goes back to the old value, so Submit
    /// records nothing.
    /// </summary>
    private void _OnAssetBrowserSelect(DataAsset dataAsset)
    {
        if (dataAsset != null)
        {
            valueSelected = dataAsset.id;
            SetInputValue(valueSelected);
        }
        else
            valueSelected = valueBeforeEdit;
        FinishUp();
    }
    /// <summary>
    /// The custom-node sync matches HistoryRecSetAsset.SetAsset, so edits and their replay update
    /// the same NodeData.
    /// </summary>
    private void SetInputValue(string value)
    {
        if (inputSocket != null)
        {
            if (inputSocket.GetNode().custom)
            {
                FlowData customNode = OMap.Get<ProjectManager>().fullProjectData.FindCustomNode(inputSocket.GetNode().info.nodeName);
                if (customNode == null)
                {
                    Debug.Log("SetInputValue - Can't find the custom node's contents .");
                    return;
                }
                for (int i = 0; i < customNode.nodeList.Count; i++)
                {
                    NodeData nodeData = customNode.nodeList[i];
                    if (nodeData.variableName == inputSocket.info.name)
                    {
                        nodeData.attributes[0].data = value;
                        break;
                    }
                }
            }

            //If value can't be set (asset is different from filter)
            if (!inputSocket.data.SetValue(value))
            {
                // When SetValue rejects a value, an empty value resets the socket to its default,
                // and any other value restores the previous one. valueSelected is then re-read, so
                // Submit compares against what the socket really holds.
                if (value == string.Empty)
                {
                    inputSocket.data.ResetValue();
                }
                else
                { 
                    inputSocket.data.SetValue(valueBeforeEdit);
                }
                valueSelected = inputSocket.data.GetValue();
            }

            inputSocket.SetLabelText();
        }
        else if (inputNode != null)
        {
            inputNode.SetName(value, false);
        }
    }
    #endregion //methods
}
