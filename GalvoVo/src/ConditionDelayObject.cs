/*
 * Runs its sender's MonitorDelayCondition one frame after Delay is called, then destroys its own
 * game object.
 */
using System.Collections;
using UnityEngine;

namespace GalvoVo {
    public class ConditionDelayObject : MonoBehaviour {
        public BasicCondition sender;

        public void Delay() {
            StartCoroutine(DoWait());
        }
        private IEnumerator DoWait() {
            yield return (object)0;
            sender.MonitorDelayCondition();
            Destroy(gameObject);
        }
    }
}
