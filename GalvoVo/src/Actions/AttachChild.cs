/*
 * Makes the first object resolved from the "Child" socket a transform child of the first object
 * resolved from "Parent", then continues along mainEvent.
 */
using UnityEngine;

namespace GalvoVo.Actions
{
    public class AttachChild : BasicAction
    {
        #region inputs
        private const string INPUT1 = "Parent";
        private const string INPUT2 = "Child";
        #endregion

        #region outputs
        #endregion

        public override void DoAction(BasicCondition parentCondition)
        {
            base.DoAction(parentCondition);

            string _inputCollection1 = parameters.GetSocketData(INPUT1, parentCondition);
            GameObject[] _targetObjects1 = LogicUtilities.GetValidObjects(parentCondition, _inputCollection1);
            
            string _inputCollection2 = parameters.GetSocketData(INPUT2, parentCondition);
            GameObject[] _targetObjects2 = LogicUtilities.GetValidObjects(parentCondition, _inputCollection2);

            // Both lookups must yield at least one object, otherwise nothing is reparented.
            // Additional matches in either array are ignored.
            if (_targetObjects1 != null && _targetObjects2 != null && _targetObjects1.Length > 0 && _targetObjects2.Length > 0)
            {
                // SetParent with a single argument keeps worldPositionStays true, so the child
                // keeps its world position, rotation and scale.
                _targetObjects2[0].transform.SetParent(_targetObjects1[0].transform); 
            }

            DoNext(mainEvent);
        }

    }
}
