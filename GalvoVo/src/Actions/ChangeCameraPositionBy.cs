/*
 * Moves the camera by a delta from the Delta socket and then continues the chain. The delta is
 * given in the platform object's local axes and converted to a world direction before it is added
 * to the current position.
 */
namespace GalvoVo.Actions
{
  using UnityEngine;

  public class ChangeCameraPositionBy : BasicAction
  {
    private const string INPUT = "Delta";
    private Vector3? _positionDelta = null;

    public override void DoAction(BasicCondition parentCondition)
    {
      base.DoAction(parentCondition);

      string deltaString = parameters.GetSocketData(INPUT);
      _positionDelta = Expressions.StringToVector3(deltaString);

      if (_positionDelta != null)
      {
        Vector3 currentPosition = CameraUtilities.GetCamera().GetPosition();
        // TransformDirection applies rotation only, not scale, so a delta of (0,0,1) moves the
        // camera one world unit even on a platform scaled by 2.
        currentPosition += PlatformManager.instance.gameObject.transform.TransformDirection(_positionDelta.Value);
        CameraUtilities.GetCamera().SetPosition(currentPosition);
      }

      DoNext(mainEvent);
    }
  }
}
