/*
 * Holds one achievement's type, its Google Play record, two currency rewards, an icon and whether
 * the reward was received.
 */
using Sniper.Misc;
using GooglePlayGames.BasicApi;
using UnityEngine;

namespace Sniper.Entity
{
	public class AchievementInfo
	{
		public MobileServicesManager.Achievement AchievementType;

		public Achievement Achievement;

		public int CurrencyReward;

		public int SuperCurrencyReward;

		public Texture2D Icon;

		public bool RewardRecieved;
	}
}
