/*
 * Writes the camera's direction vector, as Vector3 text, to the Direction socket and continues the
 * chain.
 */
namespace GalvoVo.Actions
{
  using UnityEngine;

  public class GetCameraDirection : BasicAction
  {
    private const string RESULT = "Direction";

    public override void DoAction(BasicCondition parentCondition)
    {
      base.DoAction(parentCondition);

      Vector3 direction = CameraUtilities.GetCamera().GetDirection();
      parameters.SetSocketData(RESULT, direction.ToString());

      DoNext(mainEvent);
    }
  }
}
