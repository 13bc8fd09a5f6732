/*
 * Career mode reads everything from MatchInformation.Instance.SingleplayerTask: the round count
 * from its shot count, an optional time limit, the aim type and the per-round target layout.
 * Distance and target-transform arrays are clamped, so rounds past their end reuse the last entry.
 * At the end the total score becomes a star rating, the best rating per task ID is kept in
 * PlayerPrefs, and the result is dispatched as MatchResultsReady.
 */
using System.Collections.Generic;
using Sniper.Controllers;
using Sniper.Entity;
using Sniper.Networking;
using UnityEngine;
using Sniper.Misc;
using Sniper.Entity.Career;

namespace Sniper.GameModes
{
    public class CareerMode : BaseMode
    {
        public CareerMode()
        {
            IsSinglePlayer = true;
            // IsTurnBased is false exactly when the task implements ITimeContaining, the same test
            // HasTime uses.
            IsTurnBased = !(MatchInformation.Instance.SingleplayerTask is ITimeContaining);
            IsSingleplayerTask = true;
            _mode = ModeType.Career;
        }

        public override AimType GetAimType()
        {
            return MatchInformation.Instance.SingleplayerTask.UsedAimType;
        }

        public override int GetDistanceForRound(int round)
        {
            // With a Distances array of length 3, round 5 reads index 2; an empty array would
            // throw.
            if(round >= MatchInformation.Instance.SingleplayerTask.Distances.Length)
            {
                return MatchInformation.Instance.SingleplayerTask.Distances[MatchInformation.Instance.SingleplayerTask.Distances.Length - 1];
            }
            return MatchInformation.Instance.SingleplayerTask.Distances[round];
        }

        public override int GetRounds()
        {
            if (MatchInformation.Instance.SingleplayerTask is IShotContaining)
            {
                return ( (IShotContaining) MatchInformation.Instance.SingleplayerTask ).GetShotsCount();
            }
            // Tasks without IShotContaining play a single round.
            return 1;
        }

        public override float GetRoundTime()
        {
            if (HasTime())
            {
                return ((ITimeContaining)MatchInformation.Instance.SingleplayerTask).GetTime();
            }
            return 0;
        }

        public override bool HasTime()
        {
            return MatchInformation.Instance.SingleplayerTask is ITimeContaining;
        }

        public override void OnGameFinished(List<ScoreItem>[] scores)
        {
            throw new System.InvalidOperationException("Career mode does not have OnGameFinished implementation with List<ScoreItem>[].");
        }

        public override void OnGameFinished(float totalScore)
        {
            int stars = MatchInformation.Instance.SingleplayerTask.GetStars(totalScore);
            bool winned = stars > 0;
            object[] data = new object[3] { winned, stars, 0 };
            // deltaStars compares against the best rating stored under "career_lvl_" plus the task
            // ID, which defaults to 0. A first clear with 2 stars gives 2, and a later 1-star run
            // gives -1.
            int deltaStars = stars - PlayerPrefs.GetInt("career_lvl_" + MatchInformation.Instance.SingleplayerTask.ID, 0);
            data[2] = deltaStars;
            if (winned)
            {
                Dictionary<RequestManager.RequestType, object> requests = new Dictionary<RequestManager.RequestType, object>();
                // Any win adds one energy, whether or not the stars improve.
                DataHolder.Player.Energy += 1;
                if (deltaStars > 0)
                {
                    // The stored rating only grows, so a replay below the best leaves it
                    // unchanged.
                    if (stars > PlayerPrefs.GetInt("career_lvl_" + MatchInformation.Instance.SingleplayerTask.ID, 0))
                    {
                        PlayerPrefs.SetInt("career_lvl_" + MatchInformation.Instance.SingleplayerTask.ID, stars);
                    }
                    NetworkingObserver.Dispatch(NetworkingEvent.Mock, requests);
                }
            }
            // The payload is { won, stars, deltaStars } and is dispatched for wins and losses
            // alike.
            Observer.DispatchGameEvent(GameEvent.MatchResultsReady, true, data, ReceiverGroup.All);
        }

        public override bool CheckTaskFinishedOrGoToNextRound()
        {
            // Reaching the task's top goal with player 0's score ends the match at once, without
            // advancing CurrentRound.
            if (MatchInformation.Instance.SingleplayerTask.IsTopGoalReahed(MatchInformation.Instance.Players[0].CurrentScore))
            {
                return true;
            }

            MatchController.CurrentRound++;
            // Otherwise the round advances, and the match ends when the rounds run out or, for
            // timed tasks, when MoveTimer has reached the task time.
            if (MatchController.CurrentRound >= MatchController.Rounds || (HasTime() && MatchController.MoveTimer >= GetRoundTime()))
            {
                return true;
            }

            return false;
        }

        public override Vector2 GetTargetPositionForRound(int round)
        {
            if (round >= MatchInformation.Instance.SingleplayerTask.TargetPositions.Length)
            {
                return MatchInformation.Instance.SingleplayerTask.TargetPositions[MatchInformation.Instance.SingleplayerTask.TargetPositions.Length - 1];
            }
            return MatchInformation.Instance.SingleplayerTask.TargetPositions[round];
        }

        public override Vector3 GetTargetRotationEulerForRound(int round)
        {
            if (round >= MatchInformation.Instance.SingleplayerTask.TargetRotations.Length)
            {
                return MatchInformation.Instance.SingleplayerTask.TargetRotations[MatchInformation.Instance.SingleplayerTask.TargetRotations.Length - 1];
            }
            return MatchInformation.Instance.SingleplayerTask.TargetRotations[round];
        }

        public override Vector3 GetTargetScaleForRound(int round)
        {
            if (round >= MatchInformation.Instance.SingleplayerTask.TargetScales.Length)
            {
                return MatchInformation.Instance.SingleplayerTask.TargetScales[MatchInformation.Instance.SingleplayerTask.TargetScales.Length - 1];
            }
            return MatchInformation.Instance.SingleplayerTask.TargetScales[round];
        }
    }
}
