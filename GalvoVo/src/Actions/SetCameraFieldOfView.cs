/*
 * Sets Camera.main's field of view from the FOV socket when the value is in range, then continues
 * the chain.
 */
namespace GalvoVo.Actions
{
  using UnityEngine;

  public class SetCameraFieldOfView : BasicAction
  {
    private const string INPUT = "FOV";
    public override void DoAction(BasicCondition parentCondition)
    {
      base.DoAction(parentCondition);

      string data = parameters.GetSocketData(INPUT);
      float newFov = Expressions.StringToFloat(data);
      // Only values strictly between 0 and 180 are applied. For example, 60 is set, while 0 or 180
      // leaves the current FOV unchanged.
      if (newFov > 0 && newFov < 180)
      {
        Camera.main.fieldOfView = newFov;
      }

      DoNext(mainEvent);
    }
  }
}
