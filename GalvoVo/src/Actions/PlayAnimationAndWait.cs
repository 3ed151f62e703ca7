/*
 * Plays the animation named in the Name socket on each active object from Target that has a
 * MeshObject. For each such object it adds a DelayHelperGlobal set to wait on that animation. The
 * helper is given a fresh condition holding the main event's referenced objects, with the animated
 * object placed last. When no animation could be started, the + selector is chosen and the chain
 * continues at once. Otherwise this method itself never calls DoNext.
 */
namespace GalvoVo.Actions
{
  using System.Collections.Generic;
  using UnityEngine;

  public class PlayAnimationAndWait : BasicAction
  {
    private const string OBJECT = "Target";
    private const string ANIMATION = "Name";
    private const string FRAME = "Frame";
    private GameObject[] _targetObjects = null;

    public override void DoAction(BasicCondition parentCondition)
    {
      base.DoAction(parentCondition);

      string objectRef = parameters.GetSocketData(OBJECT, parentCondition);
      _targetObjects = LogicUtilities.GetValidObjects(parentCondition, objectRef);
      string animationName = parameters.GetSocketData(ANIMATION);
      // Records whether at least one delay helper was started; it decides the fallback path at the
      // end.
      bool delayStarted = false;

      if (_targetObjects != null)
      {
        for (int i = 0; i < _targetObjects.Length; i++)
        {
          if (_targetObjects[i].GetComponent<MeshObject>() != null && _targetObjects[i].activeSelf)
          {
            Console.Log("Playing animation " + animationName + " on object " + _targetObjects[i].name + " from frame " + parameters.GetSocketData(FRAME), this);
            _targetObjects[i].GetComponent<MeshObject>().PlayAnimation(animationName, 1);
            float frame = Expressions.StringToFloat(parameters.GetSocketData(FRAME));
            if (frame > 0)
            {
              _targetObjects[i].GetComponent<MeshObject>().SetAnimationFrame(frame);
            }

            // A new component is added on every run for every animated object, so each animation
            // gets its own waiter.
            DelayHelperGlobal delayHelper = _targetObjects[i].AddComponent<DelayHelperGlobal>();
            delayHelper.sender = this;
            delayHelper.sourceObject = _targetObjects[i];
            // A fresh condition keeps each waiter's referenced objects separate from
            // parentCondition and from the other waiters.
            delayHelper.sourceCondition = new BasicCondition();
            delayHelper.delayType = DelayType.Animation;
            delayHelper.extraParameter = animationName;

            List<GameObject> list = new List<GameObject>();
            // Copies the main event's objects except those sharing the animated object's objectId,
            // then appends the animated object, so it appears exactly once and last. For example,
            // with main objects [A, B], animating B gives [A, B] and animating C gives [A, B, C].
            for (int j = 0; j < mainEvent.referencedObjects.Count; j++)
            {
              // Filter on our current animation object
              if (mainEvent.referencedObjects[j].GetComponent<BasicObject>().objectId != _targetObjects[i].GetComponent<BasicObject>().objectId)
              {
                list.Add(mainEvent.referencedObjects[j]);
              }
            }

            list.Add(_targetObjects[i]);

            delayHelper.sourceCondition.referencedObjects = list;

            // The copy above is taken before this call. mainEvent and parentCondition are the same
            // object, set by base.DoAction, so later loop iterations copy from the condition as
            // this call leaves it.
            LogicUtilities.ClearReferencedObjects(parentCondition);
            delayHelper.Delay();
            delayStarted = true;
          }
        }
      }

      if (!delayStarted)
      {
        // Used only when no active MeshObject was found. The + selector is followed on
        // parentCondition, the same condition as mainEvent.
        chosenSelector = "+";
        DoNext(parentCondition);
      }
    }
  }
}
