/*
 * HandleOnTrigger runs the linked action only while PlatformManager.monitorConditions is true. A
 * pushed RunEvent uses the inherited behaviour and fires directly.
 */
using UnityEngine;

namespace GalvoVo.Conditions {
    public class OnNfcTriggered : BasicCondition {

        public override void InitCondition() {
            base.InitCondition();
        }

        private void HandleOnTrigger()
        {
            if (PlatformManager.monitorConditions)
            {
                DoAction();
            }
        }
    }
}
