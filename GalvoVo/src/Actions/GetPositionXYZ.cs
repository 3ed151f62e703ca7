/*
 * Copies the local position of the first object matched by the Object socket into three separate
 * sockets X, Y and Z, each as the float's default string form. Local position is relative to the
 * parent, so a child placed at (1,0,0) under a moved parent still reports X as "1". If no objects
 * come back, the sockets keep their earlier values and the chain goes on with mainEvent.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace GalvoVo.Actions
{
    /// <summary>
    /// GetPositionXYZ
    /// </summary>
    public class GetPositionXYZ:BasicAction
    {
        private const string X = "X";
        private const string Y = "Y";
        private const string Z = "Z";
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
                string xPos = _targetObjects[0].transform.localPosition.x.ToString();
                string yPos = _targetObjects[0].transform.localPosition.y.ToString();
                string zPos = _targetObjects[0].transform.localPosition.z.ToString();

                parameters.SetSocketData(X, xPos);
                parameters.SetSocketData(Y, yPos);
                parameters.SetSocketData(Z, zPos);
            }
            DoNext(mainEvent);
        }
    }
}
