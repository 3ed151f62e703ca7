/*
 * Downloads url with WWW in a coroutine and waits until the download is done and
 * PlatformManager.monitorConditions is true. It then raises OnError with the error text, or
 * OnResponse with a non-empty body, and destroys its own game object. An empty body raises neither
 * event.
 */
using System.Collections;
using UnityEngine;

namespace GalvoVo {
    public class DelayWebRequestHelper : MonoBehaviour {
        public string url;

        public delegate void ResponseReceived(string text);

        public event ResponseReceived OnResponse;
        public event ResponseReceived OnError;

        public void Delay() {
            // An empty url starts nothing: no event is raised and the game object is not
            // destroyed.
            if (url != string.Empty) {
                StartCoroutine(DoWait());
            }
        }

        private IEnumerator DoWait() {

            WWW www = new WWW(url);
            while (!www.isDone) {
                yield return (object)0;
            }
            // Results that arrive while conditions are paused are held until monitoring resumes.
            while (!PlatformManager.monitorConditions) {
                yield return (object)0;
            }

            if (!string.IsNullOrEmpty(www.error)) {
                if (OnError != null) {
                    OnError(www.error);
                }
            }
            else {
                if (!string.IsNullOrEmpty(www.text)) {
                    if (OnResponse != null) {
                        OnResponse(www.text);
                    }
                }
            }

            // Destroying the game object also ends this component and drops its event subscribers
            // with it.
            Destroy(gameObject);
        }
    }
}
