/*
 * Writes the camera's global orientation angles, as Vector3 text, to the Angles socket and
 * continues the chain.
 */
namespace GalvoVo.Actions
{
  using UnityEngine;

  public class GetCameraGlobalOrientation : BasicAction
  {
    private const string RESULT = "Angles";

    public override void DoAction(BasicCondition parentCondition)
    {
      base.DoAction(parentCondition);

      Vector3 orientation = CameraUtilities.GetCamera().GetGlobalOrientation();
      parameters.SetSocketData(RESULT, orientation.ToString());

      DoNext(mainEvent);
    }
  }
}
