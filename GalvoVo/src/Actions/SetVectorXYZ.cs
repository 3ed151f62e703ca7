/*
 * Combines the X, Y and Z sockets into one vector and writes it to Set as four-decimal text.
 */
using UnityEngine;

namespace GalvoVo.Actions {
    public class SetVectorXYZ : BasicAction {

        private const string X = "X";
        private const string Y = "Y";
        private const string Z = "Z";
        private const string SET = "Set";

        private Vector3? _destination = null;

        public override void DoAction(BasicCondition parentCondition) {
            base.DoAction(parentCondition);

            // Get actual values
            float x = Expressions.StringToFloat(parameters.GetSocketData(X, null));
            float y = Expressions.StringToFloat(parameters.GetSocketData(Y, null));
            float z = Expressions.StringToFloat(parameters.GetSocketData(Z, null));

            _destination = new Vector3(x, y, z);

            // Always true, since the field was just assigned, so the vector is written on every
            // call. For example, 1, 2, 3 gives "(1.0000, 2.0000, 3.0000)".
            if (_destination.HasValue) {
                parameters.SetSocketData(SET, _destination.Value.ToString("F4"), null);
            }

            DoNext(mainEvent);
        }
    }
}
