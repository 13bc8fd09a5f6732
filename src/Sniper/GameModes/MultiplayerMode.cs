/*
 * Two-player turn-based mode that reads from MatchInformation.Instance.MultiplayerLevel, with one
 * round per distance and a per-shot time limit taken from the current weapon.
 * CheckTaskFinishedOrGoToNextRound hands the turn between MatchController.PlayerIds[0] and [1] and
 * advances the round after the second player's shot. After the last round, a tie on both score and
 * decisive shot sets AdditionalRound, which repeats turns without advancing the round until the
 * tie breaks. OnGameFinished then decides the winner from the score lists and dispatches
 * MatchResultsReady.
 */
using System.Collections.Generic;
using Sniper.Controllers;
using Sniper.Entity;
using Sniper.Misc;
using UnityEngine;

namespace Sniper.GameModes
{
    public class MultiplayerMode : BaseMode
    {
        public MultiplayerMode()
        {
            IsSinglePlayer = false;
            IsTurnBased = true;
            IsSingleplayerTask = false;
            _mode = ModeType.Multiplayer;
        }

        public override AimType GetAimType()
        {
            return MatchInformation.Instance.MultiplayerLevel.UsedAimType;
        }

        public override int GetDistanceForRound(int round)
        {
            // Rounds past the last distance reuse it: with 5 distances, round 7 reads index 4.
            return (int)MatchInformation.Instance.MultiplayerLevel.Distances[Mathf.Min(round, MatchInformation.Instance.MultiplayerLevel.Distances.Length - 1)];
        }

        public override int GetRounds()
        {
            return MatchInformation.Instance.MultiplayerLevel.Distances.Length;
        }

        public override float GetRoundTime()
        {
            return WeaponController.CurrentWeapon.ShotTime;
        }

        public override bool HasTime()
        {
            return true;
        }

        public override void OnGameFinished(List<ScoreItem>[] scores)
        {
            object[] data = new object[3];
            // A match ending before CurrentRound reaches Rounds counts as a local win; otherwise
            // the score lists decide.
            data[0] = MatchController.CurrentRound < MatchController.Rounds || CheckLocalPlayerWon(scores[0], scores[1]);
            // The payload is { localWon, local ScoreItems, enemy ScoreItems }, and PlayerStats
            // reads index 0 to count wins.
            data[1] = scores[0].ToArray();
            data[2] = scores[1].ToArray();
            Observer.DispatchGameEvent(GameEvent.MatchResultsReady, true, data, ReceiverGroup.All);
        }

        private bool CheckLocalPlayerWon(List<ScoreItem> localScores, List<ScoreItem> enemyScores)
        {
            if (MatchController.CurrentRound < MatchController.Rounds) return true;

            // Entries 0 to 4 are summed as regular shots and entry 5 is the tie-break shot. Later
            // entries are ignored, and enemyScores must be at least as long as localScores up to
            // index 5.
            float localDirectMoves = 0;
            float enemyDirectMoves = 0;
            float localAdditionalMove = 0;
            float enemyAdditionalMove = 0;

            for (int i = 0; i < localScores.Count; i++)
            {
                if (i < 5)
                {
                    localDirectMoves += localScores[i].GetScore();
                    enemyDirectMoves += enemyScores[i].GetScore();
                }
                else if (i == 5)
                {
                    localAdditionalMove = localScores[i].GetScore();
                    enemyAdditionalMove = enemyScores[i].GetScore();
                }
            }

            // Totals of 40 against 40 fall through to the tie-break, where 9.5 against 8 gives the
            // local player the win; an equal tie-break counts as a loss.
            if (localDirectMoves != enemyDirectMoves)
            {
                return localDirectMoves > enemyDirectMoves;
            }
            return localAdditionalMove > enemyAdditionalMove;
        }

        public override bool CheckTaskFinishedOrGoToNextRound()
        {
            // Rounds advance only after PlayerIds[1] shoots. With Rounds = 5, CurrentRound becomes
            // 5 right after that player's fifth shot, with the turn back on PlayerIds[0].
            if (MatchController.ActivePlayerID == MatchController.PlayerIds[1])
            {
                if (!MatchInformation.Instance.AdditionalRound)
                {
                    MatchController.CurrentRound++;
                }
                MatchController.ActivePlayerID = MatchController.PlayerIds[0];
            }
            else
            {
                MatchController.ActivePlayerID = MatchController.PlayerIds[1];
            }

            if (MatchController.CurrentRound >= MatchController.Rounds)
            {
                // The tie test runs only when the turn has returned to PlayerIds[0], after both
                // players have shot. Between the two decisive shots AdditionalRound stays true, so
                // the match continues.
                if (MatchController.ActivePlayerID == MatchController.PlayerIds[0])
                {
                    bool equal = MatchInformation.Instance.Players[0].CurrentScore == MatchInformation.Instance.Players[1].CurrentScore;
                    if (equal)
                    {
                        equal = MatchInformation.Instance.Players[0].DecisiveShot == MatchInformation.Instance.Players[1].DecisiveShot;
                    }
                    MatchInformation.Instance.AdditionalRound = equal;
                }
                if (!MatchInformation.Instance.AdditionalRound)
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        public override void OnGameFinished(float totalScore)
        {
            throw new System.InvalidOperationException("Multiplayer mode does not implement this method.");
        }

        public override Vector2 GetTargetPositionForRound(int round)
        {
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
