namespace GalvoVo.Actions
{
  using UnityEngine;

  public class GetCameraOrientation : BasicAction
  {
    private const string RESULT = "Angles";

    public override void DoAction(BasicCondition parentCondition)
    {
      base.DoAction(parentCondition);

      Vector3 orientation = CameraUtilities.GetCamera().GetOrientation();
      // Stored as Vector3.ToString text, which rounds each component.
      parameters.SetSocketData(RESULT, orientation.ToString());

      DoNext(mainEvent);
    }
  }
}
