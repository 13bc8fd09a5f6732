/*
 * Fills DataHolder's current tournament from the server: the long dateStart and dateEnd,
 * playerCount, one TableUnit per entry of players, and a separate row for the local player.
 * Offline it builds dummy rows instead.
 */
using Newtonsoft.Json.Linq;
using Sniper.Misc;

namespace Sniper.Networking.Responses
{
	public class GetCurrentTournamentResponse : BaseResponse
	{
		public override void HandleData(JObject jObject)
		{
			if(RequestManager.Offline)
			{
				// Row i gets position 8 - i, so the eight rows run from position 8 down to 1, each
				// with value 150; the local player sits at position 5 with 125.
				TableUnit[] dummyTable = new TableUnit[8];
				for(int i = 0; i < dummyTable.Length; i++)
				{
					dummyTable[i].Name = "dummy";
					dummyTable[i].UserID = 0;
					dummyTable[i].Position = 8 - i;
					dummyTable[i].Country = 23;
					dummyTable[i].Value = 150;
				}

				TableUnit dummyPlayer = new TableUnit();
				dummyPlayer.Name = DataHolder.Player.Name;
				dummyPlayer.UserID = DataHolder.Player.ID;
				dummyPlayer.Position = 5;
				dummyPlayer.Country = 23;
				dummyPlayer.Value = 125;

				DataHolder.UpdateTournament("Tournament", 1500, System.DateTime.Now.Millisecond,
					System.DateTime.Now.Millisecond, dummyTable, dummyPlayer);
				return;
			}

			string name = "Tournament";
			long dateStart = (long)jObject["dateStart"];
			long dateEnd = (long)jObject["dateEnd"];
			int count = (int)jObject["playerCount"];

			JArray players = (JArray)jObject["players"];
			TableUnit[] table = new TableUnit[players.Count];

			for(int i = 0; i < players.Count; i++)
			{
				table[i] = new TableUnit();
				table[i].Name = (string)players[i]["name"];
				table[i].UserID = (int)players[i]["userId"];
				table[i].Position = (int)players[i]["position"];
				table[i].Country = (int)players[i]["countryId"];
				table[i].Value = (int)players[i]["value"];
			    // facebookId is optional, so rows without it leave FacebookID unset.
			    if (players[i]["facebookId"] != null)
			    {
			        table[i].FacebookID = (string)players[i]["facebookId"];
			    }
			}

			// Only position and value come from the server; name, id, country and Facebook id are
			// the locally known ones.
			JObject localPlayer = (JObject)jObject["localPlayer"];
			TableUnit player = new TableUnit();
			player.Name = DataHolder.Player.Name;
			player.UserID = RequestManager.UserID;
			player.Position = (int)localPlayer["position"];
			player.Country = DataHolder.Player.Country;
			player.Value = (int)localPlayer["value"];
			player.FacebookID = RequestManager.FacebookID;

			DataHolder.UpdateTournament(name, count, dateStart, dateEnd, table, player);
		}
	}
}
