/*
 * Pauses the SoundObject of each object resolved from Target, then continues the chain.
 */
namespace GalvoVo.Actions
{
  using UnityEngine;

  public class PauseAudio : BasicAction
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
          // Objects with no SoundObject, or whose IsPlaying is false, are skipped without any log.
          if (_targetObjects[i].GetComponent<SoundObject>() != null && _targetObjects[i].GetComponent<SoundObject>().IsPlaying())
          {
            _targetObjects[i].GetComponent<SoundObject>().Pause();
          }
        }
      }

      DoNext(mainEvent);
    }
  }
}
