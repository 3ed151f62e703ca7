/*
 * Parses a play time from the Time socket and seeks every SoundObject among the objects resolved
 * from Target to that time, then continues the chain.
 */
namespace GalvoVo.Actions
{
  using UnityEngine;

  public class SetAudioPlaytime : BasicAction
  {
    private const string OBJECT = "Target";
    private const string TIME = "Time";
    private GameObject[] _targetObjects = null;
    private float _playTime;

    public override void DoAction(BasicCondition parentCondition)
    {
      base.DoAction(parentCondition);

      // Parsed once and read without parentCondition, so all targets seek to the same time. The
      // value reaches SetPlaytime without any range check here.
      _playTime = Expressions.StringToFloat(parameters.GetSocketData(TIME));

      string objectRef = parameters.GetSocketData(OBJECT, parentCondition);
      _targetObjects = LogicUtilities.GetValidObjects(parentCondition, objectRef);

      if (_targetObjects != null)
      {
        for (int i = 0; i < _targetObjects.Length; i++)
        {
          if (_targetObjects[i].GetComponent<SoundObject>() != null)
          {
            _targetObjects[i].GetComponent<SoundObject>().SetPlaytime(_playTime);
          }
          else
          {
            // Objects without a SoundObject are skipped, and only a generic log line records the
            // miss.
            Console.Log("No audio source on object", this);
          }
        }
      }

      DoNext(mainEvent);
    }
  }
}
