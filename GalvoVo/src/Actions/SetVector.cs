/*
 * Writes a vector to the To socket, taken either from separate X, Y and Z numbers or from the From
 * socket's vector text, depending on VectorType. The result is formatted with four decimals. If
 * the type matches neither case, or the From parse has no value, To is left as it was, and the
 * chain continues either way.
 */
using UnityEngine;

namespace GalvoVo.Actions {

    public class SetVector : BasicAction {

        private const string FROM = "From";
        private const string TO = "To";
        private const string VECTORTYPE = "VectorType";
        private const string X = "X";
        private const string Y = "Y";
        private const string Z = "Z";

        private Vector3? _destination = null;

        public override void DoAction(BasicCondition parentCondition) {
            base.DoAction(parentCondition);

            // Cleared on each call so a vector from an earlier call is never written again.
            _destination = null;

            VectorType vectorType = Expressions.StringToVectorType(parameters.GetSocketData(VECTORTYPE, null));

            switch (vectorType) {

                case VectorType.XYZ:
                    {

                        float x = Expressions.StringToFloat(parameters.GetSocketData(X, null));
                        float y = Expressions.StringToFloat(parameters.GetSocketData(Y, null));
                        float z = Expressions.StringToFloat(parameters.GetSocketData(Z, null));

                        _destination = new Vector3(x, y, z);
                    }
                    break;

                case VectorType.Vector:
                    {
                        _destination = Expressions.StringToVector3(parameters.GetSocketData(FROM, null));
                    }
                    break;
            }

            if (_destination.HasValue) {
                // X=1, Y=2.5, Z=0 is written as "(1.0000, 2.5000, 0.0000)".
                parameters.SetSocketData(TO, _destination.Value.ToString("F4"), null);
            }
            DoNext(mainEvent);

        }
    }
}
