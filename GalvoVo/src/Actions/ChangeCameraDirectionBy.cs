/*
 * Nudges the camera's forward vector by a delta parsed from the Delta socket. The delta is given
 * in the platform object's local axes and turned into a world direction with TransformDirection
 * before it is added. The chain then continues.
 */
namespace GalvoVo.Actions
{
  using UnityEngine;

  public class ChangeCameraDirectionBy : BasicAction
  {
    private const string INPUT = "Delta";
    private Vector3? _directionDelta = null;

    public override void DoAction(BasicCondition parentCondition)
    {
      base.DoAction(parentCondition);

      string deltaString = parameters.GetSocketData(INPUT);
      _directionDelta = Expressions.StringToVector3(deltaString);

      // An unparseable delta leaves the camera as it was, but DoNext still runs.
      if (_directionDelta != null)
      {
        CameraUtilities.GetCamera().transform.forward += PlatformManager.instance.gameObject.transform.TransformDirection(_directionDelta.Value);
        CameraUtilities.GetCamera().transform.forward.Normalize();
      }

      DoNext(mainEvent);
    }
  }
}
