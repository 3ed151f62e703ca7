using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using ZenneTra.Logic;

/// <summary>
/// Rubber-band selection of nodes and cones in the logic editor. Also handles copy, paste and
/// duplicate of the selected flow, and pushes nodes apart so they do not overlap.
/// </summary>
public class SelectionBox : MonoBehaviour
{
	private Camera logicCamera;
	private Transform nodes, cones;
	private LogicCamera lc;

	private Vector3	mouseDownPos;
	private Vector3 mouseDelta;

	private bool _isActive;
	public bool selectionEnabled = true;
	public bool isDragNow;
	protected bool _isTouchDown;
	private Vector2 selectionBoxPivot = new Vector2();
	private Vector2 selectionBoxSize = new Vector2();

	public Vector3 duplicateOffset = new Vector3(1f, 1f, 0f);

	#region Setup
	private void Start()
	{
		// The box stays hidden until a press starts it.
		GetComponent<Image> ().enabled = false;

		lc = LogicModule.inst.logicCamera;
		logicCamera = lc.GetComponent<Camera>();
		nodes = LogicModule.inst.flowCreator.nodes;
		cones = LogicModule.inst.flowCreator.cones;
	}
	#endregion

	/// <summary>
	/// Write-only. While false, Update skips the copy and paste shortcuts.
	/// </summary>
	public bool isActive
	{
		set
		{
			_isActive = value;
			//in the case where a user suddenly panned away, this hides the selection box.
			if (!_isActive && lc.nodesSelected.Count > 0)
			{
				GetComponent<Image> ().enabled = false;
			}
		}
	}

	#region Monobehaviors
	private void Update()
	{
		if (!_isActive)
			return;
		
		// No shortcuts while LogicInput_Base.Exists, so typing there does not copy or paste flow.
		if (LogicInput_Base.Exists)
				return;
		
		KeyInput();
	}

	private void KeyInput()
	{
		bool modifyHeld = false;

		// Left Command counts as well as the configured hold key.
		if (Input.GetKey (InputManager.optionsHold) || Input.GetKey (KeyCode.LeftCommand)) {
			modifyHeld = true;
		}

		if (modifyHeld && Input.GetKeyDown (InputManager.copyTap))
		{
			LogicModule.inst.toolbox.CopyFlowSelection();
		}

		// Pasting is refused while the flow runner is running.
		if (modifyHeld && Input.GetKeyDown (InputManager.pasteTap) && !LogicModule.inst.flowRunner.IsRunning())
		{
			LogicModule.inst.toolbox.PasteFlow();
		}
	}
	#endregion

	public bool isTouchDown
	{
		get { return _isTouchDown; }
		set
		{
			// Only a change of value calls the handlers, so writing the same value twice neither
			// restarts nor ends a box.
			if (_isTouchDown == value)
				return;

			_isTouchDown = value;
			if (_isTouchDown)
				OnTouchDown();
			else
				OnTouchUp();
		}
	}

	public void OnTouchDown()
	{
		Vector3 vMousePos = Input.mousePosition;

		mouseDownPos = vMousePos;

		// The box starts as a zero-size image at the press point, and OnMouseDrag grows it.
		GetComponent<Image>().enabled = true;
		selectionBoxSize.x = 0f;
		selectionBoxSize.y = 0f;
		GetComponent<RectTransform>().sizeDelta = selectionBoxSize;

		transform.position = vMousePos;

		//die Logik, um eine Selection aufzuheben.
		if (selectionEnabled)
		{
			Transform go = LogicModule.inst.logicCamera.Pick();
			if (go != null && lc.nodesSelected.Contains(go.GetComponent<Node>()))
			{
				// clicking on a node that is selected always gives priority to dragging that node
				// no action here
			}
			else if (LogicCamera.NoModifyGroupSelectionButton())
			{
				//not going to happen everytime you press mouseDown, but only when the user picked a node. So:
				//deselect only when otherwise not needed.
				Unselect();
			}
			//else, do not unselect. This enables group dragging of nodes.
		}
	}

	public void OnTouchUp ()
	{
		// check that this selection box was enabled, i.e. the mouse/touch is responsible for this
		if (!GetComponent<Image> ().enabled)
			return;

		GetComponent<Image> ().enabled = false;

		if (selectionEnabled)
		{
			//build a collider bounding box.
			mouseDownPos.z = logicCamera.transform.position.z;
			Vector3 p1 = logicCamera.ScreenToWorldPoint (mouseDownPos);
			Vector3 mousePos = Input.mousePosition;
			mousePos.z = mouseDownPos.z;
			Vector3 p2 = logicCamera.ScreenToWorldPoint (mousePos);

			Vector3 center = (p1 + p2) * 0.5f;
			float sizeX = Mathf.Abs (p1.x - p2.x);
			float sizeY = Mathf.Abs (p1.y - p2.y);
			float sizeZ = 10f;

			Vector3 size = new Vector3(sizeX, sizeY, sizeZ);

			Bounds bounds = new Bounds(center, size);

			// Read before any node is added. Cones are therefore cleared both when nodes were
			// selected before this box and when it adds some.
			bool oldSelection = lc.nodesSelected.Count > 0;

			//search through all the nodes, unless cones are being added to the selection
			if (!(LogicCamera.ModifyGroupSelectionButton() && lc.conesSelected.Count > 0))
			{
				for (int i = 0; i < nodes.childCount; ++i)
				{
					Transform go = nodes.GetChild(i);
					Node node = go.GetComponent<Node>();
					// Hidden nodes are never picked by the box.
					if (go.GetComponent<Node>().isHidden == false)
					{
						if (bounds.Intersects(go.GetComponent<Collider>().bounds))
						{

							if (lc.nodesSelected.Contains(node))
							{
								// With the group modifier, boxing an already selected node toggles
								// it off. Without the modifier it stays selected.
								if (LogicCamera.ModifyGroupSelectionButton())
								{
									//unselect with second selection.
									lc.nodesSelected.Remove(node);
									node.isSelect = false;
									// Uses the local helper, which repaints the rest of the
									// selection afterwards.
									SetInnerColorUnselected(node);
								}
								//else do nothing
							}
							//select
							else
							{
								node.isSelect = true;
								node.SetInnerColorSelected();
								lc.nodesSelected.Add(node);
							}

						}
					}
				}
			}

			// Abort group selection when a node and a selector are caught
			// because we're using one button to select nodes & cones, so if I want
			// to bring in additional nodes to my selection (via a longpress), I
			// will inevitably select all connected selectors as well.
			if (oldSelection || lc.nodesSelected.Count > 0)
				lc.UnselectAllCones ();
			else
				for (int i = 0; i < cones.childCount; ++i)
				{
					Transform go = cones.GetChild(i);
					Cone singleCone = go.GetComponent<Cone>();
					// Cones follow the same toggle rules as nodes.
					if (bounds.Intersects(go.GetComponent<Collider>().bounds))
					{
						if (lc.conesSelected.Contains(singleCone))
						{
							if (LogicCamera.ModifyGroupSelectionButton())
							{
								lc.conesSelected.Remove(singleCone);
								singleCone.SetMaterialUnselected();
							}
						}
						else
						{
							singleCone.SetMaterialSelected();
							lc.conesSelected.Add(singleCone);
						}
					}
				}
		}
	}

	/// <summary>
	/// screen space coordinates driven selection box
	/// </summary>
	/// <param name="vMousePos"></param>
	public void OnMouseDrag(Vector3 vMousePos)
	{
		if (selectionEnabled)
		{
			RectTransform r = GetComponent<RectTransform>();

			// With canvas scaler enabled, solution requires full use of concepts contained in 
			// CanvasScaler, the following works for any given resolution for an OrthoCamera
			Vector3 vPos = vMousePos;

			mouseDelta = vPos - mouseDownPos;

			// The pivot sits on the corner where the press began, so the box grows toward the
			// cursor. For example, dragging left and down gives pivot (1,1).
			selectionBoxPivot.x = mouseDownPos.x < vPos.x ? 0 : 1;
			selectionBoxPivot.y = mouseDownPos.y < vPos.y ? 0 : 1;
			r.pivot = selectionBoxPivot;

			CanvasScaler scaler = MainManager.instance.guiCanvas.GetComponent<CanvasScaler>();
			// Converts screen pixels to canvas units using height only. With a reference height of
			// 1080 on a 540-pixel screen, a 100-pixel drag gives 200 units.
			float scale = scaler.enabled ? scaler.referenceResolution.y / Screen.height : 1f;

			selectionBoxSize.x = Mathf.Abs(mouseDelta.x) * scale;
			selectionBoxSize.y = Mathf.Abs(mouseDelta.y) * scale;
			r.sizeDelta = selectionBoxSize;
		}
	}

	public void ResetSelectionBox()
	{
		GetComponent<Image> ().enabled = false;
		selectionBoxSize.x = 0f;
		selectionBoxSize.y = 0f;
		GetComponent<RectTransform>().sizeDelta = selectionBoxSize;
	}

	/// <summary>
	/// Deselect all selected nodes.
	/// </summary>
	public void Unselect()
	{
		lc.UnselectAllNodes ();
		lc.UnselectAllCones ();
	}

	/// <summary>
	/// Sets the inner color to Unselected unless Node is in the Selection List
	/// </summary>
	public void SetInnerColorUnselected(Node selectedNode)
	{
		selectedNode.SetInnerColorUnselected ();
		for (int i = 0; i < lc.nodesSelected.Count; i++)
		{
			lc.nodesSelected [i].SetInnerColorSelected ();
		}
	}

	/// <summary>
	/// Puts comments and other nodes back on their own z layers before overlaps are tested.
	/// </summary>
	private void ResetZ(Node node)
	{
		Vector3 p = node.transform.position;
		if (node.info.nodeType == ZenneTra.Logic.NodeType.Comment) 
		{
			p.z = FlowCreator.commentsZ;
		} 
		else 
		{
			p.z = FlowCreator.nodesZ;
		}
		node.transform.position = p;
	}

	/// <summary>
	/// Pushes the given node and every selected node off what they overlap. Repeats for at most 20
	/// passes, stopping at the first pass that moves nothing, then redraws their links and all
	/// cones. The given node is handled once even if it is also selected.
	/// </summary>
	public void PreventOverlap(Node selectedNode)
	{
		//reset z positions before selecting possible overlaps.
		if (!lc.nodesSelected.Contains (selectedNode))
			ResetZ (selectedNode);
		for (int k = 0; k < lc.nodesSelected.Count; k++)
		{
			ResetZ (lc.nodesSelected[k]);
		}


		//let's say screen will be pushed at most 10 time in each direction. that's 20 checks at most.
		for (int i = 0; i < 20; i++)
		{
			bool anyToFix = false;
			if (!lc.nodesSelected.Contains (selectedNode)) {
				if (PreventNodeOverlap (selectedNode))
					anyToFix = true;
			}
			for (int k = 0; k < lc.nodesSelected.Count; k++)
			{
				if (PreventNodeOverlap (lc.nodesSelected[k]))
					anyToFix = true;
			}
			//if any iteration of selected nodes needed to be pushed away, recheck the check.
			if (anyToFix)
				continue;
			break;
		}

		//update links
		if (!lc.nodesSelected.Contains (selectedNode))
			selectedNode.UpdateConnectedSplines();
		for (int i = 0; i < lc.nodesSelected.Count; i++)
		{
			lc.nodesSelected[i].UpdateConnectedSplines();
		}

		//update cones
		LogicModule.inst.flowCreator.RefreshAllCones ();
	}

    private bool PreventNodeOverlap(Node node)
	{
		// Comment nodes are never pushed, and other nodes skip them as obstacles.
		if (node.info.nodeType == ZenneTra.Logic.NodeType.Comment) 
		{
			return false;
		}

		bool somethingOverlapped = false;
		// The z is restored at the end, so a push only moves the node in x and y.
		float oldZ = node.transform.position.z;
		float nodeRadius = node.GetComponent<SphereCollider> ().radius;

		foreach(Collider overlapped in Physics.OverlapSphere(node.transform.position, nodeRadius))
		{
			Node n = overlapped.gameObject.GetComponent<Node> ();

			if (n != null && n.info.nodeType == ZenneTra.Logic.NodeType.Comment) 
			{
				continue;
			}

			// A collider with no Node that is not a cone is taken to be a socket, and its owning
			// node counts as the obstacle. Cones keep n null and never cause a push.
			if (n == null && overlapped.gameObject.name != FlowCreator.coneName)
			{
				ZenneTra.Logic.Socket s = overlapped.gameObject.GetComponent<ZenneTra.Logic.Socket>();
				if (s != null)
				{
					n = s.GetNode();
				} else
				{
					Debug.Log("ERROR - " + overlapped.gameObject + " was expected to be a socket");
				}
			}

			// The node's own collider and its own sockets are ignored.
			if (n != null && n.gameObject != node.gameObject)
			{
				if (overlapped.gameObject.name == FlowCreator.socketName)
				{
					float socketRadius = overlapped.GetComponent<SphereCollider> ().radius;
					Vector3 diff = node.transform.position - overlapped.bounds.center;
					// Places the node exactly nodeRadius + socketRadius from the socket centre.
					// For example, radii 0.5 and 0.2 leave the centres 0.7 apart.
					node.transform.position = overlapped.bounds.center + diff.normalized * (nodeRadius + socketRadius);
					somethingOverlapped = true;
				} else
				{
					Vector3 diff = node.transform.position - overlapped.bounds.center;
					// Against another node body, this node's radius is used twice.
					node.transform.position = overlapped.bounds.center + diff.normalized * (nodeRadius + nodeRadius);
					somethingOverlapped = true;
				}
			}
		}
		
		//check if the node's sockets overlap with other groups
		if(node.connectionIn != null)
		{
			if (PreventSocketOverlap(node.connectionIn)) {
				somethingOverlapped = true;
			}
		}
		if(node.connectionOut != null)
		{
			if (PreventSocketOverlap(node.connectionOut)) {
				somethingOverlapped = true;
			}
		}
		//check selectors
		foreach(var selector in node.connectionOutSelectors)
		{
			if (PreventSocketOverlap(selector)) {
				somethingOverlapped = true;
			}
		}
		//check attributes
		foreach(var attribute in node.attributes)
		{
			if (PreventSocketOverlap(attribute)) {
				somethingOverlapped = true;
			}
		}

		Vector3 pos = node.transform.position;
		pos.z = oldZ;
		node.transform.position = pos;

		return somethingOverlapped;
	}

	/// <summary>
	/// Resolves an overlap of one socket by moving its owner node away from the other node's
	/// centre. The socket itself is not moved.
	/// </summary>
	private bool PreventSocketOverlap(ZenneTra.Logic.Socket socket)
	{
		float outSeparation = 0.75f;
		float inSeparation = 1.2f;
		float outSeparation2 = 0.4f;
		float inSeparation2 = 0.6f;
		bool somethingOverlapped = false;
		Node node = socket.GetNode ();
		float nodeRadius = node.GetComponent<SphereCollider> ().radius;
		SphereCollider sphereCollider = socket.GetComponent<SphereCollider> ();
		float socketRadius = sphereCollider.radius;

		foreach(Collider overlapped in Physics.OverlapSphere(sphereCollider.bounds.center, socketRadius))
		{
			Node n = overlapped.gameObject.GetComponent<Node> ();
			
			if (n != null && n.info.nodeType == ZenneTra.Logic.NodeType.Comment) 
			{
				continue;
			}
			
			if (n == null && overlapped.gameObject.name != FlowCreator.coneName)
			{
				ZenneTra.Logic.Socket s = overlapped.gameObject.GetComponent<ZenneTra.Logic.Socket>();
				if (s != null)
				{
					n = s.GetNode();
				} else
				{
					Debug.Log("ERROR - " + overlapped.gameObject + " was expected to be a socket");
				}
			}
			
			if (n != null && n.gameObject != socket.GetNode().gameObject)
			{
				if (overlapped.gameObject.name == FlowCreator.socketName)
				{
					// Socket against socket adds a gap of 1.2, or 0.75 if either socket is an out
					// socket. For example, node radius 0.5 and socket radius 0.2 with an out
					// socket give 0.5+0.5+0.2+0.2+0.75 = 2.15 between node centres.
					float newSeparation = inSeparation;
					if (socket.info.direction == ZenneTra.Logic.SocketDirection.Out || overlapped.gameObject.GetComponent<ZenneTra.Logic.Socket>().info.direction == ZenneTra.Logic.SocketDirection.Out)
					{
						newSeparation = outSeparation;
					}
					Vector3 diff = node.transform.position - n.transform.position;
					node.transform.position = n.transform.position + (diff.normalized * (nodeRadius + nodeRadius + socketRadius + socketRadius + newSeparation));
					somethingOverlapped = true;
				} else
				{
					// Socket against a node body adds 0.6, or 0.4 for an out socket.
					float newSeparation2 = inSeparation2;
					if (socket.info.direction == ZenneTra.Logic.SocketDirection.Out)
					{
						newSeparation2 = outSeparation2;
					}
					Vector3 diff = node.transform.position - n.transform.position;
					node.transform.position = n.transform.position + (diff.normalized * (nodeRadius + nodeRadius + socketRadius + newSeparation2));
					somethingOverlapped = true;
				}
			}
		}

		return somethingOverlapped;
	}
	#region Duplicate Flow Logic
	/// <summary>
	/// Saves all the current selected nodes to the given FlowData object.
	/// </summary>
	public void SaveSelectedFlowData (FlowData data)
	{
		// Replaces any nodes already in data instead of appending.
		data.nodeList.Clear ();

		foreach(Node n in lc.nodesSelected)
		{
			NodeData nodeData = n.SaveNodeData();
			data.nodeList.Add(nodeData);
		}
	}

	/// <summary>
	/// Copies the flow selection into a FlowData object.
	/// </summary>
	public FlowData CopyFlowSelection(string name)
	{
		Debug.Log("Copy flow to " + name);
		FlowData data = new FlowData ();
		data.fileName = name;
		data.version = LogicModule.inst.nodeLibrary.version;
		SaveSelectedFlowData (data);
		return data;
	}

	public void DuplicateFlow(FlowData flowData)
	{
		PasteFlow (flowData, duplicateOffset);
	}

	public bool PasteFlow(FlowData flowData)
	{
		// A null flow goes straight to the overload, which reports nothing to paste.
		if (flowData == null)
			return PasteFlow (flowData, Vector3.zero);

		// Centres the pasted group on the screen by moving the mean of the saved positions to the
		// world point under the screen centre. For example, nodes at (0,0) and (4,2) average to
		// (2,1); with the centre at (10,10) the offset is (8,9).
		Vector3 avg = Vector3.zero;
		foreach(NodeData nodeData in flowData.nodeList)
		{
			avg += nodeData.position;
		}
		avg /= flowData.nodeList.Count;
		avg.z = 0;

		Vector3 screenCenter = new Vector3 (Screen.width * 0.5f, Screen.height * 0.5f, 0);
		Vector3 worldScreenCenter = LogicModule.inst.logicCamera.GetComponent<Camera> ().ScreenToWorldPoint (screenCenter);
		worldScreenCenter.z = 0;

		Vector3 offset = worldScreenCenter - avg;
		
		bool result = PasteFlow (flowData, offset);
		return result;
	}

	public bool PasteFlow (FlowData flowData, Vector3 offset)
	{
		if (LogicModule.inst.inputUI.userInputMode)
			return false;

		if (flowData == null)
		{
			Debug.Log ("Nothing to paste");
			return false;
		}

		// dont paste new nodes if there are too many nodes
		for (int i = 0; i < flowData.nodeList.Count; i++)
		{
			if (flowData.nodeList [i] != null)
				if (!LogicModule.inst.flowCreator.IsNodeInsertionAllowed(flowData.nodeList[i].nodeName, flowData.nodeList[i].custom))
					return false;
		}

		// StartCoroutine runs the coroutine until its first yield before returning. Only that
		// first part sees the guard and flag set.
		LogicModule.inst.toolbox.diveStackGuard = true;
		LogicModule.inst.insidePasteFlow = true;
		MainManager.instance.StartCoroutine (PasteFlowInternal (flowData, offset));
		LogicModule.inst.insidePasteFlow = false;

		// dive stack guard should really be attached to this post process callback, i realize
		// but that broke for some reason I don't understand so lets leave this comment here
		// and hope for the best. might be a good thing to revisit in the future.
		LogicModule.inst.toolbox.diveStackGuard = false;

		// True means the paste was started, not finished; the nodes appear later.
		return true;
	}

	private IEnumerator PasteFlowInternal(FlowData flowData, Vector3 offset)
	{
		Dictionary<Guid, Node> loadedNodes = new Dictionary<Guid, Node>();

		// LoadFlow fills loadedNodes with the new nodes. These then replace the current selection
		// so they move together.
		yield return MainManager.instance.StartCoroutine(LogicModule.inst.flowCreator.LoadFlow(flowData, false, true, loadedNodes, false));

		Unselect();

		foreach (Node node in loadedNodes.Values)
		{
			lc.nodesSelected.Add (node);
			node.isSelect = true;
		}

		if (lc.nodesSelected.Count == 0)
		{
			yield break;
		}

		for (int i = 0; i < lc.nodesSelected.Count; i++) 
		{
			Node node = lc.nodesSelected[i];
			node.position += offset;
		}

		for(int i = 0; i < lc.nodesSelected.Count; i++)
		{
			PreventOverlap(lc.nodesSelected[i]);
		}

		// Refreshes the node search so the pasted nodes are listed.
		LogicModule.inst.nodeSearch.Search ();
	}
	#endregion
	 
	public void PrintSelection()
	{
		Debug.Log ("Selected nodes:");
		for(int i = 0; i < lc.nodesSelected.Count; i++)
		{
			Debug.Log (" * " + lc.nodesSelected[i].name);
		}
	}
}
