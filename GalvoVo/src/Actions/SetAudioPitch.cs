/*
 * Parses a pitch from the Pitch socket and applies it to every object resolved from the Object
 * socket that has a SoundObject, then continues the chain.
 */
namespace GalvoVo.Actions
{
  using UnityEngine;

  public class SetAudioPitch : BasicAction
  {
    private const string OBJECT = "Object";
    private const string PITCH = "Pitch";
    private GameObject[] _targetObjects = null;
    private float _pitch;

    public override void DoAction(BasicCondition parentCondition)
    {
      base.DoAction(parentCondition);

      // Parsed once, before the targets are resolved, so every target gets the same value. No
      // range check is made here; SetPitch receives whatever StringToFloat returns.
      _pitch = Expressions.StringToFloat(parameters.GetSocketData(PITCH));

      string objectRef = parameters.GetSocketData(OBJECT, parentCondition);
      _targetObjects = LogicUtilities.GetValidObjects(parentCondition, objectRef);

      if (_targetObjects != null)
      {
        for (int i = 0; i < _targetObjects.Length; i++)
        {
          if (_targetObjects[i].GetComponent<SoundObject>() != null)
          {
            _targetObjects[i].GetComponent<SoundObject>().SetPitch(_pitch);
          }
          else
          {
            // The log doesn't name the object, so several misses print identical lines.
            Console.Log("No audio source on object", this);
          }
        }
      }

      DoNext(mainEvent);
    }
  }
}
