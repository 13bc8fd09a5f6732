/*
 * Sends a stored integer choice to the weapon list window.
 */
using UnityEngine;

namespace Sniper.Menu
{
	public class BuyWeaponRequestMessageBox : BaseMessageBox
	{

		private int _choice;
		
		public override void Show(object data = null)
		{
			base.Show(data);
			try
			{
				// Null or non-int data makes the unboxing throw; the catch keeps the previous
				// _choice, which starts at 0.
				_choice = (int)data;
			}
			catch{ }
		}

		public void GoToShop()
		{
			MenuManager.ShowWindow(BaseWindow.WindowType.WeaponList, MenuManager.WindowShowMode.HidePrevious, _choice);
		}
		
	}
}
