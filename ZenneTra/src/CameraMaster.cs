/*
 * Augmented-reality camera that applies its layer masks and cursor state when switched on or off,
 * and reads position, orientation and facing directly from the used camera's transform, in local
 * or world space.
 */
using UnityEngine;

using GalvoVo;
using GalvoVo.MaterialSystem;

public class CameraMaster : CameraObject
{
	public LayerMask offCullingMask;
	public LayerMask onCullingMask;

	public override void Init()
	{
		// Assigned ahead of base.Init() so anything the base initialization reads from cameraType
		// already sees AugmentedReality.
		cameraType = ProjectType.AugmentedReality;
		base.Init();
	}

	public override void Activate()
	{
		if(cursorAssetId != string.Empty)
		{
			SetCursorTexture(cursorAssetId);
		}
		usedCamera.cullingMask = onCullingMask;
	}

	public override void Deactivate()
	{
		// Clearing the texture and hiding the cursor leaves no cursor behind once the camera is
		// off; Reset does the same but leaves the culling mask as it is.
		SetCursorTexture(string.Empty);
		SetCursorActivation(false);
		usedCamera.cullingMask = offCullingMask;
	}

	public override void Reset ()
	{
		SetCursorTexture(string.Empty);
		SetCursorActivation(false);
	}

	public override Vector3 GetGlobalPosition ()
	{
		return usedCamera.transform.position;
	}

	public override Vector3 GetPosition ()
	{
		return usedCamera.transform.localPosition;
	}

	public override Vector3 GetOrientation ()
	{
		return usedCamera.transform.localEulerAngles;
	}

	public override Vector3 GetGlobalOrientation ()
	{
		return usedCamera.transform.eulerAngles;
	}

	public override Vector3 GetDirection ()
	{
		return usedCamera.transform.forward;
	}
}
