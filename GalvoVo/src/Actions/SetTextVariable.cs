/*
 * Copies the Text socket to Target. The read resolves through the parent condition, while the
 * write does not.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GalvoVo.Actions
{

    public class SetTextVariable : BasicAction
    {

        private const string TEXT = "Text";
        private const string SET = "Target";

        public override void DoAction(BasicCondition parentCondition)
        {
            base.DoAction(parentCondition);

            string textValue = parameters.GetSocketData(TEXT, parentCondition);
            parameters.SetSocketData(SET, textValue, null);

            DoNext(mainEvent);
        }
    }
}
