// Stand-in for the Unity Ads plug-in (UnityEngine.Advertisements): no ad network here. A video is
// always ready, and Show reports the outcome that the host picked.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static ShowResult outcome = ShowResult.Finished;   // not an API: what the next video reports

        public static bool IsReady(string placementId) {
            return true;
        }

        public static void Show(string placementId, ShowOptions showOptions) {
            Console.WriteLine("ads: video " + placementId + " shown, " + outcome);
            showOptions.resultCallback(outcome);
        }
    }
}
