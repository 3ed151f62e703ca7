/*
 * Logs, then fires the linked action whenever RunEvent is pushed, and ignores every argument.
 */
using UnityEngine;

namespace GalvoVo.Conditions {
    public class OnFinished : BasicCondition {
        public override void InitCondition() {
            base.InitCondition();
        }

        public override bool RunEvent(BasicObject sender, object data1, bool data2 = false) {
            Console.Log("On Finished Happend",this);
            return DoAction();
        }
    }
}
