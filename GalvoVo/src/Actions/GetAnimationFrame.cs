/*
 * Reads the current animation frame of the first object resolved from the Model socket, writes it
 * as text to the Frame socket, and continues the chain.
 */
namespace GalvoVo.Actions
{
  using UnityEngine;

  public class GetAnimationFrame : BasicAction
  {
    private const string OBJECT = "Model";
    private const string FRAME = "Frame";
    private GameObject[] _targetObjects = null;

    public override void DoAction(BasicCondition parentCondition)
    {
      base.DoAction(parentCondition);

      string objectRef = parameters.GetSocketData(OBJECT, parentCondition);
      _targetObjects = LogicUtilities.GetValidObjects(parentCondition, objectRef);

      // Stays 0 when nothing resolves or the first object has no MeshObject, so Frame is written
      // on every run.
      float frame = 0;
      // Only the first resolved object is read; any others are ignored.
      if (_targetObjects != null && _targetObjects.Length > 0 && _targetObjects[0].GetComponent<MeshObject>() != null)
      {
        frame = _targetObjects[0].GetComponent<MeshObject>().GetAnimationFrame();
      }

      parameters.SetSocketData(FRAME, frame.ToString());

      DoNext(mainEvent);
    }
  }
}
