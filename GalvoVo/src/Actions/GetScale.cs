/*
 * Publishes the local scale of the first object resolved from Object, per axis and as a whole
 * vector with four decimals. If no object resolves, it logs and continues without touching the
 * outputs.
 */
using System;
using UnityEngine;

namespace GalvoVo.Actions
{
    public class GetScale : BasicAction
    {
        private const string OBJECT = "Object";
        private const string SCALE  = "Scale";
        private const string X = "X";
        private const string Y = "Y";
        private const string Z = "Z";

        private GameObject[] _targetObjects;

        public override void DoAction(BasicCondition parentCondition)
        {
            base.DoAction(parentCondition);
            string _socket = parameters.GetSocketData(OBJECT, parentCondition);
            _targetObjects = LogicUtilities.GetValidObjects(parentCondition, _socket);

            if (_targetObjects != null && _targetObjects.Length > 0)
            {
                Vector3 scale = Vector3.zero;
                // Scale is always read as localScale, relative to the parent. Unlike the position
                // and rotation actions, there is no WorldSpace socket here; for example a scale of
                // 2 gives X "2.0000".
                scale = _targetObjects[0].transform.localScale;

                parameters.SetSocketData(X, scale.x.ToString("F4"));
                parameters.SetSocketData(Y, scale.y.ToString("F4"));
                parameters.SetSocketData(Z, scale.z.ToString("F4"));
                parameters.SetSocketData(SCALE, scale.ToString("F4"));
            }
            else
            {
                Console.Log("Could not find target object", this);
            }

            DoNext(mainEvent);

        }
    }
}
