// Stands in for the Facebook SDK for Unity (Facebook.Unity): FB and AccessToken, signing in one local user whose id and name come from SNIPER_FB_ID and SNIPER_FB_NAME.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public class AccessToken
    {
        internal AccessToken(string userId)
        {
            UserId = userId;
        }

        /// <summary>The signed-in user's token, or null when nobody is signed in.</summary>
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string UserId { get; private set; }
    }

    /// <summary>
    /// The SDK's entry points. Every answer comes on a later frame, as from the real SDK; the
    /// results carry no error and are not cancelled, except Graph queries that name nothing the
    /// stand-in holds.
    /// </summary>
    public static class FB
    {
        public static bool IsInitialized { get; internal set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
        {
            StandIn.Post(() =>
            {
                IsInitialized = true;
                Debug.Log("[Facebook] initialized");
                if (onInitComplete != null)
                {
                    onInitComplete();
                }
            });
        }

        public static void ActivateApp()
        {
            Debug.Log("[Facebook] app activated");
        }

        /// <summary>Signs the local user in (SNIPER_FB_ID, default "100000000000001").</summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            StandIn.Post(() =>
            {
                string userId = FacebookStandIn.LocalUserId;
                AccessToken.CurrentAccessToken = new AccessToken(userId);
                Debug.Log("[Facebook] logged in as " + userId + " '" + FacebookStandIn.LocalUserName + "'");
                Dictionary<string, object> answer = new Dictionary<string, object>();
                answer.Add("user_id", userId);
                if (callback != null)
                {
                    callback(FacebookStandIn.Success(answer));
                }
            });
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
            Debug.Log("[Facebook] logged out");
        }

        /// <summary>
        /// A Graph query: "me" (id, name, picture), "me/picture" (a blank picture of the width and
        /// height asked), "me/friends" (no friends), a request object "&lt;id&gt;_&lt;userId&gt;" the
        /// stand-in holds; anything else is not found. DELETE removes a request object.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null)
        {
            FacebookResult result = FacebookStandIn.Graph(query, method);
            StandIn.Post(() =>
            {
                if (callback != null)
                {
                    callback(result);
                }
            });
        }

        public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
        {
            Debug.Log("[Facebook] share link " + contentURL + " '" + contentTitle + "'");
            FacebookStandIn.Answer(callback);
        }

        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            Debug.Log("[Facebook] app request '" + title + "': " + message + " data " + data);
            FacebookStandIn.Answer(callback);
        }

        /// <summary>The link the app was opened with: a target_url only while an incoming request is waiting.</summary>
        public static void GetAppLink(FacebookDelegate<IAppLinkResult> callback)
        {
            FacebookStandIn.Answer(callback, FacebookStandIn.AppLink());
        }

        public static class Mobile
        {
            public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl = null, FacebookDelegate<IAppInviteResult> callback = null)
            {
                Debug.Log("[Facebook] app invite " + appLinkUrl);
                FacebookStandIn.Answer(callback);
            }
        }
    }
}
