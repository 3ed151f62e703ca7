/*
 * Skips the first MonitorCondition call, then fires its action on every call after that.
 */
using UnityEngine;

namespace GalvoVo.Conditions {
    public class OnFrameUpdate : BasicCondition
    {
        private int delayFrames = 1;

        public override bool MonitorCondition() {
            if (delayFrames <= 0) {
                return DoAction();
            }
            delayFrames--;
            return false;
        }
    }
}
