/*
 * Shows a list of fixed options for a socket and writes the picked one into the socket.
 * OpenForEdit saves the value and the attribute display setting, disables tooltips and adds one
 * button per option from the socket's metadata. Pressing a button sets the value and calls
 * FinishUp. Submit records history only when the value changed, and FinishInputEditing restores
 * tooltips, node colour, attribute display and camera pan.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using ZenneTra.Logic;

public class LogicInput_Options : LogicInput_Base
{
	public GameObject listItemPrefab;
	public RectTransform inputList;

	public override void OpenForEdit(object target)
	{
		var socket = target as Socket;
		if (socket == null)
		{
			return;
		}
		Exists = true;
		// disabling tool tips
		LogicModule.inst.toolTipSinglton.HideToolTip(true);
		LogicModule.inst.toolTipSinglton.toolTipsDisabled = true;
		this.showAttributeValuesBeforeEdit = Toolbox.showAttributeValues;
		// Captured before any option is chosen, so Submit can tell whether the value changed.
		this.valueBeforeEdit = socket.data.GetValue();
		socket.ShowAttributeValue(true);
		this.inputSocket = socket;
		this.inputNode = socket.GetNode();
		this.inputNode.SetInnerColorSelected();
		SetPosition(socket.origin.position);
		Title.text = socket.info.name.ToLower() + " <" + socket.info.type.ToString().Substring(10).ToLower() + ">:";
		// The socket data must be OptionsData; any other data type makes this cast throw.
		var optionsData = (Socket.OptionsData)socket.data;
		optionsData.metadata.GetValues().ForEach(AddOptionsListItem);
	}

	// Called from the input label's change value trigger
	public override void FinishInputEditing()
	{
		LogicModule.inst.toolTipSinglton.toolTipsDisabled = false;
		if (inputNode.info.nodeType == NodeType.Variable)
			LogicModule.inst.flowCreator.SyncDuplicateVariables(inputNode);
		inputNode.SetInnerColor();
		if (inputSocket != null)
			inputSocket.ShowAttributeValue(showAttributeValuesBeforeEdit);
		OMap.Get<FlowCreator>().UpdateSocketVisibility(inputNode);
		LogicModule.inst.logicCamera.ResetPan();
	}

	internal override void Submit()
	{
		var oldValue = this.valueBeforeEdit;
		var newValue = this.inputSocket.data.GetValue();
		if (!string.Equals(oldValue, newValue))
		{
			HistoryEngine.inst.AddRecord(new HistoryRecSocketAttrValue(inputSocket, oldValue, newValue));
			HistoryEngine.inst.SaveState();
		}
		FinishInputEditing();
	}

	void AddOptionsListItem(string option)
	{
		var inputItem = GameObject.Instantiate(listItemPrefab) as GameObject;
		inputItem.transform.SetParent(inputList, false);
		inputItem.transform.FindChild("Text").GetComponent<Text>().text = option;
		inputItem.name = option;
		inputItem.gameObject.SetActive (true);
		var button = inputItem.GetComponent<Button>();
		// The lambda captures this call's option string, so each button reports its own option.
		button.onClick.AddListener(() => OnOptionsListItemPressed(option));
	}

	void OnOptionsListItemPressed(string option)
	{
		Debug.Log("Chosen option: " + option);
		if (inputNode.info.nodeType == NodeType.Variable)
		{
			// A variable node's name also follows the chosen option.
			inputNode.SetName(option, true);
		}

		inputSocket.data.SetValue(option);
		FinishUp();
	}
}
