/*
 * Halts any running iTween tween of type "Move" on every object matched by the Object socket;
 * rotation and scale tween types are not named here. Objects without an iTween component are
 * skipped, a null match does nothing, and the chain continues with mainEvent.
 */
using System;
using UnityEngine;

namespace GalvoVo.Actions
{
    /// <summary>
    /// StopMovement
    /// </summary>
    public class StopMovement : BasicAction
    {
        private const string OBJECT = "Object";
        private GameObject[] _targetObjects;

        /// <summary>
        /// DoAction
        /// </summary>
        /// <param name="parentCondition">parentCondition</param>
        public override void DoAction(BasicCondition parentCondition)
        {
            base.DoAction(parentCondition);

            string socketObject = parameters.GetSocketData(OBJECT, parentCondition);
            _targetObjects = LogicUtilities.GetValidObjects(parentCondition, socketObject);

            if (_targetObjects != null)
            {
                for (int i = 0; i < _targetObjects.Length; i++)
                {
					if (_targetObjects[i].GetComponent<iTween>() != null) {
						iTween.Stop(_targetObjects[i], "Move");
					}
                }
            }

            DoNext(mainEvent);
        }
    }
}
