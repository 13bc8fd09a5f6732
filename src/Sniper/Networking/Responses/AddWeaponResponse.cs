/*
 * Records a bought weapon at the level the server returns, and equips it when the player has no
 * active weapon of its aim type. The weapon id comes from the constructor because the answer
 * carries only the level.
 */
using Newtonsoft.Json.Linq;
using Sniper.Misc;

namespace Sniper.Networking.Responses
{
	public class AddWeaponResponse : BaseResponse
	{
		private int _weapon;

		public AddWeaponResponse(int weaponID)
		{
			_weapon = weaponID;
		}

		public override void HandleData(JObject jObject)
		{
		    if (RequestManager.Offline)
		    {
		        return;
		    }
            int level = (int)jObject["level"];
			DataHolder.Player.AddWeapon(_weapon, level);
			Entity.Weapon weapon = DataHolder.GetWeaponByID(_weapon);
			if(!DataHolder.Player.HasWeaponOfType(weapon.AimType) || DataHolder.Player.GetActiveWeaponID(weapon.AimType) == -1)
			{
				DataHolder.Player.SetWeapon(weapon.AimType, weapon.ID);
			}
		}
	}
}
