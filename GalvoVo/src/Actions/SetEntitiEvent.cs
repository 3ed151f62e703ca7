/*
 * Raises an analytics event named by the EventName socket through AnalyticsManager, and attaches
 * logging handlers to the helper it returns.
 */
using UnityEngine;

namespace GalvoVo.Actions {
    public class SetEntitiEvent : BasicAction {
        private const string Name = "EventName";
        public override void DoAction(BasicCondition parentCondition) {
            base.DoAction(parentCondition);
            var delayEventHelper = AnalyticsManager.SetEntitiEvent(parameters.GetSocketData(Name, null));
            delayEventHelper.OnError += OnError;
            delayEventHelper.OnResponse += OnResponse;
            Console.Log("Event URL " + delayEventHelper.url, this);
            // Continues at once without waiting for a reply; OnResponse and OnError only log
            // whatever arrives later.
            DoNext(mainEvent);
        }
        public void OnResponse(string response) {
            Console.Log(response, this);
        }
        public void OnError(string error) {
            Console.Log(error, this);
        }
    }
}
