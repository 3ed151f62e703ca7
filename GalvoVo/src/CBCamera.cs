/*
 * Camera object for phone VR viewing. It splits orientation across three rotator transforms, one
 * per axis. It switches the platform's VR mode for the cardboard controller object on init,
 * activate, deactivate, disable and mono/stereo changes. Every VR call is skipped when
 * PlatformManager.VRHandler is null.
 */
using UnityEngine;

namespace GalvoVo {
public class CBCamera : CameraObject {
	public Transform rotatorX;
	public Transform rotatorY;
	public Transform rotatorZ;

	public GameObject cardBoardController;

	/// <summary>
	/// VR mode starts off here and is switched on only when Activate runs.
	/// </summary>
	public override void Init() {
		cameraType = ProjectType.VirtualReality;
		if(PlatformManager.VRHandler != null) PlatformManager.VRHandler.DisableVRMode(cardBoardController);
		base.Init();
	}

	public override void Activate () {
		base.Activate();
		if(PlatformManager.VRHandler != null) {
			PlatformManager.VRHandler.EnableVRMode(cardBoardController);
			PlatformManager.VRHandler.RecenterVR(cardBoardController);
		}
	}

	public override void Deactivate () {
		if(PlatformManager.VRHandler != null) PlatformManager.VRHandler.DisableVRMode(cardBoardController);
		base.Deactivate();
	}

	void OnDisable() {
		if(PlatformManager.VRHandler != null) PlatformManager.VRHandler.DisableVRMode(cardBoardController);
	}

	public override void Reset () {
		base.Reset();
		rotatorX.transform.localRotation = Quaternion.identity;
		rotatorY.transform.localRotation = Quaternion.identity;
		rotatorZ.transform.localRotation = Quaternion.identity;
		// Deactivate runs last, so a reset camera also leaves VR mode.
		Deactivate();
	}

	/// <summary>
	/// Each component comes from its own rotator's local Euler angle, which Unity reports in 0–360,
	/// so setting -30 on X reads back as 330.
	/// </summary>
	public override Vector3 GetOrientation() {
		Vector3 data = Vector3.zero;
		data.x = rotatorX.localEulerAngles.x;
		data.y = rotatorY.localEulerAngles.y;
		data.z = rotatorZ.localEulerAngles.z;
		return data;
	}

	public override void SetOrientation(Vector3 orientation) {
		rotatorX.localEulerAngles = new Vector3(orientation.x, 0, 0);
		rotatorY.localEulerAngles = new Vector3(0, orientation.y, 0);
		rotatorZ.localEulerAngles = new Vector3(0, 0, orientation.z);
	}

	/// <summary>
	/// rotatorZ first aims at the point. Its world Euler angles are then split: yaw goes to
	/// rotatorY, pitch to rotatorX, and rotatorZ keeps only roll.
	/// </summary>
	public override void LookAt(Vector3 position) {
		rotatorZ.LookAt(position);
		
		rotatorY.eulerAngles = new Vector3(0, rotatorZ.eulerAngles.y, 0);
		rotatorX.eulerAngles = new Vector3(rotatorZ.eulerAngles.x, 0, 0);
		rotatorZ.eulerAngles = new Vector3(0, 0, rotatorZ.eulerAngles.z);
	}

	public override void SetMono() {
		if(PlatformManager.VRHandler != null) {
			PlatformManager.VRHandler.DisableVRMode(cardBoardController);
		}
	}

	public override void SetStereo() {
		if(PlatformManager.VRHandler != null) {
			PlatformManager.VRHandler.EnableVRMode(cardBoardController);
		}
	}

}
}// GalvoVo
