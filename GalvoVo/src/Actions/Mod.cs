/*
 * Writes the remainder of A divided by B to the Remainder socket.
 */
using UnityEngine;

namespace GalvoVo.Actions
{
    public class Mod : BasicAction
    {
        private const string NUMBER_A = "A";
        private const string NUMBER_B = "B";
        private const string SET = "Remainder";

        /// <summary>
        /// Operands persist across runs: an empty socket keeps the previous operand, starting from
        /// zero.
        /// </summary>
        private float _a;
        private float _b;

        public override void DoAction(BasicCondition parentCondition)
        {
            base.DoAction(parentCondition);

            string number = string.Empty;
            number = parameters.GetSocketData(NUMBER_A);
            if (!string.IsNullOrEmpty(number))
            {
                _a = Expressions.StringToFloat(number);
            }

            number = parameters.GetSocketData(NUMBER_B);
            if (!string.IsNullOrEmpty(number))
            {
                _b = Expressions.StringToFloat(number);
            }

            // The C# float remainder keeps the dividend's sign: 7.5 % 2 is 1.5, -7 % 3 is -1, and
            // any value % 0 is NaN.
            float r = _a % _b;
            parameters.SetSocketData(SET, r.ToString());

            DoNext(mainEvent);
        }
    }
}
