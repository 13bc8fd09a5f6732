// Stands in for Unity Ads (UnityEngine.Advertisements): Advertisement, ShowOptions and ShowResult; an ad is always ready and always watched to the end.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Finished
    }

    public class ShowOptions
    {
        /// <summary>Called with the ad's outcome once it has closed.</summary>
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static bool IsReady()
        {
            return true;
        }

        /// <summary>Shows a video ad; it finishes on a later frame.</summary>
        public static void Show(ShowOptions showOptions = null)
        {
            Debug.Log("[Ads] video ad shown");
            StandIn.Post(() =>
            {
                Debug.Log("[Ads] video ad finished");
                if (showOptions != null && showOptions.resultCallback != null)
                {
                    showOptions.resultCallback(ShowResult.Finished);
                }
            });
        }
    }
}
