/*
 * Writes the square root of the Radicand socket to Result.
 */
using System;
using UnityEngine;

namespace GalvoVo.Actions
{
    public class Squareroot : BasicAction
    {
        private const string RADICAND = "Radicand";
        private const string SET      = "Result";

        /// <summary>
        /// Keeps the last parsed radicand when the socket is empty; it is zero at first.
        /// </summary>
        private float _a;

        public override void DoAction(BasicCondition parentCondition)
        {
            base.DoAction(parentCondition);

            string number = string.Empty;
            number     = parameters.GetSocketData(RADICAND);
            if (!string.IsNullOrEmpty(number))
            {
                _a = Expressions.StringToFloat(number);
            }

            // Computed in double, then narrowed to float: 16 gives 4, and a negative radicand
            // gives NaN.
            float r = Convert.ToSingle(Math.Sqrt(_a));
            parameters.SetSocketData(SET, r.ToString());

            DoNext(mainEvent);
        }
    }
}
