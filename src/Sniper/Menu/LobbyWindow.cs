/*
 * Runs the pre-match lobby. Show slides both player boxes in and, once they land, starts a
 * connection unless an opponent has already turned up. In multiplayer, OnShown fills the local
 * side, starts a spinning reel of avatars and starts a timed jump to the main scene. The
 * PlayerFound event, subscribed in Start and removed in OnDestroy, reaches OnPlayerFound, which
 * sets _playerFound and fills the opponent's side. That flag makes the reel slow to a stop and
 * start AnimateMatchStart, which takes the fee, animates the pot and loads the multiplayer scene.
 */
using Sniper.Entity;
using Sniper.GameModes;
using Sniper.Misc;
using Sniper.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Sniper.Menu
{
	public class LobbyWindow : BaseWindow
	{
		#region Inspector Data
		[SerializeField] GameObject[] _modeContentContainers;

		[SerializeField] GameObject _multiplayerEnemyProfilePictureContainer;
		[SerializeField] GameObject _multiplayerLoadingFrame;

		[SerializeField] Text _betValue;
		[SerializeField] Text _levelName;
		[SerializeField] Image _background;
		[SerializeField] Text _rewardText;
		[SerializeField] Text _localPlayerFeeText;
		[SerializeField] Text _enemyPlayerFeeText;


		[SerializeField] Text _localPlayerName;
		[SerializeField] Image _localPlayerAvatar;
		[SerializeField] Text _localPlayerLevel;
		[SerializeField] Image _localPlayerCountryIcon;
		[SerializeField] Text _localWeaponName;
		[SerializeField] Image _localWeaponClass;
		[SerializeField] Image _localWeaponIcon;
		[SerializeField] Text _localWeaponDistance;
		[SerializeField] Text _localWeaponTime;
		[SerializeField] Text _localWeaponZoom;

		[SerializeField] GameObject _enemyPlayerWeaponContainer;
		[SerializeField] Text _enemyPlayerName;
		[SerializeField] Image _enemyPlayerAvatar;
		[SerializeField] Text _enemyPlayerLevel;
		[SerializeField] Image _enemyPlayerCountryIcon;
		[SerializeField] Text _enemyWeaponName;
		[SerializeField] Image _enemyWeaponClass;
		[SerializeField] Image _enemyWeaponIcon;
		[SerializeField] Text _enemyWeaponDistance;
		[SerializeField] Text _enemyWeaponTime;
		[SerializeField] Text _enemyWeaponZoom;

		[SerializeField] Text _careerText;

		[SerializeField] Color[] _weaponClassColors;




		[Header("Для анимаций")]
		[SerializeField] RectTransform _betHolder;

		[SerializeField] GameObject _localBox;
		[SerializeField] GameObject _enemyBox;
		[SerializeField] GameObject[] _feeObjects;
		[SerializeField] GameObject _beamsContainer;
		[SerializeField] GameObject _pulse;
		[SerializeField] GameObject _vsIcon;

		[SerializeField] RectTransform[] _avatars;
		#endregion

		#region Inner
		/// <summary>
		/// Recorded on the first Show only, because later shows find the fee objects already moved
		/// and reparented by the match start animation.
		/// </summary>
		private Vector3[] _feeObjectsInitPositions;

		/// <summary>
		/// Set by OnPlayerFound and reset on each Show. It decides whether the boxes' arrival
		/// starts a connection, switches the reel to deceleration and makes Close throw.
		/// </summary>
		private bool _playerFound;
		#endregion

		void Start()
		{
			ApplicationManager.PlayerFound += OnPlayerFound;
		}
		private void OnDestroy()
		{
			ApplicationManager.PlayerFound -= OnPlayerFound;
		}

		public override void Show(object args = null)
		{
			base.Show(args);

			_playerFound = false;

			//Prepare objects for animations:
			if (_feeObjectsInitPositions == null)
			{
				_feeObjectsInitPositions = new Vector3[_feeObjects.Length];
				for (int i = 0; i < _feeObjects.Length; i++)
				{
					_feeObjectsInitPositions[i] = _feeObjects[i].transform.position;
				}
			}
			for (int i = 0; i < _feeObjects.Length; i++)
			{
				// Each fee object is lifted 250 units above its recorded spot, parked under the
				// bet holder and hidden. AnimateMatchStart later drops it back onto that spot.
				_feeObjects[i].transform.position = new Vector3(_feeObjectsInitPositions[i].x, _feeObjectsInitPositions[i].y + 250f, _feeObjectsInitPositions[i].z);
				_feeObjects[i].transform.SetParent(_betHolder.transform);
				_feeObjects[i].gameObject.SetActive(false);
			}


			//Player boxes enter animation
			Vector3 localBoxPos = _localBox.transform.position;
			Vector3 enemyBoxPos = _enemyBox.transform.position;
			// Both boxes start 1500 units off-screen on their own side and return to their saved x
			// in 0.5s.
			_localBox.transform.position = new Vector3(localBoxPos.x - 1500f, localBoxPos.y);
			_enemyBox.transform.position = new Vector3(enemyBoxPos.x + 1500f, enemyBoxPos.y);
			SoundManager.PlaySound(SoundManager.Sounds.Woosh);
			LeanTween.moveX(_localBox, localBoxPos.x, 0.5f);
			LeanTween.moveX(_enemyBox, enemyBoxPos.x, 0.5f).setOnComplete(() => { if (!_playerFound) ApplicationManager.Connect(false); }); //a friend who joined meanwhile needs no new search

		}

		public override void OnShown(object args = null)
		{
			if (args != null)
			{
				// A non-null args must be a boxed bool, which sets the back button state.
				MenuManager.ControlBackButton((bool)args);
			}

			ModeType mode = MatchInformation.Instance.GameMode.GetModeType();
			SwitchInterfaceView(mode);

			switch (mode)
			{
				case ModeType.Multiplayer:

					// Doesn't check _playerFound. After 1.6 times CompetitorWaitTime it goes to
					// the main scene, so a 10s wait gives 16s.
					StartCoroutine(FinallyFindBot());

					_levelName.text = MatchInformation.Instance.MultiplayerLevel.Name;
					if (_background.sprite != null && _background.sprite.texture != null)
					{
						// The previous background texture is unloaded before the level's own is
						// loaded from Resources, so repeated lobbies don't keep old textures
						// loaded.
						Resources.UnloadAsset(_background.sprite.texture);
					}
					Texture2D backTexture = Resources.Load(MatchInformation.Instance.MultiplayerLevel.BackgroundPath) as Texture2D;
					_background.sprite = Sprite.Create(backTexture, new Rect(0f, 0f, backTexture.width, backTexture.height), Vector2.one * 0.5f);

					_localPlayerName.text = DataHolder.Player.Name;

					_localPlayerLevel.text = DataHolder.Player.Level.ToString();



					// Both sides show the same fee, and the prize below is both fees together: a
					// fee of 100 shows 200.
					_localPlayerFeeText.text = _enemyPlayerFeeText.text = MatchInformation.Instance.MultiplayerLevel.Fee.ToString();


					Texture2D flag = Misc.FlagLoader.GetFlag(DataHolder.Player.Country);
					_localPlayerCountryIcon.sprite = Sprite.Create(flag, new Rect(0, 0, flag.width, flag.height), new Vector2(0.5f, 0.5f));

					//Set prize to display
					_rewardText.text = (MatchInformation.Instance.MultiplayerLevel.Fee * 2).ToString();

					//Set local player's weapons info:
					Weapon localWeapon = DataHolder.GetWeaponByID(DataHolder.Player.GetActiveWeaponID(MatchInformation.Instance.MultiplayerLevel.UsedAimType));
					// The local weapon is the player's active one for the level's aim type.
					ConfigurateWeaponView(localWeapon, _localWeaponName, _localWeaponClass, _localWeaponIcon, _localWeaponDistance, _localWeaponTime, _localWeaponZoom);

					//Handle profile picture:
					if (DataHolder.Player.Avatar != null)
					{
						_localPlayerAvatar.sprite = Sprite.Create(DataHolder.Player.Avatar, new Rect(0, 0, DataHolder.Player.Avatar.width, DataHolder.Player.Avatar.height), new Vector2(0.5f, 0.5f));
					}

					//NO ENEMY YET - SHOW LOADING:
					_enemyPlayerName.text = "Searching...";
					// The opponent side stays in a searching state until OnPlayerFound fills it
					// and the reel stops.
					_multiplayerLoadingFrame.SetActive(true);

					StartCoroutine(AnimatePlayerSearch());
					ApplicationManager.StartWaitingForPlayer();
					break;

				case ModeType.Practice:
					_levelName.text = MatchInformation.Instance.MultiplayerLevel.Name;
					break;

				case ModeType.Career:
					_levelName.text = MatchInformation.Instance.SingleplayerTask.Name;
					_careerText.text = "Career level " + MatchInformation.Instance.SingleplayerTask.ID;
					break;

				case ModeType.Tutorial:
					Debug.Log("what?");
					break;
			}
			base.OnShown(args);
		}

		IEnumerator FinallyFindBot()
		{
			yield return new WaitForSeconds(ApplicationManager.Instance.CompetitorWaitTime * 1.6f);
			ApplicationManager.GoToMainScene(true);
		}

		void ConfigurateWeaponView(Weapon weapon, Text weaponName, Image weaponClassContainer, Image weaponIcon, Text weaponDistance, Text weaponTime, Text weaponZoom)
		{
			weaponName.text = weapon.Name;

			// The class value indexes _weaponClassColors, so the array needs an entry for each
			// class.
			weaponClassContainer.color = _weaponClassColors[((int)weapon.Class)];
			List<Transform> classIconTransforms = new List<Transform>(weaponClassContainer.GetComponentsInChildren<Transform>(true));
			// GetComponentsInChildren returns the container's own transform first, so it is
			// dropped. Of the remaining descendants, those at an index up to the class value are
			// shown: class 2 shows the first three.
			classIconTransforms.RemoveAt(0);
			for (int i = 0; i < classIconTransforms.Count; i++)
			{
				classIconTransforms[i].gameObject.SetActive(i <= (int)weapon.Class);
			}

			Texture2D iconTexture = Resources.Load(weapon.PathToPreviewTexture) as Texture2D;
			weaponIcon.sprite = Sprite.Create(iconTexture, new Rect(0f, 0f, iconTexture.width, iconTexture.height), new Vector2(0.5f, 0.5f));

			weaponDistance.text = weapon.SightingRange.ToString();
			weaponTime.text = weapon.ShotTime.ToString();
			// Zoom is stored scaled by 100, so 250 displays as 2.5.
			weaponZoom.text = ((weapon.Zoom) / 100f).ToString();
		}

		public override void Close()
		{
			// Once an opponent is found, leaving is refused by throwing. Otherwise the pending
			// connection is cancelled before the base close.
			if (_playerFound)
			{
				throw new Exception("Could not close with another player already found.");
			}
			ApplicationManager.CancelConnect();
			base.Close();
		}
		public override float GetShowTransitionTime()
		{
			return base.GetShowTransitionTime() * 2;
		}



		#region Search For Player Animation
		IEnumerator AnimatePlayerSearch()
		{
			float moveSpeed = 300f;
			float maxSpeed = 2000f;
			float lerpSpeed = 5f;
			// The lowest reel slot. With 5 avatars 100 tall this is -100 × 3 = -300, and avatars
			// rising above twice their height wrap down to it.
			float maxDistanceLower = _avatars[0].rect.height * (_avatars.Length - 2) * -1f;

			SoundManager.StartSpinLoop(GetComponent<AudioSource>());

			while (true)
			{
				//Deceleration in case of playerfound
				if (_playerFound && _avatars[0].transform.localPosition.y < 0f)
				{
					//Hard stop:
					if (Mathf.Abs(_avatars[0].transform.localPosition.y) < 0.2f)
					{
						moveSpeed = 0f;
					}
					//Slowing down:
					else
					{
						// Speed scales with the distance still left below zero. A y of -30 against
						// -300 gives 2000 × 0.1 × 5 = 1000, clamped to 0.1..2000, so the reel
						// eases toward y 0 and halts within 0.2 of it.
						moveSpeed = maxSpeed * ((_avatars[0].localPosition.y / (maxDistanceLower)) * 5f);
						moveSpeed = Mathf.Clamp(moveSpeed, 0.1f, maxSpeed);
					}
				}
				//Acceleration in case of no player found:
				else if (moveSpeed < maxSpeed)
				{
					// Lerp clamps t to 1, so a t of 5 lifts the speed straight to maxSpeed on the
					// first pass. This branch also runs when a player is found while avatar 0 is
					// at or above zero, so the reel keeps full speed until that avatar wraps
					// below.
					moveSpeed = Mathf.Lerp(moveSpeed, maxSpeed, lerpSpeed);
				}

				//Move boxes in the correct order:
				for (int i = 0; i < _avatars.Length; i++)
				{
					//Upper position drags behind
					if (_avatars[i].transform.localPosition.y > (_avatars[i].rect.height * 2))
					{
						// Wrapping happens before this frame's step, which keeps the reel
						// continuous.
						_avatars[i].transform.localPosition = new Vector3(0f, maxDistanceLower);
					}
				}
				//Animate boxes speed
				for (int i = 0; i < _avatars.Length; i++)
				{
					// The step per frame is moveSpeed × fixedDeltaTime, not the frame's real time:
					// at 2000 and a fixedDeltaTime of 0.02 that is 40 units a frame.
					_avatars[i].transform.localPosition = new Vector3(0f, _avatars[i].transform.localPosition.y + moveSpeed * Time.fixedDeltaTime);
				}

				//Full stop
				if (moveSpeed == 0f)
				{
					// At rest only avatar 0 stays, snapped to the centre. The opponent's details
					// replace the loading frame before the match start animation begins and the
					// loop ends.
					for (int i = 0; i < _avatars.Length; i++)
					{
						if (i > 0)
						{
							_avatars[i].gameObject.SetActive(false);
						}
					}
					_avatars[0].transform.localPosition = Vector3.zero;

					_enemyPlayerCountryIcon.transform.parent.gameObject.SetActive(true);
					_enemyPlayerLevel.transform.parent.gameObject.SetActive(true);
					_multiplayerLoadingFrame.SetActive(false);
					_multiplayerEnemyProfilePictureContainer.SetActive(true);
					_enemyPlayerWeaponContainer.SetActive(true);

					AnimateMatchStart();
					break;
				}
				yield return new WaitForEndOfFrame();
			}
			yield break;
		}
		#endregion

		#region On Player Found Callback and Animate Player Box From Directions
		private void OnPlayerFound(string name, int level, int countryId, int weaponID, byte[] avatarData)
		{
			// An opponent is now bound to this match, so closing and the back button are disabled,
			// and Close throws from here on.
			Closeable = false;

			_playerFound = true;
			SoundManager.StopSpinLoop(GetComponent<AudioSource>());
			MenuManager.ControlBackButton(false);

			_enemyPlayerName.text = name;


			Texture2D flag = FlagLoader.GetFlag(countryId);
			_enemyPlayerCountryIcon.sprite = Sprite.Create(flag, new Rect(0, 0, flag.width, flag.height), new Vector2(0.5f, 0.5f));
			if (avatarData != null)
			{
				// LoadImage replaces the 128×128 placeholder size with the decoded image's own
				// size.
				Texture2D profileTexture = new Texture2D(128, 128, TextureFormat.RGBA32, false);
				profileTexture.LoadImage(avatarData);
				profileTexture.Apply();
				_enemyPlayerAvatar.sprite = Sprite.Create(profileTexture, new Rect(0, 0, profileTexture.width, profileTexture.height), new Vector2(0.5f, 0.5f));

				//The opponent's avatar, in the opponent's slot of the players ordered by their ids
				MatchInformation.Instance.Players[((MatchInformation.Instance.Players[0].AssosiatedPhotonPlayer.IsLocal) ? 1 : 0)].Avatar = profileTexture;
			}

			_enemyPlayerLevel.text = level.ToString();

			Weapon enemyWeapon = DataHolder.GetWeaponByID(weaponID);
			ConfigurateWeaponView(enemyWeapon, _enemyWeaponName, _enemyWeaponClass, _enemyWeaponIcon, _enemyWeaponDistance, _enemyWeaponTime, _enemyWeaponZoom);

			_betValue.text = "0";
		}
		#endregion

		#region For Match Start Animations
		void AnimateMatchStart()
		{
			// Timeline: at 0s the fee objects drop back in, at 1.5s the fee is charged and the pot
			// grows, at 3s the fees fly into the pot, and at 4.5s everything leaves the screen
			// before the scene loads.
			var sequence = LeanTween.sequence(true);
			sequence.append(() =>
			{
				for (int i = 0; i < _feeObjects.Length; i++)
				{
					_feeObjects[i].gameObject.SetActive(true);
					LeanTween.move(_feeObjects[i], _feeObjectsInitPositions[i], 0.5f).setEaseOutElastic();
					SoundManager.PlaySound(SoundManager.Sounds.Woosh);
				}
			});
			sequence.append(1.5f);
			sequence.append(() =>
			{
				// Only the local balance is charged here, by one level fee, under source
				// "level_enter_fee" and not counted for the tournament.
				CommonUtils.ChangePlayerBalance(-MatchInformation.Instance.MultiplayerLevel.Fee, 0, "level_enter_fee", false);

				_feeObjects[0].transform.SetParent(_localBox.transform);
				_feeObjects[1].transform.SetParent(_enemyBox.transform);

				// When the 1.5s size tween ends, the pot counts up from 1 to twice the fee.
				LeanTween.size(_betHolder, new Vector2(233f, 210f), 1.5f).setEaseOutElastic().setOnComplete(() =>
				{
					_betValue.text = "1";
					SoundManager.PlaySound(SoundManager.Sounds.Coins);
					MenuManager.ChangeNubmerValueInTextOverTime(_betValue, MatchInformation.Instance.MultiplayerLevel.Fee * 2);
				});
			});
			sequence.append(1.5f);
			sequence.append(() =>
			{
				LeanTween.scale(_feeObjects[0], Vector3.one * 0.2f, 0.75f);
				SoundManager.PlaySound(SoundManager.Sounds.WooshLow);
				// Each fee object shrinks to 0.2 scale while flying into the bet holder, and is
				// hidden on arrival.
				LeanTween.move(_feeObjects[0], _betHolder.transform.position, 0.75f).setEaseInOutCubic().setOnComplete(() =>
				{
					_feeObjects[0].SetActive(false);
				});

				LeanTween.scale(_feeObjects[1], Vector3.one * 0.2f, 0.75f);
				LeanTween.move(_feeObjects[1], _betHolder.transform.position, 0.75f).setEaseInOutCubic().setOnComplete(() =>
				{
					_feeObjects[1].SetActive(false);
				});
			});
			sequence.append(1.5f);
			sequence.append(() =>
			{
				SoundManager.PlaySound(SoundManager.Sounds.WooshLow);
				LeanTween.moveX(_localBox, _localBox.transform.position.x - 1500f, 1f).setEaseInCubic();
				LeanTween.moveX(_enemyBox, _enemyBox.transform.position.x + 1500f, 1f).setEaseInCubic();

				LeanTween.alphaCanvas(_beamsContainer.GetComponent<CanvasGroup>(), 0f, 1f).setEaseOutCubic();
				// The multiplayer scene loads only when the beams' 1s scale-out ends, while the
				// other elements are already flying off.
				LeanTween.scale(_beamsContainer, Vector3.one * 15f, 1f).setEaseInCubic().setOnComplete(() =>
				{
					_beamsContainer.SetActive(false);
					ApplicationManager.LoadMainSceneMultiplayer();
				});

				LeanTween.moveY(_pulse, _pulse.transform.position.y + 1500f, 1f).setEaseInCubic();
				LeanTween.moveY(_vsIcon, _vsIcon.transform.position.y + 1500f, 1f).setEaseInCubic();

				LeanTween.moveY(_betHolder, _betHolder.transform.position.y + 1500f, 1f).setEaseInCubic();
				LeanTween.moveY(_levelName.transform.parent.gameObject, _levelName.transform.position.y + 1500f, 1f).setEaseInCubic();

				_menuManager.DisableCrossScreenPanelAnimated();
			});
		}
		#endregion
		void SwitchInterfaceView(ModeType gameMode)
		{
			for (int i = 0; i < _modeContentContainers.Length; i++)
			{
				// The container index must match the ModeType's numeric value, and every other
				// container is hidden.
				_modeContentContainers[i].SetActive(i == (int)gameMode);
			}
		}
	}
}
