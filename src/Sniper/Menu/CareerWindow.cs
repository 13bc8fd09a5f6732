/*
 * Career level screen that shows the player's energy, grants one free energy point every
 * EnergyRegenHours and routes a chosen career task to the right message box. The next free-energy
 * moment is stored as DateTime ticks in PlayerPrefs under "nextEnergyTick". While the object is
 * enabled, Timer counts down from that moment, and IncreaseEnergy restarts the countdown after
 * each change. Show can take a CareerTask, which picks the scroll group that OnShown later selects
 * and opens that task's dialog.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Sniper.Entity.Career;
using Sniper.Misc;
using Sniper.Networking;
using Sniper.Utils;
using Sniper.Menu.CustomUI;

namespace Sniper.Menu {

    public class CareerWindow: BaseWindow {
        public int EnergyRegenHours = 5;
        
        [SerializeField]
        private Text _energy;
        [SerializeField]
        private Text _timer;
        [SerializeField]
        private GameObject _energyButtonAdd;
		[SerializeField]
		private GameObject _eneIcon;
		[SerializeField]
		private SnapScrollRect _scrollRect;
        [SerializeField]
        private int _selectedGroup;
		
		public TimeSpan NextEnergyTickIn { get; private set; }
		/// <summary>
		/// A stored 0 means no free energy was claimed yet, so energy counts as available at once.
		/// Otherwise it becomes available when local time reaches the stored ticks.
		/// </summary>
		private bool _energyAvailable { get { return _nextEnergyTick == 0 ? true : (DateTime.Now.Ticks >= _nextEnergyTick); } }
		private long _nextEnergyTick {
			get {
				var stringTicks = PlayerPrefs.GetString("nextEnergyTick", "0"); //no tick yet: the first free energy is ready
				return Int64.Parse(stringTicks);
			}
			set {
				PlayerPrefs.SetString("nextEnergyTick", value.ToString());
			}
		}
		public TimeSpan GetTimeBeforeNextEnergyTick() {
			// Clamped so that a tick in the past gives zero instead of a negative span.
			TimeSpan remaining = new DateTime(_nextEnergyTick) - DateTime.Now;
			if(remaining.TotalSeconds > 0) return remaining;
			return new TimeSpan(0, 0, 0);
		}
		
		void OnEnable() {
			StartCoroutine(Timer());
		}
		
		void OnDisable() {
			StopAllCoroutines();
		}

        public override void Show(object args = null) {
            _energy.text = DataHolder.Player.Energy.ToString();
            ControlEnergyButton();
			if(args != null) {
                // An args value that is not a CareerTask fails the cast and is dropped by the
                // empty catch, so the window still shows.
                try {
                    var task = (CareerTask)args;
                    int groupID = 0;
                    // Groups are 15 tasks wide. Task ID 20 gives group 2, which
                    // SetViewCenteredAtElement turns into scroll index 1. IDs above 45 all land in
                    // group 4.
                    if ( task.ID <= 15 ) {
                        groupID = 1;
                    }
                    else if ( task.ID <= 30 ) {
                        groupID = 2;
                    }
                    else if ( task.ID <= 45 ) {
                        groupID = 3;
                    }
                    else {
                        groupID = 4;
                    }
                    SetViewCenteredAtElement(groupID);
                    OnCareerTaskChosen(task);
                }
                catch {
                }
			}
            base.Show(args);
        }

        public override void OnShown(object args = null) {
            base.OnShown(args);
            // Uses the index stored by Show. If the scroll rect has not finished its init,
            // SelectItem queues the jump until it has.
            _scrollRect.SelectItem(_selectedGroup);
            CommonUtils.CheckForNewLevels();
        } 

        public void SetViewCenteredAtElement(int groupID) {
            _selectedGroup = groupID - 1;
        }

        public void GetEnergyIfAvailable() {
            if ( _energyAvailable == true ) {
				// The tick is set before energy rises, so the Timer restarted in IncreaseEnergy
				// counts down the new period.
				_nextEnergyTick = DateTime.Now.AddHours(EnergyRegenHours).Ticks;
                IncreaseEnergy();
            }
        }

        public void IncreaseEnergy() {
            DataHolder.Player.Energy++;
            _energy.text = DataHolder.Player.Energy.ToString();
            // The running countdown read the old tick once at its start, so it is replaced by one
            // that reads the new tick.
            StopAllCoroutines();
            StartCoroutine(Timer());
            ControlEnergyButton();
        }

        public void OnCareerTaskChosen(CareerTask careerTask) {
            if ( DataHolder.Player.Energy > 0 ) {
                if ( DataHolder.Player.HasWeaponOfType(careerTask.UsedAimType) ) {
                    MessageBoxManager.Show(BaseMessageBox.MessageBoxType.CareerLevelInfo, careerTask);
                }
                else {
                    MessageBoxManager.Show(BaseMessageBox.MessageBoxType.BuyWeaponRequest, (int)careerTask.UsedAimType);
                }
            }
            else {
                MessageBoxManager.ShowInfoMessage("Not enough energy", "You need energy to play career levels. Get energy?",
                                                   YesNoCancelMessageBox.MessageBoxFormat.YesNo, true, () => {
                                                       MessageBoxManager.Show(BaseMessageBox.MessageBoxType.IncreaseEnergy);
                                                   });
            }
        }

		private IEnumerator Timer() {
			DateTime next = new DateTime(_nextEnergyTick);
			NextEnergyTickIn =  next - DateTime.Now;
			while(true) {
				if(NextEnergyTickIn.TotalSeconds > 0) {
					// Shows hours and zero-padded minutes, for example 4h 07m.
					_timer.text = NextEnergyTickIn.Hours + "h " + NextEnergyTickIn.Minutes.ToString("00") + "m";
				}
				else {
					_timer.text = "ready";
				}
				yield return new WaitForSeconds(1.0f);
				NextEnergyTickIn = NextEnergyTickIn.Subtract(new TimeSpan(0, 0, 1));
				// Pulses the icon while energy is ready and eases it back to normal size
				// otherwise.
				SetTween(_eneIcon, NextEnergyTickIn.TotalSeconds <= 0);
			}
		}
		
		private void SetTween(GameObject target, bool tween) {
			if(tween) {
                // Without this check, a new ping-pong tween would start on the icon every second.
                if ( !LeanTween.isTweening(target) ) {
                    LeanTween.scale(target, Vector3.one * 1.15f, 1.0f).setLoopPingPong().setEaseInOutQuad();
                }
			}
			else {
				LeanTween.cancel(target);
                LeanTween.scale(target, Vector3.one, 1.0f).setEaseInOutQuad(); ;
			}
		}

        private void ControlEnergyButton() {
            // At 3 or more energy, the add button is hidden and its parent's Button, which must
            // exist, is made non-interactive.
            bool isEnergyFull = DataHolder.Player.Energy >= 3;
            _energyButtonAdd.SetActive(isEnergyFull == false);
            _energyButtonAdd.transform.parent.GetComponent<Button>().interactable = isEnergyFull == false;
        }
    }

} // Sniper.Menu
