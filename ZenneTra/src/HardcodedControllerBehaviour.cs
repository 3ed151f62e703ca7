/*
 * Polls SteamVR input every frame for the tracked controller on the same game object and forwards
 * it in three forms. Each mapped button's down, up and held states go to ControllerObject's static
 * button events, tagged "Vive" with the button's name. Velocity and angular velocity are copied
 * onto the ControllerObject, and touchpad touches go out as touch events with a phase string.
 * Trigger, touchpad and grip states also run matching logic condition types. Awake takes both
 * components from this game object, so both must be present. Every input query uses
 * controllerObject.controllerIndex, which Start and each Update copy from the tracked object's
 * index.
 */
using UnityEngine;
using System.Collections.Generic;
using GalvoVo;
using Conditions = GalvoVo.Conditions;

public class HardcodedControllerBehaviour : MonoBehaviour {

	[SerializeField]
	public SteamVR_TrackedObject thisController;

	public ControllerObject controllerObject;

	/// <summary>
	/// Both start at -1 and are recomputed at the top of every Update.
	/// </summary>
	public int leftController = -1;
	public int rightController = -1;

	/// <summary>
	/// Maps each button mask to the exact name sent with button events; one set of checks runs for
	/// each key every frame.
	/// </summary>
	private Dictionary<ulong, string> _buttonsMap = new Dictionary<ulong, string>()
	{
		{ SteamVR_Controller.ButtonMask.Trigger, "Trigger"},
		{ SteamVR_Controller.ButtonMask.Grip, "Grip"},
		{ SteamVR_Controller.ButtonMask.Touchpad, "TouchPad"},
		{ SteamVR_Controller.ButtonMask.System, "System"},
		{ SteamVR_Controller.ButtonMask.ApplicationMenu, "ApplicationMenu"}
	};

	void Awake() {
		this.thisController = GetComponent<SteamVR_TrackedObject>();
		this.controllerObject = GetComponent<ControllerObject>();
	}

	void Start() {
		controllerObject.controllerIndex = (int)this.thisController.index;
	}

	void Update()
	{
        // rightController is looked up relative to the leftController value from the previous
        // frame, because leftController is only updated on the next line; on the first frame that
        // value is -1.
        this.rightController = SteamVR_Controller.GetDeviceIndex(SteamVR_Controller.DeviceRelation.First, Valve.VR.ETrackedDeviceClass.Controller, leftController);
        leftController = SteamVR_Controller.GetDeviceIndex(SteamVR_Controller.DeviceRelation.First, Valve.VR.ETrackedDeviceClass.Controller, 0);

        // Refreshed every frame, so a change in the tracked object's index after Start is used
        // from that frame on.
        controllerObject.controllerIndex = (int)this.thisController.index;

        foreach (ulong key in this._buttonsMap.Keys) {
            // Reset per button: only the trigger reports its analog x value, so a grip, touchpad,
            // system or menu event always carries 0.
            float axis = 0.0f;

            // The down, up and held checks are independent, so on the frame a press begins both
            // ControllerButtonDown and ControllerButton are raised.
            if (SteamVR_Controller.Input(controllerObject.controllerIndex).GetPressDown(key))
            {
                if (this._buttonsMap[key] == "Trigger")
                {
                    axis = SteamVR_Controller.Input(controllerObject.controllerIndex).GetAxis(Valve.VR.EVRButtonId.k_EButton_SteamVR_Trigger).x;
                }

                ControllerObject.ControllerButtonDown("Vive", controllerObject.controllerIndex, this._buttonsMap[key], axis);
            }
            if (SteamVR_Controller.Input(controllerObject.controllerIndex).GetPressUp(key))
            {
                if (this._buttonsMap[key] == "Trigger")
                {
                    axis = SteamVR_Controller.Input(controllerObject.controllerIndex).GetAxis(Valve.VR.EVRButtonId.k_EButton_SteamVR_Trigger).x;
                }

                ControllerObject.ControllerButtonUp("Vive", controllerObject.controllerIndex, this._buttonsMap[key], axis);
            }
            if (SteamVR_Controller.Input(controllerObject.controllerIndex).GetPress(key))
            {
                if (this._buttonsMap[key] == "Trigger")
                {
                    axis = SteamVR_Controller.Input(controllerObject.controllerIndex).GetAxis(Valve.VR.EVRButtonId.k_EButton_SteamVR_Trigger).x;
                }

                ControllerObject.ControllerButton("Vive", controllerObject.controllerIndex, this._buttonsMap[key], axis);
            }
        }

		// Fire velocity
		controllerObject.velocity = SteamVR_Controller.Input(controllerObject.controllerIndex).velocity;
		controllerObject.angularVelocity = SteamVR_Controller.Input(controllerObject.controllerIndex).angularVelocity;

		// Fire touch and axis event
		if (SteamVR_Controller.Input(controllerObject.controllerIndex).GetTouchDown(SteamVR_Controller.ButtonMask.Touchpad))
		{
			// The touchpad axis gives the touch position as x and y, sent with the phase
			// "Started", "Ended" or "OnGoing".
			Vector2 pos = SteamVR_Controller.Input(controllerObject.controllerIndex).GetAxis(Valve.VR.EVRButtonId.k_EButton_SteamVR_Touchpad);
			ControllerObject.ControllerTouch("Vive",controllerObject.controllerIndex, pos.x, pos.y, "Started");
		}    
		if (SteamVR_Controller.Input(controllerObject.controllerIndex).GetTouchUp(SteamVR_Controller.ButtonMask.Touchpad))
		{
			Vector2 pos = SteamVR_Controller.Input(controllerObject.controllerIndex).GetAxis(Valve.VR.EVRButtonId.k_EButton_SteamVR_Touchpad);
			ControllerObject.ControllerTouch("Vive",controllerObject.controllerIndex, pos.x, pos.y, "Ended");
		}
		if (SteamVR_Controller.Input(controllerObject.controllerIndex).GetTouch(SteamVR_Controller.ButtonMask.Touchpad))
		{
			Vector2 pos = SteamVR_Controller.Input(controllerObject.controllerIndex).GetAxis(Valve.VR.EVRButtonId.k_EButton_SteamVR_Touchpad);
			ControllerObject.ControllerTouch("Vive",controllerObject.controllerIndex, pos.x, pos.y, "OnGoing");
		}

		// Only trigger, touchpad and grip run logic conditions; the system and application menu
		// buttons reach listeners only through the button events above. Every call passes the
		// controller index and false.
		if (SteamVR_Controller.Input(controllerObject.controllerIndex).GetPressDown(SteamVR_Controller.ButtonMask.Trigger))
		{
			LogicUtilities.RunConditionsOfType<Conditions.OnViveTriggerDown> (controllerObject.controllerIndex,false);
		}    
		if (SteamVR_Controller.Input(controllerObject.controllerIndex).GetPressUp(SteamVR_Controller.ButtonMask.Trigger))
		{
			LogicUtilities.RunConditionsOfType<Conditions.OnViveTriggerUp> (controllerObject.controllerIndex,false);
		}
		if (SteamVR_Controller.Input(controllerObject.controllerIndex).GetPress(SteamVR_Controller.ButtonMask.Trigger))
		{
			LogicUtilities.RunConditionsOfType<Conditions.OnViveTriggerHeld> (controllerObject.controllerIndex,false);
		}

		if (SteamVR_Controller.Input(controllerObject.controllerIndex).GetPressDown(SteamVR_Controller.ButtonMask.Touchpad))
		{
			LogicUtilities.RunConditionsOfType<Conditions.OnViveTouchpadDown> (controllerObject.controllerIndex,false);
		}   
		if (SteamVR_Controller.Input(controllerObject.controllerIndex).GetPressUp(SteamVR_Controller.ButtonMask.Touchpad))
		{
			LogicUtilities.RunConditionsOfType<Conditions.OnViveTouchpadUp> (controllerObject.controllerIndex,false);
		}
		if (SteamVR_Controller.Input(controllerObject.controllerIndex).GetPress(SteamVR_Controller.ButtonMask.Touchpad))
		{
			LogicUtilities.RunConditionsOfType<Conditions.OnViveTouchpadHeld> (controllerObject.controllerIndex,false);
		}
		
		if (SteamVR_Controller.Input(controllerObject.controllerIndex).GetPressDown(SteamVR_Controller.ButtonMask.Grip))
		{
			LogicUtilities.RunConditionsOfType<Conditions.OnViveGripDown> (controllerObject.controllerIndex,false);
		}    
		if (SteamVR_Controller.Input(controllerObject.controllerIndex).GetPressUp(SteamVR_Controller.ButtonMask.Grip))
		{
			LogicUtilities.RunConditionsOfType<Conditions.OnViveGripUp> (controllerObject.controllerIndex,false);
		}
		if (SteamVR_Controller.Input(controllerObject.controllerIndex).GetPress(SteamVR_Controller.ButtonMask.Grip))
		{
			LogicUtilities.RunConditionsOfType<Conditions.OnViveGripHeld> (controllerObject.controllerIndex,false);
		}
	}

}
