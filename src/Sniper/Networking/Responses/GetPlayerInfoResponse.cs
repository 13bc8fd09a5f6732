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
		private const int DefaultCountry = 23;
		private const int DefaultWeapon = 101;

		public override void HandleData(JObject jObject)
		{
			if(RequestManager.Offline)
			{
				// Every menu reads DataHolder.Player, so offline there must still be one.
				if(DataHolder.Player != null)
				{
					DataHolder.UpdatePlayer(DataHolder.Player);
					return;
				}

				DataHolder.PlayerData offlinePlayer = new DataHolder.PlayerData();
				offlinePlayer.Name = "Player";
				offlinePlayer.ID = RequestManager.UserID;
				offlinePlayer.Weapons = new int[] { DefaultWeapon };
				offlinePlayer.WeaponLevels = new int[] { 1 };
				offlinePlayer.Country = RequestManager.Country > 0 ? RequestManager.Country : DefaultCountry;
				DataHolder.UpdatePlayer(offlinePlayer);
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
