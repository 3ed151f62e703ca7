/*
 * Parses the Number socket as a float and writes it to Set.
 */
using UnityEngine;

namespace GalvoVo.Actions {

    public class SetNumber : BasicAction {

        private const string NUMBER = "Number";
        private const string SET = "Set";

        private float _number;

        public override void DoAction(BasicCondition parentCondition) {

            base.DoAction(parentCondition);

            string numberValue = parameters.GetSocketData(NUMBER, null);
            // An empty or null input does not overwrite the field. It keeps the value from the
            // previous call on this instance, or 0 on the first call.
            if(!string.IsNullOrEmpty(numberValue)) {
                _number = Expressions.StringToFloat(numberValue);
            }

            parameters.SetSocketData(SET, _number.ToString(), null);

            DoNext(mainEvent);
        }
    }
}
