/*
 * Reads the cross-promotion answer: when isActive is 1 it reads bannerLink and refLink into
 * locals, and offline it returns at once.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Sniper.Networking.Responses
{
	public class GetBannerResponse : BaseResponse
	{
		public override void HandleData(JObject jObject)
		{
		    if (RequestManager.Offline)
		    {
		        return;
		    }
            bool isActive = (int)jObject["isActive"] == 1;
			if(isActive)
			{
				string bannerLink = (string)jObject["bannerLink"];
				string redirectLink = (string)jObject["refLink"];
			}
		}
	}
}
