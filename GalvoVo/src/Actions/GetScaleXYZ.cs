/*
 * Reads the local scale of the first object matched by the Object socket and writes its three
 * components to X, Y and Z as default float strings. Because it is local scale, a child at (1,1,1)
 * under a parent scaled by 2 still reports "1" for each axis. An empty or null match leaves the
 * sockets unchanged, and the chain continues with mainEvent.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace GalvoVo.Actions
{
    /// <summary>
    /// GetScaleXYZ
    /// </summary>
    public class GetScaleXYZ:BasicAction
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

            if (_targetObjects != null && _targetObjects.Length > 0)
            {
                string scaleX = _targetObjects[0].transform.localScale.x.ToString();
                string scaleY = _targetObjects[0].transform.localScale.y.ToString();
                string scaleZ = _targetObjects[0].transform.localScale.z.ToString();

                parameters.SetSocketData(X, scaleX);
                parameters.SetSocketData(Y, scaleY);
                parameters.SetSocketData(Z, scaleZ);
            }
            DoNext(mainEvent);
        }
    }
}
