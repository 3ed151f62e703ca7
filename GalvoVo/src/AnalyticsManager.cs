using UnityEngine;

namespace GalvoVo
{
    // Sends the project's analytics events as GET requests to the analytics API (PlayerPrefs "ANALYTICS_URL", else the constant); the returned helper reports the server's answer.
    public static class AnalyticsManager
    {
        /// <summary>
        /// Each call creates its own GameObject named "analytics_&lt;eventName&gt;". sessionId is
        /// empty when there is no NativeHandler.
        /// </summary>
        public static AnalyticsDelayHelper SetEntitiEvent(string eventName)
        {
            string sessionId = PlatformManager.NativeHandler != null ? PlatformManager.NativeHandler.GetSessionId() : string.Empty;

            AnalyticsDelayHelper helper = new GameObject("analytics_" + eventName).AddComponent<AnalyticsDelayHelper>();
            // The base address is joined to "SetEntitiEvent" with no separator, so an
            // ANALYTICS_URL override must end with one.
            helper.url = PlayerPrefs.GetString("ANALYTICS_URL", Constants.API_ADDRESS_ANALYTICS) + "SetEntitiEvent"
                + "?projectId=" + OMap.Get<PlatformManager>().targetProject.projectId.PerformPercentEncoding()
                + "&deviceId=" + SystemInfo.deviceUniqueIdentifier.PerformPercentEncoding()
                + "&sessionId=" + sessionId.PerformPercentEncoding()
                + "&eventName=" + eventName.PerformPercentEncoding();
            helper.Delay();
            return helper;
        }
    }
}
