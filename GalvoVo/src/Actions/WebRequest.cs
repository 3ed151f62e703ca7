/*
 * Fetches the URL socket through a temporary DelayWebRequestHelper object and resumes the chain
 * only when the helper reports back. Success stores the body in the Response socket and picks the
 * "success" selector; failure stores the error text and picks "error".
 */
using UnityEngine;

namespace GalvoVo.Actions {
    public class WebRequest : BasicAction {
        private const string URL = "URL";
        private const string RESPONSE = "Response";

        public override void DoAction(BasicCondition parentCondition) {
            base.DoAction(parentCondition);
            var url = parameters.GetSocketData(URL, null);
            var tmpObject = new GameObject("delay_webrequest");
            var webrequestHelper = tmpObject.AddComponent<DelayWebRequestHelper>();
            webrequestHelper.OnError += OnError;
            webrequestHelper.OnResponse += OnResponse;
            webrequestHelper.url = url;
            // DoAction never calls DoNext itself; the chain waits here until one of the two
            // callbacks fires.
            webrequestHelper.Delay();
        }
        public void OnResponse(string response) {
            chosenSelector = "success";
            parameters.SetSocketData(RESPONSE, response, null);
            DoNext(mainEvent);
        }
        public void OnError(string error) {
            chosenSelector = "error";
            parameters.SetSocketData(RESPONSE, error, null);
            DoNext(mainEvent);
        }
    }
}
