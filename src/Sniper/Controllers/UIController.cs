/*
 * Drives the in-match HUD for each game mode by reacting to events raised through Observer. Init
 * subscribes the handlers, shows the HUD for the current mode and builds the score-to-phrase
 * table. It then starts StartingAnimation, which keeps the loading screen up until a ready event
 * sets _bothPlayersReady and then dispatches MatchStarted. During play, ControlPlayerUI shows or
 * hides controls by whose move it is, ShowBeforeMoveUI slides the move banner and then asks for
 * the weapon, StartTimerUpdate mirrors MatchController.MoveTimer into the timer bar, and
 * ShowAfterShotMessage slides either a shot rating or the win/lose banner. ShowGameResults ends
 * the match; in Career it can first offer one continuation that rewinds the timer or adds shots
 * and restarts the match.
 */
using UnityEngine;
using System.Collections;
using Sniper.Misc;
using Sniper.Menu;
using Sniper.Entity;
using Sniper.GameModes;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using Sniper.Controllers;
using Sniper.Menu.CustomUI;
using System;
using System.Collections.Generic;
using Sniper.Utils;
using Sniper.Entity.Career;

namespace Sniper.Controllers
{
	/// <summary>
	/// Every handler is wired through Observer in Init and removed in OnDestroy, so the component
	/// has to be destroyed with the scene to stop receiving events.
	/// </summary>
	public class UIController : Initializable
	{
		#region CommonUI
		[SerializeField]
		private GameObject _loadingScreen;
		[SerializeField]
		private GameObject _multiplayerHUD;
		[SerializeField]
		private GameObject _careerHUD;
		[SerializeField]
		private GameObject _practiceHUD;
		[SerializeField]
		private GameObject _tutorialHUD;

		[Header("Multiplayer")]
		[SerializeField]
		private GameObject _localPlayerInfo;
		[SerializeField]
		private GameObject _enemyPlayerInfo;
		[SerializeField]
		private Text _distanceText;
		[SerializeField]
		private Text _localPlayerName;
		[SerializeField]
		private Text _enemyPlayerName;
		[SerializeField]
		private Image _localAvatar;
		[SerializeField]
		private Image _enemyAvatar;
		[SerializeField]
		private GameObject _decisiveShotMessage;
		[SerializeField]
		private GameObject _enemyLeftContainer;
		[SerializeField]
		private Text _enemyLeftText;

		[Header("Tutorial")]
		[SerializeField]
		private Text _weaponName;

		[Header("Career")]
		[SerializeField]
		private GameObject _offerPopup;
		[SerializeField]
		private Text _headerMessage;
		[SerializeField]
		private Image[] _resourceImages;
		[SerializeField]
		private Sprite[] _resourceSprites;
		[SerializeField]
		private Text[] _bonusAmountTexts;
		[SerializeField]
		private Image _buyForImage;
		[SerializeField]
		private Sprite[] _buyForSprites;
		[SerializeField]
		private Text _buyPrice;
		[SerializeField]
		private Button _secondOptionButton;
		/// <summary>
		/// Continuation price in super currency; the coin price is this value times 1000, so 2 here
		/// means 2 dollars or 2000 coins.
		/// </summary>
		private int _continueSuperCurrencyPrice = 2;
		/// <summary>
		/// Shots added to MatchController.Rounds when a Career task without a timer is continued.
		/// </summary>
		private int _bonusShots = 2;
		/// <summary>
		/// Seconds left on the clock after a timed Career continuation, because the move timer is
		/// rewound to round time minus this value.
		/// </summary>
		private int _bonusTime = 2;
		/// <summary>
		/// Result arguments held while the continuation offer is open, so that declining it can
		/// still open the result window with them.
		/// </summary>
		private object _careerArgs;
		/// <summary>
		/// Set once the continuation offer has been shown, so a second loss in the same match goes
		/// straight to the results.
		/// </summary>
		private bool _secondChanceGiven = false;
		/// <summary>
		/// Currency chosen for a paid continuation when the player has no spare energy; read both
		/// by the offer popup and by OnCareerBuyContinuation.
		/// </summary>
		private CurrencyType _buySecondChanceFor;

		[Header("Common")]
		[SerializeField]
		private GameObject _pauseDialog;
		[SerializeField]
		private GameObject _inGameUIContainer;
		[SerializeField]
		private GameObject _messageContainer;
		[SerializeField]
		private GameObject _divergenceMessageContainer;
		[SerializeField]
		private Text _divergenceValueText;
		[SerializeField]
		private Text _messageText;
		[SerializeField]
		private Text _messageMoveNumber;
		[SerializeField]
		private GameObject _shootOffIcon;
		[SerializeField]
		private Color[] _playerColors;
		[SerializeField]
		private Text _afterShotMessage;
		[SerializeField]
		private Text _afterShotScoreValue;
		[SerializeField]
		private GameObject _circleForValue;
		[SerializeField]
		private GameObject _afterShotBackground;
		[SerializeField]
		private GameObject _blackout;
		[SerializeField]
		private Image _winLostBackground;
		[SerializeField]
		private Image _winLostTextImage;
		[SerializeField]
		private Sprite[] _winLostBackgrounds;
		[SerializeField]
		private Sprite[] _winLostTextSprites;		
		[SerializeField]
		private GameObject[] _controls;
		[SerializeField]
		private GameObject[] _bothPlayersUI;
		[SerializeField]
		private Text _timerText;
		/// <summary>
		/// Not serialized; Init takes it from _timerFiller.Fill.
		/// </summary>
		private Image _timerImage;
		[SerializeField]
		private BarFiller _timerFiller;
		[SerializeField]
		private Image _timerBackground;
		[SerializeField]
		private Color[] _localTimerColors;
		[SerializeField]
		private Color[] _enemyTimerColors;
		[SerializeField]
		private MatchResultWindow _matchResultWindow;
		/// <summary>
		/// Set by BothPlayersReady or OfflinePlayerReady; StartingAnimation polls it before hiding
		/// the loading screen.
		/// </summary>
		private bool _bothPlayersReady = false;

		//Только для настройки оружия
		[Header("Только для настройки оружия")]
		[SerializeField]
		private GameObject TestingUI;
		/// <summary>
		/// Score thresholds mapped to the phrase shown after a shot; GetMessageForScore picks the
		/// highest key not above the score.
		/// </summary>
		private Dictionary<float, string> _afterShotMessages;
		#endregion

		#region BaseMethods

		/// <summary>
		/// Инициализация
		/// </summary>
		/// <param name="data"></param>
		public override IEnumerator Init(object data = null)
		{
			//Обаботчик события о том, что оба игрока подключены и готовы к игре! (в игру входит вторым!)
			Observer.Subscribe(GameEvent.BothPlayersReady, OnBothPlayersReady);

			//Обработчики игровых событий
			Observer.Subscribe(GameEvent.PlayerInitiating, ShowBeforeMoveUI);
			// ControlPlayerUI receives an object array with the moving player's id first and timer
			// visibility second.
			Observer.Subscribe(GameEvent.ControlPlayerUI, ControlPlayerUI);
			Observer.Subscribe(GameEvent.MatchFinished, OnGameFinished);
			Observer.Subscribe(GameEvent.WeaponReady, StartTimerUpdate);
			// OnShot is bound to both OnShot and MoveEnded; ShowGameResults removes both bindings
			// and ContinueCareerGame adds them again.
			Observer.Subscribe(GameEvent.OnShot, OnShot);
			// UpdateScores and the end-of-match calls both land in ShowAfterShotMessage, which
			// tells the two apart by the type of element 2.
			Observer.Subscribe(GameEvent.UpdateScores, ShowAfterShotMessage);
			Observer.Subscribe(GameEvent.MoveEnded, OnShot);
			Observer.Subscribe(GameEvent.MatchResultsReady, ShowGameResults);

			Observer.Subscribe(GameEvent.OfflinePlayerReady, OnOfflinePlayerReady);

			//Заполнение данных о текущих игроках
			_localPlayerName.text = DataHolder.Player.Name;

			//Кешируем ссылки на UI элементы
			_timerImage = _timerFiller.Fill;

			//Инициализация UI в соответствии с режимом игры
			InitHUD(MatchInformation.Instance.GameMode.GetModeType());

			//Инициализация словаря с фразами в конце выстрела
			InitAfterShotWords();

			//Показываем заставку на игроке 
			StartCoroutine(StartingAnimation());
			// Init itself ends after one frame; the wait for the players keeps going in the
			// StartingAnimation coroutine.
			yield return null;
		}

		/// <summary>
		/// Инициализация UI в соответсвии с режимом игры
		/// </summary>
		private void InitHUD(ModeType currentMode)
		{
			// Only the HUD for the current mode is turned on.
			switch (currentMode)
			{
				case ModeType.Multiplayer:
					_multiplayerHUD.SetActive(true);

					//Заполнение данных о текущих игроках
					PlayerInfo enemyInfo;
					// Online, the enemy is whichever of the first two players is not the local
					// Photon player. Offline, it is the AI player, or the second player when the
					// first is not AI.
					if (MainSceneManager.Online)
					{
						enemyInfo = MatchInformation.Instance.Players[0].AssosiatedPhotonPlayer.IsLocal ? MatchInformation.Instance.Players[1] : MatchInformation.Instance.Players[0];
						if (enemyInfo.Avatar != null)
						{
							// The sprite spans the whole avatar texture, and its pivot sits at the
							// centre.
							_enemyAvatar.sprite = Sprite.Create(enemyInfo.Avatar, new Rect(0,0, enemyInfo.Avatar.width, enemyInfo.Avatar.height), Vector2.one * 0.5f);
						}
					}
					else
					{
						enemyInfo = MatchInformation.Instance.Players[0].IsAI ? MatchInformation.Instance.Players[0] : MatchInformation.Instance.Players[1];
					}

					_enemyPlayerName.text = MainSceneManager.Online ? enemyInfo.AssosiatedPhotonPlayer.NickName : enemyInfo.Name; //a human opponent's name is its Photon nickname
					if (DataHolder.Player.Avatar != null)
					{
						_localAvatar.sprite = Sprite.Create(DataHolder.Player.Avatar, new Rect(0, 0, DataHolder.Player.Avatar.width, DataHolder.Player.Avatar.height), new Vector2(0.5f, 0.5f));
					}
					break;
				case ModeType.Career:
					_careerHUD.SetActive(true);
					break;
				case ModeType.Practice:
					_practiceHUD.SetActive(true);
					// Practice shows the local player's weapon name, looked up by its id.
					_weaponName.text = DataHolder.GetWeaponByID(MatchInformation.Instance.GetLocalPlayer().WeaponID).Name;
					break;
				case ModeType.Tutorial:
					_tutorialHUD.SetActive(true);
					break;
			}
		}

		/// <summary>
		/// Keys are score thresholds. -1 stands for a timeout, and 0 is a miss, or a retry prompt
		/// in Tutorial. Any positive score takes the phrase of the largest key not above it.
		/// </summary>
		private void InitAfterShotWords()
		{
			_afterShotMessages = new Dictionary<float, string>();
			_afterShotMessages.Add(-1, "TIME OUT");
			if (MatchInformation.Instance.GameMode.GetModeType() == ModeType.Tutorial)
			{
				_afterShotMessages.Add(0, "TRY AGAIN");
			} else
			{
				_afterShotMessages.Add(0, "MISS");
			}
			_afterShotMessages.Add(1, "BAD");
			_afterShotMessages.Add(3, "BAD");
			_afterShotMessages.Add(7, "NOT BAD");
			_afterShotMessages.Add(8, "GOOD");
			_afterShotMessages.Add(9, "GREAT");
			_afterShotMessages.Add(10, "EXCELLENT!");
			_afterShotMessages.Add(11, "FANTASTIC!");
			_afterShotMessages.Add(12, "PERFECT!!!");
		}

		/// <summary>
		/// Сброс подписок
		/// </summary>
		private void OnDestroy()
		{
			// Each handler subscribed in Init, or again in ContinueCareerGame, is removed here.
			Observer.Unsubscribe(OnOfflinePlayerReady);
			Observer.Unsubscribe(OnBothPlayersReady);
			Observer.Unsubscribe(ShowBeforeMoveUI);
			Observer.Unsubscribe(ControlPlayerUI);
			Observer.Unsubscribe(OnGameFinished);
			Observer.Unsubscribe(StartTimerUpdate);
			Observer.Unsubscribe(OnShot);
			Observer.Unsubscribe(ShowGameResults);
			Observer.Unsubscribe(ShowAfterShotMessage);
		}

		#endregion

		#region Common 

		/// <summary>
		/// Wired to the pause UI; it only shows or hides the dialog.
		/// </summary>
		public void OnPauseButton(bool turnOn)
		{
			_pauseDialog.SetActive(turnOn);
		}

		/// <summary>
		/// Continuation is granted only when the ad was watched to the end. A skipped or failed ad
		/// leaves the offer popup open.
		/// </summary>
		public void OnCareerWatchAdForContinuation()
		{
			Advertisement.Show(new ShowOptions
			{
				resultCallback = result =>
				{
					if (result == ShowResult.Finished)
					{
						ContinueCareerGame();
					}
				}
			});
		}

		/// <summary>
		/// Spends one energy while the player has more than one. Otherwise it charges the chosen
		/// currency, for example 2000 coins and 0 dollars when _buySecondChanceFor is coins.
		/// </summary>
		public void OnCareerBuyContinuation()
		{
			if (DataHolder.Player.Energy > 1)
			{
				DataHolder.Player.Energy--;
			}
			else
			{
				int coinCost = _buySecondChanceFor == CurrencyType.coins ? _continueSuperCurrencyPrice * 1000 : 0;
				int dollarCost = _buySecondChanceFor == CurrencyType.dollars ? _continueSuperCurrencyPrice : 0;

				CommonUtils.ChangePlayerBalance(-coinCost, -dollarCost, "buy_career_continuation_for_" + _buySecondChanceFor);
			}
		
			ContinueCareerGame();
		}

		/// <summary>
		/// Parameterless overload for UI buttons; closing this way uses the _careerArgs stored when
		/// the popup was opened.
		/// </summary>
		public void ControlCareerOfferPopup(bool enable)
		{
			ControlCareerOfferPopup(enable, null);
		}

		/// <summary>
		/// Closing the popup means the continuation was declined. The finish banner for a loss
		/// plays, and after 3 seconds the in-game UI is replaced by the result window built from
		/// the stored args.
		/// </summary>
		public void ControlCareerOfferPopup(bool enable, object args)
		{
			_offerPopup.SetActive(enable);
			if (!enable)
			{
				LTSeq seq = LeanTween.sequence(true);
				seq.append(() => {
					// Element 2 is false, so ShowAfterShotMessage takes its finish path and shows
					// the loss banner.
					ShowAfterShotMessage(new object[] { null, null, false });
				});
				seq.append(3);
				seq.append(() =>
				{
					_messageContainer.SetActive(false);
					_inGameUIContainer.SetActive(false);
					_matchResultWindow.Show(MatchInformation.Instance.GameMode.GetModeType(), _careerArgs);
				});
			}
			else
			{
				_careerArgs = args;
			}
		}

		/// <summary>
		/// For a timed task, MoveTimer becomes round time minus _bonusTime; with a 30 second round
		/// it becomes 28, and UpdateTime then shows 2.00 seconds left. Otherwise _bonusShots more
		/// rounds are allowed.
		/// </summary>
		private void ContinueCareerGame()
		{
			_offerPopup.SetActive(false);
			if (MatchInformation.Instance.SingleplayerTask as ITimeContaining != null)
			{
				float roundTime = MatchInformation.Instance.GameMode.GetRoundTime();
				MatchController.MoveTimer = roundTime - _bonusTime;
				// Resets the round counter so the timed task resumes from its first round.
				MatchController.CurrentRound = 0;
			} else
			{
				MatchController.Rounds += _bonusShots;
			}
			MainSceneManager.Playing = true;
			// ShowGameResults unsubscribed OnShot, so it is bound again before the match restarts.
			Observer.Subscribe(GameEvent.OnShot, OnShot);
			Observer.Subscribe(GameEvent.MoveEnded, OnShot);
			Observer.DispatchGameEvent(GameEvent.MatchStarted, true, null, ReceiverGroup.All);
		}

		public void OnClickSound()
		{
			SoundManager.PlaySound(SoundManager.Sounds.Click);
		}
		#endregion

		#region Init

		/// <summary>
		/// Offline there is no opponent panel to show, and readiness is reached as soon as this
		/// event arrives.
		/// </summary>
		private void OnOfflinePlayerReady(object data)
		{
			_enemyPlayerInfo.SetActive(false);
			_bothPlayersReady = true;
		}

		private void OnBothPlayersReady(object data)
		{
			_bothPlayersReady = true;
		}
		#endregion		

		#region UI Контроль во время Game

		/// <summary>
		/// Data is the index of the player about to move. A timed Career move with time already
		/// used skips the banner and asks for the weapon at once.
		/// </summary>
		private void ShowBeforeMoveUI(object data)
		{
			if (MatchInformation.Instance.GameMode.GetModeType() == ModeType.Career && MatchInformation.Instance.GameMode.HasTime() && MatchController.MoveTimer > 0)
			{				
				Observer.DispatchGameEvent(GameEvent.ShowWeapon, true, null, ReceiverGroup.All);
				return;				
			}
			// Устанавливаем дистанцию до цели
			_distanceText.text = "distance: " + TargetController.DistanceToTarget + " m.";
			//Узнаём, локальный ли игрок:
			bool local = true;
			if (MainSceneManager.Online)
			{
				// Online, the move is local when the player's Photon player is the local one;
				// offline, when the player is not AI.
				PhotonPlayer photonPlayer = MatchInformation.Instance.GetPlayer((int)data).AssosiatedPhotonPlayer;
				local = photonPlayer.IsLocal;
			}
			else
			{
				local = !MatchInformation.Instance.GetPlayer((int)data).IsAI;
			}

			//В зависимости от этого значения выводим соответствующее сообщение
			string message = local ? "YOUR MOVE" : "OPPONENT'S MOVE";
			if (MatchInformation.Instance.GameMode.GetModeType() == ModeType.Career)
			{
				message = "PREPARE TO SHOOT";
			}

			// Divergence is how far the target lies beyond the weapon's sighting range, zero when
			// within it; a 350 m target with a 300 m range gives 50, shown as -50.
			float divergence = TargetController.DistanceToTarget > WeaponController.CurrentWeapon.SightingRange ? 
				Mathf.Abs(WeaponController.CurrentWeapon.SightingRange - TargetController.DistanceToTarget) : 0;

			//Подсвечиваем игрок, который ходит
			if (MatchInformation.Instance.GameMode.GetModeType() == ModeType.Multiplayer)
			{
				// The player whose move it is stays fully opaque and the other fades to 0.6 over
				// half a second.
				LeanTween.alphaCanvas(_localPlayerInfo.GetComponent<CanvasGroup>(), local ? 1 : 0.6f, 0.5f);
				LeanTween.alphaCanvas(_enemyPlayerInfo.GetComponent<CanvasGroup>(), local ? 0.6f : 1, 0.5f);
			}			
			Action showMoveMessage = () => {
				ShowMessage(MatchController.CurrentRound + 1, message, divergence, local, () =>
				{
					Observer.DispatchGameEvent(GameEvent.ShowWeapon, true, null, ReceiverGroup.All);
				});
			};
			// In an additional round, the first player's move is preceded by the 2.5 second
			// decisive-shot banner, and the move banner follows it.
			if (MatchInformation.Instance.AdditionalRound && MatchController.ActivePlayerID == MatchController.PlayerIds[0])
			{
				//Покажем сообщение о решающем выстреле
				ShowDecisiveShotMessage(showMoveMessage);				
			} else
            {
				showMoveMessage();
            }
		}

		/// <summary>
		/// Args is an object array used two ways. When element 2 is a bool it means the match is
		/// over, and the win or loss banner is shown. Otherwise the cast throws and the catch
		/// branch reads element 0 as whether the shot came from the local side and element 2 as the
		/// float score.
		/// </summary>
		private void ShowAfterShotMessage(object args)
		{
			object[] received = (object[])args;
			float score = -1;
			bool win = true;

			try
			{
				bool gameWon = (bool)received[2];
				//Если сообщение о выстреле ещё анимируется, ждём его окончания
				if (LeanTween.isTweening(_afterShotMessage.transform.parent.gameObject))
				{
					// If the rating panel is still sliding, the finish banner waits for it. It is
					// checked every half second, six times, for about three seconds in all, and
					// the shown flag makes sure the banner appears at most once.
					LTSeq waitSeq = LeanTween.sequence(true);
					bool shown = false;
					for (int i = 0; i < 6; i++)
					{
						waitSeq.append(0.5f);
						waitSeq.append(() =>
						{
							if (!shown && !LeanTween.isTweening(_afterShotMessage.transform.parent.gameObject))
							{
								shown = true;
								ShowFinishMessage(gameWon);
							}
						});
					}
				}
				else
				{
					ShowFinishMessage(gameWon);
				}
				return;

			}catch
			{
                win = (bool)received[0];
                score = (float)received[2];
                _afterShotMessage.text = GetMessageForScore(score);
                if (MatchInformation.Instance.AdditionalRound)
                {
                    // In an additional round the rating text is enlarged.
                    _afterShotMessage.fontSize = 120;
                }			
            }

            // The score circle is coloured like the side that made the shot.
            _circleForValue.GetComponent<Image>().color = win ? _playerColors[0] : _playerColors[1];
			// The rating panel starts 1500 units to the left, slides to the centre, and later
			// leaves to 1500 on the right before it is hidden.
			_afterShotMessage.transform.parent.localPosition = new Vector3(-1500, _afterShotMessage.transform.parent.localPosition.y, 0);
			float usedTime = Globals.AfterShotAnimationsTime;
			LTSeq seq = LeanTween.sequence(true);
			seq.append(0.25f);
			seq.append(() => {
				// Only a positive score gets the circle and number; a miss or timeout shows the
				// phrase alone.
				if (score > 0)
				{
					_circleForValue.SetActive(true);
					_afterShotScoreValue.gameObject.SetActive(true);
					_afterShotScoreValue.text = score.ToString();
				} else
				{
					_circleForValue.SetActive(false);
					_afterShotScoreValue.gameObject.SetActive(false);
				}
			});
			seq.append(() =>
			{
				SoundManager.PlaySound(SoundManager.Sounds.WooshLow);
				_afterShotMessage.transform.parent.gameObject.SetActive(true);
				LeanTween.moveLocalX(_afterShotMessage.transform.parent.gameObject, 0, usedTime * 0.2f).setEaseOutCubic();
			});
			// With usedTime of 2, the slide-in runs from 0.25 to 0.65 seconds and the slide-out
			// starts at 1.6, so the whole animation ends at usedTime.
			seq.append(usedTime * 0.8f - 0.25f);
			seq.append(() => {
				SoundManager.PlaySound(SoundManager.Sounds.WooshLow);
			});
			seq.append(LeanTween.moveLocalX(_afterShotMessage.transform.parent.gameObject, 1500, usedTime * 0.2f).setEaseInCubic().setOnComplete(() => 
			{
				_afterShotMessage.transform.parent.gameObject.SetActive(false);
			}));
		}

		/// <summary>
		/// Index 0 of the background and text sprite arrays is the win variant and index 1 the loss
		/// variant. The two pieces enter from opposite sides.
		/// </summary>
		private void ShowFinishMessage(bool win)
		{
			SoundManager.PlaySound(win ? SoundManager.Sounds.Win : SoundManager.Sounds.Lose);
			_winLostBackground.sprite = win ? _winLostBackgrounds[0] : _winLostBackgrounds[1];
			_winLostTextImage.sprite = win ? _winLostTextSprites[0] : _winLostTextSprites[1];
			_winLostBackground.transform.position = new Vector3(-3000, _winLostBackground.transform.position.y, 0);
			_winLostTextImage.transform.position = new Vector3(3000, _winLostTextImage.transform.position.y, 0);
			_winLostBackground.transform.parent.gameObject.SetActive(true);
			SoundManager.PlaySound(SoundManager.Sounds.Woosh);
			LeanTween.moveLocalX(_winLostBackground.gameObject, 0, 0.45f).setEaseOutCubic();
			LeanTween.moveLocalX(_winLostTextImage.gameObject, 0, 0.45f).setEaseOutCubic();

			if (MatchInformation.Instance.GameMode.GetModeType() == ModeType.Multiplayer)
			{
				// A multiplayer match that finishes before all rounds are played is reported as
				// the opponent having left. The opponent's nickname is found the same way InitHUD
				// finds the enemy.
				if (MatchController.CurrentRound < MatchController.Rounds)
				{
					string enemyLeft = MatchInformation.Instance.Players[0].AssosiatedPhotonPlayer.IsLocal ?
						MatchInformation.Instance.Players[1].AssosiatedPhotonPlayer.NickName : MatchInformation.Instance.Players[0].AssosiatedPhotonPlayer.NickName;
					_enemyLeftText.text = "<color=#D04444>" + enemyLeft + "</color> has left the match";
				
					// The banner is dropped 1500 units below and then moved back up to its
					// starting height.
					float yPos = _enemyLeftContainer.transform.position.y;
					_enemyLeftContainer.transform.localPosition = new Vector3(0, -1500, 0);
					_enemyLeftContainer.SetActive(true);
					LeanTween.moveY(_enemyLeftContainer, yPos, 0.45f).setEaseOutCubic();
				}
			}
		}

		/// <summary>
		/// Negative scores map to the timeout phrase and zero to the miss phrase. Any other score
		/// walks the keys and keeps the last one not above it, stopping at the first larger key;
		/// with keys in the order they were added, a score of 7.5 passes 7, stops at 8, and gives
		/// NOT BAD.
		/// </summary>
		private string GetMessageForScore(float score)
		{
			string result = string.Empty;
			System.Collections.IEnumerator enumerator = _afterShotMessages.Keys.GetEnumerator();
			if (score < 0)
			{
				result = _afterShotMessages[-1];
			}
			else if (score == 0)
			{
				result = _afterShotMessages[0];
			}
			else
			{
				while (enumerator.MoveNext())
				{
					if (score >= (float)enumerator.Current)
					{
						result = _afterShotMessages[(float)enumerator.Current];
					}
					else
					{
						break;
					}
				}
			}
			return result;			
		}

		/// <summary>
		/// Args is a bool that tells whether the shot was fatal; any other value makes the cast
		/// throw and counts as non-fatal. A fatal shot locks every control.
		/// </summary>
		private void OnShot(object args)
		{
			bool fatalShot = false;
			try
			{
				fatalShot = (bool)args;
				if (fatalShot)
				{
					foreach (var control in _controls)
					{
						control.GetComponent<CanvasGroup>().interactable = false;
					}
				}
			} catch
			{
			}

			// Stopping the coroutines freezes the timer display, which happens after every shot in
			// turn-based modes and after a fatal shot in any mode.
			if (MatchInformation.Instance.GameMode.IsTurnBased || fatalShot)
			{
				StopAllCoroutines();
			}
		}

		/// <summary>
		/// Runs when the weapon is ready and only in timed modes; any earlier timer coroutine is
		/// stopped first so just one updates the bar.
		/// </summary>
		private void StartTimerUpdate(object args)
		{
			if (MatchInformation.Instance.GameMode.HasTime())
			{
				_timerFiller.MaxValue = MatchInformation.Instance.GameMode.GetRoundTime();
				StopAllCoroutines();
				StartCoroutine(UpdateTime(MatchController.MoveTimer));
			}
		}

		/// <summary>
		/// Each frame shows round time minus MatchController.MoveTimer with two decimals, and runs
		/// until a StopAllCoroutines call ends it.
		/// </summary>
		private IEnumerator UpdateTime(float time)
		{
			float usedTime = MatchInformation.Instance.GameMode.GetRoundTime();
			while (true)
			{
				//Высчитываем время
				float timeLeft = usedTime - MatchController.MoveTimer;
				_timerFiller.Value = timeLeft;
				
				_timerText.text = timeLeft.ToString("0.00");
				yield return new WaitForEndOfFrame();
			}
		}

		/// <summary>
		/// The banner stays up for 2.5 seconds, and the optional callback runs after it is hidden.
		/// </summary>
		private void ShowDecisiveShotMessage(System.Action onComplete = null)
		{
			LTSeq seq = LeanTween.sequence(true);
			seq.append(() => {
				_decisiveShotMessage.SetActive(true);
			});
			seq.append(2.5f);
			seq.append(() => {
				_decisiveShotMessage.SetActive(false);
			});
			if (onComplete != null)
			{
				seq.append(onComplete);
			}
		}

		/// <summary>
		/// Colours the banner by whether the move is local, and shows either the move number or the
		/// shoot-off icon in an additional round. The banner slides in over 0.75 seconds, holds for
		/// 1.5 and slides out over 0.75, and onComplete runs once it is off screen, about three
		/// seconds in.
		/// </summary>
		private void ShowMessage(int numberToShow, string text, float divergence, bool local, System.Action onComplete = null)
		{
			if (onComplete == null)
			{
				// A no-op callback lets the slide-out invoke onComplete without a null check.
				onComplete = () => { };
			}
			_messageMoveNumber.transform.parent.GetComponent<Image>().color = local ? _playerColors[0] : _playerColors[1];
			_blackout.SetActive(true);
			if (MatchInformation.Instance.AdditionalRound)
			{
				_messageMoveNumber.gameObject.SetActive(false);
				_shootOffIcon.SetActive(true);
			} else
			{
				_messageMoveNumber.gameObject.SetActive(true);
				_shootOffIcon.SetActive(false);
				_messageMoveNumber.text = numberToShow.ToString();
			}
			
			_messageText.text = text;
			_messageText.color = local ? _playerColors[0] : _playerColors[1];
			SoundManager.PlaySound(SoundManager.Sounds.Woosh);

			//Появление дополнительного сообщения
			if (divergence > 0)
			{
				_divergenceMessageContainer.SetActive(true);
				_divergenceValueText.text = "-" + divergence.ToString();
				// The divergence note enters from the left at height -200 and, after holding,
				// moves down to -360, where it stays until ControlPlayerUI hides it.
				_divergenceMessageContainer.transform.localPosition = new Vector3(-1500, -200, _divergenceMessageContainer.transform.localPosition.z);
				LTSeq shift = LeanTween.sequence(true);
				shift.append(LeanTween.moveLocalX(_divergenceMessageContainer, 0, 0.75f).setEaseInOutCubic());
				shift.append(1.5f);
				shift.append(()=>
				{
					SoundManager.PlaySound(SoundManager.Sounds.Woosh);
				});
				shift.append(LeanTween.moveLocal(_divergenceMessageContainer, new Vector3(0, -360, 0), 0.75f).setEaseInOutCubic());
			} else
			{
				_divergenceMessageContainer.SetActive(false);
			}

			_messageContainer.transform.position = new Vector3(-1500, _messageContainer.transform.position.y, _messageContainer.transform.position.z);
			_messageContainer.SetActive(true);

			LTSeq seq = LeanTween.sequence(true);
			seq.append(LeanTween.moveLocalX(_messageContainer, 0, 0.75f).setEaseInOutCubic());
			seq.append(1.5f);
			seq.append(() =>
			{
				SoundManager.PlaySound(SoundManager.Sounds.Woosh);				
			});
			seq.append(LeanTween.moveLocalX(_messageContainer, 1500, 0.75f).setEaseInOutCubic().setOnComplete(() => {
				_messageContainer.SetActive(false);
				_blackout.SetActive(false);
				onComplete.Invoke();
			}));
		}

		/// <summary>
		/// Acts only when args is a boxed true. It hides transient overlays, cancels every running
		/// LeanTween tween and stops this component's coroutines.
		/// </summary>
		private void OnGameFinished(object args)
		{			
			if (args != null && args is bool && (bool)args)
			{
				_circleForValue.SetActive(false);
				_afterShotScoreValue.gameObject.SetActive(false);
				_decisiveShotMessage.SetActive(false);
				_messageContainer.SetActive(false);
				_blackout.SetActive(false);
				LeanTween.cancelAll();
				StopAllCoroutines();
			}
		}

		#endregion

		#region Control UI

		/// <summary>
		/// Args is an object array: the moving player's id, or -1 offline when the local player is
		/// not the one to move, and whether timers are visible.
		/// </summary>
		private void ControlPlayerUI(object args)
		{
			object[] received = (object[])args;
			bool myMove;
			if (MainSceneManager.Online)
			{
				myMove = PhotonNetwork.player.ID == (int)received[0];
			}
			else
			{
				//Если игра оффлайн, то проверяем наличие ИИ. В случае, если игрок ходит первым - received[0] == -1
				if ((int)received[0] == -1)
				{
					myMove = false;
					if (MatchInformation.Instance.GameMode.GetModeType() == ModeType.Tutorial)
					{
						ControlTutorHUD(false);
					}
				}
				else
				{
					myMove = !MatchInformation.Instance.GetPlayer((int)received[0]).IsAI;
					if (MatchInformation.Instance.GameMode.GetModeType() == ModeType.Tutorial)
					{
						ControlTutorHUD(true);
					}
				}
			}
			//Второй параметр - видимость таймеров
			bool timerVisibility = (bool)received[1];
			// When timers are hidden, the divergence note is hidden too.
			if (!timerVisibility)
			{
				_divergenceMessageContainer.SetActive(timerVisibility);
			}

			// Timer colours switch between the local and enemy sets only outside single player.
			// Index 0 colours the fill and index 1 the background.
			if (!MatchInformation.Instance.GameMode.IsSinglePlayer)
			{
				_timerFiller.Fill.color = myMove ? _localTimerColors[0] : _enemyTimerColors[0];
				_timerBackground.color = myMove ? _localTimerColors[1] : _enemyTimerColors[1];
			}

			// Each control is drawn above the rest, opaque and clickable only on the local
			// player's move. Every entry needs a CanvasGroup; the Canvas is optional.
			foreach(var control in _controls)
			{				
				Canvas canvas = control.GetComponent<Canvas>();
				if (canvas != null)
				{
					canvas.sortingOrder = myMove ? 2 : 0;
				}
				CanvasGroup canvasGroup = control.GetComponent<CanvasGroup>();
				canvasGroup.alpha = myMove ? 1 : 0;
				canvasGroup.interactable = myMove;
			}

			// Modes without a timer turn the shared UI off entirely and skip the visibility toggle
			// below.
			if (!MatchInformation.Instance.GameMode.HasTime())
			{
				foreach(var ui in _bothPlayersUI)
				{
					ui.SetActive(false);
				}
				return;
			}

			foreach (var ui in _bothPlayersUI)
			{
				Canvas canvas = ui.GetComponent<Canvas>();
				if (canvas != null)
				{
					canvas.sortingOrder = timerVisibility ? 2 : 0;
				}
				CanvasGroup canvasGroup = ui.GetComponent<CanvasGroup>();
				canvasGroup.alpha = timerVisibility ? 1 : 0;
				canvasGroup.interactable = timerVisibility;
			}
		}

		/// <summary>
		/// Fades the tutorial HUD in or out over half a second.
		/// </summary>
		private void ControlTutorHUD(bool show)
		{
			LeanTween.alphaCanvas(_tutorialHUD.GetComponent<CanvasGroup>(), show ? 1 : 0, 0.5f).setEaseOutCubic();
		}

		/// <summary>
		/// OnShot(null) counts as a non-fatal shot and stops coroutines in turn-based modes. OnShot
		/// is then unsubscribed so later shots leave the results flow alone. Args is an object
		/// array whose element 0 is whether the local player won.
		/// </summary>
		private void ShowGameResults(object args)
		{
			OnShot(null);
			Observer.Unsubscribe(OnShot);
			LTSeq waiter = LeanTween.sequence(true);
			switch (MatchInformation.Instance.GameMode.GetModeType())
			{
				case ModeType.Multiplayer:
					waiter.append(0.75f);
					waiter.append(()=>
					{
						if (args != null)
						{
							// Element 2 is a bool, so ShowAfterShotMessage shows the finish
							// banner; the result window follows 3 seconds later.
							ShowAfterShotMessage(new object[] { null, null, (bool)((object[])args)[0] });
						}					
					});
					waiter.append(3);
					waiter.append(() =>
					{
						_messageContainer.SetActive(false);
						_inGameUIContainer.SetActive(false);
						_matchResultWindow.Show(MatchInformation.Instance.GameMode.GetModeType(), args);
					});
					break;
				case ModeType.Career:					
					waiter.append(0.75f);
					//Если игрок проиграл, но ему еще не давали шанса продолжить
					if (!(bool)((object[])args)[0] && !_secondChanceGiven)
					{
						//Если шанс не предоставлялся - показываем окно выбора покупки продолжения
						waiter.append(() =>
						{		
							// A timed mode is read as running out of time and any other as running
							// out of ammo. Index 1 of the resource sprites goes with time and
							// index 0 with ammo.
							bool outOfTime = MatchInformation.Instance.GameMode.HasTime();
							_headerMessage.text = "OUT OF " + (outOfTime ? "TIME" : "AMMO");
							foreach (Image resourceImage in _resourceImages)
							{
								resourceImage.sprite = outOfTime ? _resourceSprites[1] : _resourceSprites[0];
							}
							foreach (Text amount in _bonusAmountTexts)
							{
								amount.text = "+" + (outOfTime ? _bonusTime + " <color=#FFFFFFFF>sec</color>" : _bonusShots.ToString());
							}
							
							// With more than one energy the continuation costs one energy, shown
							// with sprite index 2.
							if (DataHolder.Player.Energy > 1)
							{
								_buyForImage.sprite = _buyForSprites[2];									
								_buyPrice.text = "1";
							} else
							{
								//Высчитываем, за какую валюту предоставить продолжение (если денег хватит и там и там, то рольку бросаем)
								if (DataHolder.Player.Currency > _continueSuperCurrencyPrice * 1000)
								{
									if (DataHolder.Player.SuperCurrency > _continueSuperCurrencyPrice)
									{
										_buySecondChanceFor = (CurrencyType)UnityEngine.Random.Range(0, 2);
									} else
									{
										_buySecondChanceFor = CurrencyType.coins;
									}
								} else if (DataHolder.Player.SuperCurrency > _continueSuperCurrencyPrice)
								{
									_buySecondChanceFor = CurrencyType.dollars;
								} else
								{
									_secondOptionButton.interactable = false;
								}
								
								_buyForImage.sprite = _buySecondChanceFor == CurrencyType.coins ? _buyForSprites[0] : _buyForSprites[1];
								_buyPrice.text = _buySecondChanceFor == CurrencyType.coins ? (_continueSuperCurrencyPrice * 1000).ToString() : _continueSuperCurrencyPrice.ToString();
							}
							// The popup keeps args so it can open the result window if the offer
							// is declined. The second-chance flag is set at the same time.
							ControlCareerOfferPopup(true, args);
							_secondChanceGiven = true;
						});
					} else
					{
						waiter.append(() =>
						{
							if (args != null)
							{
								ShowAfterShotMessage(new object[] { null, null, (bool)((object[])args)[0] });
							}
						});
						waiter.append(3);
						waiter.append(() =>
						{
							_messageContainer.SetActive(false);
							_inGameUIContainer.SetActive(false);
							_matchResultWindow.Show(MatchInformation.Instance.GameMode.GetModeType(), args);
						});
					}
					break;
				default:
					// Other modes open the result window right away, with no finish banner.
					waiter.append(() =>
					{
						_messageContainer.SetActive(false);
						_inGameUIContainer.SetActive(false);
						_matchResultWindow.Show(MatchInformation.Instance.GameMode.GetModeType(), args);
					});
					waiter.append(3);
					break;
			}
		}

		#endregion

		/// <summary>
		/// Проиграть перед стартом игры: заставка на танке и тд
		/// </summary>
		private IEnumerator StartingAnimation()
		{
			//Если не оба игрока готовы к игре, то ждем четверть секунды и ждем, пока оба будут готовы
			while (!_bothPlayersReady)
			{
				// Readiness is checked every quarter second; once it is set, the loading screen
				// goes away and MatchStarted is dispatched to all receivers.
				yield return new WaitForSeconds(0.25f);
			}
			//Если оба игрока готовы - выключаем экран загрузки
			_loadingScreen.SetActive(false);			

			//Сообщаем, что игра начинается
			Observer.DispatchGameEvent(GameEvent.MatchStarted, true, null, ReceiverGroup.All);
		}

		#region Click Controllers

		/// <summary>
		/// Called by UI buttons with an event name; only Shoot is handled, and only while
		/// MatchController.CanShoot allows it.
		/// </summary>
		public void OnClickDispatch(string eventToDispatch)
		{
			switch (eventToDispatch)
			{
				case nameof(GameEvent.Shoot):
					if (MatchController.CanShoot)
					{
						Vector3 cameraRotation = Camera.main.transform.rotation.eulerAngles;

						if (MainSceneManager.Online)
						{
							// Online, the shot carries the camera's Euler angles and the target's
							// world position as two float arrays. Offline it carries the angles
							// alone.
							Vector3 targetPos = TargetController.TargetGO.transform.position;
							object[] data = new object[2];
							data[0] = new float[] { cameraRotation.x, cameraRotation.y, cameraRotation.z };
							data[1] = new float[] { targetPos.x, targetPos.y, targetPos.z };
							Observer.DispatchGameEvent(GameEvent.Shoot, false, data, ReceiverGroup.All);
						}
						else
						{
							Observer.DispatchGameEvent(GameEvent.Shoot, false, new float[] { cameraRotation.x, cameraRotation.y, cameraRotation.z }, ReceiverGroup.All);
						}
					}
					break;
				default:
					break;
			}
		}

		#endregion
	}
}
