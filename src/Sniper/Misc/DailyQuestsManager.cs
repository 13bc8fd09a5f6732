/*
 * Turns match events into progress on a single daily quest goal and keeps that progress in
 * PlayerPrefs so it survives restarts. A Quest is handed to SetQuest, the static constructor hooks
 * match-result and hit events, and each handler accepts only Tutorial and Career matches, builds
 * an aim-type condition table and calls Quest.Submit. Submit forwards events of the goal's kind to
 * QuestGoal.Proceed, which checks the goal's special conditions and adds to the stored value.
 * Progress, the completion flag and the reward flag are single global PlayerPrefs entries, so only
 * one goal's progress exists at a time, and building a goal with a different signature wipes it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Sniper.Entity;
using Sniper.GameModes;
using Sniper.Menu;
using Sniper.Networking;
using Sniper.Utils;
using UnityEngine;

namespace Sniper.Misc
{
    public static class DailyQuestsManager
    {
        private const string valueKey = "questValue";
        private const string questCodeKey = "questCode";

        /// <summary>
        /// As a static constructor this runs on the first use of any DailyQuestsManager member, so
        /// events raised before that, for example before the first SetQuest call, are never seen.
        /// </summary>
        static DailyQuestsManager()
        {
            Observer.Subscribe(GameEvent.MatchResultsReady, OnMatchResults);
            Observer.Subscribe(GameEvent.UpdateScores, OnScoresUpdated);
        }

        public static Quest CurrentQuest { get; private set; }

        public enum QuestEvent
        {
            Hit,
            MatchPlayed,
            Win
        }

        public class Quest
        {
            public Quest(string name, string message, long timeLeft, int rewardType, int reward, QuestGoal goal)
            {
                Name = name;
                Message = message;
                _timeLeft = timeLeft;
                RewardType = rewardType;
                Reward = reward;
                Goal = goal;
            }

            public string Name { get; private set; }
            public string Message { get; private set; }
            private readonly long _timeLeft;
            private readonly float _receivedAt = Time.realtimeSinceStartup;
            // Seconds left now: the server's count at arrival, counting down since (the Modes window's timer follows it).
            public long TimeLeft { get { return _timeLeft - (long)(Time.realtimeSinceStartup - _receivedAt); } }
            public int RewardType { get; private set; }
            public int Reward { get; private set; }
            public QuestGoal Goal { get; private set; }

            /// <summary>
            /// Every event is ignored while the current quest's TimeLeft is zero or less.
            /// IsComplete is read before Proceed, so when a call pushes the value past the goal,
            /// the completion dispatch is only sent on the next read of IsComplete, such as the
            /// next event of the same kind.
            /// </summary>
            public void Submit(QuestEvent questEvent, float value = 1f, Hashtable conditions = null)
            {
                if (CurrentQuest.TimeLeft <= 0)
                {
                    return;
                }

                if (Goal.Event == questEvent && !Goal.IsComplete)
                {
                    // Submit always hands Proceed a non-null table, so an event sent without
                    // conditions fails any goal that has special conditions.
                    if (conditions == null)
                    {
                        conditions = new Hashtable();
                    }

                    Goal.Proceed(value, conditions);
                }
            }

            public DateTime GetTimeLeftDateTime()
            {
                return CommonUtils.UnixTimeStampToLocalDateTime(TimeLeft);
            }

            /// <summary>
            /// Only one set of progress is stored, and it belongs to whichever goal was constructed
            /// last.
            /// </summary>
            public class QuestGoal
            {
                bool _cumulative;
                float _min;

                public QuestGoal(QuestEvent questEvent, float desiredValue, Hashtable specialConditions = null)
                {
                    Event = questEvent;
                    DesiredValue = desiredValue;

                    // The signature starts with the enum's integer and the desired value. A Hit
                    // goal (first member, 0) with desired value 5 and no extras gives "05noextra";
                    // with minValue "3" and an "AimType" condition it gives "053Ai7". Condition
                    // values never enter it, so changing only a required value keeps the old
                    // progress.
                    string key = "" + (int) questEvent + desiredValue;
                    if (specialConditions != null && specialConditions.Count > 0)
                    {
                        // The caller's table is kept by reference and loses its minValue and
                        // cumulative entries here, so the caller sees them disappear.
                        SpecialConditions = specialConditions;
                        if (SpecialConditions.ContainsKey("minValue"))
                        {
                            _min = float.Parse(SpecialConditions["minValue"].ToString());
                            SpecialConditions.Remove("minValue");
                            key += _min;
                        }
                        else
                        {
                            _min = 0f;
                        }

                        if (SpecialConditions.ContainsKey("cumulative"))
                        {
                            _cumulative = int.Parse(SpecialConditions["cumulative"].ToString()) == 1 ? true : false;
                            SpecialConditions.Remove("cumulative");
                            key += _cumulative ? "1" : "0";
                        }
                        else
                        {
                            _cumulative = false;
                        }

                        // Each remaining condition name needs at least two characters, or
                        // Substring throws.
                        foreach (string condition in SpecialConditions.Keys)
                        {
                            key += "" + condition.Substring(0, 2) + condition.Length;
                        }
                    }
                    else
                    {
                        key += "noextra";
                        SpecialConditions = new Hashtable();
                        _min = 0f;
                        _cumulative = false;
                    }

                    // A signature that matches the stored one keeps progress across restarts. Any
                    // difference resets the value and both flags.
                    string hash = PlayerPrefs.GetString(questCodeKey, "-1");
                    if (!hash.Equals(key))
                    {
                        PlayerPrefs.SetString(questCodeKey, key);
                        CurrentValue = 0f;
                        AlreadySetComplete = false;
                        RewardClaimed = false;
                    }
                }

                public QuestEvent Event { get; private set; }
                public float DesiredValue { get; private set; }
                public Hashtable SpecialConditions { get; private set; }

                public float CurrentValue
                {
                    get { return PlayerPrefs.GetFloat(valueKey, 0); }
                    set { PlayerPrefs.SetFloat(valueKey, value); }
                }

                /// <summary>
                /// Reading this has a side effect. While the value is at or above the goal and
                /// AlreadySetComplete is false, every read sends the completion request, because
                /// nothing here sets the flag.
                /// </summary>
                public bool IsComplete
                {
                    get
                    {
                        if (CurrentValue >= DesiredValue && !AlreadySetComplete)
                        {
                            NetworkingObserver.Dispatch(NetworkingEvent.QuestComplete,
                                RequestManager.RequestType.SetQuestComplete, null);
                        }

                        return CurrentValue >= DesiredValue;
                    }
                }

                /// <summary>
                /// This is static and stored in PlayerPrefs, so it is shared by every goal and
                /// survives restarts.
                /// </summary>
                public static bool AlreadySetComplete
                {
                    get { return PlayerPrefs.GetInt("_questSetComplete", 0) == 1; }
                    set { PlayerPrefs.SetInt("_questSetComplete", value ? 1 : 0); }
                }

                public static bool RewardClaimed
                {
                    get { return PlayerPrefs.GetInt("_questRewardClaimed", 0) == 1; }
                    set { PlayerPrefs.SetInt("_questRewardClaimed", value ? 1 : 0); }
                }

                /// <summary>
                /// Every special condition must be present in the event's table, and both values
                /// must be equal when parsed as integers. Values that are not integer text throw
                /// FormatException. Non-cumulative goals count events: with _min 0.8, a value of
                /// 0.9 adds 1 and 0.5 adds nothing. Cumulative goals add the raw value and ignore
                /// _min.
                /// </summary>
                public void Proceed(float value, Hashtable conditions)
                {
                    bool appliesQuest = true;
                    if (conditions != null)
                    {
                        foreach (string key in SpecialConditions.Keys)
                        {
                            if (!conditions.ContainsKey(key))
                            {
                                appliesQuest = false;
                            }
                            else if (int.Parse(conditions[key].ToString()) != int.Parse(SpecialConditions[key].ToString()))
                            {
                                appliesQuest = false;
                            }
                        }
                    }

                    if (appliesQuest)
                    {
                        if (_cumulative)
                        {
                            CurrentValue += value;
                        }
                        else if (value >= _min)
                        {
                            CurrentValue += 1f;
                        }
                    }
                }
            }
        }

        public static void SetQuest(Quest quest)
        {
            CurrentQuest = quest;
        }

        public static void OnMatchResults(object args)
        {
            // The short-circuit leaves MatchInformation untouched when no quest is set.
            if (CurrentQuest == null || (MatchInformation.Instance.GameMode.GetModeType() != ModeType.Tutorial &&
                MatchInformation.Instance.GameMode.GetModeType() != ModeType.Career))
            {
                return;
            }

            // A won match sends an object array with true in its first slot; the tutorial sends its score.
            bool won = args is object[] && (bool)((object[])args)[0];

            var hash = new Hashtable();
            // The "AimType" key meets a goal condition of that name. The value is the aim type's
            // integer as text so Proceed can parse it.
            hash.Add(typeof(AimType).Name, ((int)MatchInformation.Instance.GameMode.GetAimType()).ToString());

            // Both submissions share the same table, so a won match counts toward both a
            // MatchPlayed goal and a Win goal.
            CurrentQuest.Submit(QuestEvent.MatchPlayed, 1f, hash);
            if (won)
            {
                CurrentQuest.Submit(QuestEvent.Win, 1f, hash);
            }
        }

        static void OnScoresUpdated(object args)
        {
            if (CurrentQuest == null || (MatchInformation.Instance.GameMode.GetModeType() != ModeType.Tutorial &&
                MatchInformation.Instance.GameMode.GetModeType() != ModeType.Career))
            {
                return;
            }

            var arguments = (object[])args;

            // Events whose first element is false are dropped before any hit is counted.
            bool playerWon = (bool)arguments[0];
            if (!playerWon)
            {
                return;
            }

            int move = (int)arguments[1];
            // The third element must be a boxed float, because unboxing a boxed double or int to
            // float throws.
            float currenMoveValue = (float)arguments[2];

            var hash = new Hashtable();
            hash.Add(typeof(AimType).Name, ((int)MatchInformation.Instance.GameMode.GetAimType()).ToString());
            if (MatchInformation.Instance.AdditionalRound)
            {
                // This key is present only during an additional round, so a goal requiring
                // additionalMove counts only hits from such rounds. Its value is 1 as text, so
                // Proceed can parse it like the goal's.
                hash.Add("additionalMove", "1");
            }

            CurrentQuest.Submit(QuestEvent.Hit, currenMoveValue, hash);
        }
    }
}
