/*
 * Turns the camera toward a point read from the LookAtPoint socket. The point is given in the
 * platform object's local space and converted to world space with TransformPoint, the inverse of
 * the conversion in GetCameraLookAtPoint. The chain then continues.
 */
namespace GalvoVo.Actions
{
  using UnityEngine;

  public class SetCameraLookAtPoint : BasicAction
  {
    private const string INPUT = "LookAtPoint";
    private Vector3? _newLookAtPoint = null;

    public override void DoAction(BasicCondition parentCondition)
    {
      base.DoAction(parentCondition);

      string deltaString = parameters.GetSocketData(INPUT);
      _newLookAtPoint = Expressions.StringToVector3(deltaString);

      if (_newLookAtPoint != null)
      {
        // TransformPoint applies position, rotation and scale. A platform at (1,0,0), unrotated
        // and unscaled, maps (0,0,5) to (1,0,5).
        Vector3 lookAt = PlatformManager.instance.gameObject.transform.TransformPoint(_newLookAtPoint.Value);
        CameraUtilities.GetCamera().LookAt(lookAt);
      }

      DoNext(mainEvent);
    }
  }
}
