/*
 * Displays one multiplayer level card. Start decides once whether the player's level meets the
 * level's minimum, switches between the locked and unlocked interfaces, and fills the texts and
 * preview. A click then passes the level to the levels window or shows an error box. Because the
 * unlock check runs only in Start, a level-up while the card exists does not change it.
 */
using UnityEngine;
using UnityEngine.UI;
using Sniper.Misc;

namespace Sniper.Menu.CustomUI
{
	public class LevelButton : MonoBehaviour
	{
		public Sniper.Entity.Level Level;

		[SerializeField] private GameObject _lockedInterface;
		[SerializeField] private GameObject _unlockedInterface;

		[SerializeField] private Image _previewImage;

		[SerializeField] private Text _nameText;
		[SerializeField] private Text _countryNameText;
		[SerializeField] private Text _rewardText;
		[SerializeField] private Text _feeText;
		[SerializeField] private Text _distancesText;
        [SerializeField] private Text _minlevelText;
        [SerializeField] private MultiplayerLevelsWindow _levelsWindow;

		private bool _unlocked;

		private void Start()
		{
			_unlocked = DataHolder.Player.Level >= Level.MinEnterLevel;
			_unlockedInterface.SetActive(_unlocked);
			_lockedInterface.SetActive(!_unlocked);

			_nameText.text = Level.Name.ToUpper();
			_countryNameText.text = Level.CountryName.ToUpper();
			_countryNameText.color = Level.CountryNameColor;
			// The displayed reward is twice the entry fee: a fee of 50 shows 100.
			_rewardText.text = (Level.Fee * 2).ToString();
			_feeText.text = Level.Fee.ToString();
			// Shows the first and last entries as a range, so {100, 200, 300} gives "100-300m".
			// Distances needs at least one entry.
			_distancesText.text = Level.Distances[0] + "-" + Level.Distances[Level.Distances.Length - 1] + "m";
			_previewImage.sprite = Sprite.Create(Level.Preview, 
			                                     new Rect(0f, 0f, Level.Preview.width, Level.Preview.height), 
			                                     new Vector2(0.5f, 0.5f));
            _minlevelText.text = "UNLOCKS AT LEVEL " + Level.MinEnterLevel;
		}

		public void OnLevelChosen()
		{
			if (_unlocked)
			{
				_levelsWindow.OnLevelPicked(Level);
			}
			else
			{
                MessageBoxManager.ShowInfoMessage("Error", "You must have at least level " + Level.MinEnterLevel + " to enter.", YesNoCancelMessageBox.MessageBoxFormat.Ok);    
			}
		}
	}
}
