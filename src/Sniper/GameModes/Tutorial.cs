/*
 * Tutorial mode driven by MatchInformation.Instance.SingleplayerTask, like career mode, but a
 * round only advances after a scoring shot, so a missed target has to be hit again. It needs a
 * ScoreController assigned through SetScoreController before the first turn check. The total score
 * is passed straight through as the MatchResultsReady payload.
 */
using System.Collections.Generic;
using Sniper.Entity;
using Sniper.Controllers;
using Sniper.Entity.Career;
using Sniper.Misc;
using UnityEngine;

namespace Sniper.GameModes
{
    public class Tutorial : BaseMode
    {
        private ScoreController _scoreController;

        public bool StartBotGamesAfterTutorial;

        public Tutorial()
        {
            IsSinglePlayer = true;
            IsTurnBased = true;
            IsSingleplayerTask = true;
            _mode = ModeType.Tutorial;
        }

        /// <summary>
        /// Must run before CheckTaskFinishedOrGoToNextRound, which calls _scoreController without a
        /// null check.
        /// </summary>
        public void SetScoreController(ScoreController scoreController)
        {
            _scoreController = scoreController;
        }

        public override AimType GetAimType()
        {
            return MatchInformation.Instance.SingleplayerTask.UsedAimType;
        }

        public override int GetDistanceForRound(int round)
        {
            // Indexes by MatchController.CurrentRound rather than the round argument, without
            // clamping to the Distances length.
            return MatchInformation.Instance.SingleplayerTask.Distances[MatchController.CurrentRound];
        }

        public override int GetRounds()
        {
            if (MatchInformation.Instance.SingleplayerTask is IShotContaining)
            {
                return ( (IShotContaining) MatchInformation.Instance.SingleplayerTask ).GetShotsCount();
            }
            // Tasks without IShotContaining give one round.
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
            throw new System.InvalidOperationException("Tutorial mode does not have OnGameFinished implementation with List<ScoreItem>[].");
        }

        public override void OnGameFinished(float totalScore)
        {
			// Unlike career mode, no stars or PlayerPrefs are written; the float total itself is
			// the event data.
			Observer.DispatchGameEvent(GameEvent.MatchResultsReady, true, totalScore, ReceiverGroup.All);
        }

        public override bool CheckTaskFinishedOrGoToNextRound()
        {
            // A GetCurrentRoundResult(true) above 0 counts as success; a zero or negative result
            // keeps CurrentRound where it is, so the same round is played again.
            if (_scoreController.GetCurrentRoundResult(true) > 0)
            {
                MatchController.CurrentRound++;
            }

            // With Rounds = 3, the third scoring shot lifts CurrentRound to 3 and ends the match;
            // misses never end it.
            if (MatchController.CurrentRound >= MatchController.Rounds)
            {
                return true;
            }

            return false;
        }

        public override Vector2 GetTargetPositionForRound(int round)
        {
            // Rounds past the end of a target array reuse its last entry.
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
