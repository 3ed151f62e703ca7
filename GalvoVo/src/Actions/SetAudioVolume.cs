/*
 * Parses a volume from the Volume socket and applies it to every object resolved from Target that
 * has a SoundObject. It logs the name of each object without one, then continues the chain.
 */
namespace GalvoVo.Actions
{
  using UnityEngine;

  public class SetAudioVolume : BasicAction
  {
    private const string OBJECT = "Target";
    private const string VOLUME = "Volume";
    private GameObject[] _targetObjects = null;
    /// <summary>
    /// The initial 1 is overwritten by the parse on every run before it is ever used, so it never
    /// reaches a SoundObject.
    /// </summary>
    private float _volume = 1f;

    public override void DoAction(BasicCondition parentCondition)
    {
      base.DoAction(parentCondition);

      // No clamping happens here; SetVolume receives the parsed value as is.
      _volume = Expressions.StringToFloat(parameters.GetSocketData(VOLUME));

      string objectRef = parameters.GetSocketData(OBJECT, parentCondition);
      _targetObjects = LogicUtilities.GetValidObjects(parentCondition, objectRef);

      if (_targetObjects != null)
      {
        for (int i = 0; i < _targetObjects.Length; i++)
        {
          if (_targetObjects[i].GetComponent<SoundObject>() != null)
          {
            _targetObjects[i].GetComponent<SoundObject>().SetVolume(_volume);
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
