/*
 * Turns mouse and keyboard input over a workspace rectangle into camera motion, selection and
 * socket wiring for a node graph. Each frame, Update polls the cursor, scroll wheel and three
 * mouse buttons, and turns button edges into OnMouseDown or OnMouseUp and cursor motion into
 * OnMouseMove. It then handles keys and eases the camera toward camTargetPos. With the left button
 * a user can capture a socket and drag out a temporary spline connection, capture a node and drag
 * the selection, toggle node or cone selection, or start a selection box. The right button pans
 * and the middle button recenters. Start must run before Update, since it caches the LogicModule
 * references the handlers use.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;
using ZenneTra.Logic;

public class LogicCamera : MonoBehaviour
{
	/// <summary>
	/// These indices follow Unity's Input.GetMouseButton numbering (0 left, 1 right, 2 middle) and
	/// also index mouseBtnState.
	/// </summary>
	public const int panMouseButton = 1;
	public const int resetMouseButton = 2;
	public const int selectMouseButton = 0;

	public LogicInput_Vector		InputVectorPrefab;
	public LogicInput_Toggle		InputTogglePrefab;
	public LogicInput_Object		InputObjectPrefab;
	public LogicInput_Text			InputTextPrefab;
	public LogicInput_Rename		InputVariablePrefab;
	public LogicInput_Asset			InputAssetPrefab;
	public LogicInput_Options		InputOptionsPrefab;
	public LogicInput_Enumerable	InputEnumerablePrefab;
	public LogicInput_Color			InputColorPrefab;

	/// <summary>
	/// Static and updated only by OnMouseMove, so it keeps its last value while the cursor is
	/// still; it gates mouse-down handling and scroll zoom.
	/// </summary>
	public static bool isMouseInsideWorkspace = false;
	/// <summary>
	/// Refreshed at the start of every Update from LogicInput_Base.Exists; while true, scroll zoom
	/// and key handling are skipped.
	/// </summary>
	private bool isLogicInputPresent = false;

	public float zoomSensitivity = 10f;
	public float zoomTouchSensitivity = 10f;
	/// <summary>
	/// The "max" zoom is the smaller, closer bound: perspective camera z is kept between maxZoom
	/// and minZoom, and orthographic size between maxOrthoZoom and minOrthoZoom.
	/// </summary>
	public float maxZoom = 2f;					//for perspective
	public float minZoom = 100f;				//for perspective
	public float maxOrthoZoom = 2f;				//for orthographic
	public float minOrthoZoom = 40f;			//for orthographic
	public float panSensitivity = 0.10f;

	public FlowCreator flowCreator;
	private SelectionBox selectionBox;
	/// <summary>
	/// Held state per button from the previous poll; UpdateMBState compares it with the live state
	/// to detect presses and releases.
	/// </summary>
	bool[] mouseBtnState = new bool[3];
	/// <summary>
	/// Limit on the length of the screen-space pan step before it is scaled into world units.
	/// </summary>
	public float panMaxDelta = 200f;
	private RectTransform workspace;
	/// <summary>
	/// Scroll changes only this target; UpdateCamPosition eases the camera's real orthographicSize
	/// toward it.
	/// </summary>
	private float targetOrthoSize;
	public Vector3 panPrevPos, panDelta;
	/// <summary>
	/// Position the camera glides toward each frame; pan, zoom and CameraGoTo all write here rather
	/// than to the transform.
	/// </summary>
	public Vector3 camTargetPos;
	/// <summary>
	/// Captured in Start and used by CenterCamera when the graph has no nodes.
	/// </summary>
	private Vector3 camResetPos;
	public List<Node> nodesSelected = new List<Node>();
	public List<Cone> conesSelected = new List<Cone>();
	private float selectionTime = 0f;
	private float selectionTimeInterval = 0f;
	private float rightClickTimeInterval = 0f, rightClickTime = 0f;
	private float leftClickTimeInterval = 0f, leftClickTime = 0f;

	[HideInInspector]
	public static float doubleClickMaxInterval = 0.4f;
	/// <summary>
	/// Realtime of the last right-button release, used to detect a double click.
	/// </summary>
	private float _rightTouchUpLastTime = 0f;

	/// <summary>
	/// Pipe mesh and cursor-following end of the temporary connection while a socket is being
	/// dragged; both are null otherwise.
	/// </summary>
	private SplinePathMeshBuilder targetSplineBuilder;
	private CurvySplineSegment targetSplineSegment;

	private Node nodeCaptured = null;
	private ZenneTra.Logic.Socket socketCapture;
	private ZenneTra.Logic.Socket socketOver;

	/// <summary>
	/// Last screen cursor position, with z stamped to the camera's z; vMousePosDelta is its change
	/// since the previous move.
	/// </summary>
	public Vector3 vMousePos;
	public Vector3 vMousePosDelta;

	bool _isPanActive = false;
	/// <summary>
	/// True while the camera glides to a new x/y centre; it blocks further cursor recentering on
	/// scroll until the camera is within 0.1 units of its target.
	/// </summary>
	bool zoomCentering = false;

	// Use this for initialization
	void Start()
	{
		targetOrthoSize = GetComponent<Camera>().orthographicSize;
		camResetPos = transform.position;
		selectionBox = LogicModule.inst.selectionBox;
		flowCreator = LogicModule.inst.flowCreator;
		workspace = LogicModule.inst.workspace;
	}

	public bool isMBD_Pan
	{
		get
		{
			return mouseBtnState[panMouseButton];
		}
	}
	public bool isMBD_Select
	{
		get
		{
			return mouseBtnState[selectMouseButton];
		}
	}
	public bool isMBD_Reset
	{
		get
		{
			return mouseBtnState[resetMouseButton];
		}
	}
	public bool isMBD_Any
	{
		get
		{
			if(mouseBtnState[panMouseButton])	return true;
			if(mouseBtnState[selectMouseButton])	return true;
			if(mouseBtnState[resetMouseButton])	return true;
			return false;
		}
	}

	void UpdateMBState(int btnIndex)
	{
		// State is recorded even when a press is ignored, so a later release still reaches
		// OnMouseUp; OnMouseUp must therefore cope with releases that had no handled press.
		bool currentState = Input.GetMouseButton(btnIndex);
		if(mouseBtnState[btnIndex] != currentState)
		{
			mouseBtnState[btnIndex] = currentState;
			if(currentState)
			{
				if(!isMouseInsideWorkspace)							return;
				if(PopupManager.instance.isAnyPopupOpen)			return;
				OnMouseDown(btnIndex);
			}
			else
			{
				OnMouseUp(btnIndex);
			}
		}
	}

	void UpdateMouse()
	{
		Vector3 mousePos = Input.mousePosition;
		// The z stamp matches the one UpdateCamPosition keeps in vMousePos, so only x/y cursor
		// changes count as movement.
		mousePos.z = transform.position.z;
		if( mousePos.x != vMousePos.x ||
		    mousePos.y != vMousePos.y ||
		    mousePos.z != vMousePos.z )
		{
			vMousePosDelta = mousePos - vMousePos;
			vMousePos = mousePos;

			OnMouseMove();
		}

		if(isMouseInsideWorkspace)
		{
			float scrollAxis = Input.GetAxis("Mouse ScrollWheel");
			// Scroll zoom is refused while a selection box, drag-and-drop, popup, text edit or
			// logic input is active.
			bool canScrollZoom = true;
			if(selectionBox.isTouchDown){
				canScrollZoom = false;
			}
			if(LogicDraggable.draggingAndDropping){
				canScrollZoom = false;
			}
			if(PopupManager.instance.isAnyPopupOpen){
				canScrollZoom = false;
			}
			if(LogicModule.inst.inputUI.IsInputFieldEditing()){
				canScrollZoom = false;
			}
			if(isLogicInputPresent){
				canScrollZoom = false;
			}
			if(scrollAxis != 0){
				if(canScrollZoom)	OnMouseScroll(scrollAxis);
			}
		}

		// Select is polled before pan, so if both are pressed in one frame, the selection box or
		// capture started by select makes the pan press be refused.
		UpdateMBState(selectMouseButton);
		UpdateMBState(panMouseButton);
		UpdateMBState(resetMouseButton);
	}

	void UpdateKeys()
	{
		if(isLogicInputPresent)		return;
		if(!LogicModule.inst.inputUI.IsInputFieldEditing()){
			// && binds tighter than ||, so Toolbox.showAttributeValues shows values even when the
			// key is up or the search bar has focus.
			flowCreator.ShowAttributeValues(Input.GetKey(InputManager.showAttributeValue) && !OMap.Get<SearchBar>().myText.isFocused || Toolbox.showAttributeValues);
		}

		// Deletion waits until no mouse button is held and no input field has focus.
		if(Input.GetKeyDown(InputManager.deleteSelected) && !isMBD_Any && !Utilities.AnyInputFocused())
		{
			DeleteSelectedNodes();
		}
	}

	/// <summary>
	/// Every selected node gets a delete history record and the node deletions are saved as one
	/// state; cone disconnects are then recorded and saved as a separate state. Comment and custom
	/// nodes are also removed from the search index, and the search is rerun once at the end.
	/// </summary>
	public void DeleteSelectedNodes()
	{
		bool somethinkHasBeenDeleted = false;
		bool searchIsNeedToRun = false;
		foreach(Node node in nodesSelected){
			HistoryEngine.inst.AddRecord(new HistoryRecDelete(node));
			if(node.info.nodeType == NodeType.Comment || node.custom){
				Node.RemoveNodeFromSearch(node);
				searchIsNeedToRun = true;
			}
			somethinkHasBeenDeleted = true;
		}
		nodesSelected.Clear();
		HistoryEngine.inst.SaveState();
		foreach(Cone cone in conesSelected){
			HistoryEngine.inst.AddRecord(new HistoryRecSocketDisconnect(cone));
			somethinkHasBeenDeleted = true;
		}
		conesSelected.Clear();
		if(somethinkHasBeenDeleted)
		{
			HistoryEngine.inst.SaveState();
		}
		if(searchIsNeedToRun){
			LogicModule.inst.nodeSearch.Search();
		}
	}

	void OnMouseScroll(float scrollValue)
	{
		Camera camera = GetComponent<Camera>();

		if(camera.orthographic)
		{
			// A positive scroll shrinks the orthographic size, which zooms in: with sensitivity
			// 10, a scroll of 0.1 takes a size of 20 to 19, clamped to the 2 to 40 range.
			targetOrthoSize += scrollValue * -zoomSensitivity;

			bool reachZoomLimit = false;

			if(targetOrthoSize < maxOrthoZoom)
			{	
				targetOrthoSize = maxOrthoZoom;
				reachZoomLimit = true;
			}

			if(targetOrthoSize > minOrthoZoom)	targetOrthoSize = minOrthoZoom;

			// The view recenters on the cursor only when the ray hits a collider, no pan or glide
			// is running, and the zoom did not just hit the close limit.
			if(!isMBD_Pan && !zoomCentering && !reachZoomLimit)
			{
				Vector3 mousePos = Input.mousePosition;
				mousePos.z = transform.position.z;
				Ray mouseRay = GetComponent<Camera>().ScreenPointToRay(mousePos);
				RaycastHit mouseHit;
				if(Physics.Raycast(mouseRay, out mouseHit))
				{
					Vector3 TargetOnWorld = camera.ScreenToWorldPoint(mousePos);
					camTargetPos.x = TargetOnWorld.x;
					camTargetPos.y = TargetOnWorld.y;
					zoomCentering = true;
				}
			}
		}
		else if(isMBD_Pan)
		{
			// While panning in perspective, zoom moves straight along z and is clamped to the
			// maxZoom to minZoom range.
			camTargetPos.z -= scrollValue * zoomSensitivity;
			if(camTargetPos.z < maxZoom)	camTargetPos.z = maxZoom;
			if(camTargetPos.z > minZoom)	camTargetPos.z = minZoom;
		}
		else
		{
			// zoom to cursor
			Vector3 cursorPosition = Input.mousePosition;
			cursorPosition.z = transform.position.z;
			Ray ray = camera.ScreenPointToRay(cursorPosition);
			// Moving along the cursor's ray keeps the point under the cursor roughly in place; a
			// step that would leave the z range is undone whole rather than clamped.
			Vector3 zoomDelta = ray.direction * scrollValue * zoomSensitivity;
			camTargetPos += zoomDelta;

			if(camTargetPos.z < maxZoom)	camTargetPos -= zoomDelta;
			if(camTargetPos.z > minZoom)	camTargetPos -= zoomDelta;
		}
	}

	void OnMouseEnterWorkspace()
	{
		selectionBox.isActive = true;
	}
	void OnMouseLeaveWorkspace()
	{
		selectionBox.isActive = false;
	}

	public bool isPanActive
	{
		get
		{
			return _isPanActive;
		}
		// Any change of state clears the old delta and anchors panPrevPos at the current cursor,
		// so the first drag frame doesn't jump.
		set
		{
			if(_isPanActive == value)	return;
			_isPanActive = value;
			panDelta = Vector3.zero;
			panPrevPos = vMousePos;
		}
	}

	void UpdateCamPosition(bool forceUpdate = false)
	{
		Vector3 curPos = transform.position;
		bool needToDoUpdate = false;
		if(isPanActive || forceUpdate)	// Pan
		{
			// The screen delta becomes a world step scaled by camera z, so a far camera pans
			// faster. Example: 10 px × (20 × 0.1 × 0.016) gives 0.32 units, with y flipped. The
			// scaled value stays in panDelta, so after the cursor stops it is scaled again each
			// frame and the remaining drift shrinks quickly.
			panDelta = Vector3.ClampMagnitude(panDelta, panMaxDelta);
			panDelta.x *= (camTargetPos.z * panSensitivity * Time.deltaTime);
			panDelta.y *= (camTargetPos.z * panSensitivity * Time.deltaTime * -1);
			camTargetPos += panDelta;
			needToDoUpdate = true;
		}

		Camera camera = GetComponent<Camera>();
		if( camera.orthographicSize != targetOrthoSize || forceUpdate)
		{
			// Exponential easing: each frame closes deltaTime × zoomSensitivity of the gap (about
			// 16% at 60 fps with sensitivity 10). Copying the size into camTargetPos.z makes pan
			// speed follow the orthographic zoom.
			camera.orthographicSize += (targetOrthoSize - camera.orthographicSize) * Time.deltaTime * zoomSensitivity;
			camTargetPos.z = camera.orthographicSize;
			needToDoUpdate = true;
		}

		if( curPos.x != camTargetPos.x ||
		    curPos.y != camTargetPos.y ||
		    curPos.z != camTargetPos.z ||
		    forceUpdate)	// Zoom
		{
			// Each frame the position closes 0.85 × deltaTime × zoomSensitivity of its gap to the
			// target; zoomCentering clears once the gap falls below 0.1.
			curPos = Vector3.Lerp(curPos, camTargetPos, Time.deltaTime * zoomSensitivity * 0.85f);
			if(zoomCentering && Vector3.Distance(curPos, camTargetPos) < 0.1f)
			{
				zoomCentering = false;
			}
			needToDoUpdate = true;
		}

		if(needToDoUpdate)
		{
			transform.position = curPos;

			// vMousePos.z follows the camera so the z stamp in UpdateMouse matches and triggers no
			// false move; the z change is kept in vMousePosDelta.
			float deltaCamZtoMouseZ = curPos.z - vMousePos.z;
			vMousePos.z += deltaCamZtoMouseZ;
			vMousePosDelta.z = deltaCamZtoMouseZ;
		}
	}

	/// <summary>
	/// Returns to an idle state: clears both selections, releases any captured node, discards the
	/// in-progress connection and stops panning.
	/// </summary>
	public void BreakAllInteractions()
	{
		UnselectAllCones();
		UnselectAllNodes();
		if (nodeCaptured != null) {
			nodeCaptured.isTouchDown = false;
			nodeCaptured = null;
		}
		if (socketCapture != null) {
			DeleteTargetSocketConnection ();

			socketCapture.isTouchDown = false;
			socketCapture = null;
		}
		socketOver = null;
		isPanActive = false;
	}

	void OnMouseMove()
	{
		if(RectTransformUtility.RectangleContainsScreenPoint(workspace, Input.mousePosition, null))
		{
			if(!isMouseInsideWorkspace)
			{
				isMouseInsideWorkspace = true;
				OnMouseEnterWorkspace();
			}
		}
		else
		{
			if(isMouseInsideWorkspace)
			{
				isMouseInsideWorkspace = false;
				OnMouseLeaveWorkspace();
			}
		}

		if(!isMouseInsideWorkspace)		return;

		// A popup opening mid-pan ends the pan; otherwise the delta since the last move feeds
		// UpdateCamPosition.
		if(isPanActive)
		{	
			if(PopupManager.instance.isAnyPopupOpen)
			{
				isPanActive = false;
			}
			else
			{
				panDelta = vMousePos - panPrevPos;
				panPrevPos = vMousePos;
			}
		}

		// A socket drag takes priority and returns early, so node dragging and the selection box
		// are not updated while a socket is captured.
		if(socketCapture != null)
		{
			Vector3 cursorPosition = vMousePos;
			cursorPosition.z = transform.position.z;

			// Holding a modifier drops the temporary connection and drags the socket's angle
			// instead; releasing it ends the angle drag, and the connection is recreated on this
			// move if ConnectionIsAvailable allows.
			if(isAnyModifyBtnPressed == true)
			{
				DeleteTargetSocketConnection();
				socketCapture.DragForAngle();
			}
			else
			{
				if(socketCapture.isDragAngle)
				{
					socketCapture.DragForAngleEnd();
				}
				Ray targetRay = GetComponent<Camera>().ScreenPointToRay(cursorPosition);
				RaycastHit targetHit;
				// socketOver is set only when the hit object has a Socket that is not the captured
				// one itself.
				socketOver = null;

				if(Physics.Raycast(targetRay, out targetHit)){
					socketOver = targetHit.transform.GetComponent<ZenneTra.Logic.Socket>();

					if(socketOver == socketCapture){
						socketOver = null;
					}
				}

				if(socketCapture.activeSplineSegment == null)
				{
					if(socketCapture.ConnectionIsAvailable())
					{
						CreateTargetSocketConnection();
					}
				}

				cursorPosition = GetComponent<Camera>().ScreenToWorldPoint(cursorPosition);
				// The free end is placed 0.1 below the z of the captured socket's node.
				cursorPosition.z = socketCapture.GetNode().transform.position.z - 0.1f;

				UpdateTargetSocketConnection(cursorPosition);
			}
			return;
		}

		if(nodeCaptured != null)
		{
			Camera camera = GetComponent<Camera>();
			// The screen movement is turned into a world delta from the current and previous
			// cursor positions, and every selected node is moved by that same delta.
			Vector3 mouseWorldPos = camera.ScreenToWorldPoint(vMousePos);
			Vector3 oldMouseWorldPos = camera.ScreenToWorldPoint(vMousePos - vMousePosDelta);
			Vector3 deltaPos = mouseWorldPos - oldMouseWorldPos;

			foreach(Node node in nodesSelected){
				node.OnDrag(deltaPos);
			}
		}

		if(selectionBox.isTouchDown)
		{
			selectionBox.OnMouseDrag(vMousePos);
		}
	}

	public void UpdateTargetSocketConnection(Vector3 cursorPosition)
	{
		// Does nothing until CreateTargetSocketConnection has set the target segment.
		if(targetSplineSegment != null)
		{
			targetSplineSegment.Position = cursorPosition;

			if(socketCapture.info.direction == SocketDirection.In)
			{
				ZenneTra.Logic.Socket.SwitchCurveSide (socketCapture.activeSplineSegment, targetSplineSegment);
			}
			else
			{
				ZenneTra.Logic.Socket.SwitchCurveSide (targetSplineSegment, socketCapture.activeSplineSegment);
			}

			// Three states for the cone material: 0 means no socket under the cursor, -1 a socket
			// that is on the same node or rejected by IsCanConnect, and 1 a valid target.
			int isConnectionAvailable = 0;

			if(targetSplineSegment != null && socketOver != null)
			{
				isConnectionAvailable = -1;

				if(socketOver.GetNode() != socketCapture.GetNode())
				{
					if(socketCapture.IsCanConnect(socketOver, targetSplineSegment))
					{
						isConnectionAvailable = 1;
					}
				}
			}

			bool isFlow = socketCapture.info.type == SocketType.Connection;

			Material targetMaterial = flowCreator.activeCone.SetMaterial(isConnectionAvailable, isFlow);
			if(targetMaterial != null)
			{
				MeshRenderer meshRenderer = targetSplineBuilder.GetComponent<MeshRenderer>();
				meshRenderer.material = targetMaterial;
			}

			// For Variable-direction sockets whose type is not Connection, the cone is hidden.
			if(!isFlow && socketCapture.info.direction == SocketDirection.Variable){
				flowCreator.activeCone.gameObject.SetActive(false);
			}

			flowCreator.activeCone.PositionOnSpline();
		}
	}

	/// <summary>
	/// Builds a two-point Bezier spline under flowCreator.curves. For In sockets the ends are
	/// swapped so the spline still runs from output to input. The captured socket's end is pinned
	/// at its origin and the other end becomes targetSplineSegment. A pipe mesh builder renders it,
	/// and the direction cone is shown only for In and Out sockets.
	/// </summary>
	public void CreateTargetSocketConnection()
	{
		CurvySpline connectionSpline = CurvySpline.Create();
		connectionSpline.Interpolation = CurvyInterpolation.Bezier;
		connectionSpline.transform.parent = flowCreator.curves;

		CurvySplineSegment output = connectionSpline.Add();
		CurvySplineSegment input = connectionSpline.Add();

		output.transform.localScale = flowCreator.splineScale;
		input.transform.localScale = flowCreator.splineScale;

		if(socketCapture.info.direction == SocketDirection.In)
		{
			CurvySplineSegment temp = output;
			output = input;
			input = temp;
		}

		output.Position = socketCapture.origin.position;
		socketCapture.activeSplineSegment = output;
		targetSplineSegment = input;

		SplinePathMeshBuilder pipeBuilder = SplinePathMeshBuilder.Create();
		pipeBuilder.transform.parent = flowCreator.curves;

		pipeBuilder.ScaleModifier = SplinePathMeshBuilder.MeshScaleModifier.ControlPoint;

		MeshRenderer pipeRenderer = pipeBuilder.GetComponent<MeshRenderer>();
		if(socketCapture.info.type == SocketType.Flow)	pipeRenderer.material = flowCreator.splineMaterialFlow;
		else											pipeRenderer.material = flowCreator.splineMaterialVariable;

		pipeBuilder.Spline = connectionSpline;
		pipeBuilder.CapSegments = 3;
		pipeBuilder.CapWidth = 2f;
		pipeBuilder.CapHeight = 2f;

		if(	socketCapture.info.direction == SocketDirection.In ||
		   socketCapture.info.direction == SocketDirection.Out)
		{
			flowCreator.activeCone.spline = connectionSpline;
			flowCreator.activeCone.gameObject.SetActive(true);
			flowCreator.activeCone.PositionOnSpline();

			if(socketCapture.info.type == SocketType.Flow)
			{
				flowCreator.activeCone.SetMaterial(flowCreator.splineMaterialFlowSelected);
			}
			else
			{
				flowCreator.activeCone.SetMaterial(flowCreator.splineMaterialVariableSelected);
			}
		}

		targetSplineBuilder = pipeBuilder;
	}

	/// <summary>
	/// socketCapture must be non-null because it is read at once. Destroys the splines, pipe mesh
	/// and segment object, hides the cone and nulls the references, so the next move can build a
	/// fresh connection.
	/// </summary>
	public void DeleteTargetSocketConnection()
	{
		if(socketCapture.activeSplineSegment != null)
		{
			if(socketCapture.activeSplineSegment.Spline != null)
			{
				socketCapture.activeSplineSegment.Spline.Destroy();
			}

			Destroy(socketCapture.activeSplineSegment.gameObject);
			socketCapture.activeSplineSegment = null;
		}

		if(targetSplineSegment != null)
		{
			if(targetSplineSegment.Spline != null)
			{
				targetSplineSegment.Spline.Destroy();
			}

			Destroy(targetSplineBuilder.gameObject);
			targetSplineSegment = null;
		}

		flowCreator.activeCone.gameObject.SetActive(false);

		if(targetSplineBuilder != null)
		{
			Destroy(targetSplineBuilder.gameObject);
		}

		targetSplineBuilder = null;
	}

	public void UnselectAllNodes()
	{
		foreach(Node node in nodesSelected){
			node.isSelect = false;
		}
		nodesSelected.Clear();
	}

	public void UnselectAllCones()
	{
		foreach(Cone cone in conesSelected){
			cone.isSelect = false;
		}
		conesSelected.Clear();
	}

	protected void OnMouseDown(int btnIndex)
	{
		switch(btnIndex)
		{
		case selectMouseButton:
		{
			// Clicks are ignored while panning or while the module is loading.
			if(isPanActive)		return;
			if(LogicModule.inst.IsLoading)	return;
			bool isModifyBtnPressed = isAnyModifyBtnPressed;

			Ray mouseRay = GetComponent<Camera>().ScreenPointToRay(vMousePos);
			RaycastHit mouseHit;
			Transform targetTransform = null;

			if(Physics.Raycast(mouseRay, out mouseHit))
			{
				targetTransform = mouseHit.transform;
			}

			Node target = null;

			// A socket hit captures the socket and returns before any selection change.
			if(targetTransform != null && targetTransform.name == FlowCreator.socketName)
			{
				socketCapture = targetTransform.GetComponent<ZenneTra.Logic.Socket>();
				socketCapture.isTouchDown = true;
				return;
			}

			Cone trgConeObj = null;
			if(targetTransform != null && targetTransform.name == FlowCreator.coneName){
				trgConeObj = targetTransform.GetComponent<Cone>();
			}
			// A modifier click toggles a cone only when no nodes are selected, so modifier
			// selection never mixes nodes and cones. A plain click makes the cone the only
			// selection unless it was already selected, which keeps a group intact for dragging.
			if(trgConeObj == null){
				if(!isModifyBtnPressed){
					if(conesSelected.Count > 0){
						UnselectAllCones();
					}
				}
			}else{
				if(isModifyBtnPressed){
					if(nodesSelected.Count == 0){
						trgConeObj.isSelect = !trgConeObj.isSelect;
						if(trgConeObj.isSelect){
							conesSelected.Add(trgConeObj);
						}else{
							conesSelected.Remove(trgConeObj);
						}
					}
				}else{
					UnselectAllNodes();
					if(!trgConeObj.isSelect){
						UnselectAllCones();
						trgConeObj.isSelect = true;
						conesSelected.Add(trgConeObj);
					}
				}
			}

			target = targetTransform == null ? null : targetTransform.GetComponent<Node>();

			// Any leftover capture is released before a new target is chosen.
			if(nodeCaptured != null)
			{
				nodeCaptured.isTouchDown = false;
				nodeCaptured = null;
			}

			if(target == null){
				if(isModifyBtnPressed){
					//do nothing
				}else{
					if(nodesSelected.Count > 0){
						UnselectAllNodes();
					}
				}
			}
			else
			{
				nodeCaptured = target;
				target.isTouchDown = true;
				// Nodes follow the same toggle and sole-selection rules as cones; the clicked node
				// is captured either way, so dragging starts from it.
				if(isModifyBtnPressed){
					if(conesSelected.Count == 0){
						target.isSelect = !target.isSelect;
						if(target.isSelect){
							nodesSelected.Add(target);
						}else{
							nodesSelected.Remove(target);
						}
					}
				}else{
					UnselectAllCones();
					if(!target.isSelect){
						UnselectAllNodes();
						target.isSelect = true;
						nodesSelected.Add(target);
					}
				}
			}

			// A box selection starts only on a plain click that hit no cone, node or socket while
			// no popup is open.
			if( !isModifyBtnPressed		&&
			    trgConeObj == null		&&
			    nodeCaptured == null	&&
			    socketCapture == null	&&
			    !PopupManager.instance.isAnyPopupOpen)
			{
				selectionBox.isTouchDown = true;
			}
			break;
		}
		case panMouseButton:
			{
				// Panning is refused during drag-and-drop, popups, node or socket capture, and box
				// selection.
				if(LogicDraggable.draggingAndDropping)				return;
				if(PopupManager.instance.isAnyPopupOpen)			return;
				if(nodeCaptured != null || socketCapture != null)	return;
				if(selectionBox.isTouchDown)						return;
				isPanActive = true;
				break;
			}
		case resetMouseButton:
			{
				// A middle click recenters on the graph unless something is captured or a box
				// selection is active.
				if(nodeCaptured != null || socketCapture != null)	return;
				if(selectionBox.isTouchDown)						return;
				CenterCamera();
				break;
			}
		}
	}

	protected void OnMouseUp(int btnIndex)
	{
		switch(btnIndex)
		{
		case selectMouseButton:
			{
				if (socketCapture != null) {

					// The connection check runs before the temporary spline is destroyed, because
					// IsCanConnect is given targetSplineSegment.
					bool isCanConnection = socketCapture.IsCanConnect(socketOver, targetSplineSegment);
					DeleteTargetSocketConnection ();
					if (isCanConnection)
					{
						Log.LogT("Connect sockets");
						socketCapture.ConnectTo (socketOver);

						HistoryEngine.inst.AddRecord(new HistoryRecSocketConnect(socketCapture, socketOver));
						HistoryEngine.inst.SaveState();
					}

					socketCapture.isTouchDown = false;
					socketCapture = null;
					socketOver = null;
				}

				// If the captured node was being dragged, every selected node gets OnDragEnd; the
				// history state is saved on every node release.
				if (nodeCaptured != null) {

					if(nodeCaptured.isDragNow){
						foreach(Node node in nodesSelected){
							node.OnDragEnd();
						}
					}

					nodeCaptured.isTouchDown = false;
					nodeCaptured = null;

					HistoryEngine.inst.SaveState();
				}

				selectionBox.isTouchDown = false;
				break;
			}
		case panMouseButton:
			{
				// Two right releases within doubleClickMaxInterval (0.4 s of real time, unaffected
				// by time scale) call JumpOutCustomNode; any release also ends the pan.
				float doubleClickTime = Time.realtimeSinceStartup;
				if (doubleClickTime - _rightTouchUpLastTime <= doubleClickMaxInterval)
				{
					LogicModule.inst.toolbox.JumpOutCustomNode();
				}
				_rightTouchUpLastTime = doubleClickTime;

				isPanActive = false;
				break;
			}
		case resetMouseButton:
			{
				break;
			}
		}
	}

	// Update is called once per frame
	void Update()
	{
		// Order matters: the input flag is refreshed before the mouse and keys read it, and the
		// camera moves last using this frame's pan delta.
		isLogicInputPresent = LogicInput_Base.Exists;

		UpdateMouse();
		UpdateKeys();
		UpdateCamPosition();
	}

	public Transform Pick()
	{
		// Reads the live Input.mousePosition rather than vMousePos and returns the first collider
		// hit, or null.
		Vector3 cursorPosition = Input.mousePosition;
		cursorPosition.z = transform.position.z;
		Ray targetRay = GetComponent<Camera>().ScreenPointToRay(cursorPosition);
		RaycastHit targetHit;

		if (Physics.Raycast(targetRay, out targetHit))
			return targetHit.transform;
		
		return null;
	}

	/// <summary>
	/// Re-anchors the pan so the next delta is measured from the current cursor.
	/// </summary>
	public void ResetPan()
	{
		panPrevPos = vMousePos;
	}

	public void CenterCamera()
	{
		Log.LogT("CenterCamera");
		// With nodes, the target is the mean of the direct children's positions: nodes at x 0 and
		// 10 give x 5. Only x and y are used, so the zoom is unchanged.
		if( flowCreator.nodes.childCount == 0)
		{
			CameraGoTo(camResetPos);
		}
		else
		{
			Vector3 totalPos = new Vector3();
			foreach(Transform t in flowCreator.nodes){
				totalPos += t.transform.position;
			}
			totalPos /= flowCreator.nodes.childCount;
			CameraGoTo(totalPos);
		}
	}

	public void CameraGoTo(Vector3 pos)
	{
		camTargetPos.x = pos.x;
		camTargetPos.y = pos.y;
		zoomCentering = true;
		// The forced update starts the glide at once and also applies a pan step with whatever
		// panDelta remains.
		UpdateCamPosition(true);
	}

	public static bool isAnyModifyBtnPressed
	{
		get
		{
			// True while either key bound to modifySelection is held; it switches clicks to
			// toggling and socket drags to angle dragging.
			return Input.GetKey(InputManager.modifySelection) || Input.GetKey(InputManager.modifySelectionAlt);
		}
	}
	public static bool ModifyGroupSelectionButton()
	{
		return Input.GetKey(InputManager.modifyGroupSelection) || Input.GetKey(InputManager.modifyGroupSelectionAlt);
	}
	public static bool NoModifyGroupSelectionButton()
	{
		return !Input.GetKey(InputManager.modifyGroupSelection) && !Input.GetKey(InputManager.modifyGroupSelectionAlt);
	}
	public static bool AnyModifySelectionButton()
	{
		// True if any of the four selection-modifier keys is held.
		return Input.GetKey(InputManager.modifySelection) || Input.GetKey(InputManager.modifySelectionAlt) ||
			Input.GetKey(InputManager.modifyGroupSelection) || Input.GetKey(InputManager.modifyGroupSelectionAlt);
	}
}
