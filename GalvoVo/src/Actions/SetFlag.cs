/*
 * Parses the Flag socket as a boolean and writes it to Set as "true" or "false".
 */
using UnityEngine;

namespace GalvoVo.Actions {

    public class SetFlag : BasicAction {

        private const string FLAG = "Flag";
        private const string SET = "Set";

        private bool _flag;

        public override void DoAction(BasicCondition parentCondition) {

            base.DoAction(parentCondition);

            string flagValue = parameters.GetSocketData(FLAG, null);
            _flag = Expressions.StringToBool(flagValue);

            // bool.ToString yields "True" or "False", so the text is lowercased.
            parameters.SetSocketData(SET, _flag.ToString().ToLower(), null);

            // The raw text and the parsed value are logged run together, with no separator.
            Console.Log("Setting Flag " + flagValue + _flag.ToString(), this, LogLevel.Everything);

            DoNext(mainEvent);
        }
    }
}
