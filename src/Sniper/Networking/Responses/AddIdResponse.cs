/*
 * Handles the answer to linking an id. When "reward" is true it pays a one-time bonus of 10
 * through a message box, and the PlayerPrefs key FbRewardPayed makes later rewards show only a
 * notice. The key is set in the box's callback after the balance change, so both happen only when
 * that callback runs.
 */
using Newtonsoft.Json.Linq;
using Sniper.Menu;
using Sniper.Utils;
using UnityEngine;

namespace Sniper.Networking.Responses
{
	public class AddIdResponse : BaseResponse
	{
		public override void HandleData(JObject jObject)
		{
			bool reward = (bool)jObject["reward"];
			if(reward)
			{
				if(PlayerPrefs.GetInt("FbRewardPayed", 0) == 1)
				{
					MessageBoxManager.ShowInfoMessage("Reward", "You have already collected your reward.", YesNoCancelMessageBox.MessageBoxFormat.Ok);
				}
				else
				{
					MessageBoxManager.ShowInfoMessage("Reward", "You are rewarded 10 dollars for FB login!", YesNoCancelMessageBox.MessageBoxFormat.Ok, false, () =>
					{
						CommonUtils.ChangePlayerBalance(0, 10, "facebook_login");
						PlayerPrefs.SetInt("FbRewardPayed", 1);
					});
				}
			}
		}
	}
}
