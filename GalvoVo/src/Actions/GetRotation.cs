/*
 * Reads the rotation of the first object resolved from the Object socket as Euler angles, local or
 * world as WorldSpace selects. It publishes the angles per axis and as a whole vector with four
 * decimals. If no object resolves, it only logs and leaves the outputs untouched. The chain
 * continues in both cases.
 */
using System;
using UnityEngine;

namespace GalvoVo.Actions
{
    public class GetRotation : BasicAction
    {
        private const string ROTATION   = "Rotation";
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
                Vector3 rot = Vector3.zero;

                // Space.Self gives angles relative to the parent; any other value gives world
                // angles.
                if (_space == Space.Self)
                {
                    rot = _targetObjects[0].transform.localEulerAngles;
                }
                else
                {
                    // Unity reports Euler angles in the 0 to 360 range, so a rotation of -90 on an
                    // axis comes out as "270.0000".
                    rot = _targetObjects[0].transform.eulerAngles;
                }
                
                parameters.SetSocketData(X, rot.x.ToString("F4"));
                parameters.SetSocketData(Y, rot.y.ToString("F4"));
                parameters.SetSocketData(Z, rot.z.ToString("F4"));
                parameters.SetSocketData(ROTATION, rot.ToString("F4")); 
            }
            else
            {
                Console.Log("Could not find target object", this);
            }

            DoNext(mainEvent);

        }
    }
}
