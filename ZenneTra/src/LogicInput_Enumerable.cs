/*
 * Lets the user choose an enumeration value for a socket in two stages. OpenForEdit lists the
 * enumeration types from the loaded node library, and pressing one destroys that list and shows
 * the type's values under the same parent. Pressing a value writes it straight into the socket,
 * also names the node after it on Variable nodes, and calls FinishUp. Submit compares the socket's
 * value with the value saved at open and adds one history step when they differ. A click-away ends
 * the edit through the base Update, and if no value was picked, the values match and nothing is
 * recorded. FinishInputEditing syncs duplicate variables and reverses OpenForEdit's side effects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ZenneTra.Logic;

public class LogicInput_Enumerable : LogicInput_Base
{
    #region variables

    public GameObject listItemPrefab;
    public RectTransform inputList;

    /// <summary>
    /// Tracks only the first-stage type items so they can be destroyed when a type is chosen;
    /// option items are not added to it.
    /// </summary>
    List<GameObject> _enumList = new List<GameObject>();

    #endregion //variables

    #region methods
    #region UI
    /// <summary>
    /// Restores tooltips, the node highlight, the attribute display setting and the camera pan. On
    /// Variable nodes, it first syncs the node's duplicates with the new value.
    /// </summary>
    public override void FinishInputEditing()
    {
        LogicModule.inst.toolTipSinglton.toolTipsDisabled = false;

        if (inputNode.info.nodeType == NodeType.Variable)
        {
            LogicModule.inst.flowCreator.SyncDuplicateVariables(inputNode);
        }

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
        valueBeforeEdit = socket.data.GetValue();

        socket.ShowAttributeValue(true);
        inputSocket = socket;
        inputNode = socket.GetNode();
        inputNode.SetInnerColorSelected();
        SetPosition(socket.origin.position);
        Title.text = "Select Type";
        // A new list on each open, so items from an earlier edit are never destroyed a second
        // time.
        _enumList = new List<GameObject>();
        foreach (var enumeration in LogicModule.inst.nodeLibrary.loadedLibrary.options)
        {
            AddEnumerableListItem(enumeration.name);
        }
    }
    /// <summary>
    /// vTo is read from the socket because OnOptionsListItemPressed writes the choice there before
    /// FinishUp calls Submit.
    /// </summary>
    internal override void Submit()
    {
        string vFrom = valueBeforeEdit;
        string vTo = inputSocket.data.GetValue();
        if (!string.Equals(vFrom, vTo))
        {
            HistoryEngine.inst.AddRecord(new HistoryRecSocketAttrValue(inputSocket, vFrom, vTo));
            HistoryEngine.inst.SaveState();
        }
        FinishInputEditing();
    }

    #endregion //input
    private void AddEnumerableListItem(string enumerable)
    {
        GameObject go = Instantiate(listItemPrefab);
        go.transform.SetParent(inputList, false);
        // The list item prefab must have a child named "Text" carrying a Text component.
        go.transform.FindChild("Text").GetComponent<Text>().text = enumerable;
        go.name = enumerable;
        go.gameObject.SetActive(true);
        _enumList.Add(go);

        Button b = go.GetComponent<Button>();
        // Each lambda captures its own enumerable string, so every button reports its own type.
        b.onClick.AddListener(() => { OnEnumerableListItemPressed(enumerable); });
    }

    void OnEnumerableListItemPressed(string type)
    {
        Debug.Log("Chosen enumerable: " + type);
        // DestroyImmediate removes the type items at once, before the option items are added under
        // the same inputList.
        _enumList.ForEach(e => DestroyImmediate(e.gameObject));
        Title.text = "Select Option <" + type + ">:";

        // Only the first enumeration whose name matches supplies options; with no match, the list
        // is left empty.
        foreach (var enumeration in OMap.Get<LogicModule>().nodeLibrary.loadedLibrary.options)
        {
            if (enumeration.name.Equals(type))
            {
                enumeration.GetValues().ForEach(v => AddOptionsListItem(v));
                break;
            }
        }
    }

    void AddOptionsListItem(string option)
    {
        GameObject go = Instantiate(listItemPrefab);
        go.transform.SetParent(inputList, false);
        go.transform.FindChild("Text").GetComponent<Text>().text = option;
        go.name = option;
        go.gameObject.SetActive(true);

        Button b = go.GetComponent<Button>();
        b.onClick.AddListener(() => { OnOptionsListItemPressed(option); });
    }

    void OnOptionsListItemPressed(string option)
    {
        Debug.Log("Chosen option: " + option);
        // A Variable node takes the chosen option as its name, as well as its value.
        if (inputNode.info.nodeType == NodeType.Variable)
        {
            inputNode.SetName(option, true);
        }
        inputSocket.data.SetValue(option);
        FinishUp();
    }
    #endregion //methods
}
