/*
 * Branches on whether the first object resolved from Model has an animation named by the
 * AnimationName socket. When it does, the y selector is chosen and the object is added to the
 * condition's referenced objects. When it doesn't, n is chosen. DoNext then follows the chosen
 * selector.
 */
namespace GalvoVo.Actions
{
  using UnityEngine;

  public class HasAnimation : BasicAction
  {
    private const string OBJECT = "Model";
    private const string NAME = "AnimationName";
    private GameObject[] _targetObjects = null;

    public override void DoAction(BasicCondition parentCondition)
    {
      base.DoAction(parentCondition);

      string objectRef = parameters.GetSocketData(OBJECT, parentCondition);
      _targetObjects = LogicUtilities.GetValidObjects(parentCondition, objectRef);
      string animationName = parameters.GetSocketData(NAME, parentCondition);

      // When nothing resolves or the object has no MeshObject, chosenSelector keeps its value from
      // any earlier run, or stays empty on the first run, and DoNext acts on that.
      if (_targetObjects != null && _targetObjects.Length > 0 && _targetObjects[0].GetComponent<MeshObject>() != null)
      {
        if (_targetObjects[0].GetComponent<MeshObject>().HasAnimation(animationName))
        {
          chosenSelector = "y";
          LogicUtilities.AddReferencedObject(parentCondition, _targetObjects[0].gameObject);
        }
        else
        {
          chosenSelector = "n";
        }
      }

      DoNext(mainEvent);
    }
  }
}
