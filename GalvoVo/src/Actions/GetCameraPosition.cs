namespace GalvoVo.Actions
{
  using UnityEngine;

  public class GetCameraPosition : BasicAction
  {
    private const string RESULT = "Position";

    public override void DoAction(BasicCondition parentCondition)
    {
      base.DoAction(parentCondition);

      Vector3 position = CameraUtilities.GetCamera().GetPosition();
      // Stored as Vector3.ToString text, which rounds each component.
      parameters.SetSocketData(RESULT, position.ToString());

      DoNext(mainEvent);
    }
  }
}
