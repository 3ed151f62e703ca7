/*
 * Holds a BasicAction's chain until a change on sourceObject finishes, then resumes it along the
 * "+" selector. Delay arms it only when sender, sourceObject and sourceCondition are all set.
 * After that, LateUpdate skips one frame and then polls the check chosen by delayType each frame,
 * while PlatformManager.monitorConditions is true. FinishDelay continues the sender from
 * sourceCondition and removes this component.
 */
using System;
using UnityEngine;

namespace GalvoVo {
    public class DelayHelperGlobal : MonoBehaviour {
        public BasicAction sender;
        public GameObject sourceObject;
        public BasicCondition sourceCondition;
        public DelayType delayType;
        /// <summary>
        /// For Animation, this names the clip to wait on; empty waits on any animation. For the
        /// other types, "iTween" turns polling off, so only a FinishDelay call with the sender's
        /// actionId ends the wait.
        /// </summary>
        public string extraParameter;

        /// <summary>
        /// Counted down in the first LateUpdate, so the first check comes one frame later.
        /// </summary>
        private int _frameDelay = 1;
        private bool _isActivated;

        /////////////////////////////////
        // Monobehaviours below
        /////////////////////////////////
        // FixedUpdate is called before update, so we need to call the asynch test only after the update has been done.
        private void LateUpdate() {
            if (_frameDelay > 0) {
                _frameDelay--;
                return;
            }
            // While unarmed or paused, nothing is checked and the delay stays pending.
            if (!_isActivated || !PlatformManager.monitorConditions) return;
            // Any other delayType value is never checked, so only a direct FinishDelay call ends
            // that wait.
            switch (delayType) {
                case DelayType.Animation:
                    CheckAnimation();
                    break;
                case DelayType.Movement:
                    CheckMovement();
                    break;
                case DelayType.Rotation:
                    CheckRotation();
                    break;
                case DelayType.Scale:
                    CheckScale();
                    break;
            }
        }

        /////////////////////////////////
        // Functions below
        /////////////////////////////////
        public void Delay() {
            if (sourceObject == null || sender == null || sourceCondition == null) return;
            _isActivated = true;
        }
        private void CheckRotation() {
            if (extraParameter == "iTween") return;
            // sourceObject must carry a BasicObject; the wait ends on the first frame it reports
            // no rotation.
            if (!sourceObject.GetComponent<BasicObject>().IsRotating()) {
                FinishDelay(string.Empty);
            }
        }
        private void CheckMovement() {
            if (extraParameter == "iTween") return;
            if (!sourceObject.GetComponent<BasicObject>().IsMoving()) {
                FinishDelay(string.Empty);
            }
        }
        private void CheckScale() {
            if (extraParameter == "iTween") return;
            if (!sourceObject.GetComponent<BasicObject>().IsScaling()) {
                FinishDelay(string.Empty);
            }
        }
        private void CheckAnimation() {
            if (string.IsNullOrEmpty(extraParameter)) {
                // sourceObject must carry a MeshObject; a null clip name asks whether any
                // animation is playing.
                if (sourceObject.GetComponent<MeshObject>().IsAnimationPlaying(null)) return;
            }
            else {
                if (sourceObject.GetComponent<MeshObject>().IsAnimationPlaying(extraParameter)) return;
            }
            FinishDelay(string.Empty);
        }

        public void FinishDelay(string itweenId) {
            Console.Log("Wait is over " + itweenId + extraParameter, this);
            // Polled checks pass an empty id and always finish. A non-empty id finishes only if it
            // equals sender.actionId, so completions for other tweens are ignored.
            if (string.IsNullOrEmpty(itweenId) || itweenId == sender.actionId) {
                sender.chosenSelector = "+";
                sender.DoNext(sourceCondition);
                // Removes only this component, not its game object, so the checks stop at once.
                DestroyImmediate(this);
            }
        }


    }
}
