/*
 * Reparents every object resolved from the "Child" socket under the transform of the usedCamera of
 * CameraUtilities.GetCamera(), then continues along mainEvent.
 */
using UnityEngine;

namespace GalvoVo.Actions
{
    public class AttachChildToCamera : BasicAction
    {


        #region inputs
        private const string OBJECT = "Child";
        #endregion

        #region outputs
        #endregion

        public override void DoAction(BasicCondition parentCondition)
        {
            base.DoAction(parentCondition);

            string _inputCollection = parameters.GetSocketData(OBJECT);
            GameObject[] _targetObjects = LogicUtilities.GetValidObjects(parentCondition, _inputCollection);
            Transform _target = CameraUtilities.GetCamera().usedCamera.transform;

            // Every match is moved, not just the first. Nothing happens if the camera transform is
            // null or the object list is null or empty.
            if (_target != null && _targetObjects != null && _targetObjects.Length > 0)
            {
                for (int i = 0; i < _targetObjects.Length; i++)
                {
                    // Single-argument SetParent keeps each object's world pose while it changes
                    // parent.
                    _targetObjects[i].transform.SetParent(_target);
                }
            }

            DoNext(mainEvent);
        }

    }
}
