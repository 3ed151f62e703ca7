/*
 * Moves each object from the Object socket to the local position of the first object from the
 * Position socket, then continues the chain.
 */
using UnityEngine;

namespace GalvoVo.Actions
{
    public class SetPositionFromObject : BasicAction
    {
        private const string OBJECT = "Object";
        private const string POSITION = "Position";

        private GameObject[] _targetObjects;
        private GameObject _sourceObject;

        public override void DoAction(BasicCondition parentCondition)
        {
            base.DoAction(parentCondition);

            string targetValue = parameters.GetSocketData(POSITION, parentCondition);
            GameObject[] targetObjects = LogicUtilities.GetValidObjects(parentCondition, targetValue);
            // _sourceObject is assigned only when at least one object resolves. Otherwise the
            // object from an earlier call on this instance stays in use.
            if (targetObjects != null
                && targetObjects.Length > 0)
            {
                _sourceObject = targetObjects[0];
            }

            
            string objectValue = parameters.GetSocketData(OBJECT, parentCondition);
            _targetObjects = LogicUtilities.GetValidObjects(parentCondition, objectValue);

            if (_sourceObject != null
                && _targetObjects != null)
            {
                for (int i = 0; i < _targetObjects.Length; i++)
                {
                    // This copies local coordinates, not world ones, so objects under different
                    // parents end up at different world positions.
                    _targetObjects[i].transform.localPosition = _sourceObject.transform.localPosition;
                }
            }

            DoNext(mainEvent);
        }
    }
}
