/*
 * Raises Base to Exponent with Mathf.Pow and writes the result to Result.
 */
namespace GalvoVo.Actions
{
    public class Power : BasicAction
    {
        private const string BASE     = "Base";
        private const string EXPONENT = "Exponent";
        private const string SET      = "Result";

        /// <summary>
        /// _a holds the base and _b the exponent. Both persist across runs when their sockets are
        /// empty, and both start at zero.
        /// </summary>
        private float _a;
        private float _b;

        public override void DoAction(BasicCondition parentCondition)
        {
            base.DoAction(parentCondition);

            string number = string.Empty;
            number = parameters.GetSocketData(BASE);
            if (!string.IsNullOrEmpty(number))
            {
                _a = Expressions.StringToFloat(number);
            }

            number = parameters.GetSocketData(EXPONENT);
            if (!string.IsNullOrEmpty(number))
            {
                _b = Expressions.StringToFloat(number);
            }

            // 2 and 3 give 8, 0 and 0 give 1, and a negative base with a fractional exponent gives
            // NaN.
            float r = UnityEngine.Mathf.Pow(_a, _b);

            parameters.SetSocketData(SET, r.ToString());

            DoNext(mainEvent);
        }
    }
}
