/*
 * Stops the animation on each object resolved from the Model socket that has a MeshObject, then
 * continues the chain.
 */
namespace GalvoVo.Actions
{
  using UnityEngine;

  public class StopAnimation : BasicAction
  {
    private const string OBJECT = "Model";
    private GameObject[] _targetObjects = null;

    public override void DoAction(BasicCondition parentCondition)
    {
      base.DoAction(parentCondition);

      string objectRef = parameters.GetSocketData(OBJECT, parentCondition);
      _targetObjects = LogicUtilities.GetValidObjects(parentCondition, objectRef);

      if (_targetObjects != null)
      {
        for (int i = 0; i < _targetObjects.Length; i++)
        {
          // Objects without a MeshObject are skipped silently. Unlike PlayAnimation, inactive
          // objects are not filtered out.
          if (_targetObjects[i].GetComponent<MeshObject>() != null)
          {
            _targetObjects[i].GetComponent<MeshObject>().StopAnimation();
          }
        }
      }

      DoNext(mainEvent);
    }
  }
}
