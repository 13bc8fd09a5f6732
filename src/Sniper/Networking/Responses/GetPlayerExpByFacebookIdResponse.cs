using Newtonsoft.Json.Linq;
using Sniper.Misc;

namespace Sniper.Networking.Responses
{
	/// <summary>
	/// A Facebook friend's experience and country, for the friends rating. A friend who does not
	/// play (error NoUserWithSuchFacebookID) stays out of the table.
	/// </summary>
	public class GetPlayerExpByFacebookIdResponse : BaseResponse
	{
		private string _facebookId;

		public GetPlayerExpByFacebookIdResponse(string facebookId)
		{
			_facebookId = facebookId;
		}

		public override void HandleData(JObject jObject)
		{
			if(RequestManager.Offline)
			{
				return;
			}

			int experience = (int)jObject["value"];
			int countryId = (int)jObject["countryId"];
			DataHolder.OnFriendScoreReceived(_facebookId, experience, countryId);
		}
	}
}
