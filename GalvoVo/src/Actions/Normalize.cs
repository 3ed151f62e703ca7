/*
 * Scales the vector from the Vector socket to unit length and writes it to NormalizedVector with
 * four decimals. When the parse has no value, the output is left unchanged.
 */
using System;
using UnityEngine;

namespace GalvoVo.Actions
{
    public class Normalize : BasicAction
    {

        private const string INPUT = "Vector";
        private const string OUTPUT = "NormalizedVector";


        public override void DoAction(BasicCondition parentCondition)
        {
            base.DoAction(parentCondition);

            string vectorValue = parameters.GetSocketData(INPUT, null);

            Vector3? vector1 = Expressions.StringToVector3(vectorValue);
            if (vector1.HasValue)
            {
                // (0,3,4) becomes "(0.0000, 0.6000, 0.8000)". A vector too short to normalize
                // yields zero.
                Vector3 result = Vector3.Normalize(vector1.Value);
                parameters.SetSocketData(OUTPUT, result.ToString("F4"), null);
            }

            DoNext(mainEvent);
        }
    }
}
