/*
 * Base type for game modes. Each subclass supplies the round count, timing, per-round target
 * placement and distance, aim type, and the end-of-match and turn-advance logic. Its properties
 * report whether the mode is single player, turn based or a single-player task.
 */
using System.Collections.Generic;
using Sniper.Entity;
using UnityEngine;

namespace Sniper.GameModes
{
    public abstract class BaseMode
    {
        protected ModeType _mode;

        public bool IsSinglePlayer { get; protected set; }

        public bool IsTurnBased { get; protected set; }

        public bool IsSingleplayerTask { get; protected set; }

        public ModeType GetModeType()
        {
            return _mode;
        }

        public abstract int GetRounds();
        public abstract bool HasTime();
        public abstract float GetRoundTime();
        /// <summary>
        /// Each shown implementation updates MatchController's round state and returns true when
        /// the match should end.
        /// </summary>
        public abstract bool CheckTaskFinishedOrGoToNextRound();
        public abstract Vector2 GetTargetPositionForRound(int round);
        public abstract Vector3 GetTargetRotationEulerForRound(int round);
        public abstract Vector3 GetTargetScaleForRound(int round);
        public abstract int GetDistanceForRound(int round);
        public abstract AimType GetAimType();
        /// <summary>
        /// Each shown mode supports one overload and throws from the other.
        /// </summary>
        public abstract void OnGameFinished(List<ScoreItem>[] scores);
        public abstract void OnGameFinished(float totalScore);
    }
}
