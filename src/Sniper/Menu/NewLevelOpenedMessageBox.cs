/*
 * Announces a newly opened multiplayer level with its preview, name and coloured country. It then
 * offers either to play, which sets up the match and connects, or to open the weapon list for the
 * level's aim type.
 */
using UnityEngine;
using UnityEngine.UI;
using Sniper;
using Sniper.Entity;
using Sniper.GameModes;

namespace Sniper.Menu
{
	public class NewLevelOpenedMessageBox : BaseMessageBox
	{
		[SerializeField] private Image _levelPreview = null;
		[SerializeField] private Text _levelName = null;
		[SerializeField] private Text _levelCountry = null;
		[SerializeField] private GameObject[] _actionButtons = null;

		private Level _openedLevel;

		public override void Show(object data = null)
		{
			base.Show(data);
			this._openedLevel = (Level)data;
			bool hasWeaponForThisLevel = Misc.DataHolder.Player.HasWeaponOfType(_openedLevel.UsedAimType);
			// Exactly one button is active: index 0 when the player has no weapon of the level's
			// aim type, index 1 when they have one.
			_actionButtons[0].SetActive(!hasWeaponForThisLevel);
			_actionButtons[1].SetActive(hasWeaponForThisLevel);

			Texture2D tex2D = Resources.Load(_openedLevel.BackgroundPath) as Texture2D;
			// The background texture is loaded from Resources and wrapped in a sprite with a
			// centred pivot.
			this._levelPreview.sprite = Sprite.Create(tex2D, new Rect(0.0f, 0.0f, tex2D.width, tex2D.height), Vector2.one * 0.5f);
			this._levelName.text = _openedLevel.Name;
			this._levelCountry.text = _openedLevel.CountryName;
			this._levelCountry.color = _openedLevel.CountryNameColor;
		}
		public void OnPlay()
		{
			MatchInformation.Instance.GameMode = new MultiplayerMode();
			MatchInformation.Instance.MultiplayerLevel = _openedLevel;
			
			ApplicationManager.Connect(false);
			MenuManager.ShowWindow(BaseWindow.WindowType.Lobby, MenuManager.WindowShowMode.HidePrevious, false);
		}
		public void OnGoToStore()
		{
			// Passes the aim type as an int, the same kind of choice BuyWeaponRequestMessageBox
			// forwards to this window.
			MenuManager.ShowWindow(BaseWindow.WindowType.WeaponList, MenuManager.WindowShowMode.OnTopOfPrevious, (int)_openedLevel.UsedAimType);
		}
	}
}
