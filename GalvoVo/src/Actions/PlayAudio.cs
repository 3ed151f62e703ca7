/*
 * Calls Play on the SoundObject of each object resolved from the Target socket. It logs every
 * attempt and every object without a SoundObject, then continues without waiting for playback.
 */
namespace GalvoVo.Actions
{
  using UnityEngine;

  public class PlayAudio : BasicAction
  {
    private const string OBJECT = "Target";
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
          Console.Log("Trying to play audio " + _targetObjects[i].name, this);
          // The attempt is logged before the check, so each object produces one log line, or two
          // when it has no SoundObject.
          if (_targetObjects[i].GetComponent<SoundObject>() != null)
          {
            _targetObjects[i].GetComponent<SoundObject>().Play();
          }
          else
          {
            Console.Log("Failed to play audio " + _targetObjects[i].name, this);
          }
        }
      }

      DoNext(mainEvent);
    }
  }
}
