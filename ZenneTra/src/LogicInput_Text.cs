using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ZenneTra.Logic;

/// <summary>
/// Edits a socket's value in a text field. Attribute_Text sockets allow 250 characters and other
/// types allow 30.
/// </summary>
public class LogicInput_Text : LogicInput_Base
{
	public UnityEngine.UI.InputField inputField;

	public override void Update()
	{
		if (PopupManager.instance.isAnyPopupOpen)
		{
			return;
		}

		// auto exit when user clicks away from input box
		if (!IsMouseOverUI)
		{
			if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
			{
				FinishUp();
			}
		}

		// When the field is shown but no longer selected, the current text is applied and editing
		// finishes. This means that clicking elsewhere commits the text.
		if (inputField.gameObject.activeInHierarchy && inputField.enabled)
		{
			if (IsInputFieldEditing())
			{
				if (Input.anyKey)
				{
					SetInputValue(inputField.text);
				}
			}
			else if (inputNode != null)
			{
				SubmitInputText();
			}	
		}
	}

	void SubmitInputText()
	{
		if (inputNode != null)
		{
			SetInputValue(inputField.text);
			FinishInputEditing();
		}
	}

	// Called from the input label's change value trigger
	public override void FinishInputEditing()
	{
		LogicModule.inst.toolTipSinglton.toolTipsDisabled = false;
		if (inputNode.info.nodeType == NodeType.Variable)
		{
			// If we edit the component of a vector or color, we update our value
			if (inputNode.attributes[0].data.GetType() == typeof(Socket.VectorData))
			{
				Debug.Log("finished editing a component of a vector variable node");
				// Vector variable nodes keep the whole vector at attribute 0 and x, y, z as
				// NumberData at attributes 1 to 3. Color nodes keep r, g, b, a at attributes 1 to
				// 4. Each cast throws if an attribute is not NumberData.
				UpdateVector();
			}
			else if (inputNode.attributes[0].data.GetType() == typeof(Socket.ColorData))
			{
				Debug.Log("finished editing a component of a color variable node");
				UpdateColor();
			}
			// Duplicates are synced after the vector or color is rebuilt, so they receive the
			// updated value.
			LogicModule.inst.flowCreator.SyncDuplicateVariables(inputNode);
		}
		inputNode.SetInnerColor();
		if (inputSocket != null)
			inputSocket.ShowAttributeValue(showAttributeValuesBeforeEdit);
		LogicModule.inst.logicCamera.ResetPan();
		// The caret returns to the start, so a long value shows its beginning once editing ends.
		inputField.MoveTextStart(false);
	}

	void UpdateVector()
	{
		var vectorData = (Socket.VectorData)inputNode.attributes[0].data;
		
		vectorData.vector.x = ((Socket.NumberData)inputNode.attributes[1].data).number;
		vectorData.vector.y = ((Socket.NumberData)inputNode.attributes[2].data).number;
		vectorData.vector.z = ((Socket.NumberData)inputNode.attributes[3].data).number;
	}

	void UpdateColor()
	{
		var colorData = (Socket.ColorData)inputNode.attributes[0].data;

		colorData.color.r = ((Socket.NumberData)inputNode.attributes[1].data).number;
		colorData.color.g = ((Socket.NumberData)inputNode.attributes[2].data).number;
		colorData.color.b = ((Socket.NumberData)inputNode.attributes[3].data).number;
		colorData.color.a = ((Socket.NumberData)inputNode.attributes[4].data).number;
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
					// Only the first inner node whose name matches the socket is updated.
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

				try
				{
					// The field is refilled with the reverted value, so the text shown matches the
					// socket data.
					inputField.text = inputSocket.data.GetValue();
					inputField.MoveTextEnd(false);
				}
				catch (Exception)
				{
					Debug.LogError(inputField.text + " Failed setting the input field value: " + inputSocket.data.GetValue());
					EventSystem.current.SetSelectedGameObject(null);
					FinishInputEditing();
					return;
				}
			}
			// Silently update the input node's socket to display the value.
			// This is needed because eg. the NumberData formats the number after validation,
			// and this change only gets applied after this method has ended.
			inputSocket.SetLabelText();
		}
		// Assuming we wanna change the data of a node
		else if (inputNode != null)
		{
			inputNode.SetName(value, false);
		}	
	}

	public bool IsInputFieldEditing()
	{
		var go = EventSystem.current.currentSelectedGameObject;
		return inputNode != null && go == inputField.gameObject;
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

		this.inputField.characterLimit = (socket.info.type != SocketType.Attribute_Text) ? 30 : 250;
		SetPosition(socket.origin.position);
		try
		{
			this.inputField.text = socket.data.GetValue();
		}
		catch (Exception)
		{
			// Valid. inputField threw error because text was not set
		}
		this.inputNode.SetInnerColorSelected();

		// inputTitle is set to the name of the socket
		this.Title.text = socket.info.name.ToLower() + " <" + socket.info.type.ToString().Substring(10).ToLower() + ">:";

		EventSystem.current.SetSelectedGameObject(inputField.gameObject, null);
		inputField.OnPointerClick(new PointerEventData(EventSystem.current));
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
}
