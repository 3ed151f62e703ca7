/*
 * Copies the From socket's text to To without any parsing, so the option text passes through
 * exactly as read.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GalvoVo.Actions {

    public class SetOption : BasicAction {

        private const string FROM = "From";
        private const string TO = "To";

        public override void DoAction(BasicCondition parentCondition) {

            base.DoAction(parentCondition);

            string optionValue = parameters.GetSocketData(FROM, null);
            parameters.SetSocketData(TO, optionValue, null);

            DoNext(mainEvent);
        }
    }
}
