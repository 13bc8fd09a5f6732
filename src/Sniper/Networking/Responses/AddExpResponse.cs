/*
 * Stores the experience total the server returns for AddExp, replacing the value set locally when
 * the call was sent; offline the local value stays.
 */
using Newtonsoft.Json.Linq;
using Sniper.Misc;

namespace Sniper.Networking.Responses
{
	public class AddExpResponse : BaseResponse
	{
		public override void HandleData(JObject jObject)
		{
		    if (RequestManager.Offline)
		    {
		        return;
		    }
            int expCount = (int)jObject["value"];
			DataHolder.UpdatePlayerExp(expCount);
		}
	}
}
