/*
 * Fires when the gaze leaves an object that was looked at for at least the Time socket's seconds,
 * and reports that object in the Object socket.
 */
using UnityEngine;

namespace GalvoVo.Conditions {
    public class OnGazeEnded : BasicCondition {
        private const string TOUCHED = "Object";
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
            // A change of target fires only if an object was locked in, and locking then clears.
            // For example, with Time 1, watching A for over a second locks A, and turning to B or
            // to nothing fires with Object set to A.
            if (lookTarget != lookTarget2) {
                if (_currentLookedAtObject == null) {
                    _currentLookTime = 0.0f;
                }
                else {
                    LogicUtilities.AddReferencedObject(this, _currentLookedAtObject.gameObject);
                    parameters.SetSocketData(TOUCHED, _currentLookedAtObject.objectId, this);
                    _currentLookedAtObject = null;
                    return DoAction();
                }
                return false;
            }
            // Looking at nothing, the same as last time, resets the timer.
            if (lookTarget == null) {
                _currentLookTime = 0.0f;
                return false;
            }
            // Once the threshold is reached, the timer restarts and the target is locked. Staying
            // on it locks the same object again, which changes nothing.
            if (_currentLookTime < _lookTime) {
                _currentLookTime = _currentLookTime + Time.deltaTime;
            }
            else {
                _currentLookTime = 0.0f;
                _currentLookedAtObject = lookTarget;
            }
            return false;
        }
    }
}
