/*
 * Turns every object from the Eye socket so its forward axis points at the world position of the
 * first object from the Target socket. The rotation happens once per call. Nothing turns if either
 * socket resolves to null, and the chain continues regardless.
 */
using UnityEngine;

namespace GalvoVo.Actions
{
    public class LookAtObject : BasicAction
    {
        private const string EYE = "Eye";
        private const string TARGET = "Target";

        private GameObject[] _targetObjects;
        private GameObject _sourceObject;

        public override void DoAction(BasicCondition parentCondition)
        {
            base.DoAction(parentCondition);

            string targetValue = parameters.GetSocketData(TARGET, parentCondition);
            GameObject[] targetObjects = LogicUtilities.GetValidObjects(parentCondition, targetValue);

            // Only the first resolved target is used as the point to face; any others are ignored.
            _sourceObject = targetObjects != null ? targetObjects[0] : null;

            string eyeValue = parameters.GetSocketData(EYE, parentCondition);
            _targetObjects = LogicUtilities.GetValidObjects(parentCondition, eyeValue);

            if (_sourceObject != null
                && _targetObjects != null)
            {
                for (int i = 0; i < _targetObjects.Length; i++)
                {
                    // This LookAt overload keeps the world up axis as the up direction.
                    _targetObjects[i].transform.LookAt(_sourceObject.transform.position);
                }
            }

            DoNext(mainEvent);
        }
    }
}
