/*
 * Confirms buying a weapon or a crate. Show takes an IConfirmableItem and fills the matching
 * section plus the price and currency icon. Buy checks and charges the balance, then unlocks the
 * weapon or opens the received-item window for a crate. Too little money turns into a YesNo prompt
 * that can open the shop's super currency tab. Close hides both sections, so the next Show leaves
 * only the relevant one visible.
 */
using UnityEngine;
using UnityEngine.UI;
using Sniper.Misc;
using Sniper.Entity;
using Sniper.Utils;

namespace Sniper.Menu
{
	public class PurchaseConfirmationMessageBox : BaseMessageBox
	{
		#region Common
		[Header("Common")]
		[SerializeField] private Text _priceValue = null;
		[SerializeField] private Image _currencyIcon = null;
		[SerializeField] private Sprite[] _currencySprites = null;
		#endregion

		#region Weapon
		[Header("Weapon")]
		[SerializeField] private GameObject _weaponConfirmationContainer = null;
		[SerializeField] private Image _aimTypeIcon = null;
		[SerializeField] private Text _aimTypeText = null;
		[SerializeField] private CustomUI.WeaponItem _weaponItem = null;
		[SerializeField] private Text _weaponDistanceValue = null;
		[SerializeField] private Text _weaponTimeValue = null;
		[SerializeField] private Text _weaponZoomValue = null;
		[SerializeField] private Sprite[] _aimTypeSprites = null;
		#endregion

		#region Crate
		[Header("Crate")]
		[SerializeField] private GameObject _crateConfirmationContainer = null;
		[SerializeField] private Text _crateName = null;
		[SerializeField] private Image _crateIcon = null;
		#endregion

		private CustomUI.IConfirmableItem _contextItem;

		public override void Show(object data = null)
		{
			try
			{
				// Data that is not an IConfirmableItem logs a warning and returns before
				// base.Show, so the box never activates.
				this._contextItem = (CustomUI.IConfirmableItem)data;
			}
			catch
			{
				Debug.LogWarning("Could not use this item: " + data.GetType());
				return;
			}
			if(_contextItem is CustomUI.WeaponItem)
			{
				InitWeapon(_contextItem as CustomUI.WeaponItem);
			}
			else
			{
				if(_contextItem is CustomUI.Crate)
				{
					InitCrate(_contextItem as CustomUI.Crate);
				}
			}
			_priceValue.text = _contextItem.GetPrice().ToString();
			
			// Coins and dollars pick sprite 0 or 1 from _currencySprites. Donate hides the icon
			// and appends a dollar sign, e.g. 5 shows as "5 $".
			switch (_contextItem.GetCurrency())
			{
				case CustomUI.CurrencyType.coins:
					_currencyIcon.gameObject.SetActive(true);
					_currencyIcon.sprite = _currencySprites[0];
					break;
				case CustomUI.CurrencyType.dollars:
					_currencyIcon.gameObject.SetActive(true);
					_currencyIcon.sprite = _currencySprites[1];
					break;
				case CustomUI.CurrencyType.Donate:
					_currencyIcon.gameObject.SetActive(false);
					_priceValue.text += " $";
					break;
			}
			base.Show(data);
		}

		public override void Close()
		{
			_weaponConfirmationContainer.SetActive(false);
			_crateConfirmationContainer.SetActive(false);
			base.Close();
		}

		private void InitWeapon(CustomUI.WeaponItem item)
		{
			_weaponConfirmationContainer.SetActive(true);
			_weaponItem.Init(item.Weapon);
			// _aimTypeSprites is indexed by the AimType value, so its order must follow that enum.
			_aimTypeIcon.sprite = _aimTypeSprites[(int)item.Weapon.AimType];
			switch (item.Weapon.AimType)
			{
				case AimType.IronSight:
					_aimTypeText.text = "Iron sight";
					break;
				case AimType.Marksman:
					_aimTypeText.text = "Marksman rifles";
					break;
				case AimType.Sniper:
					_aimTypeText.text = "Sniper rifles";
					break;
			}
			_weaponDistanceValue.text = item.Weapon.SightingRange.ToString();
			_weaponTimeValue.text = item.Weapon.ShotTime.ToString();
			// Zoom is divided by 100 for display, e.g. 250 shows as 2.5x.
			_weaponZoomValue.text = (item.Weapon.Zoom / 100f).ToString() + "x";
		}
		private void InitCrate(CustomUI.Crate item)
		{
			_crateConfirmationContainer.SetActive(true);
			_crateName.text = item.Name;
			_crateIcon.sprite = item.Preview;
		}

		public void Buy()
		{
			// Closing first hides the sections, but _contextItem is kept and still read below and
			// in the balance callback.
			Close();
			// Only the item's own currency gets its price, truncated to int, and the other stays
			// 0; a Donate item leaves both at 0.
			int coins = (int)this._contextItem.GetCurrency() == (int)CustomUI.CurrencyType.coins ? (int)this._contextItem.GetPrice() : 0;
			int dollars = this._contextItem.GetCurrency() == CustomUI.CurrencyType.dollars ? (int)this._contextItem.GetPrice() : 0;

			if(CommonUtils.PlayerHasEnoughCurrencies(coins, dollars))
			{
				// The reason string uses the runtime type name, e.g. purchase_Crate. Unlocking or
				// the crate window happens in the callback after the balance change.
				CommonUtils.ChangePlayerBalance(-coins, -dollars, "purchase_" + this._contextItem.GetType().Name, false, delegate ()
				{
					if (_contextItem is CustomUI.WeaponItem)
					{
						(_contextItem as CustomUI.WeaponItem).UnlockThisWeapon();
					}
					else
					{
						if(_contextItem is CustomUI.Crate)
						{
							MenuManager.ShowWindow(BaseWindow.WindowType.ItemRecieved, MenuManager.WindowShowMode.OnTopOfPrevious, _contextItem as CustomUI.Crate);
						}
					}
				});
			}
			else
			{
				MessageBoxManager.ShowInfoMessage("ERROR", "Not enough money. Go to shop?", YesNoCancelMessageBox.MessageBoxFormat.YesNo, true, delegate ()
				{
					MenuManager.ShowWindow(BaseWindow.WindowType.Shop, MenuManager.WindowShowMode.OnTopOfPrevious, ShopWindow.ShopTab.SuperCurrency);
				});
			}
		}
	}
}
