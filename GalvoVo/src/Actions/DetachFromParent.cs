/*
 * Reparents every object resolved from the "Child" socket under the PlatformManager instance's
 * transform rather than the scene root, then continues along mainEvent.
 */
using UnityEngine;

namespace GalvoVo.Actions
{
    public class DetachFromParent : BasicAction
    {
        #region inputs
        private const string INPUT = "Child";
        #endregion

        #region outputs
        #endregion

        public override void DoAction(BasicCondition parentCondition)
        {
            base.DoAction(parentCondition);

            string _inputCollection = parameters.GetSocketData(INPUT, parentCondition);
            GameObject[] _targetObjects = LogicUtilities.GetValidObjects(parentCondition, _inputCollection);

            if (_targetObjects != null && _targetObjects.Length > 0)
            {
                for (int i = 0; i < _targetObjects.Length; i++)
                {
                    // Every match is moved, and a null or empty lookup moves nothing.
                    // Single-argument SetParent keeps each object's world pose.
                    _targetObjects[i].transform.SetParent(PlatformManager.instance.transform);
                }
            }

            DoNext(mainEvent);
        }
    }
}
