/*
 * Reads the world-space position of the first object matched by the Object socket and writes it to
 * the Position socket as text shaped "(x,y,z)", so a position of 1.5, 2, -3 becomes "(1.5,2,-3)".
 * When the lookup returns null it logs a message instead and leaves Position as it was; either way
 * the chain continues with mainEvent.
 */
using System;
using UnityEngine;

namespace GalvoVo.Actions
{
    /// <summary>
    /// GetGlobalPosition
    /// </summary>
    public class GetGlobalPosition : BasicAction
    {
        private const string POSITION = "Position";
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

            // Only the first match is read; any further matched objects are ignored.
            if (_targetObjects != null)
            {
                float x = _targetObjects[0].transform.position.x;
                float y = _targetObjects[0].transform.position.y;
                float z = _targetObjects[0].transform.position.z;
                string positionString = string.Format("({0},{1},{2})", x, y, z);
                parameters.SetSocketData(POSITION, positionString);
            }
            else
            {
                Console.Log("GetPosition: Could not find target object", this, LogLevel.Everything);
            }

            DoNext(mainEvent);
        }
    }
}
