/*
 * Runs a prize wheel window with three wheel types indexed by WheelType. The free wheel is limited
 * by a cooldown kept in PlayerPrefs as DateTime ticks, the ad wheel is unlocked for one spin by
 * each fully watched ad, and the premium wheel spins when a purchase is reported. Show picks the
 * starting wheel, hooks the purchase event and updates the countdown, which Timer refreshes once a
 * second. Spin picks a random prize and plays the scale pulse and rotation tweens. When the
 * rotation completes, it records the cooldown or uses up the ad spin and opens the ItemRecieved
 * window with the prize.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Sniper.Misc;
using Sniper.Menu.CustomUI;
using UnityEngine.Advertisements;
using TheNextFlow.UnityPlugins;
using System.Collections.Generic;

namespace Sniper.Menu
{
    public class WheelWindow : BaseWindow
    {
        /// <summary>
        /// The free-spin cooldown in hours, added to the current time after each free spin.
        /// </summary>
        public int Hours;

        public TimeSpan NextSpinAvailableIn { get; private set; }

        [SerializeField]
        private GameObject[] _wheelTypeContainers;
        [SerializeField]
        private Image[] _buttonImages;
        [SerializeField]
        private Text[] _buttonTexts;
        [SerializeField]
        private Image _headerBottomLine;
        [SerializeField]
        private Color[] _textColors, _headerBottomLineColors;
        [SerializeField]
        private Sprite[] _buttonBackgroundSprites;
        [SerializeField]
        private GameObject[] _prizesContainers;
        [SerializeField]
        private Text _nextSpinText;
        [SerializeField]
        private Text _premiumPriceText;
        
        private bool _spinning = false;
        private bool _adSpinAvailable = false;
        /// <summary>
        /// True when no spin time was ever stored (value 0) or when the stored time has passed.
        /// </summary>
        private bool _spinAvailable
        {
            get
            {
                var nextSpinTicks = _nextTimeSpinAvailableDateTicks;
                if (nextSpinTicks != default(long) &&
                    DateTime.Now.Ticks < nextSpinTicks)
                {
                    return false;
                }
                return true;
            }
        }
        public LeanTweenType Ease;

        /// <summary>
        /// Kept as a string because PlayerPrefs has no long type; reads 0 when nothing is stored.
        /// </summary>
        private long _nextTimeSpinAvailableDateTicks
        {
            get
            {
                string ticksStr = PlayerPrefs.GetString("spinDateTicks", "0");
                return long.Parse(ticksStr);
            }
            set
            {
                PlayerPrefs.SetString("spinDateTicks", value.ToString());
            }
        }

        public override void Show(object args = null)
        {
            base.Show(args);
            try
            {
                // A null or non-int argument throws on the cast, and the free wheel is shown
                // instead.
                int startingType = (int)args;
                ShowWheel(startingType);
            }
            catch
            {
                ShowWheel((int)WheelType.Free);
            }

            // Once a purchase is reported, the premium wheel spins through Spin.
            Purchaser.PremiumBought += () => { Spin((int)WheelType.Premium); };
            _premiumPriceText.text = Purchaser.Instance.GetLocalizedPrice("wheel");
            ControlSpinButton();
        }

        public override void OnShown(object args = null)
        {
            base.OnShown(args);
            LeanTween.scale(_prizesContainers[0].transform.parent.gameObject, Vector3.one * 1.1f, 0.25f).setEaseInCubic().setOnComplete(() =>
            {
                LeanTween.scale(_prizesContainers[0].transform.parent.gameObject, Vector3.one, 0.5f).setEaseOutCubic();
            });
        }

        public void ShowWheel(int choice)
        {
            for (int i = 0; i < _wheelTypeContainers.Length; i++)
            {
                _wheelTypeContainers[i].SetActive(i == choice);
                // Null button slots are skipped; the chosen wheel gets sprite and text colour
                // index 0, and the others get index 1.
                if(_buttonImages[i] != null)
                _buttonImages[i].sprite = _buttonBackgroundSprites[i == choice ? 0 : 1];
                if (_buttonTexts[i] != null)
                _buttonTexts[i].color = _textColors[i == choice ? 0 : 1];
            }
            // The header line takes its first colour only for the ad wheel.
            _headerBottomLine.color = _headerBottomLineColors[choice == (int)WheelType.Ads ? 0 : 1];
        }
        public override float GetShowTransitionTime()
        {
            return base.GetShowTransitionTime() * 2f;
        }

        public TimeSpan GetTimeLeftBeforeNextSpin()
        {
            // Results of zero or less are clamped to zero; with nothing stored, tick 0 lies far in
            // the past, so zero is returned.
            TimeSpan time = new DateTime(_nextTimeSpinAvailableDateTicks) - DateTime.Now;
            if(time.TotalSeconds > 0)
            return time;
            return new TimeSpan(0, 0, 0);
        }
        private IEnumerator Timer()
        {
            var next = new DateTime(_nextTimeSpinAvailableDateTicks);
            // The remaining time is read once and then counted down by one second per wait instead
            // of being read again from the clock; 2h 3m 10s shows as "2h 03m".
            NextSpinAvailableIn = next - DateTime.Now;

            while (NextSpinAvailableIn.TotalSeconds > 0)
            {
                _nextSpinText.text = NextSpinAvailableIn.Hours + "h " + NextSpinAvailableIn.Minutes.ToString("00") + "m";
                yield return new WaitForSeconds(1f);
                NextSpinAvailableIn = NextSpinAvailableIn.Subtract(new TimeSpan(0, 0, 1));
            }
            // When the count reaches zero, the spin button state is checked again, which hides the
            // countdown if the stored time has passed.
            ControlSpinButton();
        }

        private void ControlSpinButton()
        {
            // The countdown panel is the text's grandparent and is shown only while the free spin
            // is unavailable.
            _nextSpinText.transform.parent.parent.gameObject.SetActive(!_spinAvailable);
            if (!_spinAvailable)
                StartCoroutine(Timer());
        }

        public void ShowAd()
        {
            if (Advertisement.IsReady())
            {
                Advertisement.Show(new ShowOptions
                {
                    resultCallback = OnAdShown
                });
            }
            else
            {
                AndroidNativePopups.OpenToast("Sorry, ad unavailable. Try again later", TheNextFlow.UnityPlugins.AndroidNativePopups.ToastDuration.Short);
            }
        }

        private void OnAdShown(ShowResult result)
        {
            // Skipped or failed ads grant nothing.
            if(result == ShowResult.Finished)
            {
                _adSpinAvailable = true;
                ShowWheel((int)WheelType.Ads);
            }
        }
        public void PremiumRequest()
        {
            Purchaser.Instance.BuyItem("wheel");
        }

        public void Spin(int wheelType)
        {
            // Premium spins have no gate here; the free wheel needs its cooldown to have passed,
            // and the ad wheel needs an unused ad spin.
            if (_spinning) return;
            if (!_spinAvailable && wheelType == (int)WheelType.Free) return; //If not available free spin and clicked this type
            if (!_adSpinAvailable && wheelType == (int)WheelType.Ads) return; //one ads spin for each ad watched

            SoundManager.PlaySound(SoundManager.Sounds.Wheel);
            // The window cannot be closed until the rotation completes.
            Closeable = false;
            _spinning = true;

            GameObject wheelPrizesContainer = _prizesContainers[wheelType];
            // Only active WheelPrize children are collected, and each has an equal chance.
            WheelPrize[] workingPrizes = wheelPrizesContainer.GetComponentsInChildren<WheelPrize>();

            int chosenItem = UnityEngine.Random.Range(0, workingPrizes.Length);
            // Three full turns plus the prize's z rotation: a prize at 45 degrees gives 1125
            // degrees over three seconds.
            var finalAngle = 1080 + Mathf.Abs(workingPrizes[chosenItem].transform.rotation.eulerAngles.z);

            LTSeq seq = LeanTween.sequence();
            // The scale pulse runs alongside the rotation: one second of squeeze and bounce, a
            // two-second pause, then a half-second squeeze.
            seq.append(LeanTween.scale(wheelPrizesContainer.transform.parent.gameObject, Vector3.one * 0.9f, 0.25f).setEase(Ease))
                .append(LeanTween.scale(wheelPrizesContainer.transform.parent.gameObject, Vector3.one * 1.1f, 0.25f).setEase(Ease))
                .append(LeanTween.scale(wheelPrizesContainer.transform.parent.gameObject, Vector3.one, 0.5f).setEase(Ease))
                .append(2f)
                .append(LeanTween.scale(wheelPrizesContainer.transform.parent.gameObject, Vector3.one * 0.9f, 0.25f).setEase(Ease))
                .append(LeanTween.scale(wheelPrizesContainer.transform.parent.gameObject, Vector3.one, 0.25f).setEase(Ease));
                LeanTween.rotateAround(wheelPrizesContainer, Vector3.back, finalAngle, 3f).setEaseInOutCubic().setOnComplete(() =>
                {
                    
                    // A prize gives either dollars or coins according to its Currency; the other
                    // amount stays 0.
                    int prizeDollars = workingPrizes[chosenItem].Currency == CurrencyType.dollars ? (int)workingPrizes[chosenItem].Value : 0;
                    int prizeGold = workingPrizes[chosenItem].Currency == CurrencyType.coins ? (int)workingPrizes[chosenItem].Value : 0;

                    switch ((WheelType)wheelType)
                    {
                        case WheelType.Premium:
                            break;
                        case WheelType.Free:
                            // The free cooldown starts only when the spin finishes.
                            _nextTimeSpinAvailableDateTicks = DateTime.Now.AddHours(Hours).Ticks;
                            break;
                        case WheelType.Ads:
                            _adSpinAvailable = false;
                            break;
                    }

                    if (!workingPrizes[chosenItem].IsCrate)
                    {
                        var currency = prizeDollars > 0 ? CurrencyType.dollars : CurrencyType.coins;
                        var value = prizeDollars > 0 ? prizeDollars : prizeGold;
                        // The apply button is offered only for coin prizes from the free or ad
                        // wheel; the last argument is a tag such as "wheel_Ads".
                        var showApplyButton = wheelType != (int)WheelType.Premium && prizeGold > 0 ? true : false;
                        MenuManager.ShowWindow(BaseWindow.WindowType.ItemRecieved, MenuManager.WindowShowMode.OnTopOfPrevious, new object[] { currency, value, showApplyButton, ("wheel_"+(WheelType)wheelType) });
                    }
                    else
                    {
                        // Crate prizes pass the crate itself instead of an amount.
                        MenuManager.ShowWindow(BaseWindow.WindowType.ItemRecieved, MenuManager.WindowShowMode.OnTopOfPrevious, workingPrizes[chosenItem].Crate);
                    }
                    
                    _spinning = false;
                    Closeable = true;
                });
        }

        /// <summary>
        /// The numeric values index the wheel containers, the buttons and the prize containers.
        /// </summary>
        public enum WheelType { Free = 0, Ads = 1, Premium = 2 }
    }
}
