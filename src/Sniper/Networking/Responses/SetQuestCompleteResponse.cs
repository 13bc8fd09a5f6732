using Newtonsoft.Json.Linq;
using Sniper.Misc;

namespace Sniper.Networking.Responses
{
	/// <summary>
	/// Records that the quest's completion was sent, so QuestGoal.IsComplete stops sending it. A
	/// server that already has it complete (error QuestAlreadyComplete) is recorded the same way.
	/// </summary>
	public class SetQuestCompleteResponse : BaseResponse
	{
		public SetQuestCompleteResponse()
		{
			OnCompleteWithError = error =>
			{
				if(error.Error == ResponseException.ErrorCode.QuestAlreadyComplete)
				{
					DailyQuestsManager.Quest.QuestGoal.AlreadySetComplete = true;
				}
			};
		}

		public override void HandleData(JObject jObject)
		{
			// Offline nothing is sent, and the flag goes up all the same: without it every read of
			// IsComplete would try again.
			DailyQuestsManager.Quest.QuestGoal.AlreadySetComplete = true;
		}
	}
}
