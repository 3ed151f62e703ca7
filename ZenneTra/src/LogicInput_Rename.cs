using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ZenneTra.Logic;

/// <summary>
/// Renames a variable or comment node and edits its Bold/Expose/Delay toggle. OpenForEdit clears
/// inputSocket, so edits opened there go through the node branch of SetInputValue.
/// </summary>
public class LogicInput_Rename : LogicInput_Base
{
	public InputField inputField;
	public GameObject Expose;
	public GameObject Bold;
	public GameObject Delay;
	public InputField CustomNodeName;
	[HideInInspector]
	public bool UserInputMode;

	Toggle _toggle;
	bool _toggleStateBeforeEdit;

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

		if (IsInputFieldEditing())
		{
			// Input.anyKey stays true while any key is held, so the node name follows the field on
			// every such frame.
			if (Input.anyKey)
			{
				SetInputValue(inputField.text);
			}
		}
	}

	// Called by input box's "Change Value" trigger
	public void SubmitInputText()
	{
		if (inputNode != null)
		{
			SetInputValue(inputField.text);

			// this is needed because the change value trigger will be called every time a key is pressed, or every time
			// the mouse is moved away from the input box. We don't want a return/enter to automatically confirm changes.
			if (!LogicInput_Base.IsMouseOverUI)
			{
				FinishInputEditing();
			}
		}
	}

	// Called from the custom node name input box's "end editing" trigger
	public void FinishCustomNodeNameInputEditing()
	{
		Debug.Log("Custom node name set: " + CustomNodeName.text);
		if (CustomNodeName.text == string.Empty)
		{
			// An empty custom node name is never kept; a newly generated name replaces it.
			CustomNodeName.text = LogicModule.inst.toolbox.CreateANewCustomNodeName();
		}
	}

	// Called from the input label's change value trigger
	public override void FinishInputEditing()
	{
		UserInputMode = false;
		LogicModule.inst.toolTipSinglton.toolTipsDisabled = false;
		// _toggle is only assigned in OpenForEdit for comment, custom-mode variable and selector
		// nodes, and these branches read it for those same cases.
		if (inputNode.info.nodeName == Node.Selector)
			inputNode.delay = _toggle.isOn;
		inputNode.SetInnerColor();
		if (inputNode.info.nodeType == NodeType.Comment)
		{
			inputNode.expose = _toggle.isOn;
			if (inputNode.expose)
			{
				// An exposed comment is shown in bold. The wrap is skipped when the tags are
				// already present, so finishing twice does not nest them.
				inputNode.label.text = WrapTextInBold(inputNode.label.text);
			}
			else
			{
				inputNode.label.text = UnwrapBoldText(inputNode.label.text);
			}
			// variableName mirrors the label, tags included, so Submit and the next edit compare
			// the tagged text.
			inputNode.variableName = inputNode.label.text;
		}
		else if (LogicModule.inst.toolbox.IsCustomNode() && inputNode.info.nodeType == NodeType.Variable)
		{
			inputNode.expose = _toggle.isOn;
		}

		if (inputNode.info.nodeType == NodeType.Comment || inputNode.info.nodeType == NodeType.Variable)
			Node.RefreshNodeInSearch(inputNode);
		
		if (inputSocket != null)
			inputSocket.ShowAttributeValue(showAttributeValuesBeforeEdit);
		LogicModule.inst.logicCamera.ResetPan();
	}

	String WrapTextInBold(String text)
	{
		if (!text.Contains ("<b>")) {
			text = "<b>" + text + "</b>";
		}
		return text;
	}

	String UnwrapBoldText(String text)
	{
		if (text.Contains ("<b>")) {
			// Assumes the tags sit at both ends, as WrapTextInBold places them: "<b>Note</b>"
			// becomes "Note".
			text = text.Remove(0,3);
			text = text.Remove(text.Length - 4,4);
		}
		return text;
	}

	void SetInputValue(string value)
	{
		// Rename socket
		if (inputSocket != null)
		{
			// set the custom node's inside input text
			if (inputSocket.GetNode().custom)
			{
				// A custom node's value is also written into its stored definition. Only the first
				// inner node whose variableName matches the socket name is changed, at attribute
				// 0.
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

				try
				{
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
		// Rename Node
		else if (inputNode != null)
		{
			if (inputNode.info.nodeType == NodeType.Comment)
			{
				if (string.IsNullOrEmpty(value)) {
					// An emptied comment is renamed to "Comment", so a comment never ends up
					// blank.
					value = "Comment";
				}
				inputNode.SetName(inputNode.expose ? WrapTextInBold(value) : value, true);
			}
			else
			{
				inputNode.SetName(value, true);
			}	
		}	
	}

	public bool IsInputFieldEditing()
	{
		var go = EventSystem.current.currentSelectedGameObject;
		return inputNode != null && go == inputField.gameObject;
	}

	public override void OpenForEdit(object target)
	{
		var targetNode = (Node)target;

		Exists = true;

		// disabling tool tips to avoid a tool tip hanging in the way of the input field
		LogicModule.inst.toolTipSinglton.HideToolTip(true);
		LogicModule.inst.toolTipSinglton.toolTipsDisabled = true;

		this.showAttributeValuesBeforeEdit = Toolbox.showAttributeValues;

		// if the variable node name is something like 'Green\n(128, 255, 128)' we're gonna have to do this to make it work in text editing
		targetNode.variableName = targetNode.variableName.Replace("\n", string.Empty).Replace("\r", string.Empty);
		this.valueBeforeEdit = targetNode.variableName;
		
		this.inputSocket = null;
		this.inputNode = targetNode;
		if (targetNode.info.nodeType == NodeType.Comment)
		{
			// Comments allow 250 characters and other names allow 30.
			this.inputField.characterLimit = 250;
		}
		else
		{
			this.inputField.characterLimit = 30;
		}

		// Errors from setting the text are ignored, and the field keeps whatever it held before.
		try
		{
			this.inputField.text = targetNode.variableName;
		}
		catch (Exception)
		{
		}
		this.inputNode.SetInnerColorSelected();
		SetPosition(targetNode.transform.position);

		if (targetNode.info.nodeType == NodeType.Comment)
		{
			this.Title.text = "Edit Comment:";
		}
		else
		{
			this.Title.text = "Set Variable Name:";
		}

		if (targetNode.info.nodeType == NodeType.Comment)
		{
			Bold.SetActive(true);
			_toggle = Bold.GetComponentInChildren<Toggle>();
			_toggle.isOn = targetNode.expose;
			_toggleStateBeforeEdit = targetNode.expose;
			if (targetNode.expose)
			{
				// When bold is on, the field shows the label without its tags, so the user never
				// edits "<b>" by hand.
				this.inputField.text = UnwrapBoldText(inputNode.label.text);
			}
		}
		else if (LogicModule.inst.toolbox.IsCustomNode() && targetNode.info.nodeType == NodeType.Variable)
		{
			Expose.SetActive(true);
			_toggle = Expose.GetComponentInChildren<Toggle>();
			_toggle.isOn = targetNode.expose;
			_toggleStateBeforeEdit = targetNode.expose;
		}
		else if (targetNode.info.nodeName == Node.Selector)
		{
			Delay.SetActive(true);
			_toggle = Delay.GetComponentInChildren<Toggle>();
			_toggle.isOn = targetNode.delay;
			_toggleStateBeforeEdit = targetNode.delay;
		}

		// Selecting the field and faking a click focuses it with a caret, so typing can start at
		// once.
		EventSystem.current.SetSelectedGameObject(inputField.gameObject, null);
		inputField.OnPointerClick(new PointerEventData(EventSystem.current));
	}

	internal override void Submit()
	{
		if (inputNode != null)
		{
			var oldValue = this.valueBeforeEdit;
		
			var newValue = inputNode.variableName;
			// A record is also made when only the toggle changed. With no toggle, the new toggle
			// state equals the old one.
			if (!string.Equals(oldValue, newValue) ||
				(_toggle != null && _toggle.isOn != _toggleStateBeforeEdit))
			{
				HistoryEngine.inst.AddRecord(new HistoryRecNodeRename(inputNode, oldValue, newValue, _toggleStateBeforeEdit,
					(_toggle == null) ? _toggleStateBeforeEdit : _toggle.isOn));
				HistoryEngine.inst.SaveState();
			}
		}

		FinishInputEditing();
	}
}
