/*
 * Moves the objects from the Object socket along the direction given by the X, Y and Z sockets, at
 * the Speed socket's rate, scaled by frame time. Only the direction matters, since the vector is
 * normalized before use and its length is ignored. A speed of zero skips the move, and the chain
 * continues in every case.
 */
using System;
using UnityEngine;

namespace GalvoVo.Actions {

    public class MoveInDirectionXYZ : BasicAction {

        private const string X = "X";
        private const string Y = "Y";
        private const string Z = "Z";
        private const string OBJECT = "Object";
        private const string SPEED = "Speed";

        private GameObject[] _targetObjects;
        private Vector3? _destination = null;
        private float _speed = 1;

        public override void DoAction(BasicCondition parentCondition) {

            base.DoAction(parentCondition);

            _speed = Expressions.StringToFloat(parameters.GetSocketData(SPEED, null));
            // Get actual values
            float x = Expressions.StringToFloat(parameters.GetSocketData(X, null));
            float y = Expressions.StringToFloat(parameters.GetSocketData(Y, null));
            float z = Expressions.StringToFloat(parameters.GetSocketData(Z, null));

            _destination = new Vector3(x, y, z);

            string targetValue = parameters.GetSocketData(OBJECT, parentCondition);
            _targetObjects = LogicUtilities.GetValidObjects(parentCondition, targetValue);

            // A local copy of the field, used both for the zero check and for the step size.
            float speed = _speed;
            if (_targetObjects != null
                && _destination.HasValue
                && speed != 0) {
                for (int i = 0; i < _targetObjects.Length; i++) {

                    // Example: direction (3,4,0) normalizes to (0.6,0.8,0), so with speed 5 and a
                    // 0.02 s frame each object moves (0.06,0.08,0). A zero direction normalizes to
                    // zero, so nothing moves.
                    _targetObjects[i].transform.Translate(_destination.Value.normalized * speed * Time.deltaTime, Space.World);
                }
            }

            DoNext(mainEvent);
        }
    }
}
