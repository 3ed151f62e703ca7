using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ZenneTra.Logic;

/// <summary>
/// Edits flag sockets through a checkbox. The state is passed on as bool.ToString(), which is
/// "True" or "False".
/// </summary>
public class LogicInput_Toggle : LogicInput_Base
{
	public Toggle inputToggle;

	// Called from the input label's change value trigger
	public override void FinishInputEditing()
	{
		LogicModule.inst.toolTipSinglton.toolTipsDisabled = false;
		if (inputNode.info.nodeType == NodeType.Variable)
			LogicModule.inst.flowCreator.SyncDuplicateVariables(inputNode);
		inputNode.SetInnerColor();
		if (inputSocket != null)
			inputSocket.ShowAttributeValue(showAttributeValuesBeforeEdit);
		LogicModule.inst.logicCamera.ResetPan();
		// Unlike the other inputs, finishing here also calls the module's SaveHistory, in addition
		// to the record made in Submit.
		LogicModule.inst.SaveHistory();
	}

	void SetInputValue(string value)
	{
		// Rename socket
		if (inputSocket != null)
		{
			// set the custom node's inside input text
			if (inputSocket.GetNode().custom)
			{
				var flow = OMap.Get<ProjectManager>().fullProjectData.FindCustomNode(inputSocket.GetNode().info.nodeName); 
				if (flow == null)
				{
					Debug.Log("SetInputValue - Can't find the custom node's contents .");
					return;
				}
				
				for (var i = 0; i < flow.nodeList.Count; i ++)
				{
					var nodeData = flow.nodeList[i];
					if (nodeData.variableName == inputSocket.info.name)
					{
						nodeData.attributes[0].data = value;
						break;
					}
				}
			}

			// set the input's text
			if (!inputSocket.data.SetValue(value))
			{
				// if failed to set the value
				//  case 1. input value is an empty string.         Revert - reset to default value
				//  case 2. input value is otherwise invalid.       Revert - reset to previous value
				if (value == string.Empty)
				{
					inputSocket.data.ResetValue();
				}
				else
				{
					inputSocket.data.SetValue(valueBeforeEdit);
				}
			}
			// Silently update the input node's socket to display the value.
			// This is needed because eg. the NumberData formats the number after validation,
			// and this change only gets applied after this method has ended.
			inputSocket.SetLabelText();
		}
	}

	public override void OpenForEdit(object target)
	{
		var socket = target as Socket;
		if (socket == null)
		{
			return;
		}

		Exists = true;

		// disabling tool tips to avoid a tool tip hanging in the way of the input field
		LogicModule.inst.toolTipSinglton.HideToolTip(true);
		LogicModule.inst.toolTipSinglton.toolTipsDisabled = true;

		this.showAttributeValuesBeforeEdit = Toolbox.showAttributeValues;

		this.valueBeforeEdit = socket.data.GetValue();
		socket.ShowAttributeValue(true);

		this.inputSocket = socket;
		this.inputNode = socket.GetNode();

		this.inputNode.SetInnerColorSelected();
		SetPosition(socket.origin.position);

		// inputTitle is set to the name of the socket
		this.Title.text = socket.info.name.ToLower() + " <" + socket.info.type.ToString().Substring(10).ToLower() + ">:";

		// The checkbox is shown only for flag sockets, and its state is loaded only for them.
		inputToggle.gameObject.SetActive(socket.info.type == SocketType.Attribute_Flag);

		if (socket.info.type == SocketType.Attribute_Flag)
		{
			// This cast throws if a flag socket does not hold FlagData.
			this.inputToggle.isOn = ((Socket.FlagData)socket.data).flag;
		}
	}

	public void ToggleCheckbox()
	{
		// Passes the checkbox state as "True" or "False".
		SetInputValue(inputToggle.isOn.ToString());
	}

	internal override void Submit()
	{
		var oldValue = this.valueBeforeEdit;
		var newValue = this.inputSocket.data.GetValue();
		// A history record is made only when the value differs from the one read on opening.
		if (!string.Equals(oldValue, newValue))
		{
			HistoryEngine.inst.AddRecord(new HistoryRecSocketAttrValue(inputSocket, oldValue, newValue));
			HistoryEngine.inst.SaveState();
		}
		FinishInputEditing();
	}
}
