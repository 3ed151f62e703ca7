/*
 * Fires its action periodically: a countdown starts at the Interval socket value and drops by the
 * frame time on each MonitorCondition call.
 */
using UnityEngine;

namespace GalvoVo.Conditions {
    public class DoEvery : BasicCondition {
        private const string INTERVAL = "Interval";
        private float _conditionTime;
        private float _currentTime;

        // Use this for initialization
        public override void InitCondition() {
            base.InitCondition();
            _conditionTime = Expressions.StringToFloat(parameters.GetSocketData(INTERVAL, null));
            _currentTime = _conditionTime;
        }

        public override bool MonitorCondition() {
            if (_currentTime > 0) {
                _currentTime -= Time.deltaTime;
                return false;
            }
            // The call that fires subtracts no time. For example, with Interval 2 at 0.5 s frames,
            // the count goes 2, 1.5, 1, 0.5, 0, and the fifth call fires. An Interval of 0 or less
            // fires on every call.
            if (_currentTime <= 0) {
                // Interval is re-read each cycle, so a changed value applies from the next
                // countdown.
                _conditionTime = Expressions.StringToFloat(parameters.GetSocketData(INTERVAL, null));
                _currentTime = _conditionTime;
                return DoAction();
            }
            return false;
        }
    }
}
