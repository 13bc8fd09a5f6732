using Newtonsoft.Json.Linq;
using Sniper.Misc;

namespace Sniper.Networking.Responses
{
	/// <summary>
	/// The rating of the player's country for the current period: the rows, the country and the
	/// local player's own row go to DataHolder.UpdateCountryRating.
	/// </summary>
	public class GetRatingCountryResponse : BaseResponse
	{
		public override void HandleData(JObject jObject)
		{
			if(RequestManager.Offline)
			{
				return;
			}

			int countryId = (int)jObject["countryId"];
			long dateStart = (long)jObject["dateStart"];
			long dateEnd = (long)jObject["dateEnd"];
			TableUnit[] table = RatingTableReader.ReadPlayers((JArray)jObject["players"]);
			TableUnit player = RatingTableReader.ReadLocalPlayer((JObject)jObject["localPlayer"]);

			DataHolder.UpdateCountryRating(table, countryId, dateStart, dateEnd, player);
		}
	}
}
