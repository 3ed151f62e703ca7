/*
 * Writes the dot product of the Vector1 and Vector2 socket vectors to Result. Result stays
 * unchanged if either parse has no value, and control always moves on to the main event.
 */
using UnityEngine;

namespace GalvoVo.Actions
{
    public class Dot : BasicAction
    {

        private const string INPUT1 = "Vector1";
        private const string INPUT2 = "Vector2";
        private const string OUTPUT = "Result";


        public override void DoAction(BasicCondition parentCondition)
        {
            base.DoAction(parentCondition);

            string vector1Value = parameters.GetSocketData(INPUT1, null);
            string vector2Value = parameters.GetSocketData(INPUT2, null);

            Vector3? vector1 = Expressions.StringToVector3(vector1Value);
            Vector3? vector2 = Expressions.StringToVector3(vector2Value);

            if (vector1.HasValue && vector2.HasValue)
            {
                // The result is the sum of the component products: (1,2,3) · (4,5,6) = 4 + 10 + 18
                // = 32.
                float result = Vector3.Dot(vector1.Value, vector2.Value);
                
                parameters.SetSocketData(OUTPUT, result.ToString(), null);
            }

            DoNext(mainEvent);
        }
    }
}
