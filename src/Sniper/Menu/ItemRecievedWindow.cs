/*
 * Shows a reward popup for one of three payloads given to Show: a weapon ID, a crate, or an object
 * array describing a currency amount. Show tells them apart by trying casts in turn.
 * ActivateContainer then reveals the matching panel, runs its entry tween and fades in the OK
 * group. Recieve plays the matching exit: it closes for a weapon, shakes and opens a crate, or
 * flies coins to the balance view and credits them. _choice, _crateToOpen, _reward, _source and
 * _countsForTournament carry state from Show to Recieve.
 */
using System;
using Sniper.GameModes;
using Sniper.Misc;
using Sniper.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Sniper.Menu
{
    public class ItemRecievedWindow : BaseWindow
    {
        #region Inspector Data
        [SerializeField] Menu.CustomUI.WeaponItem _weaponToShow;
        [SerializeField] Image _cratePreview;
        [SerializeField] Text _crateName;
        [SerializeField] Image _currencyPreview;
        [SerializeField] Sprite[] _currencyPreviewSprites;
        [SerializeField] GameObject[] _itemContainers;
        [SerializeField] Entity.Reward _reward;
        [SerializeField] Image _background;
        [SerializeField] Sprite[] _backgroundSprites;
        [SerializeField] CanvasGroup _okCanvasGroup;
        #endregion


        #region Inner
        private CustomUI.Crate _crateToOpen;
        private int _choice;

        private bool _countsForTournament;
        private string _source;
        #endregion

        public override void Show(object args = null)
        {
            // The window can't be closed until Recieve restores Closeable at the end of its exit.
            // The currency buttons come back only for a money reward.
            Closeable = false;
            HasCurrencyButton = false;
            HasSuperCurrencyButton = false;

            // The OK group starts hidden and inert, so it can't be pressed before
            // ActivateContainer's fade-in completes.
            _okCanvasGroup.alpha = 0f;
            _okCanvasGroup.interactable = false;

            // Default background. Only a crate whose name contains "Fortune Crate" switches to the
            // second sprite.
            _background.sprite = _backgroundSprites[0];


            //Weapon case:
            try
            {
                // Unboxing succeeds only for a boxed int. Any other payload, or any exception from
                // the lookup or Init, lands in the crate branch.
                int weaponID = (int)args;
                Entity.Weapon droppedWeapon = DataHolder.GetWeaponByID(weaponID);
                _weaponToShow.Init(droppedWeapon);
                ActivateContainer(0);

            }
            catch
            {
                //Crate case:
                try
                {
                    _crateToOpen = (Menu.CustomUI.Crate)args;
                    if (_crateToOpen.Name.Contains("Fortune Crate"))
                    {
                        _background.sprite = _backgroundSprites[1];
                    }
                    _cratePreview.sprite = _crateToOpen.Preview;
                    _crateName.text = _crateToOpen.Name;
                    ActivateContainer(1);
                }
                catch
                {
                    //Money case:
                    object[] moneyArgs = (object[])args;
                    // Money payload layout: [0] currency type, [1] amount, optional [2] source
                    // string, optional [3] tournament flag. For example, {coins, 50, "shop"} gives
                    // a Currency reward of 50 with source "shop" that doesn't count for the
                    // tournament.
                    Menu.CustomUI.CurrencyType type = (Menu.CustomUI.CurrencyType)moneyArgs[0];
                    int value = (int)moneyArgs[1];

                    // Reset on each money show, so a flag from an earlier reward doesn't carry
                    // over when element 3 is missing or isn't a bool.
                    _countsForTournament = false;
                    if (moneyArgs.Length > 3 && moneyArgs[3] is bool)
                    {
                        _countsForTournament = (bool)moneyArgs[3];
                    }

                    // Any type other than coins becomes SuperCurrency, while the super-currency
                    // button is shown only for dollars.
                    _reward.Init((type == CustomUI.CurrencyType.coins) ? Entity.Reward.RewardType.Currency : Entity.Reward.RewardType.SuperCurrency, value);
                    HasCurrencyButton = (type == CustomUI.CurrencyType.coins);
                    HasSuperCurrencyButton = (type == CustomUI.CurrencyType.dollars);

                    _source = "money_recieved_screen";
                    if (moneyArgs.Length > 2 && moneyArgs[2] is string)
                    {
                        _source = (string)moneyArgs[2];
                    }

                    ActivateContainer(2);
                }
            }
            SoundManager.PlaySound(SoundManager.Sounds.ItemRecieved);

            base.Show(args);
        }
        private void ActivateContainer(int choice)
        {
            // Only the container at index choice stays active: 0 for a weapon, 1 for a crate, 2
            // for money.
            for (int i = 0; i < _itemContainers.Length; i++)
            {
                _itemContainers[i].SetActive(i == choice);
            }
            _choice = choice;

            var sequence = LeanTween.sequence(true);

            switch (_choice)
            {
                case 0:
                    break;
                case 1:
                    break;
                case 2:
                    // The reward starts 1500 units to the right and slides to the centre over 1s.
                    // The OK fade is appended after it, so for money the button is ready after
                    // 1.5s, while for a weapon or crate it fades in at once.
                    _currencyPreview.sprite = (_reward.Type == Entity.Reward.RewardType.Currency) ? _currencyPreviewSprites[0] : _currencyPreviewSprites[1];
                    _reward.gameObject.SetActive(true);
                    _reward.transform.localPosition = new Vector3(1500f, 0f);
                    _reward.transform.localScale = Vector3.one;

                    sequence.append(LeanTween.moveLocalX(_reward.gameObject, 0f, 1f).setEaseOutCubic());
                    break;
            }
            // Interactable is granted only when the fade completes, so a half-visible button can't
            // be pressed.
            sequence.append(LeanTween.alphaCanvas(_okCanvasGroup, 1f, 0.5f).setEaseInOutCubic().setOnComplete(() => { _okCanvasGroup.interactable = true; }));
        }
        public void Recieve()
        {
            // Disabled first, so a second press can't queue another exit sequence.
            _okCanvasGroup.interactable = false;
            var sequence = LeanTween.sequence(true);
            sequence.append(LeanTween.alphaCanvas(_okCanvasGroup, 0f, 0.5f).setEaseInOutCubic());
            switch (_choice)
            {
                case 0:
                    //Close item info:
                    sequence.append(() => { Closeable = true; Close(); });
                    break;
                case 1:

                    // This separate sequence runs alongside the main one: the shaking sound plays
                    // now and the unlock sound 1.25s later.
                    LTSeq animSequence = LeanTween.sequence(true);
                    animSequence.append(() => { SoundManager.PlaySound(SoundManager.Sounds.CrateShaking); });
                    animSequence.append(1.25f);
                    animSequence.append(() => { SoundManager.PlaySound(SoundManager.Sounds.CrateUnlock); });

                    //Show opening animation:
                    sequence.append(LeanTween.rotateZ(_cratePreview.gameObject, 10f, 0.25f).setEaseInOutCubic().setLoopPingPong(4).setOnComplete(() =>
                    {
                        // Runs after the OK fade and four ping-pong rocks of the crate to 10
                        // degrees. The callback shows this window type on top with the dropped
                        // weapon's ID, which Show handles as the weapon case.
                        _crateToOpen.OpenCrate((Entity.Weapon droppedWeapon) =>
                        {
                            MenuManager.ShowWindow(WindowType.ItemRecieved, MenuManager.WindowShowMode.OnTopOfPrevious, droppedWeapon.ID);
                        });
                    }));
                    sequence.append(1.25f);
                    break;
                case 2:
                    sequence.append(() =>
                    {
                        // Coins fly from the reward to the balance view that matches the reward
                        // type, and the reward is marked spent.
                        CustomUI.Animations.EmissionAnimation.Emit(_reward.transform.position, (_reward.Type == Entity.Reward.RewardType.Currency) ? _menuManager.GetCurrencyViewWorldPos() : _menuManager.GetSuperCurrencyViewWorldPos(), _reward.Type);
                        _reward.Spend();
                    });
                    sequence.append(1f);
                    sequence.append(() =>
                    {
                        // Only the amount matching the reward type is non-zero. A SuperCurrency
                        // reward of 5 becomes ChangePlayerBalance(0, 5, _source,
                        // _countsForTournament), 1s after the emission starts.
                        int currencyChange = (_reward.Type == Entity.Reward.RewardType.Currency) ? _reward.Value : 0;
                        int superCurrencyChange = (_reward.Type == Entity.Reward.RewardType.SuperCurrency) ? _reward.Value : 0;
                        CommonUtils.ChangePlayerBalance(currencyChange, superCurrencyChange, _source, _countsForTournament);

                    });
                    sequence.append(1f);
                    // Show cleared Closeable, so it is restored right before Close.
                    sequence.append(() => { Closeable = true; Close(); });
                    break;
            }






        }
    }
}
