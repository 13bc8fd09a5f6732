/*
 * Singleton that survives scene loads and carries the match setup: the task or level, the game
 * mode, the players and the replay flags. Its player lookups switch between offline array indexing
 * and online Photon IDs.
 */
using Sniper.Entity.Career;
using Sniper.GameModes;
using UnityEngine;

namespace Sniper.Entity
{
	public class MatchInformation : MonoBehaviour
	{
		public CareerTask SingleplayerTask;
		public BaseMode GameMode;
		public Level MultiplayerLevel;
		public PlayerInfo[] Players;
		public bool AdditionalRound; // дополнительный раунд(его можно выиграть, если ничья)
		public bool ReplaySameMatch; // повторить матч
		public bool NextCareerTask; // следующая миссия для CareerMode

		public static MatchInformation Instance { get; private set; }


		/// <summary>
		/// Instance is assigned in Start, so it is null until this object's Start runs.
		/// </summary>
		private void Start()
		{
			Instance = this;
			DontDestroyOnLoad(gameObject);
		}

		/// <summary>
		/// Offline, ID is used as an array index. Online, it is compared with each Photon player's
		/// ID, and null is returned if none matches.
		/// </summary>
		public PlayerInfo GetPlayer(int ID)
		{
			if (!MainSceneManager.Online)
			{
				return Players[ID];
			}

			for (int i = 0; i < Players.Length; i++)
			{
				if (Players[i].AssosiatedPhotonPlayer.ID == ID)
				{
					return Players[i];
				}
			}
			return null;
		}

		public PlayerInfo GetLocalPlayer()
		{
			if (!MainSceneManager.Online)
			{
				return Players[0];
			}

			for (int i = 0; i < Players.Length; i++)
			{
				if (Players[i].AssosiatedPhotonPlayer.IsLocal)
				{
					return Players[i];
				}
			}

			throw new System.NullReferenceException("Local player not found.");
		}

		public static void Dispose()
		{
			if (Instance == null)
			{
				return;
			}

			Destroy(Instance.gameObject);
			Instance = null;
		}
	}
}
