/*
 * Shows the level list for one aim type, with that type's mode title and the player's active
 * weapon for it, and starts a multiplayer match when a level is picked. OnShown takes the aim type
 * from its argument, switches the scroll view to that type's container, and refreshes the weapon
 * preview only when the active weapon has changed. Picking a level checks the fee, stores the
 * level in MatchInformation, and opens the lobby if internet is available.
 */
using Sniper.Entity;
using Sniper.GameModes;
using Sniper.Misc;
using Sniper.Networking;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Sniper.Menu.CustomUI;
using Sniper.Utils;

namespace Sniper.Menu
{
	public class MultiplayerLevelsWindow : BaseWindow
	{
		[SerializeField] Image _activeWeaponIcon;
		[SerializeField] Text _activeWeaponName;
		[SerializeField] Text _currentModeName;
		[SerializeField] GameObject[] _modeLevelContainers;
		[SerializeField] SnapScrollRect _scrollRect;

		AimType _chosenAim;
		int _chosenLevelID;
		int _loadedWeaponID = -1;

		public override void OnShown (object args = null)
		{
			base.OnShown(args);
			
			// With no argument the previously chosen aim type is kept, so returning to this window
			// shows the same list.
			if(args != null)
			{
				_chosenAim = (AimType) args;
			}

			ShowLevels();

			string modeName = string.Empty;

			// Aim types not listed here leave the title empty.
			switch(_chosenAim)
			{
				case AimType.IronSight:
					modeName = "Iron sight".ToUpper();
					break;
				case AimType.Marksman:
					modeName = "Marksman rifles".ToUpper();
					break;
				case AimType.Sniper:
					modeName = "Sniper rifles".ToUpper();
					break;
			}

			_currentModeName.text = modeName;

			UpdateWeaponInfo();
		}

		public override void Close ()
		{
			base.Close ();
		}

		public void OnLevelPicked(Level level)
		{
			// A balance equal to the fee is enough: 100 coins against a fee of 100 continues to
			// the connection step.
			if(DataHolder.Player.Currency >= level.Fee)
			{
				MatchInformation.Instance.MultiplayerLevel = level;
				_chosenLevelID = level.ID;
				Connect();
			}
			else
			{
				MessageBoxManager.ShowInfoMessage("Not enough coins", "Vault of coins is waiting for you in our wonderful store", YesNoCancelMessageBox.MessageBoxFormat.Ok, true, ()=>
				{
					MenuManager.ShowWindow(WindowType.Shop, MenuManager.WindowShowMode.OnTopOfPrevious, ShopWindow.ShopTab.Currency);
				});
			}
		}

		public void ToWeaponList()
		{
			MenuManager.ShowWindow(WindowType.WeaponList, MenuManager.WindowShowMode.HidePrevious, (int) _chosenAim);
		}

		void ShowLevels()
		{
			// Compared before content is reassigned, so it is true only when the aim type differs
			// from the one already in the scroll view.
			bool otherAim = _scrollRect.content != _modeLevelContainers[(int) _chosenAim].GetComponent<RectTransform>();
			_scrollRect.content = _modeLevelContainers[(int) _chosenAim].GetComponent<RectTransform>();

			for(int i = 0; i < _modeLevelContainers.Length; i++)
			{
				_modeLevelContainers[i].SetActive(i == (int) _chosenAim);
			}
			_scrollRect.Init(reset: otherAim); //after the chosen container is active, so that its levels are found; another aim type's list starts at its first level
		}

        void Connect()
		{
            if(ConnectionChecker.InternetAvailable)
            {
                MatchInformation.Instance.GameMode = new MultiplayerMode();
                MenuManager.ShowWindow(WindowType.Lobby, MenuManager.WindowShowMode.HidePrevious);
            }
            else
            {
                MessageBoxManager.ShowInfoMessage("Connection error", "Could not connect to server.", YesNoCancelMessageBox.MessageBoxFormat.Ok, true);
            }
        }

		void UpdateWeaponInfo()
		{
			// Loading is skipped when the preview already matches the active weapon. Otherwise the
			// old sprite's texture is released before the new preview is loaded.
			if(_loadedWeaponID == DataHolder.Player.GetActiveWeaponID(_chosenAim)) return; //do not reload if we have already loaded it

			Resources.UnloadAsset(_activeWeaponIcon.sprite.texture);
			Texture2D tex = null;

			Weapon gun = DataHolder.GetWeaponByID(DataHolder.Player.GetActiveWeaponID(_chosenAim));

			tex = Resources.Load(gun.PathToPreviewTexture) as Texture2D;

			// The sprite covers the whole texture, with its pivot in the centre.
			_activeWeaponIcon.sprite = Sprite.Create
			(tex, 
			new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
			
			_activeWeaponName.text = gun.Name;

			// Remembered so the next call skips reloading while the active weapon is unchanged.
			_loadedWeaponID = gun.ID;
		}
	}
}
