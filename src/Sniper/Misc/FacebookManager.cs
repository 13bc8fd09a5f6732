/*
 * Wraps the Facebook SDK for login, profile and friend fetching, sharing, invites and one-to-one
 * game challenges. A successful login dispatches the user's id to the networking observer, and
 * then UpdatePlayerInfo starts three requests whose callbacks fill User, update the friends rating
 * and, through the app link, pick up an incoming challenge. A challenge travels as an app request
 * whose data is the URL from ApplicationManager.CreateFriendGame. On the receiving side, the app
 * link carries request_ids; ApplinkCallback reads it, fetches the request, joins its game and
 * deletes it. Pending login and avatar callbacks are single fields, so a newer call replaces one
 * that is still waiting.
 */
using Facebook.Unity;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Sniper.Misc
{
    public class FacebookManager : MonoBehaviour
    {
        /// <summary>
        /// Held from Login until the login result, or, for a successful login, until the user info
        /// reply; it is cleared only in GetUserInfoCallback.
        /// </summary>
        private Action<bool> _loginCallback;
        private Action _getAvatarCallback;

        #region Properties

        public static FacebookManager Instance { get; private set; }

        public FacebookUser User { get; private set; }

        public static bool IsLoggedIn { get { return FB.IsLoggedIn; } }

        /// <summary>
        /// Stored in PlayerPrefs under "FB_login" as 1 or 0, and reads false when no key has been
        /// saved.
        /// </summary>
        public static bool HasEverLoggedIn
        {
            get { return PlayerPrefs.GetInt("FB_login", 0) == 1 ? true : false; }
            set { PlayerPrefs.SetInt("FB_login", value ? 1 : 0); }
        }

        #endregion
        
        public class FacebookUser
        {
            public string Name;
            public string AvatarUrl;
        }

        #region Init \ Life circle

        /// <summary>
        /// Instance is assigned only on the path that initializes the SDK; when the SDK is already
        /// initialized, this just reports app activation.
        /// </summary>
        void Awake()
        {
            if (!FB.IsInitialized)
            {
                Instance = this;
                FB.Init(InitCallback, OnHideUnity);
            }
            else
            {
                FB.ActivateApp();
            }
        }

        #endregion

        #region Login \ Logout

        /// <summary>
        /// Asks for the public profile and friends permissions; onComplete gets false straight from
        /// LoginCallback on failure, and the login state only after the user info reply on success.
        /// </summary>
        public void Login(Action<bool> onComplete = null)
        {
            List<string> permissions = new List<string>() { "public_profile", "user_friends" };
            FB.LogInWithReadPermissions(permissions, LoginCallback);
            _loginCallback = onComplete;
        }

        public void Logout()
        {
            FB.LogOut();
            Networking.NetworkingObserver.Dispatch(Networking.NetworkingEvent.FBLogout, Networking.RequestManager.RequestType.RemoveFB, null);
        }
        #endregion

        public void Share()
        {
            FB.ShareLink(new Uri("https://fb.me/YOUR_APP_LINK_ID"), "title", "description", new Uri("http://www.uidownload.com/files/318/498/368/behaviour-dance-fun-happy-human-man-icon.png"), ShareCallback);
        }

        public void InviteFriend()
        {
            FB.Mobile.AppInvite(new Uri("https://fb.me/YOUR_APP_LINK_ID"), new Uri("http://www.uidownload.com/files/318/498/368/behaviour-dance-fun-happy-human-man-icon.png"), InviteCallback);
        }

        /// <summary>
        /// Does nothing unless logged in and a friend game was created; CreateFriendGame signals
        /// failure by returning the literal "error".
        /// </summary>
        public void ChallengeFriend()
        {
            if (!FB.IsLoggedIn)
            {
                return;
            }
            string url = ApplicationManager.CreateFriendGame();
            if (url == "error")
            {
                return;
            }
            // Arguments in order: message, no preset recipients, a filter for friends who use the
            // app, no exclusions, at most one recipient, the game URL as request data, title and
            // callback.
            FB.AppRequest(
            "message",
            null,
            new List<object>() { "app_users" },
            null,
            1,
            url,
            "title",
            ChallengeCallback
            );
        }

        /// <summary>
        /// Fetches the 128x128 square profile picture into DataHolder.Player.Avatar; nothing
        /// happens when logged out, and callback runs only when a texture came back.
        /// </summary>
        public void GetHqAvatar(Action callback)
        {
            if (!FB.IsLoggedIn)
            {
                return;
            }
            FB.API("me/picture?type=square&height=128&width=128", HttpMethod.GET, GetHqAvatarCallback);
            _getAvatarCallback = callback;
        }

        private void GetHqAvatarCallback(IGraphResult result)
        {
            if (result.Texture == null) return;
            DataHolder.Player.Avatar = result.Texture;
            if (_getAvatarCallback != null)
            {
                _getAvatarCallback();
            }
        }

        /// <summary>
        /// A cancelled or failed challenge calls ApplicationManager.LeaveRoom; a sent request
        /// changes nothing here.
        /// </summary>
        private void ChallengeCallback(IAppRequestResult result)
        {
            if (result.Cancelled)
            {
                ApplicationManager.LeaveRoom();
            }
            else if (!string.IsNullOrEmpty(result.Error))
            {
                ApplicationManager.LeaveRoom();
            }
        }

        private void InviteCallback(IAppInviteResult result)
        {
            if (string.IsNullOrEmpty(result.Error))
            {
            }
           
        }

        private void ShareCallback(IShareResult result)
        {
            bool success = false;
            if (result.Cancelled || !string.IsNullOrEmpty(result.Error))
            {
            }
            else if (!string.IsNullOrEmpty(result.PostId))
            {
                success = true;
            }
            else
            {
                success = true;
            }
        }

        /// <summary>
        /// On success, the user id goes to the networking observer as an AddID request before the
        /// profile requests start.
        /// </summary>
        private void LoginCallback(ILoginResult result)
        {
            if (FB.IsLoggedIn)
            {
                var aToken = AccessToken.CurrentAccessToken;
                Networking.NetworkingObserver.Dispatch(Networking.NetworkingEvent.FBLogin, Networking.RequestManager.RequestType.AddID, new object[] { true, aToken.UserId });
                UpdatePlayerInfo();
            }
            else
            {

            }
            if (_loginCallback != null && !FB.IsLoggedIn) // a login that worked answers once its user info is in (GetUserInfoCallback)
            {
                _loginCallback(IsLoggedIn);
            }
        }
        /// <summary>
        /// Starts three independent requests and returns at once; each result is handled by its own
        /// callback.
        /// </summary>
        public void UpdatePlayerInfo()
        {
            if (FB.IsLoggedIn)
            {
                FB.API("/me?fields=picture,name", HttpMethod.GET, GetUserInfoCallback);
                FB.API("me/friends", HttpMethod.GET, GetFriendsCallback);
                FB.GetAppLink(ApplinkCallback);
            }
        }

        /// <summary>
        /// Looks for request_ids= in the target URL of the link that opened the app. Example: for
        /// ...?request_ids=123&amp;ref=x, the scan stops at the start of request_ids=, i moves past
        /// it, end stops at '&amp;' and id becomes "123"; a '%' escape also ends the id.
        /// </summary>
        private void ApplinkCallback(IAppLinkResult result)
        {
            if (string.IsNullOrEmpty(result.Error))
            {
                var dictionary = result.ResultDictionary;
                if (dictionary.ContainsKey("target_url"))
                {
                    string targetUrl = dictionary["target_url"].ToString();

                    string toParse = "request_ids=";
                    int i = 0;
                    for (; i < targetUrl.Length - toParse.Length; i++)
                    {
                        if (targetUrl.Substring(i, toParse.Length).Equals(toParse))
                        {
                            break;
                        }
                    }
                    // Reaching the loop limit means no match was found, so there is no challenge
                    // to pick up.
                    if (i >= targetUrl.Length - toParse.Length)
                    {
                        return;
                    }
                    i += toParse.Length;
                    int end = i;
                    while (end < targetUrl.Length && targetUrl[end] != '&' && targetUrl[end] != '%')
                    {
                        end++;
                    }

                    string id = targetUrl.Substring(i, end - i);
                    // The request is fetched by its id joined to the recipient's user id with an
                    // underscore.
                    FB.API("/" + id + "_" + AccessToken.CurrentAccessToken.UserId, HttpMethod.GET, RequestCallback);
                }
            }
        }

        /// <summary>
        /// The data field carries the game URL set in ChallengeFriend and is handed to
        /// ApplicationManager.ConnectToFriendGame; after that the request is deleted by its id.
        /// </summary>
        private void RequestCallback(IGraphResult result)
        {
            if (string.IsNullOrEmpty(result.Error))
            {
                var dictionary = result.ResultDictionary;
                if (dictionary.ContainsKey("data"))
                {
                    ApplicationManager.ConnectToFriendGame(dictionary["data"].ToString());
                }
                if (dictionary.ContainsKey("id"))
                {
                    FB.API("/" + dictionary["id"], HttpMethod.DELETE);
                }
            }
        }

        /// <summary>
        /// The friends list under "data" goes whole to DataHolder.UpdateFriendsRating.
        /// </summary>
        private void GetFriendsCallback(IGraphResult result)
        {
            if (string.IsNullOrEmpty(result.Error))
            {
                var dictionary = result.ResultDictionary;
                var friends = (List<object>)dictionary["data"];
                DataHolder.UpdateFriendsRating(friends);
            }
        }

        /// <summary>
        /// The avatar URL sits at picture.data.url in the raw JSON and is reached by parsing each
        /// level again from its string form. The login callback is answered even when this request
        /// failed, and it receives the current login state.
        /// </summary>
        private void GetUserInfoCallback(IGraphResult result)
        {
            if (string.IsNullOrEmpty(result.Error))
            {
                User = new FacebookUser();
                User.Name = result.ResultDictionary["name"].ToString();
                JObject jResult = JObject.Parse(result.RawResult); //Newtonsoft.Json
                JObject picture = JObject.Parse(jResult["picture"].ToString()); //Newtonsoft.Json
                JObject data = JObject.Parse(picture["data"].ToString()); //Newtonsoft.Json
                User.AvatarUrl = data["url"].ToString();
            }

            if (_loginCallback != null)
            {
                _loginCallback(IsLoggedIn);
                _loginCallback = null; // once per login: later player updates refresh the user info without it
            }
        }
        #region Init \ On Hide

        private void InitCallback()
        {
            if (FB.IsInitialized)
            {
                FB.ActivateApp();
            }
        }

        /// <summary>
        /// The SDK reports whether the game is shown. Time stops while it is hidden; when the game
        /// returns, time resumes at scale 1 and the SDK is initialized again before activation is
        /// reported.
        /// </summary>
        private void OnHideUnity(bool isGameShown)
        {
            if (!isGameShown)
            {
                Time.timeScale = 0;
                if (FB.IsInitialized)
                {
                    FB.ActivateApp();
                }
            }
            else
            {
                Time.timeScale = 1;
                FB.Init(() =>
                {
                    FB.ActivateApp();
                });
            }
        }

        #endregion
    }
}
