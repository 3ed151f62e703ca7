/*
 * Reads the current animation time of the first object resolved from the Model socket, writes it
 * as text to the Time socket, and continues the chain.
 */
namespace GalvoVo.Actions
{
  using UnityEngine;

  public class GetAnimationTime : BasicAction
  {
    private const string OBJECT = "Model";
    private const string TIME = "Time";
    private GameObject[] _targetObjects = null;

    public override void DoAction(BasicCondition parentCondition)
    {
      base.DoAction(parentCondition);

      string objectRef = parameters.GetSocketData(OBJECT, parentCondition);
      _targetObjects = LogicUtilities.GetValidObjects(parentCondition, objectRef);

      // Stays 0 when nothing resolves or the first object has no MeshObject, so Time is written on
      // every run.
      float time = 0;
      // Only the first resolved object is read; any others are ignored.
      if (_targetObjects != null && _targetObjects.Length > 0 && _targetObjects[0].GetComponent<MeshObject>() != null)
      {
        time = _targetObjects[0].GetComponent<MeshObject>().GetAnimationTime();
      }

      parameters.SetSocketData(TIME, time.ToString());

      DoNext(mainEvent);
    }
  }
}
