/*
 * Fires once when the gaze has stayed on the same BasicObject for the Time socket's seconds,
 * writing its id and the hit point. Looking at nothing, or a change of target, resets both the
 * timer and the lock.
 */
using UnityEngine;

namespace GalvoVo.Conditions {
    public class OnGazeStarted : BasicCondition {
        private const string TOUCHED = "Object";
        private const string POSITION = "Position";
        private const string TIME = "Time";

        private float _lookTime;
        private float _currentLookTime;
        private BasicObject _currentLookedAtObject;

        public override void InitCondition() {
            base.InitCondition();
            _lookTime = Expressions.StringToFloat(parameters.GetSocketData(TIME, null));
        }

        public override bool MonitorCondition() {
            var lookTarget = LookInput.GetLookTargetBasicObject(LookInput.GetLookTargets());
            var lookTarget2 = LookInput.GetLookTargetBasicObject(LookInput.GetLastLookTargets());
            if (lookTarget == null) {
                _currentLookedAtObject = null;
                _currentLookTime = 0;
                return false;
            }
            if (lookTarget != lookTarget2) {
                _currentLookTime = 0;
                _currentLookedAtObject = null;
                return false;
            }
            // For example, with Time 2, about two seconds on A fires once. Staying longer cycles
            // the timer, but the lock on A blocks any further firing until the gaze leaves.
            if (_currentLookTime < _lookTime) {
                _currentLookTime = _currentLookTime + Time.deltaTime;
            }
            else {
                _currentLookTime = 0.0f;
                // _currentLookedAtObject marks an object that has already fired, so one continuous
                // look triggers only once.
                if (_currentLookedAtObject == null) {
                    _currentLookedAtObject = lookTarget;
                    LogicUtilities.AddReferencedObject(this, lookTarget.gameObject);
                    parameters.SetSocketData(TOUCHED, lookTarget.objectId, this);
                    parameters.SetSocketData(POSITION, LookInput.GetLookTargetHitPoint().ToString(), null);
                    Console.Log("Gaze Started Happend " + lookTarget.gameObject.name, this);
                    return DoAction();
                }
            }
            return false;
        }
    }
}
