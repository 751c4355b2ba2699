// Stand-ins for Unity Ads and Unity Analytics: nothing goes over the network. Whether an ad is
// ready and how the next one ends are settings (the example's "ad" command sets them).
namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public System.Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static bool Ready = true;
        public static ShowResult NextResult = ShowResult.Finished;

        public static bool IsReady(string placementId) => Ready;

        public static void Show(string placementId, ShowOptions showOptions)
        {
            Debug.Log("[ad] " + placementId + " plays: " + NextResult);
            showOptions.resultCallback?.Invoke(NextResult);
        }
    }
}

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName) => Debug.Log("[analytics] " + customEventName);
    }
}
