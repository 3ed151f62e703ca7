using UnityEngine;

namespace GalvoVo.Actions
{
    /// <summary>
    /// Writes a vector's length, for example (3,4,0) gives 5. On a parse failure nothing is
    /// written.
    /// </summary>
    public class Magnitude : BasicAction
    {

        private const string INPUT = "Vector";
        private const string OUTPUT = "Magnitude";


        public override void DoAction(BasicCondition parentCondition)
        {
            base.DoAction(parentCondition);

            string vectorValue = parameters.GetSocketData(INPUT, null);

            Vector3? vector = Expressions.StringToVector3(vectorValue);
            if (vector.HasValue)
            {
                float result = Vector3.Magnitude(vector.Value);
                parameters.SetSocketData(OUTPUT, result.ToString(), null);
            }

            DoNext(mainEvent);
        }
    }
}
