/*
 * Shows a received weapon. Data must be a boxed int weapon ID, which is looked up in DataHolder
 * and rendered by the weapon item widget.
 */
namespace Sniper.Menu
{
	using UnityEngine;
	using UnityEngine.UI;

	public class ItemRecievedMessageBox : BaseMessageBox
	{
		[SerializeField]
		private CustomUI.WeaponItem _weaponToShow = null;
		[SerializeField]
		private Text _message = null;

		public override void Show(object data = null)
		{
			int weaponID = (int)data;
			Entity.Weapon newWeapon = Misc.DataHolder.GetWeaponByID(weaponID);

			_weaponToShow.Init(newWeapon);
			base.Show(data);
		}
	}
}
