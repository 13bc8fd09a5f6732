// Stands in for Google Mobile Ads (GoogleMobileAds.Api): MobileAds, AdRequest and InterstitialAd; an interstitial loads at once and closes on a later frame after Show.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId)
        {
            Debug.Log("[AdMob] initialized, app " + appId);
        }
    }

    public class AdRequest
    {
        private AdRequest(List<string> testDevices)
        {
            TestDevices = testDevices;
        }

        internal List<string> TestDevices { get; private set; }

        public class Builder
        {
            private readonly List<string> _testDevices = new List<string>();

            public Builder AddTestDevice(string deviceId)
            {
                _testDevices.Add(deviceId);
                return this;
            }

            public AdRequest Build()
            {
                return new AdRequest(new List<string>(_testDevices));
            }
        }
    }

    public class InterstitialAd
    {
        private readonly string _adUnitId;
        private bool _loaded;

        public InterstitialAd(string adUnitId)
        {
            _adUnitId = adUnitId;
        }

        public event EventHandler<EventArgs> OnAdClosed;

        public void LoadAd(AdRequest request)
        {
            _loaded = true;
        }

        public bool IsLoaded()
        {
            return _loaded;
        }

        /// <summary>Frees the ad: it is no longer loaded.</summary>
        public void Destroy()
        {
            _loaded = false;
        }

        /// <summary>Shows the loaded ad once; OnAdClosed is raised on a later frame.</summary>
        public void Show()
        {
            if (!_loaded)
            {
                return;
            }
            _loaded = false;
            Debug.Log("[AdMob] interstitial shown, unit " + _adUnitId);
            StandIn.Post(() =>
            {
                Debug.Log("[AdMob] interstitial closed");
                EventHandler<EventArgs> closed = OnAdClosed;
                if (closed != null)
                {
                    closed(this, EventArgs.Empty);
                }
            });
        }
    }
}
