/*
 * Takes the Power-th root of Value and writes it to Result.
 */
using System;

namespace GalvoVo.Actions
{
    public class Root : BasicAction
    {
        private const string VALUE = "Value";
        private const string POWER = "Power";
        private const string SET = "Result";

        private float _v;
        /// <summary>
        /// Power defaults to 2, a square root, until a Power socket supplies another value; both
        /// fields then persist across runs.
        /// </summary>
        private float _p = 2f;

        public override void DoAction(BasicCondition parentCondition)
        {
            base.DoAction(parentCondition);
            
            string numberV = parameters.GetSocketData(VALUE);
            if (!string.IsNullOrEmpty(numberV))
            {
                _v = Expressions.StringToFloat(numberV);
            }

            string numberP = parameters.GetSocketData(POWER);
            if (!string.IsNullOrEmpty(numberP))
            {
                _p = Expressions.StringToFloat(numberP);
            }

            // Computed in double as Value raised to 1/Power: 27 with power 3 gives about 3, and a
            // negative value gives NaN.
            float result = Convert.ToSingle(Math.Pow(_v, 1d / _p));
            parameters.SetSocketData(SET, result.ToString());

            DoNext(mainEvent);
        }
    }
}
