using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ZenneTra.Logic;

/// <summary>
/// A node of the logic editor's flow map, made from its library entry (NodeInfo): its body, label and sockets (flow in, flow out or selectors, attributes).
/// Its state is saved as a NodeData and made again from one.
/// </summary>
public class Node : MonoBehaviour
{
	public const string In = "In";
	public const string Out = "Out";
	public const string Selector = "Selector";
	public const string Custom = "Custom";

	// Sockets turn around their node in steps of this many degrees
	public static float socketRotationStep = 20f;
	// A press and release closer than this many pixels is a click
	internal const float clickTolerance = 4f;

	public NodeInfo info;
	public Guid guid;
	public string variableName;
	public bool expose;
	public bool delay;
	public bool custom;

	public TextMesh label;
	public Renderer inner;

	public List<Socket> attributes = new List<Socket>();
	public Socket connectionIn;
	public Socket connectionOut;
	public List<Socket> connectionOutSelectors = new List<Socket>();

	public bool isDragNow;

	private bool _isHidden;
	private bool _isSelect;
	private bool _isTouchDown;
	private Vector3 _touchDownPosition;
	private float _lastClickTime = float.MinValue;

	#region creation
	/// <summary>
	/// Makes a node with a new Guid. Comments and other nodes use different prefabs and depths, so
	/// comments lie apart from nodes in z.
	/// </summary>
	public static Node CreateNode(NodeInfo info)
	{
		FlowCreator flowCreator = LogicModule.inst.flowCreator;
		bool isComment = info.nodeType == NodeType.Comment;
		Node node = Instantiate(isComment ? flowCreator.commentPrefab : flowCreator.nodePrefab).GetComponent<Node>();
		node.transform.SetParent(flowCreator.nodes, false);
		node.transform.position = new Vector3(0f, 0f, isComment ? FlowCreator.commentsZ : FlowCreator.nodesZ);
		node.name = info.nodeName;
		node.info = info;
		node.guid = Guid.NewGuid();
		node.custom = info.custom;
		// A custom node, or one with no display name, shows its node name. It is also taken as the
		// variable name.
		node.SetName(info.custom || string.IsNullOrEmpty(info.displayName) ? info.nodeName : info.displayName, true);
		node.BuildSockets();
		node.SetInnerColor();
		return node;
	}

	/// <summary>
	/// Restores position, expose, delay and a saved non-empty variable name. The new node still
	/// gets a fresh Guid from CreateNode.
	/// </summary>
	public static Node CreateNodeWithNodeData(NodeInfo info, NodeData nodeData)
	{
		Node node = CreateNode(info);
		node.transform.position = nodeData.position;
		node.expose = nodeData.expose;
		node.delay = nodeData.delay;
		if (!string.IsNullOrEmpty(nodeData.variableName))
		{
			node.SetName(nodeData.variableName, true);
		}
		return node;
	}

	// Makes the sockets the node's info asks for and has not got, and removes those it no longer asks for
	void BuildSockets()
	{
		FlowCreator flowCreator = LogicModule.inst.flowCreator;

		if (info.connectionIn && connectionIn == null)
		{
			connectionIn = AddSocket(flowCreator.inPrefab, new AttributeInfo { name = In, type = SocketType.Flow, direction = SocketDirection.In }, 180f);
		}
		else if (!info.connectionIn && connectionIn != null)
		{
			connectionIn.Remove();
			connectionIn = null;
		}

		if (info.connectionOut && connectionOut == null)
		{
			connectionOut = AddSocket(flowCreator.outPrefab, new AttributeInfo { name = Out, type = SocketType.Flow, direction = SocketDirection.Out }, 0f);
		}
		else if (!info.connectionOut && connectionOut != null)
		{
			connectionOut.Remove();
			connectionOut = null;
		}

		List<Socket> selectors = new List<Socket>();
		for (int i = 0; i < info.connectionOutSelectors.Count; i++)
		{
			SelectorInfo selectorInfo = info.connectionOutSelectors[i];
			// A selector is kept when its name still exists, so its connections survive. Its angle
			// stays where it was first placed.
			Socket socket = connectionOutSelectors.Find(s => s.selector.name == selectorInfo.name);
			if (socket == null)
			{
				socket = AddSocket(flowCreator.selectorPrefab, new AttributeInfo { name = selectorInfo.name, toolTip = selectorInfo.toolTip, type = SocketType.Flow, direction = SocketDirection.Out }, i * socketRotationStep);
			}
			socket.selector = selectorInfo;
			socket.SetLabelText();
			selectors.Add(socket);
		}
		// Removes selectors whose names are gone, before the list is replaced.
		connectionOutSelectors.FindAll(s => !selectors.Contains(s)).ForEach(s => s.Remove());
		connectionOutSelectors = selectors;

		List<Socket> sockets = new List<Socket>();
		int ins = 0, outs = 0;
		foreach (AttributeInfo attributeInfo in info.attributes)
		{
			// An attribute is kept only when both name and type match. A changed type gives a new
			// socket with a default value.
			Socket socket = attributes.Find(s => s.info.name == attributeInfo.name && s.info.type == attributeInfo.type);
			// Inputs fan out from 90° upward and outputs from 270° downward, 20° apart: the third
			// input sits at 130°, the second output at 250°.
			float angle = attributeInfo.direction == SocketDirection.In ? 90f + ins++ * socketRotationStep : 270f - outs++ * socketRotationStep;
			if (socket == null)
			{
				socket = AddSocket(flowCreator.attributePrefab, attributeInfo, angle);
			}
			socket.info = attributeInfo;
			sockets.Add(socket);
		}
		attributes.FindAll(s => !sockets.Contains(s)).ForEach(s => s.Remove());
		attributes = sockets;
	}

	Socket AddSocket(GameObject prefab, AttributeInfo socketInfo, float angle)
	{
		// The prefab is a pivot that turns around the node. The Socket is on a child of it.
		GameObject pivot = Instantiate(prefab);
		pivot.transform.SetParent(transform, false);
		Socket socket = pivot.GetComponentInChildren<Socket>();
		socket.Setup(this, socketInfo, angle);
		socket.SetLabelText();
		return socket;
	}

	// The node's library entry changed (a custom node edited from inside): its sockets follow, keeping the values and connections of those it keeps
	public void UpdateInfoData(NodeInfo newInfo)
	{
		info = newInfo;
		BuildSockets();
		foreach (Socket socket in attributes)
		{
			// Sockets made new by BuildSockets have no data yet and get their default.
			if (socket.data == null)
			{
				socket.data = Socket.CreateAttribute(socket.info.defaultValue, socket.info.type);
			}
			socket.SetLabelText();
		}
		UpdateConnectedSplines();
	}

	// The node takes its library entry's name (a custom node renamed from inside)
	public void UpdateNameData()
	{
		SetName(info.nodeName, true);
	}
	#endregion

	#region search
	public static void AddNodeToSearch(Node node)
	{
		// A custom node is listed by its library name, any other by its variable name.
		string itemName = node.custom ? node.info.nodeName : node.variableName;
		LogicModule.inst.nodeSearch.AddSearchItem(itemName, node.info.tags, node, itemName);
	}

	public static void RemoveNodeFromSearch(Node node)
	{
		LogicModule.inst.nodeSearch.RemoveItemByData(node);
	}

	public static void RefreshNodeInSearch(Node node)
	{
		RemoveNodeFromSearch(node);
		AddNodeToSearch(node);
		// When the search list holds no item for the node to update in place, the whole search
		// runs again.
		if (!LogicModule.inst.nodeSearch.FindItemAndUpdateByNode(node))
		{
			LogicModule.inst.nodeSearch.Search();
		}
	}
	#endregion

	#region state
	// A hidden node is out of the flow map (deleted or created in undone steps, or of the flow a custom node was entered from)
	public bool isHidden
	{
		get { return _isHidden; }
		set
		{
			_isHidden = value;
			gameObject.SetActive(!value);
		}
	}

	public bool isSelect
	{
		get { return _isSelect; }
		set
		{
			_isSelect = value;
			SetInnerColor();
		}
	}

	public Vector3 position
	{
		get { return transform.position; }
		set { transform.position = value; }
	}

	// The label shows the name; a variable's or comment's name is also its variable name
	public void SetName(string newName, bool isVariableName = false)
	{
		label.text = newName;
		if (isVariableName)
		{
			variableName = newName;
		}
	}

	public void SetInnerColor()
	{
		if (_isSelect)
		{
			SetInnerColorSelected();
		}
		else
		{
			SetInnerColorUnselected();
		}
	}

	public void SetInnerColorSelected()
	{
		FlowCreator flowCreator = LogicModule.inst.flowCreator;
		// Order decides the color: custom first, then event, then variable, with "Object"
		// variables apart, and action for the rest.
		inner.material.color = custom ? flowCreator.selectedCustomNodeColor
			: info.nodeType == NodeType.Event ? flowCreator.selectedColorEvent
			: info.nodeType == NodeType.Variable ? (info.nodeName == "Object" ? flowCreator.SelectedSceneNodeColor : flowCreator.selectedColorVariable)
			: flowCreator.selectedColorAction;
	}

	public void SetInnerColorUnselected()
	{
		FlowCreator flowCreator = LogicModule.inst.flowCreator;
		inner.material.color = custom ? flowCreator.unselectedCustomNodeColor
			: info.nodeType == NodeType.Event ? flowCreator.unSelectedColorEvent
			: info.nodeType == NodeType.Variable ? (info.nodeName == "Object" ? flowCreator.UnselectedSceneNodeColor : flowCreator.unSelectedColorVariable)
			: flowCreator.unSelectedColorAction;
	}

	public NodeData SaveNodeData()
	{
		NodeData nodeData = new NodeData();
		nodeData.nodeName = info.nodeName;
		nodeData.variableName = variableName;
		nodeData.nodeGuid = guid;
		nodeData.position = transform.position;
		nodeData.expose = expose;
		nodeData.delay = delay;
		nodeData.custom = custom;
		// Absent flow sockets are saved as null.
		nodeData.connectionIn = connectionIn == null ? null : connectionIn.SaveSocketData();
		nodeData.connectionOut = connectionOut == null ? null : connectionOut.SaveSocketData();
		foreach (Socket selector in connectionOutSelectors)
		{
			nodeData.selectors.Add(selector.SaveSocketData());
		}
		foreach (Socket attribute in attributes)
		{
			nodeData.attributes.Add(attribute.SaveSocketData());
		}
		return nodeData;
	}

	// Removes the node with its connections (at the end of the frame; it is hidden at once)
	public void DeleteNode()
	{
		// Sockets are removed first so no connection points at the destroyed node.
		foreach (Socket socket in AllSockets())
		{
			socket.Remove();
		}
		RemoveNodeFromSearch(this);
		isSelect = false;
		isHidden = true;
		Destroy(gameObject);
	}

	/// <summary>
	/// Attributes, then selectors, then flow in and out when present.
	/// </summary>
	List<Socket> AllSockets()
	{
		List<Socket> sockets = new List<Socket>(attributes);
		sockets.AddRange(connectionOutSelectors);
		if (connectionIn != null)
		{
			sockets.Add(connectionIn);
		}
		if (connectionOut != null)
		{
			sockets.Add(connectionOut);
		}
		return sockets;
	}
	#endregion

	#region values
	public void UpdateAttributeValues()
	{
		foreach (Socket socket in attributes)
		{
			socket.SetLabelText();
		}
	}

	public void ShowAttributeValues(bool show)
	{
		foreach (Socket socket in attributes)
		{
			socket.ShowAttributeValue(show);
		}
	}

	// An object variable that refers to no scene object (none chosen yet, or the object was removed)
	public void SetObjectMissingReference()
	{
		((Socket.ObjectData)attributes[0].data).objectGuid = Guid.Empty;
		label.text = variableName + "\n(missing)";
	}

	public void SetObjectReference(Guid objectGuid)
	{
		// The first attribute must hold Socket.ObjectData, or the cast in SetSocketObjectReference
		// throws.
		SetSocketObjectReference(objectGuid, attributes[0]);
	}

	public void SetSocketObjectReference(Guid objectGuid, Socket socket)
	{
		((Socket.ObjectData)socket.data).objectGuid = objectGuid;
		// Only a variable's label shows whether its object is missing.
		if (info.nodeType == NodeType.Variable)
		{
			if (objectGuid == Guid.Empty)
			{
				SetObjectMissingReference();
			}
			else
			{
				label.text = variableName;
			}
		}
		socket.SetLabelText();
	}
	#endregion

	#region connections
	// Lays the curves of the node's connections again after it or its sockets moved
	public void UpdateConnectedSplines()
	{
		foreach (Socket socket in AllSockets())
		{
			foreach (Cone cone in socket.inCones)
			{
				Socket.UpdateSpline(cone);
			}
			foreach (Cone cone in socket.outCones)
			{
				Socket.UpdateSpline(cone);
			}
		}
	}

	public void UpdateConnectionsAtNextFrame()
	{
		// Run on MainManager, because a hidden node's object is inactive and Unity cannot start a
		// coroutine on it.
		MainManager.instance.StartCoroutine(UpdateConnectionsNextFrame());
	}

	IEnumerator UpdateConnectionsNextFrame()
	{
		yield return null;
		UpdateConnectedSplines();
	}
	#endregion

	#region input
	public void OnDrag(Vector3 delta)
	{
		isDragNow = true;
		transform.position += delta;
		UpdateConnectedSplines();
	}

	public void OnDragEnd()
	{
		isDragNow = false;
	}

	public bool isTouchDown
	{
		get { return _isTouchDown; }
		set
		{
			// Repeated sets of the same value are ignored, so a release without a press never
			// counts as a click.
			if (_isTouchDown == value)
			{
				return;
			}
			_isTouchDown = value;
			if (value)
			{
				_touchDownPosition = Input.mousePosition;
			}
			else if ((Input.mousePosition - _touchDownPosition).sqrMagnitude < clickTolerance * clickTolerance)
			{
				OnClick();
			}
		}
	}

	// A double click enters a custom node, or renames a variable, comment or selector
	void OnClick()
	{
		float time = Time.realtimeSinceStartup;
		bool isDoubleClick = time - _lastClickTime <= LogicCamera.doubleClickMaxInterval;
		// After a double click the time is cleared, so a third click starts a new pair instead of
		// making a second double click.
		_lastClickTime = isDoubleClick ? float.MinValue : time;
		if (!isDoubleClick)
		{
			return;
		}

		// The generic "Custom" node has no flow to enter.
		if (custom && info.nodeName != Custom)
		{
			// Loading the custom node's flow must keep the dive stack that records where to come back to
			LogicModule.inst.toolbox.diveStackGuard = true;
			MainManager.instance.StartCoroutine(LogicModule.inst.toolbox.DiveIntoCustomNode(this));
			// StartCoroutine runs the dive up to its first yield before returning, so the guard is
			// up only for that part.
			LogicModule.inst.toolbox.diveStackGuard = false;
		}
		else if (info.nodeType == NodeType.Variable || info.nodeType == NodeType.Comment || info.nodeName == Selector)
		{
			OpenInput(LogicModule.inst.logicCamera.InputVariablePrefab, this);
		}
	}

	// Opens an editor of a value or name over the logic workspace
	internal void OpenInput(LogicInput_Base prefab, object target)
	{
		LogicInput_Base input = Instantiate(prefab);
		input.transform.SetParent(LogicModule.inst.logicCanvas, false);
		input.OpenForEdit(target);
	}
	#endregion
}
