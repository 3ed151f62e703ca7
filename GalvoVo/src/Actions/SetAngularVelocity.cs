/*
 * Parses a vector from the AngularVelocity socket and applies it to the MeshObject of the first
 * object matched by the Object socket.
 */
using UnityEngine;
using System;

namespace GalvoVo.Actions
{
    public class SetAngularVelocity : BasicAction
    {
        private const string OBJECT   = "Object";
        private const string VELOCITY = "AngularVelocity";
        
        private GameObject[]   _targetObjects;

        public override void DoAction(BasicCondition parentCondition)
        {
            base.DoAction(parentCondition);
            
            string object_id = parameters.GetSocketData(OBJECT, parentCondition);

            _targetObjects = LogicUtilities.GetValidObjects(parentCondition, object_id);
            
            if (_targetObjects != null && _targetObjects.Length > 0)
            {
                MeshObject obj = _targetObjects[0].GetComponent<MeshObject>();

                if (obj != null)
                {
                    // The socket is read only after a MeshObject is found, and any further matched
                    // objects are ignored.
                    obj.SetAngularVelocity(Expressions.StringToVector3(parameters.GetSocketData(VELOCITY, parentCondition)));
                }
                else
                {
                    Console.Log("Invalid target object", this);
                }
            }
            else
            {
                Console.Log("Could not find target object", this);
            }

            // Continues on every path; a missing object or missing MeshObject is only logged.
            DoNext(mainEvent);
        }
    }
}
