/*
 * Reads the current play time of the first object resolved from the Target socket and publishes it
 * as text on the Time socket. The chain continues whether or not a value was written.
 */
namespace GalvoVo.Actions
{
  using UnityEngine;

  public class GetAudioPlaytime : BasicAction
  {
    private const string OBJECT = "Target";
    private const string TIME = "Time";
    private GameObject[] _targetObjects = null;
    /// <summary>
    /// A field rather than a local, so it keeps the last value read between runs of this action.
    /// </summary>
    private float _currentPlayTime;

    public override void DoAction(BasicCondition parentCondition)
    {
      base.DoAction(parentCondition);

      string objectRef = parameters.GetSocketData(OBJECT, parentCondition);
      _targetObjects = LogicUtilities.GetValidObjects(parentCondition, objectRef);

      // Only element 0 is read. When it has no SoundObject, Time is left untouched and only a log
      // line records the miss.
      if (_targetObjects != null)
      {
        if (_targetObjects[0].GetComponent<SoundObject>() != null)
        {
          _currentPlayTime = _targetObjects[0].GetComponent<SoundObject>().GetPlaytime();
          parameters.SetSocketData(TIME, _currentPlayTime.ToString());
        }
        else
        {
          Console.Log("No audio source on object", this);
        }
      }

      DoNext(mainEvent);
    }
  }
}
