using Newtonsoft.Json.Linq;

namespace Sniper.Networking.Responses
{
	/// <summary>
	/// A new account: the session, the country and the user id, read as AuthResponse reads them.
	/// The user id is kept in PlayerPrefs, so later runs authenticate instead of registering.
	/// </summary>
	public class RegistrationResponse : BaseResponse
	{
		public override void HandleData(JObject jObject)
		{
			if(RequestManager.Offline)
			{
				return;
			}

			RequestManager.SessionID = (string)jObject["sessionId"];
			RequestManager.Country = int.Parse(jObject["countryId"].ToString());
			RequestManager.UserID = int.Parse(jObject["userId"].ToString());
		}
	}
}
