/*
 * Starts the animation named in the Animation socket on each active object from the Model socket
 * that has a MeshObject. It can optionally jump to a start frame. The chain then continues at
 * once, without waiting for the animation to finish.
 */
namespace GalvoVo.Actions
{
  using UnityEngine;

  public class PlayAnimation : BasicAction
  {
    private const string OBJECT = "Model";
    private const string ANIMATION = "Animation";
    private const string FRAME = "Frame";
    private GameObject[] _targetObjects = null;

    public override void DoAction(BasicCondition parentCondition)
    {
      base.DoAction(parentCondition);

      string objectRef = parameters.GetSocketData(OBJECT, parentCondition);
      _targetObjects = LogicUtilities.GetValidObjects(parentCondition, objectRef);
      // The animation name is read without parentCondition, unlike the Model reference above.
      string animationName = parameters.GetSocketData(ANIMATION);

      if (_targetObjects != null)
      {
        for (int i = 0; i < _targetObjects.Length; i++)
        {
          // activeSelf checks only the object's own flag, so an object under an inactive parent
          // still passes.
          if (_targetObjects[i].GetComponent<MeshObject>() != null && _targetObjects[i].activeSelf)
          {
            Console.Log("Playing animation " + animationName + " on object " + _targetObjects[i].name + " from frame " + parameters.GetSocketData(FRAME), this);
            _targetObjects[i].GetComponent<MeshObject>().PlayAnimation(animationName, 1);
            // The frame is set only after PlayAnimation has started the clip, and only when it is
            // above 0. A value of 0 or below leaves the clip where PlayAnimation put it.
            float frame = Expressions.StringToFloat(parameters.GetSocketData(FRAME));
            if (frame > 0)
            {
              _targetObjects[i].GetComponent<MeshObject>().SetAnimationFrame(frame);
            }
          }
        }
      }

      DoNext(mainEvent);
    }
  }
}
