/*
 * Fires its action once, on the first MonitorCondition call while
 * PlatformManager.monitorConditions is true. The flag is never cleared, so a later InitCondition
 * does not re-arm it.
 */
using UnityEngine;

namespace GalvoVo.Conditions {
    public class OnStart : BasicCondition {
        private bool _startHappend;

        public override bool MonitorCondition() {
            if (_startHappend || !PlatformManager.monitorConditions) return false;
            Console.Log("On Start Happend",this);
            _startHappend = true;
            return DoAction();
        }
    }
}
