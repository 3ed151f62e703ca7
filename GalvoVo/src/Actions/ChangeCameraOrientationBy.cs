/*
 * Adds a delta parsed from the Delta socket to the camera's current orientation and writes the
 * result back, then continues the chain. Unlike the direction and position variants, the delta is
 * added as given, with no platform-space conversion.
 */
namespace GalvoVo.Actions
{
  using UnityEngine;

  public class ChangeCameraOrientationBy : BasicAction
  {
    private const string INPUT = "Delta";
    private Vector3? _orientationDelta = null;

    public override void DoAction(BasicCondition parentCondition)
    {
      base.DoAction(parentCondition);

      string deltaString = parameters.GetSocketData(INPUT);
      _orientationDelta = Expressions.StringToVector3(deltaString);

      // A string that doesn't parse skips the change but still continues.
      if (_orientationDelta != null)
      {
        Vector3 newOrientation = CameraUtilities.GetCamera().GetOrientation();
        newOrientation += _orientationDelta.Value;
        CameraUtilities.GetCamera().SetOrientation(newOrientation);
      }

      DoNext(mainEvent);
    }
  }
}
