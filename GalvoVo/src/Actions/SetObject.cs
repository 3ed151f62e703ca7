/*
 * Copies the Source socket's text into Target unchanged, resolving both through the parent
 * condition, then continues the chain.
 */
using UnityEngine;

namespace GalvoVo.Actions {

    public class SetObject : BasicAction {

        private const string SOURCE = "Source";
        private const string SET = "Target";

        public override void DoAction(BasicCondition parentCondition) {

            base.DoAction(parentCondition);

            string sourceValue = parameters.GetSocketData(SOURCE, parentCondition);

            parameters.SetSocketData(SET, sourceValue, parentCondition);

            DoNext(mainEvent);
        }
    }
}
