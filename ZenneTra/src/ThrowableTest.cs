using UnityEngine;

/// <summary>
/// The object that ThrowTest puts in the controller's hand: once the trigger is let go it leaves the hand with the controller's velocity.
/// </summary>
public class ThrowableTest : MonoBehaviour
{
	public GalvoVo.ControllerObject controllerObject;

	void Update()
	{
		// Runs only while the object is held, meaning parented to the controller. After release it
		// is unparented and returns here every frame.
		if (controllerObject == null || transform.parent != controllerObject.transform)
			return;

		SteamVR_Controller.Device device = SteamVR_Controller.Input (controllerObject.controllerIndex);
		// A trigger value of 0.05 or more counts as still held.
		if (device.GetAxis (Valve.VR.EVRButtonId.k_EButton_SteamVR_Trigger).x >= 0.05f)
			return;

		// Keeps the world pose when unparented, so the throw starts from the hand.
		transform.SetParent (null, true);
		Rigidbody body = GetComponent<Rigidbody> ();
		body.isKinematic = false;
		body.velocity = device.velocity;
		body.angularVelocity = device.angularVelocity;
	}
}
