/*
 * Shows the end-of-period box for the country rating with the player's position, the player count
 * and the first reward entry's currency amounts. The box keeps appearing until its action stores
 * (int)dateEnd under FinishedCountryRatingRewardReceived, where -1 means nothing is stored yet.
 */
using Newtonsoft.Json.Linq;
using Sniper.Menu;
using UnityEngine;

namespace Sniper.Networking.Responses
{
	public class GetFinishedCountryRatingResponse : BaseResponse
	{
		public override void HandleData(JObject jObject)
		{
		    if (RequestManager.Offline)
		    {
		        return;
		    }
		    int countryId = (int)jObject["countryId"];
            long dateStart = (long)jObject["dateStart"];
		    long dateEnd = (long)jObject["dateEnd"];
		    int playersCount = (int)jObject["playerCount"];
		    int playerPosition = (int)jObject["playerPosition"];
            JArray reward = (JArray)jObject["reward"];
			int money = (int)reward[0]["currency"];
		    int bucks = (int) reward[0]["superCurrency"];

			// For example, a stored 5000 and a dateEnd of 5000 skip the box, while a period with
			// another dateEnd shows it again.
			if(PlayerPrefs.GetInt("FinishedCountryRatingRewardReceived", -1) != (int)dateEnd)
            {
				System.Action markRewardReceived = () =>
				{
					PlayerPrefs.SetInt("FinishedCountryRatingRewardReceived", (int)dateEnd);
				};

				MessageBoxManager.Show(BaseMessageBox.MessageBoxType.TournamentEnd, new object[]{ "Country rating", playerPosition, playersCount, money, markRewardReceived });
			}
		}
	}
}
