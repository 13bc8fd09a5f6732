/*
 * Shows AdMob interstitial ads through static calls that reach one scene component held in a
 * static field. Start sets that field, initializes the SDK and requests a first ad. ShowInter
 * shows a loaded ad on every third call that finds one loaded, and requests a new ad when none is
 * loaded. Closing an ad requests the next one.
 */
using System;
using UnityEngine;
using GoogleMobileAds.Api;
using UnityEngine.Advertisements;

namespace Sniper.Misc
{
    public class AdsProvider : MonoBehaviour
    {
        [SerializeField]
        string _admobAppID;

        [SerializeField]
        string _admobInterID;

        /// <summary>
        /// Set in Start; the static methods read through it, so Start must run before they are
        /// called.
        /// </summary>
        static AdsProvider _instance;

        InterstitialAd _interstitial;

        /// <summary>
        /// Starts at 1 and rises only on calls that find an ad loaded.
        /// </summary>
        int _interCounter = 1;

        void Start()
        {
            _instance = this;
            string appID = _instance._admobAppID;
            MobileAds.Initialize(appID);

            PreloadInter();
        }

        void PreloadInter()
        {
            string interID = _admobInterID;
            // Destroys the previous ad before a new one takes its place.
            if (_interstitial != null)
            {
                _interstitial.Destroy();
            }
            _interstitial = new InterstitialAd(interID);
            AdRequest request = new AdRequest.Builder()
            .AddTestDevice("TEST_DEVICE_ID")
            .Build();
            _interstitial.LoadAd(request);
            // The new ad gets its own close handler, so each loaded ad has one subscription.
            _instance._interstitial.OnAdClosed += _interstitial_OnAdClosed;
        }

        public static bool IsInterLoaded()
        {
            return _instance._interstitial.IsLoaded();
        }

        public static void ShowInter(Action<bool> onComplete = null)
        {
            if (_instance._interstitial.IsLoaded())
            {
                // With the counter at 1 or 2 the call shows nothing; at 3 it shows, then 6, 9 and
                // so on.
                if (_instance._interCounter % 3 == 0)
                {
                    _instance._interstitial.Show();
                }

                _instance._interCounter++;
            }
            else
            {
                _instance.PreloadInter();
            }
        }

        private static void _interstitial_OnAdClosed(object sender, EventArgs e)
        {
            // Detaches from the closed ad before PreloadInter replaces it.
            _instance._interstitial.OnAdClosed -= _interstitial_OnAdClosed;
            _instance.PreloadInter();
        }

        public static void ShowVideo(System.Action<bool> onComplete)
        {

        }
    }
}
