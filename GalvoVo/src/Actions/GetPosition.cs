/*
 * Reads the position of the first object resolved from the Object socket, in local or world space
 * as WorldSpace selects. It publishes the result per axis and as a whole vector, each with four
 * decimals. If no object resolves, it only logs, and the outputs keep their previous values. The
 * chain continues either way.
 */
using System;
using UnityEngine;

namespace GalvoVo.Actions
{
    public class GetPosition : BasicAction
    {
        private const string POSITION   = "Position";
        private const string OBJECT     = "Object";
        private const string WORLDSPACE = "WorldSpace";
        private const string X = "X";
        private const string Y = "Y";
        private const string Z = "Z";

        private GameObject[] _targetObjects;

        public override void DoAction(BasicCondition parentCondition)
        {
            base.DoAction(parentCondition);
            string _socket = parameters.GetSocketData(OBJECT, parentCondition);
            _targetObjects = LogicUtilities.GetValidObjects(parentCondition, _socket);
            var _space = Expressions.StringToWorldSpace(parameters.GetSocketData(WORLDSPACE));
            
            if (_targetObjects != null && _targetObjects.Length > 0)
            {
                Vector3 pos = Vector3.zero;

                // Space.Self reads localPosition, which is relative to the parent; any other space
                // reads the world position.
                if (_space == Space.Self)
                {
                    // Only the first resolved object is read, and later ones are ignored.
                    pos = _targetObjects[0].transform.localPosition;
                }
                else
                {
                    pos = _targetObjects[0].transform.position;
                }
                
                parameters.SetSocketData(X, pos.x.ToString("F4"));
                parameters.SetSocketData(Y, pos.y.ToString("F4"));
                parameters.SetSocketData(Z, pos.z.ToString("F4"));
                // The whole vector uses Unity's vector format; for example x = 1.5 gives X
                // "1.5000" and Position "(1.5000, 0.0000, 0.0000)".
                parameters.SetSocketData(POSITION, pos.ToString("F4")); 
            }
            else
            {
                Console.Log("Could not find target object", this);
            }

            DoNext(mainEvent);

        }
    }
}
