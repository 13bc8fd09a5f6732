/*
 * Offers Reward coins on a cooldown of Hours, plus a fixed coin payout for a watched ad. The next
 * claim time is kept as DateTime ticks in PlayerPrefs, so the cooldown survives restarts.
 * ControlMoneyButton reads it to enable or dim the claim button; while waiting, it starts Timer,
 * which counts the label down and checks again at zero.
 */
namespace Sniper.Menu
{
	using Sniper.Menu.CustomUI;
	using System;
	using System.Collections;
	using UnityEngine;
	using UnityEngine.Advertisements;
	using UnityEngine.UI;

	public class RewardCenterMessageBox : BaseMessageBox
	{
		public int Reward;
		public int Hours;

		[SerializeField] private Button _getMoneyButton = null;
		[SerializeField] private Text _freeMoneyMessage = null;
		[SerializeField] private Image _freeMoneyCurrencyIcon = null;
		[SerializeField] private Text _freeMoneyValue = null;
		[SerializeField] private Image _freeMoneyBackground = null;
		[SerializeField] private Sprite[] _freeMoneyBackgroundSprites = null;
		[SerializeField] private GameObject[] _animated = null;

		public TimeSpan NextRewardAvailableIn { get; private set; }
		private bool _moneyAvailable
		{
			get
			{
				var ticks = this._nextTimeMoneyAvailableDateTicks;
				// Zero, the stored default, means nothing was claimed yet, so money is available;
				// otherwise money is available once the clock reaches the stored time.
				if (ticks != 0)
				{
					if (DateTime.Now.Ticks < ticks)
					{
						return false;
					}
				}
				return true;
			}
		}
		private long _nextTimeMoneyAvailableDateTicks
		{
			get
			{
				// Ticks are 64-bit and PlayerPrefs has no long type, so they round-trip through a
				// string.
				var ticksStr = PlayerPrefs.GetString("moneyDateTicks", "0");
				
				return long.Parse(ticksStr);
			}
			set
			{
				PlayerPrefs.SetString("moneyDateTicks", value.ToString());
			}
		}
		public override void Show(object data = null)
		{
			base.Show(data);

			// Must follow base.Show, because ControlMoneyButton may start a coroutine, which needs
			// an active object.
			ControlMoneyButton();

			foreach (GameObject animatedObject in _animated)
			{
				animatedObject.transform.localScale = Vector3.zero;
				LeanTween.scale(animatedObject, Vector3.one, 1f).setEaseOutElastic();
			}
		}
		public override void Close()
		{
			base.Close();
		}
		public void GetFreeMoney()
		{
			if(_moneyAvailable)
			{
				MenuManager.ShowWindow(BaseWindow.WindowType.ItemRecieved, MenuManager.WindowShowMode.OnTopOfPrevious, new object[] { CurrencyType.coins, Reward, "reward_center_free_money", true });
				// The next claim is Hours after now, e.g. Hours 4 claimed at 10:00 unlocks at
				// 14:00. The button is refreshed before Close so the countdown starts while the
				// object is still active.
				this._nextTimeMoneyAvailableDateTicks = DateTime.Now.AddHours(this.Hours).Ticks;
				ControlMoneyButton();
				this.Close();
			}
		}

		public void GetMoneyForAd()
		{
			GoogleAnalyticsV4.instance.LogEvent("watchAd", "adRequest_rewardCenter", "user_requests_ad_for_reward", 1);
			Advertisement.Show(new ShowOptions
			{
				resultCallback = OnAdShown
			});
		}
		private void OnAdShown(ShowResult result)
		{
			switch (result)
			{
				case ShowResult.Finished:
					this.Close();
					// The ad reward is always 100 coins, independent of Reward.
					MenuManager.ShowWindow(BaseWindow.WindowType.ItemRecieved, MenuManager.WindowShowMode.OnTopOfPrevious, new object[] { CurrencyType.coins, 100, "reward_center_money_for_ad", true });
					break;
			}
		}

		public TimeSpan GetTimeLeftBeforeNextReward()
		{
			// Clamps to zero once the claim time has passed.
			TimeSpan timeLeft = new DateTime(_nextTimeMoneyAvailableDateTicks) - DateTime.Now;
			if (timeLeft.TotalSeconds > 0)
				return timeLeft;
			else
				return new TimeSpan(0, 0, 0);
		}
		IEnumerator Timer()
		{
			DateTime next = new DateTime(_nextTimeMoneyAvailableDateTicks);
			this.NextRewardAvailableIn = next - DateTime.Now;
			while (this.NextRewardAvailableIn.TotalSeconds > 0)
			{
				// Hours are unpadded and minutes and seconds are two digits, e.g. 1 h 5 min 9 s
				// shows 1:05:09.
				this._freeMoneyMessage.text = (NextRewardAvailableIn.Hours + ":" + NextRewardAvailableIn.Minutes.ToString("00") + ":" + NextRewardAvailableIn.Seconds.ToString("00"));
				yield return new WaitForSeconds(1f);
				// After the first read from the clock, the countdown subtracts one second per
				// wait.
				this.NextRewardAvailableIn = this.NextRewardAvailableIn.Subtract(new TimeSpan(0, 0, 1));
			}

			ControlMoneyButton();
		}
		private void ControlMoneyButton()
		{
			var available = _moneyAvailable;

			this._getMoneyButton.interactable = available;

			if (available)
			{
				this._freeMoneyMessage.text = "get money now";
				this._freeMoneyCurrencyIcon.color = Color.white;
				this._freeMoneyValue.color = Color.white;
				_freeMoneyBackground.sprite = _freeMoneyBackgroundSprites[0];
			}
			else
			{
				var newColor = new Color(1, 1, 1, 0.5f);
				this._freeMoneyCurrencyIcon.color = newColor;
				this._freeMoneyValue.color = newColor;
				_freeMoneyBackground.sprite = _freeMoneyBackgroundSprites[1];
				StartCoroutine(Timer());
			}
		}
	}
}
