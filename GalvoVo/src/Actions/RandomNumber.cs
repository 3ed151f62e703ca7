/*
 * Draws a random float between the Minimum and Maximum sockets, writes it to Result as text, then
 * continues the chain.
 */
using System;
using UnityEngine;

namespace GalvoVo.Actions {
    public class RandomNumber : BasicAction {

        private const string MIN = "Minimum";
        private const string MAX = "Maximum";
        private const string RESULT = "Result";

        private float _min;
        private float _max;

        public override void DoAction(BasicCondition parentCondition) {

            base.DoAction(parentCondition);

            _min = Expressions.StringToFloat(parameters.GetSocketData(MIN, null));
            _max = Expressions.StringToFloat(parameters.GetSocketData(MAX, null));

            float min = _min;
            float max = _max;

            // The float overload of Random.Range includes both ends, so 1 and 5 can return any
            // value from 1.0 to 5.0.
            float result = UnityEngine.Random.Range(min, max);
            

            // Concatenating with an empty string gives the float's default text form.
            parameters.SetSocketData(RESULT, "" + result, null);

            DoNext(mainEvent);
        }
    }
}
