/*
 * Sets kinematic, gravity and mass on the MeshObject of the first object resolved from the Object
 * socket. The values are parsed from the Kinematic, UseGravity and Mass sockets. Any other
 * resolved objects are left unchanged. If no object resolves, or it has no MeshObject, the action
 * only logs. The chain continues either way.
 */
using System;
using UnityEngine;

namespace GalvoVo.Actions
{
    public class SetPhysicsParameters : BasicAction 
	{
		private const string OBJECT     = "Object";
        private const string KINEMATIC  = "Kinematic";
        private const string GRAVITY    = "UseGravity";
        private const string MASS       = "Mass";
        
        private GameObject[] _targetObjects;

        public override void DoAction(BasicCondition parentCondition)
        {
            base.DoAction(parentCondition);
            string _socket = parameters.GetSocketData(OBJECT, parentCondition);
            _targetObjects = LogicUtilities.GetValidObjects(parentCondition, _socket);

            if (_targetObjects != null && _targetObjects.Length > 0)
            {
                var mo = _targetObjects[0].GetComponent<MeshObject>();
                if (mo != null)
                {
                    // All three values are read with the parent condition and assigned one after
                    // another, so the object receives the full set in one pass.
                    mo.kinematic    = Expressions.StringToBool(parameters.GetSocketData(KINEMATIC, parentCondition));
                    mo.gravity      = Expressions.StringToBool(parameters.GetSocketData(GRAVITY, parentCondition));
                    mo.mass         = Expressions.StringToFloat(parameters.GetSocketData(MASS, parentCondition));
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

            DoNext(mainEvent);

        }
    }
}
