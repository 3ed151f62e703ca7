/*
 * Copies the kinematic flag, gravity flag and mass of the first object matched by the Object
 * socket from its MeshObject into three output sockets.
 */
using UnityEngine;

namespace GalvoVo.Actions
{
    public class GetPhysicsParameters : BasicAction
    {
        private const string OBJECT    = "Object";
        private const string KINEMATIC = "Kinematic";
        private const string GRAVITY   = "UseGravity";
        private const string MASS      = "Mass";
        
        private GameObject[] _targetObjects;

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
                    // Booleans become "True" or "False", and mass is written with four decimals,
                    // so 2.5 becomes "2.5000".
                    parameters.SetSocketData(KINEMATIC, obj.kinematic.ToString());
                    parameters.SetSocketData(GRAVITY, obj.gravity.ToString());
                    parameters.SetSocketData(MASS, obj.mass.ToString("F4"));
                }
                else
                {
                    // On this branch and the next failure branch none of the three sockets is
                    // written, so they keep any earlier values.
                    Console.Log("Invalid target object", this);
                }
            }
            else
            {
                Console.Log("Could not find target object", this);
            }

            DoNext(mainEvent);
        }
    }
}
