/*
 * Keeps lifetime player counters in PlayerPrefs and updates them from game events. Every property
 * reads and writes PlayerPrefs directly, so an increment is a read followed by a write, with no
 * cached copy. The static constructor subscribes the three handlers, which happens only once the
 * class is first touched, so events raised before that are not counted. Matches and Wins are
 * counted only in modes where IsSinglePlayer is false, while shots, misses and bullseyes are
 * counted only in Career and Tutorial.
 */
using System;
using Sniper.GameModes;
using Sniper.Misc;
using UnityEngine;

namespace Sniper.Entity
{
	public static class PlayerStats
	{
		public static int Matches
		{
			get
			{
				return PlayerPrefs.GetInt(_matchesKey, 0);
			}
			private set
			{
				PlayerPrefs.SetInt(_matchesKey, value);
			}
		}

		public static int Wins
		{
			get
			{
				return PlayerPrefs.GetInt(_winsKey, 0);
			}
			private set
			{
				PlayerPrefs.SetInt(_winsKey, value);
			}
		}

		public static int BullsEyeHits
		{
			get
			{
				return PlayerPrefs.GetInt(_bullsEyeHitsKey, 0);
			}
			private set
			{
				PlayerPrefs.SetInt(_bullsEyeHitsKey, value);
			}
		}

		public static int Misses
		{
			get
			{
				return PlayerPrefs.GetInt(_missesKey, 0);
			}
			private set
			{
				PlayerPrefs.SetInt(_missesKey, value);
			}
		}

        public static int Shots
        {
            get
            {
                return PlayerPrefs.GetInt(_shotsKey, 0);
            }
            private set
            {
                PlayerPrefs.SetInt(_shotsKey, value);
            }
        }

		/// <summary>
		/// These strings are the PlayerPrefs storage keys; renaming one makes its counter start
		/// again from 0.
		/// </summary>
		private const string _matchesKey = "matches";
		private const string _winsKey = "wins";
		private const string _bullsEyeHitsKey = "bullsEyeHits";
		private const string _missesKey = "misses";
        private const string _shotsKey = "shots";

		static PlayerStats()
		{
			Observer.Subscribe(GameEvent.MatchResultsReady, OnMatchResults);
			Observer.Subscribe(GameEvent.MatchStarted, OnMatchStarted);
			Observer.Subscribe(GameEvent.UpdateScores, OnScoresUpdated);
		}

		private static void OnMatchStarted(object data)
		{
			if (MatchInformation.Instance.GameMode.IsSinglePlayer)
			{
				return;
			}
			Matches++;
		}

		private static void OnMatchResults(object data)
		{
			if (MatchInformation.Instance.GameMode.IsSinglePlayer)
			{
				return;
			}
			// Only modes with IsSinglePlayer false reach this cast; MultiplayerMode's result array
			// puts the local-win flag at index 0.
			if ((bool)((object[])data)[0])
			{
				Wins++;
			}
		}

		private static void OnScoresUpdated(object data)
		{
			ModeType modeType = MatchInformation.Instance.GameMode.GetModeType();
			if (modeType != ModeType.Career && modeType != ModeType.Tutorial)
			{
				return;
			}
			// Index 0 decides whether the shot is counted at all and index 2 carries its score as
			// a float; index 1 is not read.
			object[] shotData = (object[])data;
			if ((bool)shotData[0])
			{
				Shots++;
				float score = (float)shotData[2];
				// A score of 0 or below counts as a miss; otherwise it is a bullseye when it
				// equals Globals.Bullseye outside an additional round, or Globals.SecondBullsEye
				// in any round.
				if (score <= 0f)
				{
					Misses++;
				}
				else if ((!MatchInformation.Instance.AdditionalRound && score == Globals.Bullseye) || score == Globals.SecondBullsEye)
				{
					BullsEyeHits++;
				}
			}
		}
	}
}
