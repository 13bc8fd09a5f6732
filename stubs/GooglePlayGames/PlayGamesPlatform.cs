// Stands in for the Google Play Games plugin (GooglePlayGames, GooglePlayGames.BasicApi): PlayGamesPlatform signing in one local user and keeping achievements in memory; Achievement, UIStatus, the events client.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public enum UIStatus
    {
        Valid = 1,
        NotAuthorized = -3
    }

    /// <summary>An achievement as the platform reports it.</summary>
    public class Achievement
    {
        public string Id { get; internal set; }

        public string Name { get; internal set; }

        public string Description { get; internal set; }

        public bool IsUnlocked { get; internal set; }

        internal DateTime LastModifiedTime { get; set; }

        public string UnlockedImageUrl { get; internal set; }

        public string RevealedImageUrl { get; internal set; }
    }

    /// <summary>Events of the game's console; the stand-in prints each increment.</summary>
    public class EventsClient
    {
        internal EventsClient()
        {
        }

        public void IncrementEvent(string eventId, uint stepsToIncrement)
        {
            Debug.Log("[Google Play] event " + eventId + " +" + stepsToIncrement);
        }
    }
}

namespace GooglePlayGames
{
    /// <summary>
    /// Google Play Games for one local user (id from SNIPER_GPGS_ID, default "g01000000000000000001";
    /// name from SNIPER_GPGS_NAME, default "Local Player"). Sign-in succeeds on a later frame.
    /// Achievements the game unlocks are kept in memory: GetAchievement reports any id (locked
    /// until unlocked), LoadAchievements each of the game's (PlayGamesStandIn.AchievementIds).
    /// </summary>
    public class PlayGamesPlatform
    {
        private static PlayGamesPlatform _instance;

        private readonly Dictionary<string, Achievement> _unlocked = new Dictionary<string, Achievement>();
        private readonly EventsClient _events = new EventsClient();
        private readonly LocalUser _localUser = new LocalUser();
        private bool _authenticated;

        private PlayGamesPlatform()
        {
        }

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new PlayGamesPlatform();
                }
                return _instance;
            }
        }

        public static PlayGamesPlatform Activate()
        {
            return Instance;
        }

        internal static void ResetInstance()
        {
            _instance = null;
        }

        public ILocalUser localUser
        {
            get { return _localUser; }
        }

        public EventsClient Events
        {
            get { return _events; }
        }

        public bool IsAuthenticated()
        {
            return _authenticated;
        }

        public void Authenticate(Action<bool> callback, bool silent)
        {
            StandIn.Post(() =>
            {
                _authenticated = true;
                Debug.Log("[Google Play] signed in as " + _localUser.id + " '" + _localUser.userName + "'");
                if (callback != null)
                {
                    callback(true);
                }
            });
        }

        /// <summary>The game's achievements, locked or unlocked, on a later frame; null while signed out.</summary>
        public void LoadAchievements(Action<IAchievement[]> callback)
        {
            IAchievement[] loaded = null;
            if (_authenticated)
            {
                List<IAchievement> list = new List<IAchievement>();
                foreach (string id in PlayGamesStandIn.AchievementIds)
                {
                    list.Add(new LoadedAchievement(GetAchievement(id)));
                }
                loaded = list.ToArray();
            }
            StandIn.Post(() =>
            {
                if (callback != null)
                {
                    callback(loaded);
                }
            });
        }

        /// <summary>The achievement with this id (locked until unlocked); null while signed out.</summary>
        public Achievement GetAchievement(string achievementId)
        {
            if (!_authenticated || achievementId == null)
            {
                return null;
            }
            Achievement achievement;
            if (_unlocked.TryGetValue(achievementId, out achievement))
            {
                return achievement;
            }
            return Describe(achievementId, false);
        }

        public void UnlockAchievement(string achievementId, Action<bool> callback)
        {
            bool success = _authenticated;
            if (success && !_unlocked.ContainsKey(achievementId))
            {
                _unlocked.Add(achievementId, Describe(achievementId, true));
                Debug.Log("[Google Play] achievement unlocked: " + achievementId);
            }
            StandIn.Post(() =>
            {
                if (callback != null)
                {
                    callback(success);
                }
            });
        }

        public void ShowAchievementsUI(Action<UIStatus> callback)
        {
            UIStatus status = _authenticated ? UIStatus.Valid : UIStatus.NotAuthorized;
            Debug.Log("[Google Play] achievements screen: " + _unlocked.Count + " unlocked" + (_authenticated ? string.Empty : " (not signed in)"));
            StandIn.Post(() =>
            {
                if (callback != null)
                {
                    callback(status);
                }
            });
        }

        /// <summary>The stand-in has no console data: the name is the id, the images are on a host nobody serves.</summary>
        private static Achievement Describe(string achievementId, bool unlocked)
        {
            Achievement achievement = new Achievement();
            achievement.Id = achievementId;
            achievement.Name = achievementId;
            achievement.Description = string.Empty;
            achievement.IsUnlocked = unlocked;
            achievement.LastModifiedTime = unlocked ? DateTime.Now : DateTime.MinValue;
            achievement.UnlockedImageUrl = "http://play.googleapis.local/achievements/" + achievementId + "/unlocked.png";
            achievement.RevealedImageUrl = "http://play.googleapis.local/achievements/" + achievementId + "/revealed.png";
            return achievement;
        }

        private class LocalUser : ILocalUser
        {
            public string id
            {
                get { return Setting("SNIPER_GPGS_ID", "g01000000000000000001"); }
            }

            public string userName
            {
                get { return Setting("SNIPER_GPGS_NAME", "Local Player"); }
            }

            private static string Setting(string name, string fallback)
            {
                string value = Environment.GetEnvironmentVariable(name);
                return string.IsNullOrEmpty(value) ? fallback : value;
            }
        }

        private class LoadedAchievement : IAchievement
        {
            private readonly Achievement _achievement;

            public LoadedAchievement(Achievement achievement)
            {
                _achievement = achievement;
            }

            public string id
            {
                get { return _achievement.Id; }
            }

            public bool completed
            {
                get { return _achievement.IsUnlocked; }
            }

            public DateTime lastReportedDate
            {
                get { return _achievement.LastModifiedTime; }
            }
        }
    }
}

namespace GooglePlayGames
{
    /// <summary>The host's and the tests' handle on the Google Play Games stand-in.</summary>
    public static class PlayGamesStandIn
    {
        /// <summary>The achievement ids the game defines on the console (the host sets them); LoadAchievements lists these.</summary>
        public static string[] AchievementIds = new string[0];

        /// <summary>Back to the start: signed out, no achievements.</summary>
        public static void Reset()
        {
            PlayGamesPlatform.ResetInstance();
        }
    }
}
