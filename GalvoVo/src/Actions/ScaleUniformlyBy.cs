/*
 * Multiplies the local scale of each object from the Object socket by the Scalar socket's value,
 * then continues the chain.
 */
using UnityEngine;

namespace GalvoVo.Actions
{
    public class ScaleUniformlyBy : BasicAction
    {
        private const string OBJECT = "Object";
        private const string SCALAR = "Scalar";

        private GameObject[] _targetObjects;
        private float _scalar = 1;

        public override void DoAction(BasicCondition parentCondition)
        {
            base.DoAction(parentCondition);

            _scalar = Expressions.StringToFloat(parameters.GetSocketData(SCALAR, null));

            string targetValue = parameters.GetSocketData(OBJECT, parentCondition);
            _targetObjects = LogicUtilities.GetValidObjects(parentCondition, targetValue);

            // A zero scalar is skipped, so this action cannot collapse objects to zero size.
            if (_targetObjects != null
                && _scalar != 0)
            {
                for (int i = 0; i < _targetObjects.Length; i++)
                {
                    // The change compounds on every call: (2,2,2) × 1.5 gives (3,3,3), and another
                    // call gives (4.5,4.5,4.5).
                    _targetObjects[i].transform.localScale *= _scalar;
                }
            }

            DoNext(mainEvent);
        }

    }
}
