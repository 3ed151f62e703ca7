/*
 * Spawns a prefab at the controller once the trigger reaches 0.05 and, while the trigger stays
 * above that, scales the object's mass, light and red emission by the highest trigger value seen.
 * The prefab must carry a Rigidbody, Light, Renderer and ThrowableTest.
 */
using UnityEngine;

public class ThrowTest : MonoBehaviour {

	public GalvoVo.ControllerObject controllerObject;

	public GameObject prefab = null;

	GameObject _temp;

	public float maxPress = 0;

	void Update()
	{

		if (_temp == null) {
			if (SteamVR_Controller.Input (controllerObject.controllerIndex).GetAxis (Valve.VR.EVRButtonId.k_EButton_SteamVR_Trigger).x >= 0.05f) {
				_temp = (GameObject)Instantiate (prefab);
				_temp.transform.SetParent (controllerObject.transform);
				// Made kinematic with zeroed motion so it rides along with its controller parent
				// at the local origin instead of being moved by physics.
				_temp.GetComponent<Rigidbody> ().isKinematic = true;
				_temp.GetComponent<Rigidbody> ().velocity = Vector3.zero;
				_temp.GetComponent<Rigidbody> ().angularVelocity = Vector3.zero;
				_temp.transform.localPosition = Vector3.zero;
				_temp.transform.localRotation = Quaternion.identity;
				_temp.GetComponent<ThrowableTest> ().controllerObject = this.controllerObject;
			}
		} else {
			if (maxPress < SteamVR_Controller.Input (controllerObject.controllerIndex).GetAxis (Valve.VR.EVRButtonId.k_EButton_SteamVR_Trigger).x) {
				maxPress = SteamVR_Controller.Input (controllerObject.controllerIndex).GetAxis (Valve.VR.EVRButtonId.k_EButton_SteamVR_Trigger).x;
 			}
 			// Example: a peak press of 0.8 gives a mass of 40, light intensity 0.8 and emission
 			// Color.red times 0.8; the peak only rises, so easing off never lowers these.
 			_temp.GetComponent<Rigidbody>().mass = maxPress * 50.0f;
			_temp.GetComponent<Light>().intensity = maxPress;
			_temp.GetComponent<Renderer>().material.SetColor ("_EmissionColor", Color.red * maxPress);
			if (SteamVR_Controller.Input (controllerObject.controllerIndex).GetAxis (Valve.VR.EVRButtonId.k_EButton_SteamVR_Trigger).x < 0.05f) {
				// Clearing the reference and the peak lets the next press at or above 0.05 spawn a
				// new object starting from zero.
				_temp = null;
				maxPress = 0;
			}
		}
	}

}
