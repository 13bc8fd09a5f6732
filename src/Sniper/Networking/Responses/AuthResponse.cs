/*
 * Stores the session id, country and user id from a login answer, and the user id reaches
 * PlayerPrefs through RequestManager.UserID. Parsing ToString accepts both numeric and string JSON
 * values.
 */
using Newtonsoft.Json.Linq;
using Sniper.Entity;
using Sniper.Menu;
using Sniper.Misc;
using UnityEngine;

namespace Sniper.Networking.Responses
{
	public class AuthResponse : BaseResponse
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
