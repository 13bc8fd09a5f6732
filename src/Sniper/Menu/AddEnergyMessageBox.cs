/*
 * Gives the player energy for career play in two ways: watching a Unity ad, or paying
 * SuperCurrencyPrice from the second balance. Both paths end with the box closed and
 * IncreaseEnergy called on the linked career window.
 */
namespace Sniper.Menu
{
	using Sniper.Misc;
	using Sniper.Utils;
	using UnityEngine;
	using UnityEngine.Advertisements;
	using UnityEngine.UI;

	public class AddEnergyMessageBox : BaseMessageBox
	{
		public int SuperCurrencyPrice;

		[SerializeField] private Text _superCurrencyPriceText = null;
		[SerializeField] private CareerWindow _careerWindow = null;
		
		public override void Show(object data = null)
		{
			// The label is refreshed on every show, before base.Show activates the box, so a
			// changed SuperCurrencyPrice appears at once.
			_superCurrencyPriceText.text = SuperCurrencyPrice.ToString();
			base.Show(data);
		}

		public void ShowAdForEnergy()
		{
			GoogleAnalyticsV4.instance.LogEvent("watchAd", "adRequest_getEnergy", "user_requests_ad_for_energy", 1);
			Advertisement.Show(new ShowOptions
			{
				resultCallback = OnAdShown
			});
		}
		private void OnAdShown(ShowResult result)
		{
			switch(result)
			{
				// Only a finished ad grants energy; skipped or failed results fall through the
				// switch and leave the box open.
				case ShowResult.Finished:
					this.Close();
					_careerWindow.IncreaseEnergy();
					break;
			}
		}
		public void BuyEnergy()
		{
			// The price goes in the second balance argument; with too little balance nothing
			// happens and the box stays open.
			if(CommonUtils.PlayerHasEnoughCurrencies(0, SuperCurrencyPrice))
			{
				CommonUtils.ChangePlayerBalance(0, -SuperCurrencyPrice, "purchase_energy", false, delegate ()
				{
					_careerWindow.IncreaseEnergy();
					Close();
				});
			}
		}
	}
}
