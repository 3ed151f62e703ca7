/*
 * Create spawns a GameObject named "delay", fills in the sender, wait time and optional source,
 * and starts the wait at once; the object removes itself when the wait ends or when KillDelay is
 * called.
 */
using System.Collections;
using UnityEngine;

namespace GalvoVo
{
    // Waits at least one frame plus 'time' seconds of running logic, then continues the sender action through BeforeDoNext.
    public class ActionDelayObject : MonoBehaviour
    {
        public BasicAction sender;
        public GameObject sourceObject;
        public float time = 0f;

        private BasicCondition _condition;

        public static ActionDelayObject Create(BasicAction sender, float time = 0f, GameObject sourceObject = null)
        {
            ActionDelayObject delay = new GameObject("delay").AddComponent<ActionDelayObject>();
            delay.sender = sender;
            delay.time = time;
            delay.sourceObject = sourceObject;
            delay.Delay();
            return delay;
        }

        public void Delay()
        {
            // The sender's main event is captured here, so BeforeDoNext later gets the condition
            // that was current when the delay began.
            _condition = sender.mainEvent;
            StartCoroutine(DoDelay());
        }

        public void KillDelay()
        {
            // Stopping the coroutine first means BeforeDoNext is never reached for a killed delay.
            StopAllCoroutines();
            Destroy(gameObject);
        }

        private IEnumerator DoDelay()
        {
            bool hasSource = sourceObject != null;
            float elapsed = 0f;

            // This first yield makes even a zero-time delay continue on a later frame.
            yield return 0;
            while (elapsed < time)
            {
                // the timer only runs while the logic runs (not paused, not on a breakpoint)
                if (PlatformManager.monitorConditions && string.IsNullOrEmpty(PlatformManager.breakPoint))
                    elapsed += Time.deltaTime;
                yield return 0;
            }

            Destroy(gameObject);

            // hasSource was taken at the start, so a destroyed source stops the action while a
            // delay created without a source still continues.
            if (hasSource && sourceObject == null)
            {
                Console.Log("Delay source object was destroyed, not continuing " + sender.myName, this);
                yield break;
            }

            sender.BeforeDoNext(_condition);
        }
    }
}
