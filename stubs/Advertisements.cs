// Stand-in for Unity Ads: always ready; Show prints the placement and reports Finished, unless a
// test sets Advertisement.Result to another outcome.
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
        public static ShowResult Result = ShowResult.Finished;

        public static bool IsReady(string placementId) { return true; }

        public static void Show(string placementId, ShowOptions options = null)
        {
            Console.WriteLine("Ad shown: " + placementId);
            options?.resultCallback?.Invoke(Result);
        }
    }
}
