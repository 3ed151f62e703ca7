/*
 * Marks the camera as the virtual-reality type and maps the base camera's activate, deactivate and
 * reset hooks onto showing or hiding its game object and setting or clearing the cursor. The
 * position, orientation and direction getters read straight from usedCamera's transform, in local
 * or world space as named.
 */
using UnityEngine;
using GalvoVo;

public class CameraMasterRift : CameraObject
{
    public override void Init()
    {
        // cameraType is set before base.Init() runs, so anything the base setup reads from it
        // already sees the virtual-reality type.
        cameraType = ProjectType.VirtualReality;
        base.Init();
    }

    public override void Activate()
    {
        gameObject.SetActive(true);
        // The cursor texture is restored only when an asset id is stored; Deactivate and Reset
        // clear it by passing an empty id.
        if (cursorAssetId != string.Empty)
            SetCursorTexture(cursorAssetId);
    }
    
    public override void Deactivate()
    {
        gameObject.SetActive(false);
        SetCursorTexture(string.Empty);
        SetCursorActivation(false);
    }
    
    public override void Reset()
    {
        SetCursorTexture(string.Empty);
        SetCursorActivation(false);
    }

    public override Vector3 GetGlobalPosition()
    {
        return usedCamera.transform.position;
    }

    public override Vector3 GetPosition()
    {
        return usedCamera.transform.localPosition;
    }

    public override Vector3 GetOrientation()
    {
        return usedCamera.transform.localEulerAngles;
    }

    public override Vector3 GetGlobalOrientation()
    {
        return usedCamera.transform.eulerAngles;
    }

    public override Vector3 GetDirection()
    {
        return usedCamera.transform.forward;
    }
}
