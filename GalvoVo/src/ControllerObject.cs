/*
 * Tracks one hand controller. It turns button, touch and collision input into comma-separated
 * payloads and runs the matching logic conditions through LogicUtilities, but only while
 * PlatformManager.monitorConditions is set. The static button and touch methods take a controller
 * index from the caller. The collision and trigger callbacks use this instance's controllerIndex
 * and keep the currentlyTouchingObjects list. Start must run first: it allocates the lists, builds
 * the child container and subscribes to the playback-start event, which caches OnGoing collision
 * conditions for the stay callbacks. It also parents objects to the controller and casts rays from
 * it.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GalvoVo {
public class ControllerObject : MonoBehaviour {

	public int controllerIndex;
	public string type;
	public Vector3 velocity = Vector3.zero;
	public Vector3 angularVelocity = Vector3.zero;
	/// <summary>
	/// Objects in contact with this controller. Enter and stay callbacks add without duplicates,
	/// exit removes, and Update prunes hidden or ray-ignoring entries.
	/// </summary>
	public List<BasicObject> currentlyTouchingObjects;
	/// <summary>
	/// Origin for RayFromController; when unset, the controller's own GameObject is used and stored
	/// here.
	/// </summary>
	public GameObject rayOrigin;
	/// <summary>
	/// Created in Start as a child named Container; objects attached to the controller are parented
	/// under it.
	/// </summary>
	public GameObject childrenContainer;
	/// <summary>
	/// May be assigned in the inspector; otherwise Start picks a direct child named Model.
	/// </summary>
	public GameObject controllerGraphics;

	/// <summary>
	/// Joystick readings for this controller, looked up by name and filled by
	/// SetControllerJoystickAxis.
	/// </summary>
	private List<ControllerJoystick> _controllerJoysticks;
	/// <summary>
	/// Cached OnControllerCollision conditions whose phase is OnGoing. This is null until playback
	/// starts, so stay events before then run nothing.
	/// </summary>
	private Conditions.OnControllerCollision[] _controllerCollisionEvents;


	/// <summary>
	/// The lists are allocated here, so the touch and joystick methods rely on Start having run.
	/// </summary>
	void Start() {
		PlatformManager.instance.OnEntitiStartedPlaying += PlatformManager_instance_OnEntitiStartedPlaying;
		currentlyTouchingObjects = new List<BasicObject>();
		_controllerJoysticks = new List<ControllerJoystick>();
		CreateChildrenContainer();
		AttemptToFindControllerGraphics();
	}

	void Update() {
		// Runs every frame and removes at most one invalid touching object per frame.
		ValidateCurrentlyTouchingObjects();
	}

	/// <summary>
	/// When playback starts, this drops stale touching entries and rebuilds the OnGoing collision
	/// cache. The phase test ignores case, so "ongoing" also matches.
	/// </summary>
	void PlatformManager_instance_OnEntitiStartedPlaying () {
		CleanCurrentlyTouchingObjectsNulls();
		Conditions.OnControllerCollision[] conditions = LogicUtilities.FindConditionsOfType<Conditions.OnControllerCollision>();
		List<Conditions.OnControllerCollision> consToUse = new List<Conditions.OnControllerCollision>();
		foreach(var con in conditions) {
			if(con.expectedPhase.ToLower() == "OnGoing".ToLower()) consToUse.Add(con);
		}
		_controllerCollisionEvents = consToUse.ToArray();
	}

	/// <summary>
	/// Sends a Started event with the payload index,button,phase,pressure,type and pressure to four
	/// decimals. For example, index 0, button Trigger, pressure 0.5 and type Vive give
	/// "0,Trigger,Started,0.5000,Vive" with a period decimal separator. Generic button conditions
	/// always run, XboxOne and Vive add their own, and any other type gets only the generic ones.
	/// </summary>
	public static void ControllerButtonDown(string type, int index, string button, float pressure = 1) {
		if(!PlatformManager.monitorConditions) return;
		string data = string.Format("{0},{1},{2},{3},{4}", index.ToString(), button, "Started", pressure.ToString("F4"), type);
		LogicUtilities.RunConditionsOfType<Conditions.OnControllerButton>(data);
		LogicUtilities.RunConditionsOfType<Conditions.OnControllerAnyButton>(data);
		switch(type){
		case "XboxOne":
			LogicUtilities.RunConditionsOfType<Conditions.OnXboxOneButton>(data);
			LogicUtilities.RunConditionsOfType<Conditions.OnXboxOneAnyButton>(data);
			break;
		case "Vive":
			LogicUtilities.RunConditionsOfType<Conditions.OnViveControllerButton>(data);
			LogicUtilities.RunConditionsOfType<Conditions.OnViveControllerAnyButton>(data);
			LogicUtilities.RunConditionsOfType<Conditions.OnViveControllerButtonStarted>(data);
			LogicUtilities.RunConditionsOfType<Conditions.OnViveControllerAnyButtonStarted>(data);
			LogicUtilities.RunConditionsOfType<Conditions.OnViveControllerSensitiveTriggerStarted>(data);
			break;
		}
	}

	/// <summary>
	/// Same payload with phase OnGoing. For Vive, the plain sensitive-trigger condition runs in
	/// place of the Started/Ended variants.
	/// </summary>
	public static void ControllerButton(string type, int index, string button, float pressure = 1) {
		if(!PlatformManager.monitorConditions) return;
		string data = string.Format("{0},{1},{2},{3},{4}", index.ToString(), button, "OnGoing", pressure.ToString("F4"), type);
		LogicUtilities.RunConditionsOfType<Conditions.OnControllerButton>(data);
		LogicUtilities.RunConditionsOfType<Conditions.OnControllerAnyButton>(data);
		switch(type){
		case "XboxOne":
			LogicUtilities.RunConditionsOfType<Conditions.OnXboxOneButton>(data);
			LogicUtilities.RunConditionsOfType<Conditions.OnXboxOneAnyButton>(data);
			break;
		case "Vive":
			LogicUtilities.RunConditionsOfType<Conditions.OnViveControllerButton>(data);
			LogicUtilities.RunConditionsOfType<Conditions.OnViveControllerAnyButton>(data);
			LogicUtilities.RunConditionsOfType<Conditions.OnViveControllerSensitiveTrigger>(data);
			break;
		}
	}

	/// <summary>
	/// Ended counterpart; pressure defaults to 0 here rather than 1.
	/// </summary>
	public static void ControllerButtonUp(string type, int index, string button, float pressure = 0) {
		if(!PlatformManager.monitorConditions) return;
		string data = string.Format("{0},{1},{2},{3},{4}", index.ToString(), button, "Ended", pressure.ToString("F4"), type);
		LogicUtilities.RunConditionsOfType<Conditions.OnControllerButton>(data);
		LogicUtilities.RunConditionsOfType<Conditions.OnControllerAnyButton>(data);
		switch(type){
		case "XboxOne":
			LogicUtilities.RunConditionsOfType<Conditions.OnXboxOneButton>(data);
			LogicUtilities.RunConditionsOfType<Conditions.OnXboxOneAnyButton>(data);
			break;
		case "Vive":
			LogicUtilities.RunConditionsOfType<Conditions.OnViveControllerButton>(data);
			LogicUtilities.RunConditionsOfType<Conditions.OnViveControllerAnyButton>(data);
			LogicUtilities.RunConditionsOfType<Conditions.OnViveControllerButtonEnded>(data);
			LogicUtilities.RunConditionsOfType<Conditions.OnViveControllerAnyButtonEnded>(data);
			LogicUtilities.RunConditionsOfType<Conditions.OnViveControllerSensitiveTriggerEnded>(data);
			break;
		}
	} 

	/// <summary>
	/// Builds two payloads. The first holds index, x, y, phase and type for the Vive touch
	/// condition. The second holds the index followed by the point as a Vector3 string with z 0,
	/// for the generic touch condition chosen by phase. A phase other than Started, OnGoing or
	/// Ended runs no generic touch condition, but the Vive one still runs.
	/// </summary>
	public static void ControllerTouch(string type, int index, float x, float y, string touchPhase) {
		if(!PlatformManager.monitorConditions) return;
		string data = string.Format("{0},{1},{2},{3},{4}", index.ToString(), x, y, touchPhase, type);
		string position = string.Format("{0},{1}", index.ToString(), new Vector3(x, y, 0).ToString());
		switch(touchPhase){
		case "Started": LogicUtilities.RunConditionsOfType<Conditions.OnControllerTouchStarted>(position); break;
		case "OnGoing": LogicUtilities.RunConditionsOfType<Conditions.OnControllerTouch>(position); break;
		case "Ended": LogicUtilities.RunConditionsOfType<Conditions.OnControllerTouchEnded>(position); break;
		}
		switch(type){
		case "Vive":
			LogicUtilities.RunConditionsOfType<Conditions.OnViveControllerTouch>(data);
			break;
		}
	}

	/// <summary>
	/// Adds a joystick the first time a name is seen and updates its axis afterwards; nothing is
	/// stored while conditions are not monitored.
	/// </summary>
	public void SetControllerJoystickAxis(string joystickName, Vector2 axis) {
		if(!PlatformManager.monitorConditions) return;
		if(FindJoystick(joystickName) == null){
			_controllerJoysticks.Add(new ControllerJoystick(controllerIndex, joystickName, axis));
		}else{
			FindJoystick(joystickName).axis = axis;
		}
	}

	/// <summary>
	/// Returns zero for an unknown name or when monitoring is off, so an idle stick and a missing
	/// one look the same.
	/// </summary>
	public Vector2 GetControllerJoystickAxis(string joystickName) {
		if(!PlatformManager.monitorConditions) return Vector2.zero;
		ControllerJoystick stick = FindJoystick(joystickName);

		if(stick == null) return Vector2.zero;
		return stick.axis;
	}

	/// <summary>
	/// Matches the name ignoring case and the stored index against this controller's, and returns
	/// the first match or null.
	/// </summary>
	ControllerJoystick FindJoystick(string joystickName) {
		foreach(var stick in _controllerJoysticks){
			if(stick.controllerIndex == controllerIndex && stick.joystickName.ToLower() == joystickName.ToLower()){
				return stick;
			}
		}
		return null;
	}

	/// <summary>
	/// Zeroed local position and rotation with unit scale mean the container adds no offset of its
	/// own to children placed under it.
	/// </summary>
	void CreateChildrenContainer() {
		childrenContainer = new GameObject("Container");
		childrenContainer.transform.SetParent(this.gameObject.transform);
		childrenContainer.transform.localPosition = Vector3.zero;
		childrenContainer.transform.localRotation = Quaternion.identity;
		childrenContainer.transform.localScale = Vector3.one;
	}

	/// <summary>
	/// Only direct children are searched; if several are named Model, the last one wins.
	/// </summary>
	void AttemptToFindControllerGraphics() {
		if(controllerGraphics == null){
			foreach(Transform sub in transform){
				if(sub.gameObject.name == "Model"){
					controllerGraphics = sub.gameObject;
				}
			}
		}
	}

	public void AttachChildToController(BasicObject obj) {
		// Recreates the container if it is missing, so attaching also works before Start.
		if(childrenContainer == null) CreateChildrenContainer();
		obj.gameObject.transform.SetParent(childrenContainer.transform);
	}

	/// <summary>
	/// Every container child with obj's objectId is moved back under the PlatformManager's
	/// transform, not just obj itself.
	/// </summary>
	public void RemoveChildFromContainer(BasicObject obj) {
		if(childrenContainer != null){
			BasicObject[] objs = FindChildInContainer(obj);
			if(objs != null && objs.Length > 0){
				for(int i = 0; i < objs.Length; i++){
					objs[i].transform.SetParent(OMap.Get<PlatformManager>().transform);
				}
			}
		}
	}

	/// <summary>
	/// Matches by objectId rather than by reference. Returns null when there is no container and an
	/// empty array when nothing matches.
	/// </summary>
	public BasicObject[] FindChildInContainer(BasicObject obj) {
		if(childrenContainer != null){
			List<BasicObject> objs = new List<BasicObject>();
			BasicObject cur;
			foreach(Transform sub in childrenContainer.transform){
				cur = sub.GetComponent<BasicObject>();
				if(cur != null && cur.objectId == obj.objectId) objs.Add(cur);
			}
			return objs.ToArray();
		}
		return null;
	}

	/// <summary>
	/// Children without a BasicObject are skipped; returns null when there is no container.
	/// </summary>
	public BasicObject[] GetControllerChildren() {
		if(childrenContainer != null){
			List<BasicObject> objs = new List<BasicObject>();
			foreach(Transform sub in childrenContainer.transform){
				if(sub.GetComponent<BasicObject>() != null){
					objs.Add(sub.GetComponent<BasicObject>());
				}
			}
			return objs.ToArray();
		}
		return null;
	}

	/// <summary>
	/// Casts from rayOrigin plus offset along its forward axis. If a layer named Prototypes exists,
	/// only that layer is hit; layer 8, for example, gives mask 1 &lt;&lt; 8 = 256. NameToLayer
	/// returns -1 when the layer is absent, and the default raycast layers are used then.
	/// </summary>
	public RaycastHit[] RayFromController(float distance, Vector3 offset = default(Vector3)) {
		if(rayOrigin == null) rayOrigin = gameObject;
		int layer = LayerMask.NameToLayer("Prototypes");
		RaycastHit[] hits = Physics.RaycastAll(rayOrigin.transform.position + offset, rayOrigin.transform.forward, distance, layer >= 0 ? 1 << layer : Physics.DefaultRaycastLayers);
		return hits;
	}

	/// <summary>
	/// Collects each hit collider's GameObject and lets LookInput resolve them to BasicObjects.
	/// </summary>
	public BasicObject[] GetObjectsFromRaycastHits(RaycastHit[] hits) {
		List<GameObject> objsHit = new List<GameObject>();
		for(int i = 0; i < hits.Length; i++){
			objsHit.Add(hits[i].collider.gameObject);
		}
		return LookInput.GetLookTargetBasicObjects(objsHit.ToArray());
	}

	/// <summary>
	/// Runs both the generic and the Started conditions every time, even for an object already
	/// listed; only the list add is guarded against duplicates.
	/// </summary>
	public void OnCollisionEnter(Collision c) {
		BasicObject bobj = SceneUtilities.CheckForBasicObject(c.gameObject);
		if(bobj == null) return;
		if(!PlatformManager.monitorConditions) return;
		
		string data = string.Format("{0},{1},{2}", controllerIndex.ToString(), bobj.objectId, "Started");

		LogicUtilities.RunConditionsOfType<Conditions.OnControllerCollision>(data);
		LogicUtilities.RunConditionsOfType<Conditions.OnControllerCollisionStarted>(data);
		if(currentlyTouchingObjects.Contains(bobj)) return;
		currentlyTouchingObjects.Add(bobj);
	}

	public void OnTriggerEnter(Collider other) {
		BasicObject bobj = SceneUtilities.CheckForBasicObject(other.gameObject);
		if(bobj == null) return;
		if(!PlatformManager.monitorConditions) return;
		
		string data = string.Format("{0},{1},{2}", controllerIndex.ToString(), bobj.objectId, "Started");
		
		LogicUtilities.RunConditionsOfType<Conditions.OnControllerCollision>(data);
		LogicUtilities.RunConditionsOfType<Conditions.OnControllerCollisionStarted>(data);
		if(currentlyTouchingObjects.Contains(bobj)) return;
		currentlyTouchingObjects.Add(bobj);
	}

	/// <summary>
	/// Runs the Ended conditions, then removes the object if it is listed.
	/// </summary>
	public void OnCollisionExit(Collision c) {
		BasicObject bobj = SceneUtilities.CheckForBasicObject(c.gameObject);
		if(bobj == null) return;
		if(!PlatformManager.monitorConditions) return;
		
		string data = string.Format("{0},{1},{2}", controllerIndex.ToString(), bobj.objectId, "Ended");
		
		LogicUtilities.RunConditionsOfType<Conditions.OnControllerCollision>(data);
		LogicUtilities.RunConditionsOfType<Conditions.OnControllerCollisionEnded>(data);
		if(!currentlyTouchingObjects.Contains(bobj)) return;
		currentlyTouchingObjects.Remove(bobj);
	}

	public void OnTriggerExit(Collider other) {
		BasicObject bobj = SceneUtilities.CheckForBasicObject(other.gameObject);
		if(bobj == null) return;
		if(!PlatformManager.monitorConditions) return;
		
		string data = string.Format("{0},{1},{2}", controllerIndex.ToString(), bobj.objectId, "Ended");
		
		LogicUtilities.RunConditionsOfType<Conditions.OnControllerCollision>(data);
		LogicUtilities.RunConditionsOfType<Conditions.OnControllerCollisionEnded>(data);
		if(!currentlyTouchingObjects.Contains(bobj)) return;
		currentlyTouchingObjects.Remove(bobj);
	}

	/// <summary>
	/// Uses the cached OnGoing conditions instead of looking them up each frame, passing a null
	/// first argument and the index,objectId,phase payload. It also adds the object, so contact
	/// that began before tracking still gets listed.
	/// </summary>
	public void OnCollisionStay(Collision c) {
		BasicObject bobj = SceneUtilities.CheckForBasicObject(c.gameObject);
		if(bobj == null) return;
		if(!PlatformManager.monitorConditions) return;
		
		string data = string.Format("{0},{1},{2}", controllerIndex.ToString(), bobj.objectId, "OnGoing");
		if(_controllerCollisionEvents != null && _controllerCollisionEvents.Length > 0){
			foreach(var evts in _controllerCollisionEvents){
				evts.RunEvent(null, data);
			}
		}
		if(currentlyTouchingObjects.Contains(bobj)) return;
		currentlyTouchingObjects.Add(bobj);
	}

	/// <summary>
	/// Trigger counterpart of OnCollisionStay, with the same payload and list handling.
	/// </summary>
	public void OnTriggerStay(Collider other) {
		BasicObject bobj = SceneUtilities.CheckForBasicObject(other.gameObject);
		if(bobj == null) return;
		if(!PlatformManager.monitorConditions) return;
		
		string data = string.Format("{0},{1},{2}", controllerIndex.ToString(), bobj.objectId, "OnGoing");
		if(_controllerCollisionEvents != null && _controllerCollisionEvents.Length > 0){
			foreach(var evts in _controllerCollisionEvents){
				evts.RunEvent(null, data);
			}
		}
		if(currentlyTouchingObjects.Contains(bobj)) return;
		currentlyTouchingObjects.Add(bobj);
	}
	
	/// <summary>
	/// Removes destroyed entries, which Unity's null comparison catches, and entries flagged
	/// ignoreRaycast.
	/// </summary>
	public void CleanCurrentlyTouchingObjectsNulls() {
		currentlyTouchingObjects.RemoveAll(item => item == null || item.GetComponent<BasicObject>().ignoreRaycast);
	}
	
	/// <summary>
	/// Returns right after a removal, because changing the list inside foreach would break the
	/// enumeration; any further invalid entries go on later frames.
	/// </summary>
	public void ValidateCurrentlyTouchingObjects() {
		foreach(var obj in currentlyTouchingObjects){
			if(obj.ignoreRaycast || !obj.isVisible){
				currentlyTouchingObjects.Remove(obj);
				return;
			}
		}
	}
	
	/// <summary>
	/// Relies on controllerGraphics having been set in the inspector or found in Start.
	/// </summary>
	public void SetGraphicsVisibility(bool state) {
		controllerGraphics.SetActive(state);
	}
}
}// GalvoVo
