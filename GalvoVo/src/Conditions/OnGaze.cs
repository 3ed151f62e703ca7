/*
 * Fires its action on every MonitorCondition call while the current look target is the same
 * BasicObject as the last one. It adds up the look time as it goes, and resets the timer without
 * firing when nothing is hit or the target changes.
 */
using UnityEngine;

namespace GalvoVo.Conditions {
    public class OnGaze : BasicCondition {
        private const string TOUCHED = "Object";
        private const string POSITION = "Position";
        private const string TIME = "Time";

        private float _currentLookTime;

        public override bool MonitorCondition() {
            var lookTarget = LookInput.GetLookTargetBasicObject(LookInput.GetLookTargets());
            var lookTarget2 = LookInput.GetLookTargetBasicObject(LookInput.GetLastLookTargets());
            if (lookTarget == null) {
                Console.Log("Resetting Timer - touched nothing", this);
                _currentLookTime = 0;
                return false;
            }
            // A target that differs from the last one only resets, so the timer counts from the
            // next matching call.
            if (lookTarget != lookTarget2) {
                Console.Log("Resetting Timer - touched a different object", this);
                _currentLookTime = 0;
                return false;
            }
            _currentLookTime = _currentLookTime + Time.deltaTime;
            LogicUtilities.AddReferencedObject(this, lookTarget.gameObject);
            // Time holds the seconds spent on this object without a break, Object holds its id and
            // Position holds the look hit point.
            parameters.SetSocketData(TIME, _currentLookTime.ToString(), null);
            parameters.SetSocketData(TOUCHED, lookTarget.objectId, this);
            parameters.SetSocketData(POSITION, LookInput.GetLookTargetHitPoint().ToString(), null);
            return DoAction();
        }
    }
}
