/*
 * Mutes or unmutes every SoundObject among the objects resolved from Target, depending on a
 * boolean parsed from the State socket. It logs the parsed state and the name of any object
 * without a SoundObject, then continues the chain.
 */
namespace GalvoVo.Actions
{
  using UnityEngine;

  public class SetMute : BasicAction
  {
    private const string OBJECT = "Target";
    private const string STATE = "State";
    private GameObject[] _targetObjects = null;

    public override void DoAction(BasicCondition parentCondition)
    {
      base.DoAction(parentCondition);

      string objectRef = parameters.GetSocketData(OBJECT, parentCondition);
      _targetObjects = LogicUtilities.GetValidObjects(parentCondition, objectRef);
      // State is read without parentCondition and parsed once, so every target gets the same
      // setting.
      bool state = Expressions.StringToBool(parameters.GetSocketData(STATE));

      Console.Log("state " + state, this);

      if (_targetObjects != null)
      {
        for (int i = 0; i < _targetObjects.Length; i++)
        {
          if (_targetObjects[i].GetComponent<SoundObject>() != null)
          {
            // true calls Mute and false calls Unmute; nothing toggles relative to the current
            // state.
            if (state)
            {
              _targetObjects[i].GetComponent<SoundObject>().Mute();
            }
            else
            {
              _targetObjects[i].GetComponent<SoundObject>().Unmute();
            }
          }
          else
          {
            Console.Log("No audio source on object " + _targetObjects[i].gameObject.name, this);
          }
        }
      }

      DoNext(mainEvent);
    }
  }
}
