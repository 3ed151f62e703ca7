/*
 * Reads the volume of the first object resolved from the Object socket and publishes it on the
 * Volume socket as fixed-point text. The chain continues whether or not a value was written.
 */
namespace GalvoVo.Actions
{
  using UnityEngine;

  public class GetAudioVolume : BasicAction
  {
    private const string OBJECT = "Object";
    private const string VOLUME = "Volume";
    private GameObject[] _targetObjects = null;
    private float _pitch;

    public override void DoAction(BasicCondition parentCondition)
    {
      base.DoAction(parentCondition);

      string objectRef = parameters.GetSocketData(OBJECT, parentCondition);
      _targetObjects = LogicUtilities.GetValidObjects(parentCondition, objectRef);

      if (_targetObjects != null)
      {
        if (_targetObjects[0].GetComponent<SoundObject>() != null)
        {
          _pitch = _targetObjects[0].GetComponent<SoundObject>().GetVolume();
          // F6 gives six decimal places, so a volume of 0.5 is written as 0.500000.
          parameters.SetSocketData(VOLUME, _pitch.ToString("F6"));
        }
        else
        {
          // Without a SoundObject on element 0, Volume is left unchanged.
          Console.Log("No audio source on object", this);
        }
      }

      DoNext(mainEvent);
    }
  }
}
