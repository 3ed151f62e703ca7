/*
 * Applies an explosion built from the Force, Position and Radius sockets to every MeshObject found
 * in the scene. It does not target one chosen object.
 */
using UnityEngine;
using System;

namespace GalvoVo.Actions
{
    public class ExplosionForce : BasicAction
    {
        private const string FORCE       = "Force";
        private const string POSITION    = "Position";
        private const string RADIUS      = "Radius";

        private MeshObject[]   _targetObjects;

        public override void DoAction(BasicCondition parentCondition)
        {
            base.DoAction(parentCondition);

            // FindObjectsOfType returns only active objects, so inactive MeshObjects are skipped;
            // the search runs again on every call.
            _targetObjects = UnityEngine.Object.FindObjectsOfType<MeshObject>();

            Vector3 position = Expressions.StringToVector3(parameters.GetSocketData(POSITION, parentCondition));
            float   radius = Expressions.StringToFloat(parameters.GetSocketData(RADIUS, parentCondition));
            float   force = Expressions.StringToFloat(parameters.GetSocketData(FORCE, parentCondition));

            if (_targetObjects != null && _targetObjects.Length > 0)
            {
                foreach (var obj in _targetObjects)
                {
                    // Every object receives the same three values; how distance from Position
                    // shapes the push is left to ApplyExplosion.
                    obj.ApplyExplosion(force, position, radius);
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
