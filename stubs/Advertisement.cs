// Stand-in for Unity Ads (not its code): an ad is always ready and is watched to the end, unless a
// test sets otherwise.
using System;

namespace UnityEngine.Advertisements {
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement {
        // Host: a test may set these.
        public static bool ready = true;
        public static ShowResult result = ShowResult.Finished;

        public static bool IsReady(string placementId) => ready;

        public static void Show(string placementId, ShowOptions options) {
            Debug.Log("Ad shown: " + placementId);
            options.resultCallback(result);
        }
    }
}
