/*
 * Keeps a static InternetAvailable flag. It is seeded from the OS reachability state and then
 * confirmed by repeatedly fetching a web page. The Start coroutine probes once per cycle, waits
 * one second, and reports a Disconnect through NetworkingObserver whenever the last probe failed.
 * ForceInternetConnectionCheck gives callers a one-off answer, running its probe on the instance
 * Start registered.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Sniper.Networking
{
    public class ConnectionChecker : MonoBehaviour
    {
        public static bool InternetAvailable
        {
            get;
            private set;
        }

        private void Start()
        {
            _instance = this;
            // Gives an immediate estimate before the first web probe finishes.
            InternetAvailable = CheckReachability();
            StartCoroutine(CheckConnection());
        }

        private static bool CheckReachability()
        {
            switch (Application.internetReachability)
            {
                case NetworkReachability.ReachableViaLocalAreaNetwork:
                    {
                        return true;
                    }
                case NetworkReachability.ReachableViaCarrierDataNetwork:
                    {
                        return true;
                    }
                default:
                    {
                        return false;
                    }
            }
        }

        /// <summary>
        /// If the OS reports no network, onComplete runs synchronously with false. Otherwise the
        /// answer comes asynchronously, which needs Start to have set _instance.
        /// </summary>
        public static void ForceInternetConnectionCheck(Action<bool> onComplete)
        {
            InternetAvailable = CheckReachability();
            if (!InternetAvailable)
            {
                onComplete(InternetAvailable);
            }
            else
            {
                _instance.StartCoroutine(_instance.CheckConnectionWithCallback(onComplete));
            }
        }

        private IEnumerator CheckConnectionWithCallback(Action<bool> onComplete)
        {
            var www = new WWW("https://www.google.com.ua");
            yield return www;

            // Any request error counts as offline, whatever its cause.
            InternetAvailable = string.IsNullOrEmpty(www.error);
            www.Dispose();
            onComplete(InternetAvailable);
        }

        private IEnumerator CheckConnection()
        {
            while (true)
            {
                var www = new WWW("https://www.google.com.ua");
                yield return www;

                InternetAvailable = string.IsNullOrEmpty(www.error);
                www.Dispose();

                yield return new WaitForSeconds(1f);

                // Fires again after every failed probe, so a lasting outage dispatches Disconnect
                // about once per cycle, not once in total.
                if (!InternetAvailable)
                {
                    NetworkingObserver.Dispatch(NetworkingEvent.Disconnect, RequestManager.RequestType.None);
                }
            }
        }

        private static ConnectionChecker _instance;
    }
}
