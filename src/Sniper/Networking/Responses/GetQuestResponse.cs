using System;
using System.Collections;
using Newtonsoft.Json.Linq;
using Sniper.Misc;

namespace Sniper.Networking.Responses
{
	/// <summary>
	/// Builds today's quest and its goal and hands it to DailyQuestsManager.SetQuest. The goal's
	/// conditions go over as text, the form QuestGoal parses them in ("minValue", "cumulative",
	/// "AimType", ...). timeLeft is the number of seconds the quest has left.
	/// </summary>
	public class GetQuestResponse : BaseResponse
	{
		public override void HandleData(JObject jObject)
		{
			if(RequestManager.Offline)
			{
				// No server, no quest of the day.
				return;
			}

			string name = (string)jObject["name"];
			string message = (string)jObject["message"];
			long timeLeft = (long)jObject["timeLeft"];
			int rewardType = (int)jObject["rewardType"];
			int reward = (int)jObject["reward"];

			JObject goal = (JObject)jObject["goal"];
			DailyQuestsManager.QuestEvent questEvent = ReadEvent(goal["event"]);
			float desiredValue = (float)goal["value"];

			Hashtable conditions = null;
			JObject conditionsObject = goal["conditions"] as JObject;
			if(conditionsObject != null && conditionsObject.Count > 0)
			{
				conditions = new Hashtable();
				foreach(JProperty condition in conditionsObject.Properties())
				{
					conditions.Add(condition.Name, condition.Value.ToString());
				}
			}

			DailyQuestsManager.Quest.QuestGoal questGoal = new DailyQuestsManager.Quest.QuestGoal(questEvent, desiredValue, conditions);
			DailyQuestsManager.SetQuest(new DailyQuestsManager.Quest(name, message, timeLeft, rewardType, reward, questGoal));
		}

		static DailyQuestsManager.QuestEvent ReadEvent(JToken token)
		{
			if(token.Type == JTokenType.Integer)
			{
				return (DailyQuestsManager.QuestEvent)(int)token;
			}

			return (DailyQuestsManager.QuestEvent)Enum.Parse(typeof(DailyQuestsManager.QuestEvent), (string)token, true);
		}
	}
}
