/*
 * Connects the game to Google Play Games for sign-in, the achievement list view, achievement
 * progress and currency events. InitForGameScene subscribes to match result and score events on
 * Observer, and Unsubscribe removes them; between those calls, finished matches and scored shots
 * can advance achievements. Progress is counted locally in PlayerPrefs, and an achievement is
 * unlocked on the service once its stored count reaches the total from
 * CommonUtils.GetAchievementSteps. Reporting is skipped while the player is not signed in.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using Sniper.Entity;
using Sniper.GameModes;
using Sniper.Menu;
using Sniper.Menu.CustomUI;
using Sniper.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace Sniper.Misc
{
    public class MobileServicesManager : MonoBehaviour
    {
        /// <summary>
        /// Values run from 1 to 25, ending at CompleteTutorial; the value minus one indexes _ids,
        /// so FirstWin reads _ids[0] and CompleteTutorial reads _ids[24].
        /// </summary>
        public enum Achievement
        {
            FirstWin = 1,
            Win10,
            Win50,
            Win100,
            MatchIronSight,
            MatchIronSight10,
            MatchIronSight20,
            MatchIronSight50,
            MatchMarksman,
            MatchMarksman10,
            MatchMarksman20,
            MatchMarksman50,
            MatchSniper,
            MatchSniper10,
            MatchSniper20,
            MatchSniper50,
            Earn200,
            Earn500,
            Earn1000,
            Earn5000,
            Bullseye20,
            Bullseye30,
            Bullseye50,
            Bullseye100,
            CompleteTutorial
        }

        #region Properties

        public static MobileServicesManager Instance { get; private set; }

        public bool IsSignedIn { get { return PlayGamesPlatform.Instance.IsAuthenticated(); } }

        public string MobileID { get { return PlayGamesPlatform.Instance.localUser.id; } }

        public string PlayerName { get { return PlayGamesPlatform.Instance.localUser.userName; } }

        #endregion 

        /// <summary>
        /// Play Games achievement ids in enum order; the array needs at least 25 entries or the
        /// lookup in ProgressAchievement and UnlockAchievement throws.
        /// </summary>
        [SerializeField]
        [Header("порядок должен соответствовать enum'у Achievements")]
        string[] _ids;
        /// <summary>
        /// Views waiting for the next achievement load; each LoadAchievementsInto call replaces
        /// them.
        /// </summary>
        private AchievementView[] _bufferedAchievementViews;
        private static bool _earlierUnlocksMarked; // the first run's first load: what the account unlocked before this install pays nothing
        #region Init\Life Circle

        void Start()
        {
            Instance = this;
        }

        public void InitForGameScene()
        {
            Observer.Subscribe(GameEvent.MatchResultsReady, OnMatchResult);
            Observer.Subscribe(GameEvent.UpdateScores, ProcessScore);
        }

        /// <summary>
        /// The views are filled asynchronously when the load callback runs, not when this method
        /// returns.
        /// </summary>
        public void LoadAchievementsInto(AchievementView[] achievementViews)
        {
            _bufferedAchievementViews = achievementViews;

            PlayGamesPlatform.Instance.LoadAchievements(OnPlayGamesAchievementsLoaded);
        }

        /// <summary>
        /// A null result marks every buffered view as failed. Otherwise the achievements are sorted
        /// completed first, newest report first, and the i-th achievement fills the i-th view;
        /// views beyond the number of achievements are left uninitialized. Each view's icon then
        /// downloads in its own coroutine.
        /// </summary>
        private void OnPlayGamesAchievementsLoaded(IAchievement[] achievements)
        {
            if (achievements == null)
            {
                foreach (var achievementView in _bufferedAchievementViews)
                {
                    achievementView.Init(null, "Error", string.Empty, false, string.Empty);
                }
                return;
            }

            List<IAchievement> achievementsList = new List<IAchievement>(achievements);
            achievementsList.Sort(new AchievementComparer<IAchievement>());
            achievements = achievementsList.ToArray();

            for (int i = 0; i < _bufferedAchievementViews.Length; i++)
            {
                if (achievements.Length > i)
                {
                    GooglePlayGames.BasicApi.Achievement achievement = PlayGamesPlatform.Instance.GetAchievement(achievements[i].id);
                    // While PreparationWindow.RunNubmer is 0 and no earlier load in this process
                    // has marked them, achievements already unlocked on the account get a
                    // PlayerPrefs flag of 1 under their own id.
                    if (PreparationWindow.RunNubmer == 0 && !_earlierUnlocksMarked)
                    {
                        if (achievement.IsUnlocked)
                        {
                            PlayerPrefs.SetInt(achievement.Id, 1);
                        }
                    }

                    StartCoroutine(InitAchievementOnWwwComplete(achievement, achievements[i].completed, _bufferedAchievementViews[i]));
                }
            }
            // Set after the first load whatever RunNubmer was, and never reset while the process
            // lives, because the field is static.
            _earlierUnlocksMarked = true;
        }

        /// <summary>
        /// Uses the unlocked image for completed achievements and the revealed image otherwise. A
        /// failed download still initializes the view, with a null texture, and the request is
        /// disposed in both cases.
        /// </summary>
        private IEnumerator InitAchievementOnWwwComplete(GooglePlayGames.BasicApi.Achievement achievement, bool isComplete, AchievementView achievementView)
        {
            WWW www = new WWW(isComplete ? achievement.UnlockedImageUrl : achievement.RevealedImageUrl);
            yield return www;

            if (String.IsNullOrEmpty(www.error))
            {
                achievementView.Init(www.texture, achievement.Name, achievement.Description, isComplete, achievement.Id);
            }
            else
            {
                achievementView.Init(null, achievement.Name, achievement.Description, isComplete, achievement.Id);
            }
            www.Dispose();
        }

        #endregion
        /// <summary>
        /// Removes both handlers from every Observer event list, undoing InitForGameScene.
        /// </summary>
        public void Unsubscribe()
        {
            Observer.Unsubscribe(OnMatchResult);
            Observer.Unsubscribe(ProcessScore);
        }

        #region Achievement Unlocking Methods

        /// <summary>
        /// args is an object array whose first entry is the win flag. Win achievements need a won
        /// multiplayer match; aim-type achievements count every multiplayer match, won or lost.
        /// Earn achievements add the local player's score, truncated to int, after multiplayer and
        /// career matches, and a tutorial result unlocks CompleteTutorial. Example: a lost
        /// multiplayer Sniper match with 350 points adds 350 to all four Earn counters, unlocks
        /// MatchSniper and adds 1 to MatchSniper10, 20 and 50.
        /// </summary>
        private void OnMatchResult(object args)
        {
            ModeType mode = MatchInformation.Instance.GameMode.GetModeType();
            if (mode == ModeType.Multiplayer || mode == ModeType.Career)
            {
                bool isWin = (bool)(((object[])args)[0]);
                if (isWin && mode == ModeType.Multiplayer)
                {
                    UnlockAchievement(Achievement.FirstWin);
                    ProgressAchievement(Achievement.Win10, 1);
                    ProgressAchievement(Achievement.Win50, 1);
                    ProgressAchievement(Achievement.Win100, 1);
                }

                int points = (int)MatchInformation.Instance.GetLocalPlayer().CurrentScore;
                ProgressAchievement(Achievement.Earn200, points);
                ProgressAchievement(Achievement.Earn500, points);
                ProgressAchievement(Achievement.Earn1000, points);
                ProgressAchievement(Achievement.Earn5000, points);

                switch (MatchInformation.Instance.GameMode.GetAimType())
                {
                    case AimType.IronSight:
                        if (mode == ModeType.Multiplayer)
                        {
                            UnlockAchievement(Achievement.MatchIronSight);
                            ProgressAchievement(Achievement.MatchIronSight10, 1);
                            ProgressAchievement(Achievement.MatchIronSight20, 1);
                            ProgressAchievement(Achievement.MatchIronSight50, 1);
                        }
                        break;
                    case AimType.Marksman:
                        if (mode == ModeType.Multiplayer)
                        {
                            UnlockAchievement(Achievement.MatchMarksman);
                            ProgressAchievement(Achievement.MatchMarksman10, 1);
                            ProgressAchievement(Achievement.MatchMarksman20, 1);
                            ProgressAchievement(Achievement.MatchMarksman50, 1);
                        }
                        break;
                    case AimType.Sniper:
                        if (mode == ModeType.Multiplayer)
                        {
                            UnlockAchievement(Achievement.MatchSniper);
                            ProgressAchievement(Achievement.MatchSniper10, 1);
                            ProgressAchievement(Achievement.MatchSniper20, 1);
                            ProgressAchievement(Achievement.MatchSniper50, 1);
                        }
                        break;

                }
            }
            else if (MatchInformation.Instance.GameMode.GetModeType() == ModeType.Tutorial)
            {
                UnlockAchievement(Achievement.CompleteTutorial);
            }
        }

        /// <summary>
        /// args holds a flag at index 0 and a boxed float score at index 2; only shots whose flag
        /// is true are checked.
        /// </summary>
        private void ProcessScore(object args)
        {
            if (MatchInformation.Instance.GameMode.GetModeType() == ModeType.Multiplayer || MatchInformation.Instance.GameMode.GetModeType() == ModeType.Career)
            {
                object[] parameters = (object[])args;
                if ((bool)parameters[0])
                {
                    int score = (int)(float)parameters[2];
                    if (score == Globals.Bullseye || score == Globals.SecondBullsEye)
                    {
                        ProgressAchievement(Achievement.Bullseye20, 1);
                        ProgressAchievement(Achievement.Bullseye30, 1);
                        ProgressAchievement(Achievement.Bullseye50, 1);
                        ProgressAchievement(Achievement.Bullseye100, 1);
                    }
                }
            }
        }
        #endregion

        #region Play Services Methods

        /// <summary>
        /// Authenticates with the silent flag set to false, so the sign-in UI may appear;
        /// onComplete receives the result.
        /// </summary>
        public void SignIn(Action<bool> onComplete)
        {
            PlayGamesPlatform.Activate();
            PlayGamesPlatform.Instance.Authenticate((bool success) =>
                {
                    onComplete.Invoke(success);
                }, false);
        }

        /// <summary>
        /// When signed out, it signs in first and calls itself again only on success, so a failed
        /// or declined sign-in simply ends.
        /// </summary>
        public void OpenNativeAchievementsWindow()
        {
            if (!IsSignedIn)
            {
                SignIn((bool success) =>
                {
                    if (success)
                    {
                        OpenNativeAchievementsWindow();
                    }
                });
                return;
            }
            PlayGamesPlatform.Instance.ShowAchievementsUI((UIStatus status) =>
                {
                    Debug.Log("show native result " + status);
                });
        }

        /// <summary>
        /// The step count lives in PlayerPrefs under achievement_ + id + _steps and is never reset
        /// here. Example: with 10 steps and 9 stored, progress 1 stores 10 and unlocks; a counter
        /// already at or past the total retries the unlock without adding. Nothing is counted while
        /// signed out or once the service reports the achievement unlocked.
        /// </summary>
        public void ProgressAchievement(Achievement achievement, int progress)
        {
            string target = _ids[(int)achievement - 1];
            if (!IsSignedIn)
            {
                return;
            }
            else
            {
                if (!IsAchievementUnlocked(target))
                {
                    int steps = CommonUtils.GetAchievementSteps(target);
                    int currentProgress = PlayerPrefs.GetInt(Globals.AchievementKey + target + "_steps", 0);
                    if (currentProgress >= steps)
                    {
                        UnlockAchievement(achievement);
                        return;
                    }
                    currentProgress += progress;
                    PlayerPrefs.SetInt(Globals.AchievementKey + target + "_steps", currentProgress);
                    if (currentProgress >= steps)
                    {
                        UnlockAchievement(achievement);
                    }
                }
                return;
            }
        }

        /// <summary>
        /// Reads the Play Games client's achievement record; an id with no record counts as locked.
        /// </summary>
        public bool IsAchievementUnlocked(string googleID)
        {
            GooglePlayGames.BasicApi.Achievement achievement = PlayGamesPlatform.Instance.GetAchievement(googleID);
            if (achievement != null)
            {
                return achievement.IsUnlocked;
            }
            return false;
        }

        /// <summary>
        /// Sends the unlock only while signed in and only if the achievement is not already
        /// unlocked; the result of the request is ignored.
        /// </summary>
        public void UnlockAchievement(Achievement achievement)
        {
            string target = _ids[(int)achievement - 1];
            if (!IsSignedIn)
            {
                return;
            }
            else
            {
                if (!IsAchievementUnlocked(target))
                {
                    PlayGamesPlatform.Instance.UnlockAchievement(target, (bool success) =>
                        {
                        });
                }
            }
        }

        /// <summary>
        /// Puts completed achievements before incomplete ones and orders completed ones by
        /// lastReportedDate, newest first. Incomplete ones compare equal, and because List.Sort is
        /// not stable, their relative order can change.
        /// </summary>
        private class AchievementComparer<T> : IComparer<T>
        {
            public int Compare(T x, T y)
            {
                if ((x is IAchievement) && (y is IAchievement))
                {
                    var achievement1 = x as IAchievement;
                    var achievement2 = y as IAchievement;
                    if (achievement1.completed && (!achievement2.completed))
                    {
                        return -1;
                    }
                    if (!achievement1.completed && achievement2.completed)
                    {
                        return 1;
                    }
                    if (achievement1.completed && achievement2.completed)
                    {
                        if (achievement1.lastReportedDate < achievement2.lastReportedDate)
                        {
                            return 1;
                        }
                        if (achievement1.lastReportedDate > achievement2.lastReportedDate)
                        {
                            return -1;
                        }
                        return 0;
                    }
                    else
                    {
                        return 0;
                    }
                }
                else
                {
                    throw new InvalidCastException("This comparator must be used only on IAchievement.");
                }
            }
        }

        #endregion

        #region Google Analytics

        /// <summary>
        /// Increments a Play Games event by the size of the change: a positive value counts as
        /// earned, and zero or negative counts as spent. Example: coins changing by -50 adds 50 to
        /// the coins-spent event.
        /// </summary>
        public void OnBalanceChanged(CurrencyType currencyType, int value)
        {
            if (!IsSignedIn)
            {
                return;
            }

            string achievementID = string.Empty;
            switch (currencyType)
            {
                case CurrencyType.coins:
                    if (value > 0)
                        achievementID = "YOUR_COINS_EARNED_EVENT_ID";
                    else
                        achievementID = "YOUR_COINS_SPENT_EVENT_ID";
                    break;
                case CurrencyType.dollars:
                    if (value > 0)
                        achievementID = "YOUR_DOLLARS_EARNED_EVENT_ID";
                    else
                        achievementID = "YOUR_DOLLARS_SPENT_EVENT_ID";
                    break;
            }

            PlayGamesPlatform.Instance.Events.IncrementEvent(achievementID, (uint)Mathf.Abs(value));
        }
        #endregion
    }
}
