/*
 * Reads the local Euler angles of the first object matched by the Object socket and writes them to
 * X, Y and Z as default float strings. Unity reports these angles in the 0 to 360 range, so a
 * rotation set as -90 on X reads back as "270". With no match, the sockets are left as they were
 * and the chain continues with mainEvent.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace GalvoVo.Actions
{
    /// <summary>
    /// GetRotationXYZ
    /// </summary>
    public class GetRotationXYZ : BasicAction
    {
        private const string OBJECT = "Object";
        private const string X = "X";
        private const string Y = "Y";
        private const string Z = "Z";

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

            if (_targetObjects != null && _targetObjects.Length > 0)
            {

                string xRot = _targetObjects[0].transform.localEulerAngles.x.ToString();
                string yRot = _targetObjects[0].transform.localEulerAngles.y.ToString();
                string zRot = _targetObjects[0].transform.localEulerAngles.z.ToString();

                parameters.SetSocketData(X, xRot);
                parameters.SetSocketData(Y, yRot);
                parameters.SetSocketData(Z, zRot);
            }

            DoNext(mainEvent);
        }
    }
}
