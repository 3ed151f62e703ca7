/*
 * Writes the camera's global position, as Vector3 text, to the Position socket and continues the
 * chain.
 */
namespace GalvoVo.Actions
{
  using UnityEngine;

  public class GetCameraGlobalPosition : BasicAction
  {
    private const string RESULT = "Position";

    public override void DoAction(BasicCondition parentCondition)
    {
      base.DoAction(parentCondition);

      Vector3 orientation = CameraUtilities.GetCamera().GetGlobalPosition();
      parameters.SetSocketData(RESULT, orientation.ToString());

      DoNext(mainEvent);
    }
  }
}
