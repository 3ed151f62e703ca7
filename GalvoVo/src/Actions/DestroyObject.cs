/*
 * Destroys every object matched by the Object socket, then continues with the parent condition
 * rather than mainEvent.
 */
using UnityEngine;

namespace GalvoVo.Actions
{
    public class DestroyObject : BasicAction
    {
        private const string OBJECT = "Object";

        private GameObject[] _targetObjects;

        public override void DoAction(BasicCondition parentCondition)
        {
            base.DoAction(parentCondition);

            Console.Log("Destroying Object", this);

            string object_id = parameters.GetSocketData(OBJECT, parentCondition);

            _targetObjects = LogicUtilities.GetValidObjects(parentCondition, object_id);

            if (_targetObjects != null)
            {
                for (int i = 0; i < _targetObjects.Length; i++)
                {
                    // Unity's Object.Destroy defers removal until the end of the current frame, so
                    // the objects still exist for the rest of this frame.
                    Object.Destroy(_targetObjects[i]);
                }
            }

            DoNext(parentCondition);
        }
    }
}
