using Newtonsoft.Json.Linq;
using Sniper.Misc;

namespace Sniper.Networking.Responses
{
	/// <summary>
	/// The server answers the currency type (0 coins, 1 dollars) and its new total, which goes to
	/// DataHolder.UpdatePlayerBalance.
	/// </summary>
	public class UpdateBalanceResponse : BaseResponse
	{
		public override void HandleData(JObject jObject)
		{
			if(RequestManager.Offline)
			{
				// The request carries only the change; offline the caller keeps the local total.
				return;
			}

			int type = (int)jObject["type"];
			int value = (int)jObject["value"];
			DataHolder.UpdatePlayerBalance(type, value);
		}
	}
}
