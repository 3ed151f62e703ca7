/*
 * Chooses the y selector when any object resolved from the Sound socket has a playing SoundObject,
 * and n otherwise. Every playing object is added to the condition's referenced objects.
 */
namespace GalvoVo.Actions
{
  using UnityEngine;

  public class IsAudioPlaying : BasicAction
  {
    private const string SOUND = "Sound";
    private GameObject[] _targetObjects = null;

    public override void DoAction(BasicCondition parentCondition)
    {
      base.DoAction(parentCondition);

      string objectRef = parameters.GetSocketData(SOUND, parentCondition);
      _targetObjects = LogicUtilities.GetValidObjects(parentCondition, objectRef);

      // Reset on every run, so a y from a previous run can't carry over.
      chosenSelector = "n";

      // When nothing resolves, DoNext is never called, so the chain ends here after the log line.
      if (_targetObjects != null)
      {
        for (int i = 0; i < _targetObjects.Length; i++)
        {
          if (_targetObjects[i].GetComponent<SoundObject>() != null && _targetObjects[i].GetComponent<SoundObject>().IsPlaying())
          {
            chosenSelector = "y";
            LogicUtilities.AddReferencedObject(parentCondition, _targetObjects[i].gameObject);
          }
        }

        DoNext(mainEvent);
      }
      else
      {
        Console.Log("Sound Object Not Found.", this);
      }
    }
  }
}
