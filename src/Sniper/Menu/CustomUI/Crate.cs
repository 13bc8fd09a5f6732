/*
 * Represents a purchasable weapon crate. OnEnable fills the chance, price and preview UI.
 * BuyCrateRequest opens a purchase confirmation that reads price and currency back through
 * GetPrice and GetCurrency. OpenCrate rolls a weapon class from the percentages, then picks a
 * random weapon of that class. If the player already owns that weapon, they receive currency
 * instead; otherwise an add-weapon request is dispatched. In both cases onComplete receives the
 * weapon.
 */
using UnityEngine;
using UnityEngine.UI;
using Sniper.Entity;
using System.Linq;
using System.Collections.Generic;
using Sniper.Misc;
using Sniper.Networking;

namespace Sniper.Menu.CustomUI
{
    public class Crate : MonoBehaviour , IConfirmableItem
    {
        public string Name;

        [Header("4 айтема, каждый содержит % (от 0 до 100) на выпадение типа оружия.")]
        [Header("Common, Rare, Epic, Legendary")]
        public int[] CrateOptions;

        public float Price;
        public CurrencyType ValueToPay;

        public Sprite Preview;

        [SerializeField] private Text[] _crateChanceTexts;
        [SerializeField] private Text _price;
        [SerializeField] private Image _previewIcon;

        [SerializeField] private GameObject[] _currencyImages;

        void OnEnable()
        {
            for (int i = 0; i < _crateChanceTexts.Length; i++)
            {
                // CrateOptions needs at least as many entries as there are chance texts.
                _crateChanceTexts[i].text = CrateOptions[i] + "%";
            }

            // The custom format groups digits with a space: 1500 becomes "1 500".
            _price.text = Price.ToString("### ###");

            _currencyImages[0].SetActive(ValueToPay == CurrencyType.coins);
            _currencyImages[1].SetActive(ValueToPay == CurrencyType.dollars);

            _previewIcon.sprite = Preview;
        }

        public void BuyCrateRequest()
        {
            // Crates priced in Donate currency never open the confirmation box.
            if (ValueToPay == CurrencyType.Donate)
                return;

            MessageBoxManager.Show(BaseMessageBox.MessageBoxType.PurchaseConfirmation, this);
        }

        public void OpenCrate(System.Action<Weapon> onComplete)
        {
            int rnd = UnityEngine.Random.Range(1, 101);

            List<Weapon.WeaponClass> classesToDrop = new List<Weapon.WeaponClass>();
            // The loop walks the percentages down from 100, and entry i maps to the WeaponClass
            // with value i. With {60,30,8,2} and a roll from 1 to 100, rolls 41–100 give class 0,
            // 11–40 give class 1, 3–10 give class 2, and 1–2 give class 3.
            int percentAmount = 100;
            for (int i = 0; i < CrateOptions.Length; i++)
            {
                percentAmount -= CrateOptions[i];
                if (rnd > percentAmount)
                {
                    classesToDrop.Add((Weapon.WeaponClass)i);
                    break;
                }

                // For every roll to pick a class, the percentages must add up to at least 100,
                // because the next line reads classesToDrop[0].
                if (percentAmount <= 0)
                    break;
            }

            // The loop adds one class at most, so this range spans exactly that class.
            int randomClass = UnityEngine.Random.Range((int)classesToDrop[0], (int)classesToDrop[0] + classesToDrop.Count);
            Weapon.WeaponClass dropClass = (Weapon.WeaponClass)randomClass;

            // The chosen class needs at least one weapon in GameWeapons for the index below to be
            // valid.
            Weapon[] weapons = DataHolder.GameWeapons.Where(weapon => weapon.Class == dropClass).ToArray();
            int rndWeaponID = UnityEngine.Random.Range(0, weapons.Length);

            Weapon weaponToSend = weapons[rndWeaponID];

            if (DataHolder.Player.HasWeapon(weaponToSend.ID))
            {
                // Compensation uses the weapon's own price. A coin price pays coins, and a dollar
                // price pays dollars. A Donate price pays dollars at Globals.SuperCurrencyPerCent
                // for each cent of the price (Price × 100).
                float coinsValue = weaponToSend.Currency == CurrencyType.coins ? weaponToSend.Price : 0;
                float dollarsValue = weaponToSend.Currency == CurrencyType.dollars ? weaponToSend.Price : 0;
                if (weaponToSend.Currency == CurrencyType.Donate)
                    dollarsValue += Globals.SuperCurrencyPerCent * (weaponToSend.Price * 100);
                
                var curType = coinsValue != 0 ? CurrencyType.coins : CurrencyType.dollars;
                int value = curType == CurrencyType.coins ? (int)coinsValue : (int)dollarsValue;

                // There is a 50% chance the payout is halved with integer division: 75 becomes 37.
                if (UnityEngine.Random.Range(0, 2) == 0)//reduce payment when reveive money
                    value /= 2;

                MenuManager.ShowWindow(BaseWindow.WindowType.ItemRecieved, MenuManager.WindowShowMode.OnTopOfPrevious, new object[] { curType, value, "crate_weapon_compensation" });
            }
            else
            {
                NetworkingObserver.Dispatch(NetworkingEvent.CrateOpened, RequestManager.RequestType.AddWeapon, weaponToSend.ID);
            }

            if (onComplete != null)
                onComplete(weaponToSend);
        }

        public float GetPrice()
        { return Price; }

        public CurrencyType GetCurrency()
        {
            return ValueToPay;
        }

    }
}
