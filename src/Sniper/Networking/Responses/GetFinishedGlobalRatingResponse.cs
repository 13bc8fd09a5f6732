using Newtonsoft.Json.Linq;
using Sniper.Menu;
using Sniper.Misc;
using UnityEngine;

namespace Sniper.Networking.Responses
{
	/// <summary>
	/// The global rating of the period before: the player's place and reward, shown once per
	/// finished period in the TournamentEnd box, whose OK pays the reward.
	/// </summary>
	public class GetFinishedGlobalRatingResponse : BaseResponse
	{
		public override void HandleData(JObject jObject)
		{
			if(RequestManager.Offline)
			{
				return;
			}
			long dateStart = (long)jObject["dateStart"];
			long dateEnd = (long)jObject["dateEnd"];
			int playersCount = (int)jObject["playerCount"];
			int playerPosition = (int)jObject["playerPosition"];
			JArray reward = (JArray)jObject["reward"];
			int money = (int)reward[0]["currency"];

			if(PlayerPrefs.GetInt(Globals.FinishedGlobalRatingRewardReceived, -1) != (int)dateEnd)
			{
				System.Action forseDispatch = () =>
				{
					PlayerPrefs.SetInt(Globals.FinishedGlobalRatingRewardReceived, (int)dateEnd);
				};

				MessageBoxManager.Show(BaseMessageBox.MessageBoxType.TournamentEnd, new object[]{ "Global rating", playerPosition, playersCount, money, forseDispatch });
			}
		}
	}
}
