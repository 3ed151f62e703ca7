/*
 * Logs, then fires the linked action every time RunEvent is pushed, and ignores the sender and
 * both data arguments.
 */
using UnityEngine;

namespace GalvoVo.Conditions {
    public class BeforeStart : BasicCondition {
        public override void InitCondition() {
            base.InitCondition();
        }

        public override bool RunEvent(BasicObject sender, object data1 = null, bool data2 = false) {
            Console.Log("Running before start condition",this);
            return DoAction();
        }
    }
}
