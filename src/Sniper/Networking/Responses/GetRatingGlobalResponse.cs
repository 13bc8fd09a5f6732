using Newtonsoft.Json.Linq;
using Sniper.Misc;

namespace Sniper.Networking.Responses
{
	/// <summary>
	/// The global rating of the current period: every row and the local player's own row go to
	/// DataHolder.UpdateGlobalRating.
	/// </summary>
	public class GetRatingGlobalResponse : BaseResponse
	{
		public override void HandleData(JObject jObject)
		{
			if(RequestManager.Offline)
			{
				return;
			}

			long dateStart = (long)jObject["dateStart"];
			long dateEnd = (long)jObject["dateEnd"];
			TableUnit[] table = RatingTableReader.ReadPlayers((JArray)jObject["players"]);
			TableUnit player = RatingTableReader.ReadLocalPlayer((JObject)jObject["localPlayer"]);

			DataHolder.UpdateGlobalRating(table, dateStart, dateEnd, player);
		}
	}
}
