using Newtonsoft.Json.Linq;
using Sniper.Misc;

namespace Sniper.Networking.Responses
{
	/// <summary>
	/// Builds the player's profile from the answer and hands it to DataHolder.UpdatePlayer. The
	/// avatar is not part of the answer, so an avatar already loaded is carried over.
	/// </summary>
	public class GetPlayerInfoResponse : BaseResponse
	{
		public override void HandleData(JObject jObject)
		{
			if(RequestManager.Offline)
			{
				return;
			}

			DataHolder.PlayerData player = new DataHolder.PlayerData();
			player.Name = (string)jObject["name"];
			player.ID = (int)jObject["userId"];
			player.Country = (int)jObject["countryId"];
			player.Currency = (int)jObject["currency"];
			player.SuperCurrency = (int)jObject["superCurrency"];
			player.Experience = (int)jObject["experience"];

			JArray weapons = (JArray)jObject["weapons"];
			player.Weapons = new int[weapons.Count];
			player.WeaponLevels = new int[weapons.Count];
			for(int i = 0; i < weapons.Count; i++)
			{
				player.Weapons[i] = (int)weapons[i]["weaponId"];
				player.WeaponLevels[i] = (int)weapons[i]["level"];
			}

			if(DataHolder.Player != null)
			{
				player.Avatar = DataHolder.Player.Avatar;
			}

			RequestManager.Country = player.Country;
			DataHolder.UpdatePlayer(player);
		}
	}
}
