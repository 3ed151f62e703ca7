/*
 * Sets the local rotation of every object from the Object socket to the Euler angles, in degrees,
 * read from the X, Y and Z sockets. The value replaces the current rotation rather than adding to
 * it. The chain continues whether or not any object was found.
 */
using UnityEngine;

namespace GalvoVo.Actions
{
    public class SetRotationXYZ : BasicAction
    {
        private const string OBJECT = "Object";
        private const string X = "X";
        private const string Y = "Y";
        private const string Z = "Z";

        private GameObject[] _targetObjects;
        private Vector3? _destination = null;

        public override void DoAction(BasicCondition parentCondition)
        {

            base.DoAction(parentCondition);

            // Get actual values
            float x = Expressions.StringToFloat(parameters.GetSocketData(X, null));
            float y = Expressions.StringToFloat(parameters.GetSocketData(Y, null));
            float z = Expressions.StringToFloat(parameters.GetSocketData(Z, null));

            _destination = new Vector3(x, y, z);

            string targetValue = parameters.GetSocketData(OBJECT, parentCondition);
            _targetObjects = LogicUtilities.GetValidObjects(parentCondition, targetValue);

            if (_targetObjects != null
                && _targetObjects.Length > 0)
            {
                for (int i = 0; i < _targetObjects.Length; i++)
                {

                    // Unity applies the angles in Z, X, Y order. It may report an equivalent set
                    // when read back, so 370 comes back as 10.
                    _targetObjects[i].transform.localEulerAngles = _destination.Value;

                }
            }

            DoNext(mainEvent);
        }
    }
}
