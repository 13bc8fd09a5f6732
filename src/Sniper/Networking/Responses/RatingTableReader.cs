using Newtonsoft.Json.Linq;
using Sniper.Misc;

namespace Sniper.Networking.Responses
{
	/// <summary>
	/// Reads a rating table's rows and the local player's row the way GetCurrentTournamentResponse
	/// does, for the global and country ratings.
	/// </summary>
	internal static class RatingTableReader
	{
		public static TableUnit[] ReadPlayers(JArray players)
		{
			TableUnit[] table = new TableUnit[players.Count];
			for(int i = 0; i < players.Count; i++)
			{
				table[i] = new TableUnit();
				table[i].Name = (string)players[i]["name"];
				table[i].UserID = (int)players[i]["userId"];
				table[i].Position = (int)players[i]["position"];
				table[i].Country = (int)players[i]["countryId"];
				table[i].Value = (int)players[i]["value"];
				if(players[i]["facebookId"] != null)
				{
					table[i].FacebookID = (string)players[i]["facebookId"];
				}
			}

			return table;
		}

		public static TableUnit ReadLocalPlayer(JObject localPlayer)
		{
			TableUnit player = new TableUnit();
			player.Name = DataHolder.Player.Name;
			player.UserID = RequestManager.UserID;
			player.Position = (int)localPlayer["position"];
			player.Country = DataHolder.Player.Country;
			player.Value = (int)localPlayer["value"];
			player.FacebookID = RequestManager.FacebookID;
			return player;
		}
	}
}
