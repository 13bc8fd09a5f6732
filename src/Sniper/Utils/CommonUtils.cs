/*
 * Helpers shared by the menus, the match scene and the networking code: experience levels, the
 * player's balance, achievement steps and rewards, bot picks, time and colour conversions and
 * number formatting.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Sniper.Entity;
using Sniper.Menu;
using Sniper.Menu.CustomUI;
using Sniper.Misc;
using Sniper.Networking;
using UnityEngine;

namespace Sniper.Utils
{
    public static class CommonUtils
    {
        #region Levels and experience

        /// <summary>
        /// Total experience at which each level starts: index 0 is level 1. Level n starts at
        /// 25 * (n - 1) * (n + 2), so each level needs 50 more experience than the one before.
        /// Past the last entry every level takes the last step (1500).
        /// </summary>
        private static readonly int[] _levelThresholds =
        {
                0,   100,   250,   450,   700,  1000,  1350,  1750,  2200,  2700,
             3250,  3850,  4500,  5200,  5950,  6750,  7600,  8500,  9450, 10450,
            11500, 12600, 13750, 14950, 16200, 17500, 18850, 20250, 21700, 23200
        };

        private static int LastLevelStep
        {
            get
            {
                return _levelThresholds[_levelThresholds.Length - 1] - _levelThresholds[_levelThresholds.Length - 2];
            }
        }

        /// <summary>
        /// The level (from 1) that a total experience reaches.
        /// </summary>
        public static int ExpToLevel(int experience)
        {
            int last = _levelThresholds.Length - 1;
            if (experience >= _levelThresholds[last])
            {
                return last + 1 + (experience - _levelThresholds[last]) / LastLevelStep;
            }

            int level = 1;
            while (level < _levelThresholds.Length && experience >= _levelThresholds[level])
            {
                level++;
            }
            return level;
        }

        /// <summary>
        /// Total experience at which the given level starts.
        /// </summary>
        private static int LevelStartExp(int level)
        {
            if (level <= 1)
            {
                return 0;
            }
            if (level <= _levelThresholds.Length)
            {
                return _levelThresholds[level - 1];
            }
            return _levelThresholds[_levelThresholds.Length - 1] + (level - _levelThresholds.Length) * LastLevelStep;
        }

        /// <summary>
        /// Experience at which the level holding this experience started (the bar's start).
        /// </summary>
        public static int GetExpToCutOff(int experience)
        {
            return LevelStartExp(ExpToLevel(experience));
        }

        /// <summary>
        /// Experience at which the next level starts (the bar's end).
        /// </summary>
        public static int GetExpCap(int experience)
        {
            return LevelStartExp(ExpToLevel(experience) + 1);
        }

        /// <summary>
        /// Dollars paid on reaching a level: 5, plus 5 for every full five levels.
        /// </summary>
        public static int GetSuperCurrencyRewardForLevel(int level)
        {
            return 5 + 5 * (Mathf.Max(level, 0) / 5);
        }

        private const string _lastCheckedLevelKey = "newLevelsCheckedAt";

        /// <summary>
        /// Shows the NewLevelOpened box for a multiplayer level that the player's level has opened
        /// since the last check (the highest one, when several opened at once). The first check
        /// only remembers the player's level.
        /// </summary>
        public static void CheckForNewLevels()
        {
            if (DataHolder.Player == null || LevelManager.Instance == null || LevelManager.Instance.MultiplayerLevels == null)
            {
                return;
            }

            int playerLevel = DataHolder.Player.Level;
            if (!PlayerPrefs.HasKey(_lastCheckedLevelKey))
            {
                PlayerPrefs.SetInt(_lastCheckedLevelKey, playerLevel);
                return;
            }

            int lastChecked = PlayerPrefs.GetInt(_lastCheckedLevelKey);
            if (playerLevel <= lastChecked)
            {
                return;
            }
            PlayerPrefs.SetInt(_lastCheckedLevelKey, playerLevel);

            Level opened = null;
            foreach (Level level in LevelManager.Instance.MultiplayerLevels)
            {
                if (level != null && level.MinEnterLevel > lastChecked && level.MinEnterLevel <= playerLevel
                    && (opened == null || level.MinEnterLevel > opened.MinEnterLevel))
                {
                    opened = level;
                }
            }

            if (opened != null)
            {
                MessageBoxManager.Show(BaseMessageBox.MessageBoxType.NewLevelOpened, opened);
            }
        }

        #endregion

        #region Balance

        public static bool PlayerHasEnoughCurrencies(int coins, int dollars)
        {
            return DataHolder.Player != null && DataHolder.Player.Currency >= coins && DataHolder.Player.SuperCurrency >= dollars;
        }

        /// <summary>
        /// Changes the player's coins and dollars by the given amounts (negative to spend). The
        /// local balance changes at once; each non-zero amount is sent to the server as an
        /// UpdateBalance request (whose answer sets the server's total) and reported to the game
        /// services. countsForTables tells the server whether the income counts for the tournament
        /// and rating tables. onComplete runs once, after every request sent has been answered
        /// (at once when both amounts are 0).
        /// </summary>
        public static void ChangePlayerBalance(int coins, int dollars, string source, bool countsForTables = false, Action onComplete = null)
        {
            int pending = (coins != 0 ? 1 : 0) + (dollars != 0 ? 1 : 0);
            if (pending == 0)
            {
                if (onComplete != null)
                {
                    onComplete();
                }
                return;
            }

            Action onAnswered = () =>
            {
                pending--;
                if (pending == 0 && onComplete != null)
                {
                    onComplete();
                }
            };

            if (coins != 0)
            {
                SendBalanceChange(CurrencyType.coins, coins, source, countsForTables, onAnswered);
            }
            if (dollars != 0)
            {
                SendBalanceChange(CurrencyType.dollars, dollars, source, countsForTables, onAnswered);
            }
        }

        private static void SendBalanceChange(CurrencyType type, int delta, string source, bool countsForTables, Action onAnswered)
        {
            if (DataHolder.Player != null)
            {
                int current = type == CurrencyType.coins ? DataHolder.Player.Currency : DataHolder.Player.SuperCurrency;
                DataHolder.UpdatePlayerBalance((int)type, current + delta);
            }

            if (GoogleAnalyticsV4.instance != null)
            {
                GoogleAnalyticsV4.instance.LogEvent("balance", (delta > 0 ? "earn_" : "spend_") + type, source, Mathf.Abs(delta));
            }

            if (MobileServicesManager.Instance != null)
            {
                MobileServicesManager.Instance.OnBalanceChanged(type, delta);
            }

            NetworkingObserver.Dispatch(NetworkingEvent.Mock, RequestManager.RequestType.UpdateBalance,
                new object[] { (int)type, delta, true, countsForTables, onAnswered });
        }

        #endregion

        #region Achievements

        private class AchievementEntry
        {
            public MobileServicesManager.Achievement Achievement;
            public string GoogleID;
            public int Steps;
            public int Coins;
            public int Dollars;

            public AchievementEntry(MobileServicesManager.Achievement achievement, string googleID, int steps, int coins, int dollars)
            {
                Achievement = achievement;
                GoogleID = googleID;
                Steps = steps;
                Coins = coins;
                Dollars = dollars;
            }
        }

        /// <summary>
        /// Every achievement, in the order of MobileServicesManager.Achievement (which is also the
        /// order of MobileServicesManager's ids): its Google id, the steps it takes (the count in
        /// its name; 1 for those unlocked by one event) and its reward in coins and dollars.
        /// </summary>
        private static readonly AchievementEntry[] _achievements =
        {
            new AchievementEntry(MobileServicesManager.Achievement.FirstWin,         GPGSIds.achievement_first_win,              1,  100,  0),
            new AchievementEntry(MobileServicesManager.Achievement.Win10,            GPGSIds.achievement_youre_gonna_go_far,    10,  300,  0),
            new AchievementEntry(MobileServicesManager.Achievement.Win50,            GPGSIds.achievement_favorite_of_the_crowd, 50, 1000,  5),
            new AchievementEntry(MobileServicesManager.Achievement.Win100,           GPGSIds.achievement_unstoppable,          100, 2000, 10),
            new AchievementEntry(MobileServicesManager.Achievement.MatchIronSight,   GPGSIds.achievement_try_out_the_iron_sight, 1,   50,  0),
            new AchievementEntry(MobileServicesManager.Achievement.MatchIronSight10, GPGSIds.achievement_iron_fist,             10,  200,  0),
            new AchievementEntry(MobileServicesManager.Achievement.MatchIronSight20, GPGSIds.achievement_iron_man,              20,  400,  0),
            new AchievementEntry(MobileServicesManager.Achievement.MatchIronSight50, GPGSIds.achievement_iron_king,             50, 1000,  5),
            new AchievementEntry(MobileServicesManager.Achievement.MatchMarksman,    GPGSIds.achievement_marksman_rookie,        1,   50,  0),
            new AchievementEntry(MobileServicesManager.Achievement.MatchMarksman10,  GPGSIds.achievement_marksman_sergeant,     10,  200,  0),
            new AchievementEntry(MobileServicesManager.Achievement.MatchMarksman20,  GPGSIds.achievement_marksman_captain,      20,  400,  0),
            new AchievementEntry(MobileServicesManager.Achievement.MatchMarksman50,  GPGSIds.achievement_marksman_general,      50, 1000,  5),
            new AchievementEntry(MobileServicesManager.Achievement.MatchSniper,      GPGSIds.achievement_first_look,             1,   50,  0),
            new AchievementEntry(MobileServicesManager.Achievement.MatchSniper10,    GPGSIds.achievement_snipers_confidence,    10,  200,  0),
            new AchievementEntry(MobileServicesManager.Achievement.MatchSniper20,    GPGSIds.achievement_life_through_sight,    20,  400,  0),
            new AchievementEntry(MobileServicesManager.Achievement.MatchSniper50,    GPGSIds.achievement_snipers_supremacy,     50, 1000,  5),
            new AchievementEntry(MobileServicesManager.Achievement.Earn200,          GPGSIds.achievement_beginner,             200,  100,  0),
            new AchievementEntry(MobileServicesManager.Achievement.Earn500,          GPGSIds.achievement_amateur,              500,  200,  0),
            new AchievementEntry(MobileServicesManager.Achievement.Earn1000,         GPGSIds.achievement_professional,        1000,  500,  0),
            new AchievementEntry(MobileServicesManager.Achievement.Earn5000,         GPGSIds.achievement_veteran,             5000, 1000, 10),
            new AchievementEntry(MobileServicesManager.Achievement.Bullseye20,       GPGSIds.achievement_sharpshooter,          20,  200,  0),
            new AchievementEntry(MobileServicesManager.Achievement.Bullseye30,       GPGSIds.achievement_hawkeye,               30,  300,  0),
            new AchievementEntry(MobileServicesManager.Achievement.Bullseye50,       GPGSIds.achievement_perfectionist,         50,  500,  5),
            new AchievementEntry(MobileServicesManager.Achievement.Bullseye100,      GPGSIds.achievement_master_of_bullseyes,  100, 1000, 10),
            new AchievementEntry(MobileServicesManager.Achievement.CompleteTutorial, GPGSIds.achievement_welcome,                1,  100,  0),
        };

        private static AchievementEntry FindAchievement(string googleID)
        {
            foreach (AchievementEntry info in _achievements)
            {
                if (info.GoogleID == googleID)
                {
                    return info;
                }
            }
            return null;
        }

        /// <summary>
        /// Steps an achievement takes to unlock; an unknown id takes one.
        /// </summary>
        public static int GetAchievementSteps(string googleID)
        {
            AchievementEntry info = FindAchievement(googleID);
            return info != null ? info.Steps : 1;
        }

        /// <summary>
        /// The reward of an achievement in coins and dollars; false (and 0, 0) for an unknown id.
        /// </summary>
        public static bool GetRewardValue(string googleID, out int coins, out int dollars)
        {
            AchievementEntry info = FindAchievement(googleID);
            coins = info != null ? info.Coins : 0;
            dollars = info != null ? info.Dollars : 0;
            return info != null;
        }

        #endregion

        #region Bots

        private static readonly string[] _botNames =
        {
            "Hawk", "Viper", "Ghost", "Falcon", "Shadow", "Raven", "Wolf", "Cobra", "Lynx", "Bullet",
            "Ranger", "Spectre", "Nomad", "Maverick", "Scout", "Tracker", "Deadeye", "Phantom", "Blaze", "Storm"
        };

        /// <summary>
        /// The id of a random game weapon of that aim type; without one, the player's own weapon
        /// of that type, else the default iron sight 101.
        /// </summary>
        public static int GetRandomBotWeaponOfType(AimType type)
        {
            List<int> ids = new List<int>();
            if (DataHolder.GameWeapons != null)
            {
                foreach (Weapon weapon in DataHolder.GameWeapons)
                {
                    if (weapon != null && weapon.AimType == type)
                    {
                        ids.Add(weapon.ID);
                    }
                }
            }

            if (ids.Count > 0)
            {
                return ids[UnityEngine.Random.Range(0, ids.Count)];
            }
            if (DataHolder.Player != null && DataHolder.Player.GetActiveWeaponID(type) != -1)
            {
                return DataHolder.Player.GetActiveWeaponID(type);
            }
            return 101;
        }

        /// <summary>
        /// A nickname, sometimes with a number after it, as players write them.
        /// </summary>
        public static string GetRandomBotName()
        {
            string name = _botNames[UnityEngine.Random.Range(0, _botNames.Length)];
            if (UnityEngine.Random.Range(0, 2) == 0)
            {
                name += UnityEngine.Random.Range(1, 100).ToString(CultureInfo.InvariantCulture);
            }
            return name;
        }

        #endregion

        #region Conversions

        /// <summary>
        /// Seconds since 1970-01-01 UTC as a local time.
        /// </summary>
        public static DateTime UnixTimeStampToLocalDateTime(this long unixTimeStamp)
        {
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(unixTimeStamp).ToLocalTime();
        }

        /// <summary>
        /// "RRGGBB" or "RRGGBBAA", with or without a leading '#' (alpha 255 when absent). Each
        /// channel is byte / 255, as a texture's pixels are.
        /// </summary>
        public static Color HexToColor(string hex)
        {
            hex = hex.Trim().TrimStart('#');
            byte r = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            byte g = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            byte b = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            byte a = hex.Length >= 8 ? byte.Parse(hex.Substring(6, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture) : (byte)255;
            return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
        }

        /// <summary>
        /// Rounds each channel to the nearest byte, so byte / 255 always comes back as that byte.
        /// </summary>
        public static Color32 ConvertColorToColor32(Color color)
        {
            return new Color32(ToByte(color.r), ToByte(color.g), ToByte(color.b), ToByte(color.a));
        }

        private static byte ToByte(float channel)
        {
            return (byte)Mathf.RoundToInt(Mathf.Clamp01(channel) * 255f);
        }

        /// <summary>
        /// Drops the blanks that a format such as "### ### ###" leaves before the digits (and
        /// between a minus sign and them), keeping the spaces between groups: "  5 000" gives
        /// "5 000", "-  5" gives "-5", and 0's blank text gives "".
        /// </summary>
        public static string RemoveEmptySpaces(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }

            string result = text.Trim();
            if (result.StartsWith("-", StringComparison.Ordinal))
            {
                result = "-" + result.Substring(1).TrimStart();
            }
            return result;
        }

        #endregion
    }
}
