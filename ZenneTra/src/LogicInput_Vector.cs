/*
 * Edits a vector socket through three text fields, one for each component. On a variable node,
 * attributes[0] holds the vector and attributes[1] to [3] hold its x, y and z as numbers.
 * SubmitVector writes the parsed vector and copies it into those three number sockets.
 * FinishInputEditing does the reverse when one number socket was the edited one.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ZenneTra.Logic;

public class LogicInput_Vector : LogicInput_Base
{
	public UnityEngine.UI.InputField inputVectorX;
	public UnityEngine.UI.InputField inputVectorY;
	public UnityEngine.UI.InputField inputVectorZ;

	public void SubmitVector()
	{
		var vectorData = (Socket.VectorData)inputSocket.data;
		Vector3 oldVector = vectorData.vector;
		float x, y, z;
		// A field that fails to parse keeps the old component. With old (0, 2, 3) and fields
		// "1.5", "abc" and "", the result is (1.5, 2, 3). Parsing uses the current culture.
		Vector3 newVector = new Vector3(float.TryParse(inputVectorX.text, out x) ? x : oldVector.x, float.TryParse(inputVectorY.text, out y) ? y : oldVector.y, float.TryParse(inputVectorZ.text, out z) ? z : oldVector.z);
		// Unity's Vector3 comparison treats nearly equal vectors as equal, so very small edits add
		// no history record.
		if (oldVector != newVector)
		{
			vectorData.vector = newVector;
			
			HistoryEngine.inst.AddRecord(new HistoryRecSocketAttrVector(inputSocket, oldVector, newVector));
			HistoryEngine.inst.SaveState();
		}

		if (inputNode.info.nodeType == NodeType.Variable)
		{
			// Runs even when the vector did not change, so the number sockets always match
			// attributes[0].
			SyncVector();
		}

		FinishInputEditing();
	}

	// Called from the input label's change value trigger
	public override void FinishInputEditing()
	{
		LogicModule.inst.toolTipSinglton.toolTipsDisabled = false;
		if (inputNode.info.nodeType == NodeType.Variable)
		{
			// Applies only when the node's first attribute is a vector.
			if (inputSocket != null && inputNode.attributes[0].info.type == SocketType.Attribute_Vector)
			{
				SyncVectorComponents();
			}
			LogicModule.inst.flowCreator.SyncDuplicateVariables(inputNode);
		}
		inputNode.SetInnerColor();
		if (inputSocket != null)
			inputSocket.ShowAttributeValue(showAttributeValuesBeforeEdit);

		LogicModule.inst.logicCamera.ResetPan();
	}

	void SyncVector()
	{
		((Socket.NumberData)inputNode.attributes[1].data).number = ((Socket.VectorData)inputNode.attributes[0].data).vector.x;
		((Socket.NumberData)inputNode.attributes[2].data).number = ((Socket.VectorData)inputNode.attributes[0].data).vector.y;
		((Socket.NumberData)inputNode.attributes[3].data).number = ((Socket.VectorData)inputNode.attributes[0].data).vector.z;
	}

	void SyncVectorComponents() 
	{
		// The edited socket is matched against the component sockets by reference. When the edited
		// socket is attributes[0], no branch matches and nothing is copied.
		if (inputSocket == inputNode.attributes[1])
		{
			((Socket.VectorData)inputNode.attributes[0].data).vector.x = ((Socket.NumberData)inputNode.attributes[1].data).number;
		}
		else if (inputSocket == inputNode.attributes[2])
		{
			((Socket.VectorData)inputNode.attributes[0].data).vector.y = ((Socket.NumberData)inputNode.attributes[2].data).number;
		}
		else if (inputSocket == inputNode.attributes[3])
		{
			((Socket.VectorData)inputNode.attributes[0].data).vector.z = ((Socket.NumberData)inputNode.attributes[3].data).number;
		}
	}

	/// <summary>
	/// No valueBeforeEdit is stored here; SubmitVector reads the old vector from the socket before
	/// overwriting it.
	/// </summary>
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

		socket.ShowAttributeValue(true);

		this.inputSocket = socket;
		this.inputNode = socket.GetNode();

		this.inputNode.SetInnerColorSelected();
		SetPosition(socket.origin.position);

		// inputTitle is set to the name of the socket
		this.Title.text = socket.info.name.ToLower() + " <" + socket.info.type.ToString().Substring(10).ToLower() + ">:";
		
		// The socket data must be VectorData, or this cast throws.
		var vector = ((Socket.VectorData)socket.data).vector;
		inputVectorX.text = vector.x.ToString();
		inputVectorY.text = vector.y.ToString();
		inputVectorZ.text = vector.z.ToString();
	}

	internal override void Submit()
	{
		SubmitVector();
	}
}
