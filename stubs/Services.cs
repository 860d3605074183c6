// Stand-ins for Unity Ads and Unity Analytics. No ad network is reachable here: an ad is never
// ready unless a test's own call says so. Analytics events are printed, not sent.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        static bool ready;

        public static bool IsReady(string placementId = null) => ready;

        /// <summary>For tests only: pretends an ad has loaded. Nothing in the program calls it.</summary>
        public static void SetReadyForTest(bool isReady) => ready = isReady;

        /// <summary>Prints the ad it stands for and answers Finished.</summary>
        public static void Show(string placementId, ShowOptions options)
        {
            Debug.Log("Advertisement.Show " + placementId);
            options?.resultCallback?.Invoke(ShowResult.Finished);
        }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName)
        {
            Debug.Log("Analytics.CustomEvent " + customEventName);
            return AnalyticsResult.Ok;
        }

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Debug.Log("Analytics.CustomEvent " + customEventName + " " + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value)));
            return AnalyticsResult.Ok;
        }
    }
}
