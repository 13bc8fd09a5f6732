/*
 * Single-player practice on a MultiplayerLevel, with one turn per level distance, no time limit
 * and no score-based result. The round advances by one after every shot and the match ends after
 * the last distance; the end dispatches MatchResultsReady with no payload.
 */
using System.Collections.Generic;
using Sniper.Controllers;
using Sniper.Entity;
using Sniper.Misc;
using UnityEngine;

namespace Sniper.GameModes
{
    public class PracticeMode : BaseMode
    {
        public PracticeMode()
        {
            IsSinglePlayer = true;
            IsTurnBased = true;
            IsSingleplayerTask = false;
            _mode = ModeType.Practice;
        }

        public override AimType GetAimType()
        {
            // The aim type comes from the multiplayer level, the same source MultiplayerMode uses.
            return MatchInformation.Instance.MultiplayerLevel.UsedAimType;
        }

        public override int GetDistanceForRound(int round)
        {
            // The index comes from MatchController.CurrentRound rather than the round argument, so
            // CurrentRound must be below the distance count.
            return (int)MatchInformation.Instance.MultiplayerLevel.Distances[MatchController.CurrentRound];
        }

        public override int GetRounds()
        {
            return MatchInformation.Instance.MultiplayerLevel.Distances.Length;
        }

        public override float GetRoundTime()
        {
            // Callers must check HasTime, which returns false here, before asking for a round
            // time.
            throw new System.NotSupportedException("Режим тренировки не имеет ограничений по времени!");
        }

        public override bool HasTime()
        {
            return false;
        }

        public override void OnGameFinished(List<ScoreItem>[] scores)
        {
            // The scores are not read; listeners receive null data, which PlayerStats does not
            // inspect because practice is single player.
            Observer.DispatchGameEvent(GameEvent.MatchResultsReady, true, null, ReceiverGroup.All);
        }

        public override bool CheckTaskFinishedOrGoToNextRound()
        {
            // Every shot advances the round, whatever it scored.
            MatchController.CurrentRound++;
            if (MatchController.CurrentRound >= MatchController.Rounds)
            {
                return true;
            }
            return false;
        }

        public override void OnGameFinished(float totalScore)
        {
            throw new System.InvalidOperationException("Practice mode does not implement this method.");
        }

        public override Vector2 GetTargetPositionForRound(int round)
        {
            // Target transforms past the end of their arrays reuse the last entry.
            if (round >= MatchInformation.Instance.MultiplayerLevel.TargetPositions.Length)
            {
                return MatchInformation.Instance.MultiplayerLevel.TargetPositions[MatchInformation.Instance.MultiplayerLevel.TargetPositions.Length - 1];
            }
            return MatchInformation.Instance.MultiplayerLevel.TargetPositions[round];
        }

        public override Vector3 GetTargetRotationEulerForRound(int round)
        {
            if (round >= MatchInformation.Instance.MultiplayerLevel.TargetRotations.Length)
            {
                return MatchInformation.Instance.MultiplayerLevel.TargetRotations[MatchInformation.Instance.MultiplayerLevel.TargetRotations.Length - 1];
            }
            return MatchInformation.Instance.MultiplayerLevel.TargetRotations[round];
        }

        public override Vector3 GetTargetScaleForRound(int round)
        {
            if (round >= MatchInformation.Instance.MultiplayerLevel.TargetScales.Length)
            {
                return MatchInformation.Instance.MultiplayerLevel.TargetScales[MatchInformation.Instance.MultiplayerLevel.TargetScales.Length - 1];
            }
            return MatchInformation.Instance.MultiplayerLevel.TargetScales[round];
        }
    }
}
