/*
 * Lets the player browse weapons grouped by aim type, one container per type, inside a snapping
 * scroll list, with an info panel for the selected weapon. OnShown creates the weapon items once
 * from DataHolder.GameWeapons, reads its argument to choose training mode, an arsenal or a
 * specific weapon, and hooks the scroll events. AimButtonOnclick switches the visible container
 * and the scroll content and records which item is equipped in that arsenal. UpdateInfoPanel then
 * fills in stats, action buttons and price, and compares the selected weapon with the equipped one
 * through ConfigurateField. The buy, use and practice buttons call into the selected WeaponItem.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Sniper.Menu.CustomUI;
using Sniper.Misc;
using Sniper.Entity;

namespace Sniper.Menu
{
    public class WeaponListWindow : BaseWindow
    {
        [SerializeField]
        private Color _activeButtonColor;
        [SerializeField]
        private Color _disabledButtonColor;

        [SerializeField]
        private Button[] _aimTypeButtons;
        [SerializeField]
        private Texture2D[] _aimTypeBackgrounds;

        [SerializeField]
        private GameObject[] _weaponListContainers;
        [SerializeField]
        private GameObject _itemPrefab;

        [SerializeField]
        private SnapScrollRect _scrollList;

        [SerializeField]
        private CanvasGroup _infoPanel;
        [SerializeField]
        private Color[] _deltaColors;
        [SerializeField]
        private Text _weaponDistance;
        [SerializeField]
        private Image _weaponDistanceArrow;
        [SerializeField]
        private Text _weaponDistanceDelta;
        [SerializeField]
        private Text _weaponTime;
        [SerializeField]
        private Image _weaponTimeArrow;
        [SerializeField]
        private Text _weaponTimeDelta;
        [SerializeField]
        private Text _weaponZoom;
        [SerializeField]
        private Image _weaponZoomArrow;
        [SerializeField]
        private Text _weaponZoomDelta;
        [SerializeField]
        private Button _practiceButton;
        [SerializeField]
        private Text _practiceText;

        [SerializeField]
        private GameObject[] _actionButtons;
        [SerializeField]
        private Text _priceText;
        [SerializeField]
        private Image _currencyIcon;
        [SerializeField]
        private Texture2D[] _currencyTextures;

        /// <summary>
        /// Built once and kept across openings; holds every weapon from every arsenal, in the order
        /// of the weapons array.
        /// </summary>
        private System.Collections.Generic.List<WeaponItem> _weaponItems;
        /// <summary>
        /// The equipped item of the opened arsenal, or null; the selected item is whatever the
        /// scroll list last reported as selected.
        /// </summary>
        private WeaponItem _currentlyEquippedItem, _selectedItem;
        private AimType _openedArsenal;

        private bool _trainingMode = false;

        private void InitWeaponItemList(Weapon[] weapons)
        {
            _weaponItems = new System.Collections.Generic.List<WeaponItem>();
            foreach (var itemWeapon in weapons)
            {
                // Each item is parented to the container indexed by its AimType value, so the
                // containers array needs an entry for every AimType.
                WeaponItem item = Instantiate(_itemPrefab, _weaponListContainers[(int)itemWeapon.AimType].transform).GetComponent<WeaponItem>();
                item.WeaponListWindow = this;
                item.Init(itemWeapon);
                _weaponItems.Add(item);
            }
        }

        public override void OnShown(object args = null)
        {
            base.OnShown(args);

            AimType aimType = AimType.IronSight;

            // Items are created only on the first opening; later openings reuse them.
            if (_weaponItems == null)
            {
                InitWeaponItemList(DataHolder.GameWeapons);
            }

            // Reset on every opening, so training mode lasts only while the window is shown with a
            // true argument.
            _trainingMode = false;

            // Any exception while handling the argument, such as an out-of-range arsenal index,
            // falls back to the Iron Sight arsenal.
            try
            {
                if (args is bool)
                {
                    _trainingMode = (bool)args;
                    AimButtonOnclick((int)AimType.IronSight); //Showing Iron Sight arsenal
                }
                else
                
                if (args is int) //Showing specific arsenal
                {
                    AimButtonOnclick((int)args);
                    aimType = (AimType)(int)args;
                }
                else
                if (args is Weapon) //Selecting item in arsenal screen
                {
                    Weapon weapon = (Weapon)args;
                    // SelectItem opens the weapon's own arsenal before scrolling to it, so no
                    // separate arsenal switch is needed here.
                    SelectItem(weapon.ID);
                }
                else //No arguments, Iron Sight by default
                {
                    AimButtonOnclick((int)AimType.IronSight);
                }
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
                AimButtonOnclick((int)AimType.IronSight);
            }

            _scrollList.Init();
            _scrollList.OnScrollBeganEvent -= DisableInfoPanel; //once, however often the window opens
            _scrollList.OnScrollEndedEvent -= EnableInfoPanel;
            _scrollList.OnSelectedItemChanged -= UpdateInfoPanel;
            _scrollList.OnScrollBeganEvent += DisableInfoPanel;
            _scrollList.OnScrollEndedEvent += EnableInfoPanel;
            _scrollList.OnSelectedItemChanged += UpdateInfoPanel;
            // Filled at once, without waiting for a selection change.
            UpdateInfoPanel();
        }

        public void BuyItem()
        {
            _selectedItem.BuyWeaponRequest();
        }

        /// <summary>
        /// The equipped item is looked up again before the refresh, so the deltas compare against
        /// the newly equipped weapon.
        /// </summary>
        public void UseItem()
        {
            _selectedItem.UseThisWeapon();
            FindCurrentItem(_openedArsenal);
            UpdateInfoPanel();
        }

        public void GoToPractice()
        {
            _selectedItem.GoToPractice();
        }

        public override void Close()
        {
            base.Close();
            // Stops any coroutines still running on this window when it closes.
            StopAllCoroutines();
        }

        /// <summary>
        /// choice is an AimType value that indexes the containers and the buttons together, so
        /// these arrays share that order.
        /// </summary>
        public void AimButtonOnclick(int choice)
        {
            _openedArsenal = (AimType)choice;
            _scrollList.content = _weaponListContainers[choice].GetComponent<RectTransform>();

            for (int i = 0; i < _aimTypeButtons.Length; i++)
            {
                var background = i == choice ? _aimTypeBackgrounds[1] : _aimTypeBackgrounds[0];
                // The selected button gets the second background and the others get the first; the
                // border sets 37-pixel nine-slice edges on the left, bottom and right, and none on
                // top.
                _aimTypeButtons[i].GetComponent<Image>().sprite = Sprite.Create(background, new Rect(0, 0, background.width, background.height), new Vector2(0.5f, 0.5f), 100, 1, SpriteMeshType.FullRect, new Vector4(37f, 37f, 37f, 0f));
                _aimTypeButtons[i].GetComponentInChildren<Text>().color = i == choice ? Color.black : Color.white;    //Text
                // Index 0 is the button's own Image, because GetComponentsInChildren includes the
                // object itself, so index 1 is the first child Image.
                _aimTypeButtons[i].GetComponentsInChildren<Image>()[1].color = i == choice ? Color.black : Color.white; //Image

                _weaponListContainers[i].SetActive(i == choice);
            }
            _scrollList.Init(reset: true); //after the chosen container is active, so that its items are found

            FindCurrentItem(_openedArsenal);
        }

        public void SelectItem(int weaponID)
        {
            foreach (var item in _weaponItems)
            {
                if (item.Weapon.ID == weaponID)
                {
                    AimButtonOnclick((int)item.Weapon.AimType);
                    // The scroll index is the item's position among items of the same aim type:
                    // with weapons [A iron, B scope, C iron], C gets index 1. If no weapon has the
                    // ID, nothing changes.
                    _scrollList.SelectItem(_weaponItems.FindAll(other => other.Weapon.AimType == item.Weapon.AimType).IndexOf(item)); //its place in its arsenal
                    break;
                }
            }
        }

        private void FindCurrentItem(AimType aimType)
        {
            _currentlyEquippedItem = null;
            for (int i = 0; i < _weaponItems.Count; i++)
            {
                // Matches the player's active weapon ID for that aim type; stays null if no item
                // matches.
                if (_weaponItems[i].Weapon.AimType == aimType && DataHolder.Player.GetActiveWeaponID(aimType) == _weaponItems[i].Weapon.ID)
                {
                    _currentlyEquippedItem = _weaponItems[i];
                    break;
                }
            }
        }

        #region InfoPanel

        /// <summary>
        /// While the list scrolls, the panel is faded to 60% and ignores input until the scroll
        /// ends.
        /// </summary>
        private void DisableInfoPanel()
        {
            _infoPanel.interactable = false;
            _infoPanel.alpha = 0.6f;
        }

        private void EnableInfoPanel()
        {
            _infoPanel.interactable = true;
            _infoPanel.alpha = 1f;
        }

        public void UpdateInfoPanel()
        {
            // With nothing selected, the panel keeps its previous content and _selectedItem keeps
            // its previous value.
            if (_scrollList.SelectedElement != null)
            {
                _selectedItem = _scrollList.SelectedElement.GetComponent<WeaponItem>();

                _weaponDistance.text = _selectedItem.Weapon.SightingRange.ToString();
                _weaponTime.text = _selectedItem.Weapon.ShotTime.ToString();
                // Zoom is stored multiplied by 100, so 350 is shown as 3.5x.
                _weaponZoom.text = (_selectedItem.Weapon.Zoom / 100f).ToString() + "x";

                if (_trainingMode)
                {
                    // In training mode only the last action button is shown.
                    for (var i = 0; i < _actionButtons.Length; i++)
                    {
                        if(i == _actionButtons.Length - 1)
                        {
                            _actionButtons[i].SetActive(true);
                        }
                        else
                        {
                            _actionButtons[i].SetActive(false);
                        }
                    }
                }
                else
                {
                    // Button 0 shows for an owned weapon that is not the active one for its aim
                    // type.
                    _actionButtons[0].SetActive(DataHolder.Player.HasWeapon(_selectedItem.Weapon.ID) && !(DataHolder.Player.GetActiveWeaponID(_selectedItem.Weapon.AimType) == _selectedItem.Weapon.ID));
                    // Button 1 shows for an owned weapon when button 0 is hidden, that is, when
                    // the owned weapon is the active one.
                    _actionButtons[1].SetActive(DataHolder.Player.HasWeapon(_selectedItem.Weapon.ID) && !_actionButtons[0].gameObject.activeInHierarchy);
                    _actionButtons[2].SetActive(!DataHolder.Player.HasWeapon(_selectedItem.Weapon.ID));
                    _actionButtons[3].SetActive(false);

                    // Practice is allowed only for weapons priced in coins; for other weapons the
                    // label is dimmed to half alpha.
                    _practiceButton.interactable = _selectedItem.Weapon.Currency == CurrencyType.coins;
                    _practiceText.color = _selectedItem.Weapon.Currency == CurrencyType.coins ? Color.white : new Color(1f, 1f, 1f, 0.5f);

                    if (!DataHolder.Player.HasWeapon(_selectedItem.Weapon.ID)) //Has not this item yet and set buying interface
                    {
                        // The custom format separates the last three digits with a space, so 15000
                        // becomes 15 000.
                        _priceText.text = _selectedItem.Weapon.Price.ToString("### ###");
                        if (_selectedItem.Weapon.Currency == CurrencyType.Donate) //no currency sign
                        {
                            _priceText.text = "$ " + _priceText.text;
                            _currencyIcon.gameObject.SetActive(false);
                        }
                        else
                        {
                            // The texture is picked by the CurrencyType value, so
                            // _currencyTextures follows that enum's order.
                            var texture = _currencyTextures[(int)_selectedItem.Weapon.Currency];
                            _currencyIcon.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                            _currencyIcon.gameObject.SetActive(true);
                        }
                    }
                }

                //If this item not current, show deltas
                if (_currentlyEquippedItem != null && _selectedItem != _currentlyEquippedItem)
                {
                    // Each delta is the selected value minus the equipped value; deltas appear
                    // only when an equipped weapon exists and differs from the selected one.
                    ConfigurateField(_weaponDistanceDelta, _weaponDistanceArrow, _selectedItem.Weapon.SightingRange - _currentlyEquippedItem.Weapon.SightingRange);
                    ConfigurateField(_weaponTimeDelta, _weaponTimeArrow, _selectedItem.Weapon.ShotTime - _currentlyEquippedItem.Weapon.ShotTime);
                    // The zoom difference is scaled like the display, so 400 against 250 gives
                    // 1.5.
                    ConfigurateField(_weaponZoomDelta, _weaponZoomArrow, (_selectedItem.Weapon.Zoom - _currentlyEquippedItem.Weapon.Zoom) / 100f);
                }
                else //Hide deltas for current item
                {
                    _weaponDistanceArrow.gameObject.SetActive(false);
                    _weaponDistanceDelta.gameObject.SetActive(false);
                    _weaponTimeArrow.gameObject.SetActive(false);
                    _weaponTimeDelta.gameObject.SetActive(false);
                    _weaponZoomArrow.gameObject.SetActive(false);
                    _weaponZoomDelta.gameObject.SetActive(false);
                }
            }
        }

        private void ConfigurateField(Text deltaText, Image arrow, float value)
        {
            // Equal values hide both the delta text and the arrow.
            if (value == 0)
            {
                deltaText.gameObject.SetActive(false);
                arrow.gameObject.SetActive(false);
                return;
            }

            deltaText.gameObject.SetActive(true);
            arrow.gameObject.SetActive(true);
            bool positive = value > 0;

            // The sign shows only through colour and arrow direction. A range of 800 against 650
            // gives "150" in the first colour with the arrow upright; 650 against 800 gives "150"
            // in the second colour with the arrow turned 180 degrees.
            deltaText.text = Mathf.Abs(value).ToString();
                
            if (positive)
            {
                deltaText.color = _deltaColors[0];
                arrow.color = _deltaColors[0];
                arrow.transform.rotation = Quaternion.identity;
            }
            else
            {
                deltaText.color = _deltaColors[1];
                arrow.color = _deltaColors[1];
                arrow.transform.rotation = Quaternion.Euler(0f, 0f, 180f);
            }
        }
        #endregion
    }
}
