/*
 * List entry for one weapon. Init stores the weapon and fills in its icon, name, class color and
 * stars. The button handlers start practice, request a purchase, equip the weapon or unlock it.
 * The item also serves as an IConfirmableItem, exposing the weapon's ID, price and currency.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using Sniper.Entity;
using Sniper.Networking;
using Sniper.Misc;

namespace Sniper.Menu.CustomUI {

    public class WeaponItem: MonoBehaviour, IConfirmableItem {
        public WeaponListWindow WeaponListWindow;
        [SerializeField]
        private Color[] _classColors;
        [SerializeField]
        private Image _icon;
        [SerializeField]
        private Text _name;
        [SerializeField]
        private Text _classText;
        [SerializeField]
        private Image _classImage;
        [SerializeField]
        private GameObject[] _stars;

        public Weapon Weapon { get; private set; }

        public void Init(Weapon source) {
            Weapon = source;
            InitInfo();
        }

        public void GoToPractice() {
            // If a Unity ad is ready, practice starts from its result callback whatever the
            // result. If an interstitial is loaded, it is shown and practice starts right away.
            // Otherwise practice starts with no ad.
            if ( Advertisement.IsReady() ) {
                Advertisement.Show(new ShowOptions { resultCallback = (result) => { ApplicationManager.GoToPractice(Weapon.ID); } });
            }
            else if ( AdsProvider.IsInterLoaded() ) {
                AdsProvider.ShowInter();
                ApplicationManager.GoToPractice(Weapon.ID);
            }
            else {
                ApplicationManager.GoToPractice(Weapon.ID);
            }
        }

        public int GetID() {
            return Weapon.ID;
        }

        public void BuyWeaponRequest() {
            // Donate-currency weapons get no confirmation box here.
            if ( Weapon.Currency == CurrencyType.Donate ) {
                return;
            }
            MessageBoxManager.Show(BaseMessageBox.MessageBoxType.PurchaseConfirmation, this);
        }

		public void UseThisWeapon() {
			DataHolder.Player.SetWeapon(Weapon.AimType, Weapon.ID);
		}
		
		public void UnlockThisWeapon() {
            WeaponListWindow.UpdateInfoPanel();
			NetworkingObserver.Dispatch(NetworkingEvent.WeaponReceived, RequestManager.RequestType.AddWeapon, Weapon.ID);
            MenuManager.ShowWindow(BaseWindow.WindowType.ItemRecieved, MenuManager.WindowShowMode.OnTopOfPrevious, Weapon.ID);
        }

		private void InitInfo() {
			// Loads the preview texture from Resources using the weapon's path.
			var texture = Resources.Load(Weapon.PathToPreviewTexture) as Texture2D;
			_icon.sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
			_name.text = Weapon.Name;
			_classText.text = Weapon.Class.ToString();
			_classImage.color = _classColors[(int)Weapon.Class];
			for ( int i = 0; i < _stars.Length; i++ ) {
				// Class value n shows n + 1 stars, so class 0 shows one and class 2 shows three.
				// The same value indexes _classColors.
				_stars[i].SetActive(i <= (int)Weapon.Class);
			}
        }

        public float GetPrice() {
            return Weapon.Price;
        }

        public CurrencyType GetCurrency() {
            return Weapon.Currency;
        }
    }
}
