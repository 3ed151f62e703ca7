/*
 * Publishes Camera.main's vertical field of view, in degrees, on the FOV socket and continues the
 * chain.
 */
namespace GalvoVo.Actions
{
  using UnityEngine;

  public class GetCameraFieldOfView : BasicAction
  {
    private const string RESULT = "FOV";

    public override void DoAction(BasicCondition parentCondition)
    {
      base.DoAction(parentCondition);

      parameters.SetSocketData(RESULT, Camera.main.fieldOfView.ToString());

      DoNext(mainEvent);
    }
  }
}
