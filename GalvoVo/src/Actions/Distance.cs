/*
 * Measures the straight-line distance between the points in the Point1 and Vector2 sockets and
 * writes it to Distance. A point whose parse has no value skips the write but not the call to
 * DoNext.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GalvoVo.Actions
{
    public class Distance : BasicAction
    {

        private const string INPUT1 = "Point1";
        private const string INPUT2 = "Vector2";
        private const string OUTPUT = "Distance";


        public override void DoAction(BasicCondition parentCondition)
        {
            base.DoAction(parentCondition);

            string point1Value = parameters.GetSocketData(INPUT1, null);
            string point2Value = parameters.GetSocketData(INPUT2, null);

            Vector3? point1 = Expressions.StringToVector3(point1Value);
            Vector3? point2 = Expressions.StringToVector3(point2Value);

            if (point1.HasValue && point2.HasValue)
            {
                // This is the length of the difference vector: (0,0,0) and (3,4,0) give 5. It is
                // written with the float's default formatting, not a fixed number of decimals.
                float result = (point1.Value - point2.Value).magnitude;
                
                parameters.SetSocketData(OUTPUT, result.ToString(), null);
            }

            DoNext(mainEvent);
        }
    }
}
