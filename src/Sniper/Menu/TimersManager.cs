/*
 * Builds short countdown strings for the menu timers. It reads the reward center, the wheel
 * window, the current daily quest and the current tournament. The methods are static but use the
 * instance saved in Awake, so the reward and wheel strings need Awake to have run first. Seconds
 * are dropped, so 1 hour 5 minutes 40 seconds shows as "1h 5m" and 40 seconds as "0m".
 */
using Sniper.Misc;
using Sniper.Utils;
using System;
using UnityEngine;

namespace Sniper.Menu
{
    public class TimersManager : MonoBehaviour
    {
        private static TimersManager _instance;

        [SerializeField]
        private RewardCenterMessageBox _rewardCenter = default;
        [SerializeField]
        private WheelWindow _wheelWindow = default;

        private void Awake()
        {
            _instance = this;
        }

        public static string GetTimeLeftForFreeMoneyString()
        {
            string timeLeftStr = "ready";
            TimeSpan timeLeft = _instance._rewardCenter.GetTimeLeftBeforeNextReward();
            // A zero or negative time left keeps "ready". A zero hour count is left out, so 45
            // minutes reads "45m".
            if (timeLeft.TotalSeconds > 0)
            {
                string hourStr = timeLeft.Hours > 0 ? timeLeft.Hours + "h " : string.Empty;
                string minStr = timeLeft.Minutes + "m";

                timeLeftStr = hourStr + minStr;
            }

            return timeLeftStr;
        }

        public static string GetTimeLeftForQuestString()
        {
            string timeLeftStr = "0h 0m";
            if (DailyQuestsManager.CurrentQuest != null)
            {
                // Reads the Hour and Minute fields of the returned DateTime, not a TimeSpan.
                DateTime timeLeft = DailyQuestsManager.CurrentQuest.GetTimeLeftDateTime();
                string hourStr = timeLeft.Hour > 0 ? timeLeft.Hour + "h " : string.Empty;
                string minStr = timeLeft.Minute + "m";

                timeLeftStr = hourStr + minStr;
            }

            return timeLeftStr;
        }

        public static string GetTimeLeftForTournamentString()
        {
            string timeLeftStr = string.Empty;

            // DateEnd is a Unix timestamp, converted to local time to compare with DateTime.Now.
            DateTime finishTime = CommonUtils.UnixTimeStampToLocalDateTime(DataHolder.Tournament.DateEnd);

            TimeSpan timeLeft = finishTime - DateTime.Now;
            if (timeLeft.TotalSeconds > 0)
            {
                // Zero days and zero hours are left out: 1 day 0 hours 30 minutes gives "1d 30m".
                // An ended tournament shows "0d 0h 0m".
                string dayStr = timeLeft.Days > 0 ? timeLeft.Days + "d " : string.Empty;
                string hourStr = timeLeft.Hours > 0 ? timeLeft.Hours + "h " : string.Empty;
                string minStr = timeLeft.Minutes + "m";

                timeLeftStr = dayStr + hourStr + minStr;
            }
            else
            {
                timeLeftStr = "0d 0h 0m";
            }

            return timeLeftStr;
        }

        public static string GetTimeLeftForWheelString()
        {
            string timeLeftStr = "ready";
            // Same format and "ready" rule as the free-money string, using the wheel's spin
            // cooldown.
            TimeSpan timeLeft = _instance._wheelWindow.GetTimeLeftBeforeNextSpin();
            if (timeLeft.TotalSeconds > 0)
            {
                string hourStr = timeLeft.Hours > 0 ? timeLeft.Hours + "h " : string.Empty;
                string minStr = timeLeft.Minutes + "m";

                timeLeftStr = hourStr + minStr;
            }

            return timeLeftStr;
        }
    }
}
