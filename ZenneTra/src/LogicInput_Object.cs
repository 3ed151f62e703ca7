/*
 * Picks a scene widget as the value of an object-reference socket. OpenForEdit lists every stage
 * widget not flagged IsLogicIgnore, and while building the list it finds the previously referenced
 * widget by the GUID stored in the socket. Pressing a widget sets the node's socket reference to
 * that widget's GUID, names Variable nodes after it, and calls FinishUp. Submit compares the
 * widget before and after by reference and adds one history step when they differ.
 * FinishInputEditing clears both widget fields and syncs duplicate variables. When attribute
 * values are shown, it also refreshes the socket label and the nodes linked through its out
 * connections.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using ZenneTra.Logic;

public class LogicInput_Object : LogicInput_Base
{
    #region variables

    public GameObject listItemPrefab;
    public RectTransform inputList;
    /// <summary>
    /// Set in AddListItem; it stays null if no listed widget carries guidBeforeEdit.
    /// </summary>
    WidgetBase widgetBeforeEdit = null;
    WidgetBase widgetSelected = null;
    /// <summary>
    /// Read from the socket's ObjectData at open and matched against each listed widget's guid.
    /// </summary>
    Guid guidBeforeEdit;

    #endregion //variables

    #region methods
    #region UI
    /// <summary>
    /// The widget fields are cleared so the next edit starts without a stale before or after
    /// widget.
    /// </summary>
    public override void FinishInputEditing()
    {
        widgetSelected = null;
        widgetBeforeEdit = null;
        LogicModule.inst.toolTipSinglton.toolTipsDisabled = false;

        LogicModule.inst.flowCreator.SyncDuplicateVariables(inputNode);

        inputNode.SetInnerColor();

        if (inputSocket != null)
        {
            inputSocket.ShowAttributeValue(showAttributeValuesBeforeEdit);
            if (showAttributeValuesBeforeEdit)
            {
                inputSocket.SetLabelText();
                // Nodes reached through this socket's out connections refresh their attribute
                // values so that they display the new reference.
                foreach (Socket outSocket in inputSocket.outConnections)
                {
                    outSocket.GetNode().UpdateAttributeValues();
                }
            }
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
        valueBeforeEdit = socket.data.GetValue();
        guidBeforeEdit = ((Socket.ObjectData)socket.data).objectGuid;

        socket.ShowAttributeValue(true);
        inputSocket = socket;
        inputNode = socket.GetNode();
        inputNode.SetInnerColorSelected();
        SetPosition(socket.origin.position);
        Title.text = socket.info.name.ToLower() + " <" + socket.info.type.ToString().Substring(10).ToLower() + ">:";

        foreach (WidgetBase sceneObject in StageManager.instance.stageWidgets)
        {
            if (!sceneObject.IsLogicIgnore)
            {
                AddListItem(sceneObject);
            }
        }
    }
    /// <summary>
    /// The record keeps widget references rather than GUIDs, and SaveState closes it as a single
    /// undo step.
    /// </summary>
    internal override void Submit()
    {
        if (widgetBeforeEdit != widgetSelected)
        { 
            HistoryEngine.inst.AddRecord(new HistoryRecSetObjectRef(inputNode, inputSocket, widgetBeforeEdit, widgetSelected));
            HistoryEngine.inst.SaveState();
        }
        FinishInputEditing();
    }
    #endregion

    private void AddListItem(WidgetBase sceneObject)
    {
        // Ignored widgets are never passed here, so an ignored widget can't become
        // widgetBeforeEdit.
        if (Equals(sceneObject.guid, guidBeforeEdit))
        {
            widgetBeforeEdit = sceneObject;
        }
        
        GameObject go = Instantiate(listItemPrefab);
        go.transform.SetParent(inputList, false);
        go.transform.FindChild("Text").GetComponent<Text>().text = sceneObject.widgetName;
        go.name = sceneObject.widgetName;
        go.gameObject.SetActive(true);

        Button b = go.GetComponent<Button>();
        // Each button's lambda captures its own widget.
        b.onClick.AddListener(() => { OnListItemPressed(sceneObject); });
    }

    void OnListItemPressed(WidgetBase sceneObject)
    {
        Debug.Log("Chosen scene object: " + sceneObject.widgetName);
        if (inputNode.info.nodeType == NodeType.Variable)
        {
            inputNode.SetName(sceneObject.widgetName, true);
        }
        widgetSelected = sceneObject;
        // The socket stores the widget's GUID, which is the same value OpenForEdit reads back on
        // the next edit.
        inputNode.SetSocketObjectReference(widgetSelected.guid, inputSocket);
        FinishUp();
    }
    #endregion //methods
}
