/*
 * Computes a point one unit ahead of the camera, expressed in the platform object's local space,
 * and publishes it on the LookAtPoint socket. Both the camera's position and its forward vector
 * are converted through the inverse platform transform and then summed.
 */
namespace GalvoVo.Actions
{
  using UnityEngine;

  public class GetCameraLookAtPoint : BasicAction
  {
    private const string RESULT = "LookAtPoint";

    public override void DoAction(BasicCondition parentCondition)
    {
      base.DoAction(parentCondition);

      Vector3 worldPos = PlatformManager.instance.gameObject.transform.InverseTransformPoint(Camera.main.transform.position);
      // InverseTransformDirection ignores scale but InverseTransformPoint does not. With the
      // platform at the origin and scale 2, a camera at (0,0,4) looking along +z gives
      // (0,0,2)+(0,0,1)=(0,0,3).
      Vector3 worldLookAt = PlatformManager.instance.gameObject.transform.InverseTransformDirection(Camera.main.transform.forward);
      Vector3 resultVector = worldPos + worldLookAt;
      parameters.SetSocketData(RESULT, resultVector.ToString());

      DoNext(mainEvent);
    }
  }
}
