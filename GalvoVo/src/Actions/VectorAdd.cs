/*
 * Adds a second vector to the Vector1 socket's vector and writes the sum to Result. VectorType
 * selects the second vector, which is either built from the X, Y, Z sockets or parsed from
 * Vector2. Result is written on every call, and the chain then continues.
 */
using UnityEngine;

namespace GalvoVo.Actions
{
    public class VectorAdd : BasicAction
    {

        private const string INPUT1 = "Vector1";
        private const string INPUT2 = "Vector2";
        private const string OUTPUT = "Result";
        private const string VECTORTYPE = "VectorType";
        private const string X = "X";
        private const string Y = "Y";
        private const string Z = "Z";


        public override void DoAction(BasicCondition parentCondition)
        {
            base.DoAction(parentCondition);

            VectorType vectorType = Expressions.StringToVectorType(parameters.GetSocketData(VECTORTYPE, null));
            Vector3 vector1 = Expressions.StringToVector3(parameters.GetSocketData(INPUT1, null));
            // Stays zero when VectorType matches neither case, so Result then equals Vector1.
            Vector3 vector2 = Vector3.zero;

            switch (vectorType)
            {

                case VectorType.XYZ:
                    float x = Expressions.StringToFloat(parameters.GetSocketData(X, null));
                    float y = Expressions.StringToFloat(parameters.GetSocketData(Y, null));
                    float z = Expressions.StringToFloat(parameters.GetSocketData(Z, null));
                    vector2.x = x;
                    vector2.y = y;
                    vector2.z = z;
                    break;

                case VectorType.Vector:
                    vector2 = Expressions.StringToVector3(parameters.GetSocketData(INPUT2, null));
                    break;
            }

            // (1,2,3) + (0.5,0,-1) is written as "(1.5000, 2.0000, 2.0000)".
            Vector3 result = vector1 + vector2;
            
            parameters.SetSocketData(OUTPUT, result.ToString("F4"), null);
            DoNext(mainEvent);
        }
    }
}
