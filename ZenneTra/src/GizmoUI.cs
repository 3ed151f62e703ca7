/*
 * Turns this panel to face the main camera every frame, removing roll.
 */
using UnityEngine;

public class GizmoUI : MonoBehaviour {

	void Update ()
	{
		transform.LookAt(Camera.main.transform, Camera.main.transform.up);
		transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, 0);
	}

}
