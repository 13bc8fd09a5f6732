// Stands in for the Facebook SDK for Unity (Facebook.Unity): FacebookStandIn, the local user, the Graph answers and the app requests sent to the local user (the host's handle).
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Facebook.Unity
{
    /// <summary>
    /// What the stand-in Facebook knows: one local user (id from SNIPER_FB_ID, default
    /// "100000000000001"; name from SNIPER_FB_NAME, default "Local Player") and the app requests
    /// others sent to that user. The host or a test adds such a request with ReceiveAppRequest.
    /// </summary>
    public static class FacebookStandIn
    {
        public const string AvatarUrl = "http://graph.facebook.local/avatar.png";

        private static readonly Dictionary<string, Dictionary<string, object>> _requests = new Dictionary<string, Dictionary<string, object>>();
        private static string _appLinkRequestId;
        private static long _nextRequestId = 1000000000000001L;

        public static string LocalUserId
        {
            get { return Setting("SNIPER_FB_ID", "100000000000001"); }
        }

        public static string LocalUserName
        {
            get { return Setting("SNIPER_FB_NAME", "Local Player"); }
        }

        /// <summary>
        /// Another user sends the local user an app request carrying data, and the app is opened
        /// from it: the Graph object "&lt;request id&gt;_&lt;local user id&gt;" holds the data until
        /// it is deleted, and GetAppLink answers a target_url with request_ids=&lt;request id&gt;.
        /// Gives the request id.
        /// </summary>
        public static string ReceiveAppRequest(string fromUserId, string fromName, string message, string data)
        {
            string requestId = (_nextRequestId++).ToString();
            string objectId = requestId + "_" + LocalUserId;
            Dictionary<string, object> from = new Dictionary<string, object>();
            from.Add("id", fromUserId);
            from.Add("name", fromName);
            Dictionary<string, object> request = new Dictionary<string, object>();
            request.Add("id", objectId);
            request.Add("from", from);
            request.Add("message", message);
            request.Add("data", data);
            _requests[objectId] = request;
            _appLinkRequestId = requestId;
            Debug.Log("[Facebook] app request " + requestId + " received from '" + fromName + "'");
            return requestId;
        }

        /// <summary>Back to the start: not initialized, nobody signed in, no requests.</summary>
        public static void Reset()
        {
            FB.IsInitialized = false;
            AccessToken.CurrentAccessToken = null;
            _requests.Clear();
            _appLinkRequestId = null;
        }

        internal static FacebookResult Success(IDictionary<string, object> answer)
        {
            return new FacebookResult(JsonConvert.SerializeObject(answer), answer);
        }

        internal static void Answer<T>(FacebookDelegate<T> callback, IDictionary<string, object> answer = null) where T : IResult
        {
            FacebookResult result = Success(answer ?? new Dictionary<string, object>());
            StandIn.Post(() =>
            {
                if (callback != null)
                {
                    callback((T)(object)result);
                }
            });
        }

        internal static IDictionary<string, object> AppLink()
        {
            Dictionary<string, object> answer = new Dictionary<string, object>();
            if (_appLinkRequestId != null)
            {
                answer.Add("target_url", "https://apps.facebook.local/?request_ids=" + _appLinkRequestId + "&ref=notif");
            }
            return answer;
        }

        /// <summary>
        /// The query string after "?" is read only for the width and height of me/picture; a fields
        /// list asked of "me" is ignored and id, name and picture always come back, whereas the
        /// Graph API returns the fields requested.
        /// </summary>
        internal static FacebookResult Graph(string query, HttpMethod method)
        {
            if (!FB.IsLoggedIn)
            {
                return FacebookResult.Failure("An active access token must be used to query information about the current user.");
            }
            string path = query ?? string.Empty;
            string parameters = string.Empty;
            int question = path.IndexOf('?');
            if (question >= 0)
            {
                parameters = path.Substring(question + 1);
                path = path.Substring(0, question);
            }
            path = path.Trim('/');

            if (method == HttpMethod.DELETE)
            {
                _requests.Remove(path);
                if (_appLinkRequestId != null && path.StartsWith(_appLinkRequestId + "_", StringComparison.Ordinal))
                {
                    _appLinkRequestId = null;
                }
                Dictionary<string, object> deleted = new Dictionary<string, object>();
                deleted.Add("success", true);
                return Success(deleted);
            }
            if (path == "me")
            {
                Dictionary<string, object> data = new Dictionary<string, object>();
                data.Add("url", AvatarUrl);
                Dictionary<string, object> picture = new Dictionary<string, object>();
                picture.Add("data", data);
                Dictionary<string, object> me = new Dictionary<string, object>();
                me.Add("id", LocalUserId);
                me.Add("name", LocalUserName);
                me.Add("picture", picture);
                return Success(me);
            }
            if (path == "me/picture")
            {
                // The answer is a blank Texture2D of the width and height asked, 50 each when
                // absent or not a positive integer, not the user's picture as the real SDK gives.
                FacebookResult result = Success(new Dictionary<string, object>());
                result.Texture = new Texture2D(Parameter(parameters, "width", 50), Parameter(parameters, "height", 50));
                return result;
            }
            // No friends are ever listed, while the Graph API lists the user's friends who also
            // use the app.
            if (path == "me/friends")
            {
                Dictionary<string, object> friends = new Dictionary<string, object>();
                friends.Add("data", new List<object>());
                return Success(friends);
            }
            Dictionary<string, object> request;
            if (_requests.TryGetValue(path, out request))
            {
                return Success(request);
            }
            return FacebookResult.Failure("Unsupported get request. Object with ID '" + path + "' does not exist.");
        }

        private static int Parameter(string parameters, string name, int fallback)
        {
            foreach (string pair in parameters.Split('&'))
            {
                int equals = pair.IndexOf('=');
                int value;
                if (equals > 0 && pair.Substring(0, equals) == name && int.TryParse(pair.Substring(equals + 1), out value) && value > 0)
                {
                    return value;
                }
            }
            return fallback;
        }

        private static string Setting(string name, string fallback)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? fallback : value;
        }
    }
}
