/*
 * Runs a menu window that, once shown, slides its top and bottom button rows in from off screen
 * and starts a once-per-second loop. The loop refreshes four countdown texts, pulses the matching
 * icons when a timer is ready, and opens the wheel window the first time its timer reads ready.
 * Hide and Close slide the rows back out, and Close also stops the loop. The other public methods
 * are button handlers: some open other windows with an argument, and others dispatch requests
 * through NetworkingObserver or call the Facebook and mobile-services singletons.
 */
using System.Collections;
using Sniper.GameModes;
using Sniper.Menu.CustomUI;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Sniper.Misc;
using Sniper.Entity;
using UnityEngine.UI;
using System;
using Sniper.Networking;
using Sniper.Utils;

namespace Sniper.Menu
{
	public class ModesWindow : BaseWindow
	{
        [SerializeField] Text _questTimeLeftText;
        [SerializeField] Text _freeMoneyTimeLeftText;
        [SerializeField] Text _tournamentTimeLeftText;
        [SerializeField] Text _wheelTimeLeftText;
        [SerializeField] GameObject[] _bottomButtons;
        [SerializeField] GameObject[] _topButtons;
        [SerializeField] GameObject _moneyIcon;
        [SerializeField] GameObject _wheelIcon;
        [SerializeField] GameObject _questIcon;
		[SerializeField] Level[] _allLevels;
		/// <summary>
		/// Set after the timer loop opens the wheel window, so the loop opens it only once while
		/// this flag stays true.
		/// </summary>
		bool _wheelShown;

		private void Awake()
		{

		}

		public override void Show (object args = null)
		{
			base.Show (args);
		}

			public override void OnShown (object args = null)
			{
				base.OnShown(args);
				// The loop runs only while the object is active in the hierarchy, so it also ends
				// by itself once the window is deactivated; Close stops it outright.
				StartCoroutine(UpdateTimers());
                AnimateButtonPositions(true);
				CommonUtils.CheckForNewLevels();
            }

		public override void Hide ()
		{
			base.Hide ();
			AnimateButtonPositions(false);
		}

		public override void Close ()
		{
			base.Close ();
			StopAllCoroutines();
			AnimateButtonPositions(false);
		}

		/// <summary>
		/// Each button's current y is taken as its resting place. Showing jumps it 1000 units away
		/// (down for bottom buttons, up for top ones) and tweens it back. Hiding tweens it 1000
		/// units away and, on completion, puts it back at the resting y so the next show starts
		/// from the right point.
		/// </summary>
		private void AnimateButtonPositions(bool show)
		{
			foreach(GameObject button in _bottomButtons)
			{
				float initButtonY = button.transform.position.y;
				if(show)
				{
					button.transform.position = new Vector3(button.transform.position.x, initButtonY - 1000f);
					LeanTween.moveY(button, initButtonY, GetShowTransitionTime()).setEaseOutCubic();
				}
				else
				{
					// Example: a bottom button resting at y = 120 eases down to -880, then jumps
					// back to 120 while the window is hidden.
					LeanTween.moveY(button, initButtonY - 1000f, GetCloseTransitionTime()).setEaseInCubic().setOnComplete(()=>
					{
						button.transform.position = new Vector3(button.transform.position.x, initButtonY);
					});
				}
			}

			foreach(GameObject button in _topButtons)
			{
				float initButtonY = button.transform.position.y;
				if(show)
				{
					button.transform.position = new Vector3(button.transform.position.x, initButtonY + 1000f);
					LeanTween.moveY(button, initButtonY, GetShowTransitionTime()).setEaseOutCubic();
				}
				else
				{
					LeanTween.moveY(button, initButtonY + 1000f, GetCloseTransitionTime()).setEaseInCubic().setOnComplete(()=>
					{
						button.transform.position = new Vector3(button.transform.position.x, initButtonY);
					});
				}
			}
		}
		
		public void GiveMoney(int amount)
		{
            CommonUtils.ChangePlayerBalance(amount, 0, "test");
		}

		public void GiveExp(int amount)
		{
			NetworkingObserver.Dispatch(NetworkingEvent.Mock, RequestManager.RequestType.AddExp, amount);
		}

		public void GiveSuperMoney(int amount)
		{
            CommonUtils.ChangePlayerBalance(0, amount, "test");
        }

        public void ChangeName()
        {
			
		}

        public void ChangeCountry()
        {
			// UnityEngine.Random.Range with int bounds excludes the upper bound, so the value sent
			// is 23, 24 or 25.
			NetworkingObserver.Dispatch(NetworkingEvent.Mock, RequestManager.RequestType.ChangeCountry, UnityEngine.Random.Range(23, 26));
        }

        public void ResetExp()
        {
            NetworkingObserver.Dispatch(NetworkingEvent.Mock, RequestManager.RequestType.ResetExp, null);
        }

		public void Achieve(int choice)
		{
			MobileServicesManager.Instance.UnlockAchievement((MobileServicesManager.Achievement)choice);
		}

		public void FBLogout()
		{
			FacebookManager.Instance.Logout();
		}

		public void FBShare()
		{
			FacebookManager.Instance.Share();
		}

		public void FBInvite()
		{
			FacebookManager.Instance.InviteFriend();
		}

		public void FBChallenge()
		{
			FacebookManager.Instance.ChallengeFriend();
		}

		/// <summary>
		/// choice is read as an AimType value. Without a weapon of that type, the buy prompt opens
		/// with the same choice. With one but an active weapon ID of -1, nothing happens. Otherwise
		/// the next window gets choice as its argument.
		/// </summary>
		public void OnModePicked(int choice)
		{
			if(!DataHolder.Player.HasWeaponOfType((AimType) choice))
			{
				MessageBoxManager.Show(BaseMessageBox.MessageBoxType.BuyWeaponRequest, choice);
				return;
			}
			
			if(DataHolder.Player.GetActiveWeaponID((AimType) choice) == -1)
			{
				return;
			}
			
			MenuManager.ShowWindow(BaseWindow.WindowType.Levels, MenuManager.WindowShowMode.HidePrevious, choice);
		}

		public void ShowQuestInfo()
		{
			MessageBoxManager.Show(BaseMessageBox.MessageBoxType.QuestInfo);
		}

		public void OnTrainingButton()
		{
			MenuManager.ShowWindow(BaseWindow.WindowType.WeaponList, MenuManager.WindowShowMode.HidePrevious, true);
		}
        
		public void OnCareerButton()
		{
				MenuManager.ShowWindow(BaseWindow.WindowType.Career, MenuManager.WindowShowMode.HidePrevious);
		}

        public void ShowRewardCenter()
        {
            MessageBoxManager.Show(BaseMessageBox.MessageBoxType.RewardCenter);
        }

        public void OnTournamentClick()
        {
            MenuManager.ShowWindow(BaseWindow.WindowType.Rating, MenuManager.WindowShowMode.HidePrevious);
        }

        /// <summary>
        /// Reads all timers once per second. The wheel check comes after the wait, so the wheel
        /// window opens up to about a second after the timer first reads ready.
        /// </summary>
        IEnumerator UpdateTimers()
        {
            while (gameObject.activeInHierarchy)
            {
                _questTimeLeftText.text = TimersManager.GetTimeLeftForQuestString();
                if (DailyQuestsManager.CurrentQuest != null)
                {
                    // The quest icon pulses only while the current quest's goal is complete and
                    // its reward is unclaimed.
                    SetTween(_questIcon, DailyQuestsManager.CurrentQuest.Goal.IsComplete && !DailyQuestsManager.Quest.QuestGoal.RewardClaimed);
                }
                _freeMoneyTimeLeftText.text = TimersManager.GetTimeLeftForFreeMoneyString();
                // The pulse is driven by the displayed text itself: it starts when the free-money
                // string equals "ready".
                SetTween(_moneyIcon, _freeMoneyTimeLeftText.text.Equals("ready"));
                // Any exception from the tournament timer is swallowed, which leaves the previous
                // text and lets the loop continue.
                try
                {
                    _tournamentTimeLeftText.text = TimersManager.GetTimeLeftForTournamentString();
                }
                catch { }

                _wheelTimeLeftText.text = TimersManager.GetTimeLeftForWheelString();
                SetTween(_wheelIcon, _wheelTimeLeftText.text.Equals("ready"));
                
                yield return new WaitForSeconds(1);

                if(TimersManager.GetTimeLeftForWheelString().Equals("ready") && !_wheelShown)
                {
                    MenuManager.ShowWindow(BaseWindow.WindowType.WheelOfLuck, MenuManager.WindowShowMode.OnTopOfPrevious);
                    _wheelShown = true;
                }
            }
        }

        /// <summary>
        /// Called every second for each icon. The isTweening check keeps a running ping-pong loop
        /// from being started again on top of itself. With tween false, every running tween on the
        /// target is cancelled and a one-second ease back to scale 1 starts.
        /// </summary>
        void SetTween(GameObject target, bool tween)
        {
            if (tween)
            {
                if (!LeanTween.isTweening(target))
                {
                    // Scales between the current size and 1.15 times it, one second each way,
                    // repeating until cancelled.
                    LeanTween.scale(target, Vector3.one * 1.15f, 1f).setLoopPingPong().setEaseInOutQuad();
                }
            }
            else
            {
                LeanTween.cancel(target);
                LeanTween.scale(target, Vector3.one, 1f).setEaseInOutQuad();
            }
        }
    }
}
