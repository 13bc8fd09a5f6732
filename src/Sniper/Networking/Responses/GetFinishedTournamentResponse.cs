using Newtonsoft.Json.Linq;
using Sniper.Menu;
using Sniper.Misc;
using UnityEngine;

namespace Sniper.Networking.Responses
{
	/// <summary>
	/// The tournament of the period before: the player's place and reward, shown once per
	/// finished period in the TournamentEnd box, whose OK pays the reward.
	/// </summary>
	public class GetFinishedTournamentResponse : BaseResponse
	{
		protected virtual string Title { get { return "Tournament"; } }

		protected virtual string RewardReceivedKey { get { return Globals.FinishedTournamentRewardReceived; } }

		public override void HandleData(JObject jObject)
		{
			if(RequestManager.Offline)
			{
				return;
			}
			long dateEnd = (long)jObject["dateEnd"];
			int playersCount = (int)jObject["playerCount"];
			int playerPosition = (int)jObject["playerPosition"];
			JArray reward = (JArray)jObject["reward"];
			int money = (int)reward[0]["currency"];

			if(PlayerPrefs.GetInt(RewardReceivedKey, -1) != (int)dateEnd)
			{
				System.Action markRewardReceived = () =>
				{
					PlayerPrefs.SetInt(RewardReceivedKey, (int)dateEnd);
				};

				MessageBoxManager.Show(BaseMessageBox.MessageBoxType.TournamentEnd, new object[]{ Title, playerPosition, playersCount, money, markRewardReceived });
			}
		}
	}
}
