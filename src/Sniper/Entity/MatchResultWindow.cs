/*
 * Shows the end-of-match screen for each game mode, grants the match rewards with animations and
 * routes the player to the next step. Show sets the map background and picks one of four panels by
 * mode. Multiplayer and Career run long coroutines that fill in the panel and hide the action
 * buttons off-screen. They then pay out rewards through MakeReward, show newly unlocked
 * achievements, and finally slide the buttons back in. MakeReward moves the player's balance and
 * experience and animates the counters. A level crossed during the experience animation sets
 * _levelUp, which MakeReward picks up to play the level-up popup and its super-currency reward.
 */
using UnityEngine;
using System.Collections;
using Sniper.GameModes;
using Sniper.Menu.CustomUI;
using Sniper.Networking;
using Sniper.Utils;
using Sniper.Misc;
using Sniper.Menu.CustomUI.Animations;
using UnityEngine.UI;
using Sniper.Menu;
using UnityEngine.SocialPlatforms;
using TheNextFlow.UnityPlugins;
using Sniper.Entity;
using System;
using System.Globalization;
using UnityEngine.Advertisements;

namespace Sniper.Entity {

	public class MatchResultWindow : MonoBehaviour {

		#region Animation Params
		/// <summary>
		/// Base duration in seconds for a reward sliding in or out; most waits in the reward and
		/// achievement routines are multiples of it.
		/// </summary>
		[Header("Animations")]
		[SerializeField] private float _rewardMoveTime = 1f;
		#endregion

		#region Common UI declarations
		/// <summary>
		/// Root panels, one per mode; Show activates only the one that matches the mode it is
		/// given.
		/// </summary>
		[Header("common")]
		[SerializeField] private GameObject _multiplayerResults;
		[SerializeField] private GameObject _careerResults;
		[SerializeField] private GameObject _practiceResults;
		[SerializeField] private GameObject _tutorialResults;
		/// <summary>
		/// Used as the achievement badge icon when an achievement has no icon of its own.
		/// </summary>
		[SerializeField] private Sprite _emptyAchievementSprite;
		[SerializeField] private Image _background;

		/// <summary>
		/// Set from the first element of the args array in the Career and Multiplayer routines, and
		/// used to pick win or lose visuals, buttons and rewards.
		/// </summary>
		private bool _matchWon;
		#endregion

		#region Multiplayer UI declarations
		[Header("Multiplayer")]
		[SerializeField] private Text _levelName;
		[SerializeField] private Text _localPlayerName;
		[SerializeField] private Image _localPlayerAvatar;
		[SerializeField] private Image _enemyPlayerAvatar;
		[SerializeField] private Text _enemyPlayerName;
		[SerializeField] private Text _localPlayerTotalScore;
		[SerializeField] private Text _enemyPlayerTotalScore;
		[SerializeField] private Text _rewardValue;
		[SerializeField] private Text _betValue;
		/// <summary>
		/// Indexed 0 for a win and 1 for a loss, the same as _matchResultAdButtonViews.
		/// </summary>
		[SerializeField] private GameObject[] _winBeams;
		[SerializeField] private GameObject[] _winCrowns;
		/// <summary>
		/// Details: winner is 0 index and second is 1 index.
		/// </summary>
		[SerializeField] private GameObject[] _matchResultAdButtonViews;

		[SerializeField] private BarFiller _expSlider;
		[SerializeField] private Text _levelText;
		[SerializeField] private Text _currencyBalanceText;
		[SerializeField] private Text _superCurrencyBalanceText;
		[SerializeField] private GameObject _localBox;
		[SerializeField] private GameObject _enemyBox;
		[SerializeField] private GameObject _menuButton;
		[SerializeField] private GameObject _nextMatchButton;
		[SerializeField] private GameObject _adsButton;
		[SerializeField] private Reward _rewardPrefab;
		[SerializeField] private Reward _achievementRewardPrefab;
		[SerializeField] private Transform _rewardContainer;
		/// <summary>
		/// True from the start of the multiplayer result sequence until its finally block ends.
		/// </summary>
		private bool _animating;

		[SerializeField] private CanvasGroup _levelUpContainer;
		[SerializeField] private Image _blueLight;
		[SerializeField] private Image _whiteLight;
		[SerializeField] private Text _lvlUpPopupLevelText;
		[SerializeField] private GameObject _lvlContainer;
		/// <summary>
		/// Set by AnimateExpFiller when the bar reaches its end. MakeReward reads and clears it
		/// after a reward slides out, then plays LevelUpAnimation.
		/// </summary>
		private bool _levelUp;

		#endregion

		#region Career UI
		[Header("Career")]
		[SerializeField] private Text _careerLevelName;
		[SerializeField] private Image _headerImg;
		/// <summary>
		/// Indexed by the star count on a win; element 0 is the header used on a loss.
		/// </summary>
		[SerializeField] private Sprite[] _headerSprites;
		[SerializeField] private GameObject[] _winObjects;
		[SerializeField] private GameObject[] _loseObjects;
		[SerializeField] private Image _medalIcon;
		[SerializeField] private Text _careerScoreValue;
		[SerializeField] private BarFiller _careerExpSlider;
		[SerializeField] private Text _careerLvlText;
		[SerializeField] private Text _careerCurrency;
		[SerializeField] private Text _careerSuperCurrency;
		[SerializeField] private Text _energy;
		/// <summary>
		/// Indexed by stars minus one, so a win with 1 star uses element 0.
		/// </summary>
		[SerializeField] private Texture2D[] _medalTextures;
		[SerializeField] private GameObject _nextCareerTaskButton;
		[SerializeField] private GameObject _careerWinMenuButton;
		[SerializeField] private GameObject _careerLoseMenuButton;
		[SerializeField] private GameObject _careerWinReplayButton;
		[SerializeField] private GameObject _careerLoseReplayButton;
		[SerializeField] private GameObject _careerWatchAdButton;
		/// <summary>
		/// Becomes true after a rewarded ad plays to the end. The navigation buttons then skip
		/// their interstitial ad.
		/// </summary>
		private bool _adShown;
		#endregion

		#region Common Logic
		/// <summary>
		/// The background path comes from the multiplayer level when one is set, and otherwise from
		/// the singleplayer task, so one of the two must be non-null. The texture is wrapped in a
		/// sprite pivoted at its centre. args is passed on unchanged, and each mode expects its own
		/// layout of it.
		/// </summary>
		public void Show(ModeType currentMode, object args)
		{
			string backgroundPath = MatchInformation.Instance.MultiplayerLevel != null ? MatchInformation.Instance.MultiplayerLevel.BackgroundPath : MatchInformation.Instance.SingleplayerTask.BackgroundPath;
			Texture2D _mapPreview = Resources.Load(backgroundPath) as Texture2D;
			GetComponent<Image>().sprite = Sprite.Create(_mapPreview, new Rect(0f, 0f, _mapPreview.width, _mapPreview.height), Vector2.one * 0.5f);
			gameObject.SetActive(true);
			// A mode with no case here activates the window but fills no panel.
			switch (currentMode)
			{
				case ModeType.Multiplayer:
					ShowMultiplayerResultScreen(args);
					break;
				case ModeType.Practice:
					ShowPracticeResultWindow(args);
					break;
				case ModeType.Career:
					ShowCareerResultsWindow(args);
					break;
				case ModeType.Tutorial:
					ShowTutorResults(args);
					break;
			}
		}

		public void OnNextCareerButton()
		{
			// Each navigation button shows an interstitial only when no rewarded ad has finished
			// on this screen, then starts the next step.
			if (!_adShown)
				AdsProvider.ShowInter();
			MainSceneManager.Instance.InstantNewGame(true);
		}

		/// <summary>
		/// A replay needs at least one energy point; with zero energy only a toast appears and no
		/// game starts.
		/// </summary>
		public void OnReplayCareerButton() {
			GoogleAnalyticsV4.instance.LogEvent ("career", "matchresult_button", "replay", 1);
			if (DataHolder.Player.Energy > 0) {
				if (!_adShown)
					AdsProvider.ShowInter ();
				MainSceneManager.Instance.InstantNewGame (false);
			} else
				AndroidNativePopups.OpenToast ("Not enough energy.", AndroidNativePopups.ToastDuration.SHORT);
		}

		/// <summary>
		/// Career's rewarded ad; CareerAdShown gives one energy when the ad finishes.
		/// </summary>
		public void OnWatchAdCareerButton()
		{
			GoogleAnalyticsV4.instance.LogEvent("watchAd", "adRequest_matchResult", "user_requests_ad_for_reward_career", 1);
			if (Advertisement.IsReady())
			{
				Advertisement.Show(new ShowOptions { resultCallback = CareerAdShown });
			}
			else
			{
				AndroidNativePopups.OpenToast("Sorry, ad unavailable. Try again later", AndroidNativePopups.ToastDuration.SHORT);
			}
		}

		/// <summary>
		/// Only a Finished result pays out. Skipped or failed ads change nothing and leave the
		/// interstitial enabled. The energy label is refreshed at once because the career panel is
		/// already showing.
		/// </summary>
		public void CareerAdShown(ShowResult result)
		{
			if (result == ShowResult.Finished)
			{
				_adShown = true;
				DataHolder.Player.Energy++;
				_energy.text = DataHolder.Player.Energy.ToString();
			}
		}

		/// <summary>
		/// Multiplayer's rewarded ad; OnAdShown pays the level fee as currency when it finishes.
		/// </summary>
		public void WatchVideoButton()
		{
			GoogleAnalyticsV4.instance.LogEvent("watchAd", "adRequest_matchResult", "user_requests_ad_for_reward", 1);
			if (Advertisement.IsReady())
			{
				Advertisement.Show(new ShowOptions { resultCallback = OnAdShown });
			}
			else
			{
				AndroidNativePopups.OpenToast("Sorry, ad unavailable. Try again later", AndroidNativePopups.ToastDuration.SHORT);
			}
		}

		public void BackToMenuButton() {
			if (!_adShown)
				AdsProvider.ShowInter();
			MainSceneManager.Instance.LeaveRoom();
		}

		public void NextMatchButton() {
			if (!_adShown)
				AdsProvider.ShowInter();
			MainSceneManager.Instance.InstantNewGame(false);
		}

		//Multiplayer logic
		private void OnAdShown(ShowResult result) {
			// A finished ad marks _adShown and starts the reward animation; other results do
			// nothing.
			if (result == ShowResult.Finished) {
				_adShown = true;
				StartCoroutine(AdRewardRoutine());
			}
		}

		/// <summary>
		/// Moves the three buttons off-screen by 1500 units, left, right and down, so they cannot
		/// be pressed while the fee reward plays. Afterwards only the menu and next-match buttons
		/// return; the ads button is turned off so the ad reward can't be claimed twice on this
		/// screen.
		/// </summary>
		private IEnumerator AdRewardRoutine()
		{
			Vector3 initAdsButtonPos = _adsButton.transform.position;
			Vector3 initMenuButtonPos = _menuButton.transform.position;
			Vector3 initNextMatchButtonPos = _nextMatchButton.transform.position;

			_adsButton.transform.position = new Vector3(initAdsButtonPos.x,
				initAdsButtonPos.y - 1500f);
			_menuButton.transform.position = new Vector3(initMenuButtonPos.x - 1500f, initMenuButtonPos.y);
			_nextMatchButton.transform.position = new Vector3(initNextMatchButtonPos.x + 1500, initNextMatchButtonPos.y);

			yield return MakeReward(Reward.RewardType.Currency, MatchInformation.Instance.MultiplayerLevel.Fee);
			_adsButton.SetActive(false);
			LeanTween.move(_menuButton, initMenuButtonPos, 0.5f).setEaseOutCubic();
			LeanTween.move(_nextMatchButton, initNextMatchButtonPos, 0.5f).setEaseOutCubic();
		}

		/// <summary>
		/// The panel is activated before the coroutine starts, so its children are visible while
		/// the routine fills them in.
		/// </summary>
		private void ShowCareerResultsWindow(object args)
		{
			_careerResults.SetActive(true);
			StartCoroutine(ShowCareerResultsRoutine(args));
		}
	

		/// <summary>
		/// args must be an object array of [bool won, int stars, int deltaStars]. deltaStars scales
		/// the rewards and is clamped to zero when negative.
		/// </summary>
		private IEnumerator ShowCareerResultsRoutine(object args)
		{
			object[] data = args as object[];
			_matchWon = (bool) data[0];
			int stars = (int) data[1];
			int deltaStars = (int)data[2];
			if (deltaStars < 0)
				deltaStars = 0;
			// The header shows element 0 on a loss and the sprite for the star count on a win.
			_careerLevelName.text = "LEVEL " + MatchInformation.Instance.SingleplayerTask.ID;
			//Header
			Sprite headerSprite = _headerSprites[0];
			if (_matchWon)
			{
				headerSprite = _headerSprites[stars];
			}
			_headerImg.sprite = headerSprite;

			// Win and lose objects are toggled in opposite ways, so exactly one set is visible.
			for (int i = 0; i < _winObjects.Length; i++)
			{
				_winObjects[i].SetActive(_matchWon);
			}

			for (int j = 0; j < _loseObjects.Length; j++)
			{
				_loseObjects[j].SetActive(!_matchWon);
			}
			// Balances are shown with space-separated groups through the "### ### ##0" format, the
			// same form ChangeNumberValueInText parses back.
			_careerCurrency.text = CommonUtils.RemoveEmptySpaces(DataHolder.Player.Currency.ToString("### ### ##0"));
			_careerSuperCurrency.text = CommonUtils.RemoveEmptySpaces(DataHolder.Player.SuperCurrency.ToString("### ### ##0"));
			_energy.text = DataHolder.Player.Energy.ToString();
			// The bar holds only the progress inside the current level. For example, with a
			// cut-off of 1000, a cap of 1500 and 1200 experience, the bar runs 0 to 500 and stands
			// at 200.
			var expCutOff = CommonUtils.GetExpToCutOff(DataHolder.Player.Experience);
			_careerExpSlider.MaxValue = CommonUtils.GetExpCap(DataHolder.Player.Experience) - expCutOff;
			_careerExpSlider.Value = DataHolder.Player.Experience - expCutOff;
			_careerLvlText.text = DataHolder.Player.Level.ToString();
			// The three buttons are chosen by outcome: on a win menu, next task and replay; on a
			// loss menu, replay and watch ad. Each is pushed 1500 units off-screen and tweened
			// back only after rewards and achievements finish.
			GameObject _leftButton = _matchWon ? _careerWinMenuButton : _careerLoseMenuButton;
			GameObject _rightButton = _matchWon ? _nextCareerTaskButton : _careerLoseReplayButton;
			GameObject _midButton = _matchWon ? _careerWinReplayButton : _careerWatchAdButton;
			var initLeftButtonPos = _leftButton.transform.position;
			var initRightButtonPos = _rightButton.transform.position;
			var initMidButtonPos = _midButton.transform.position;
			_leftButton.transform.position = new Vector3(initLeftButtonPos.x - 1500f, initLeftButtonPos.y);
			_rightButton.transform.position = new Vector3(initRightButtonPos.x + 1500f, initRightButtonPos.y);
			_midButton.transform.position = new Vector3(initMidButtonPos.x, initMidButtonPos.y - 1500f);
			if (_matchWon)
			{
				// Medal texture uses stars minus one, so a win must report 1 or more stars within
				// the array's range.
				Texture2D _medalTexture = _medalTextures[stars - 1];
				_medalIcon.sprite = Sprite.Create(_medalTexture, new Rect(0f, 0f, _medalTexture.width, _medalTexture.height),
					new Vector2(0.5f, 0.5f));
				// The displayed score is capped at the third goal; for example a score of 130 with
				// Goals[2] of 120 shows 120.
				float score = MatchInformation.Instance.Players[0].CurrentScore;
				if (score > MatchInformation.Instance.SingleplayerTask.Goals[2])
					score = MatchInformation.Instance.SingleplayerTask.Goals[2];
				_careerScoreValue.text = score.ToString();

				// The next-task button is hidden on the last career level and when the player
				// lacks a weapon of the next level's aim type. Any exception thrown while looking
				// up the next level also hides it.
				try
				{
					if (MatchInformation.Instance.SingleplayerTask.ID == Globals.CareerLevelsCount)
					{
						_nextCareerTaskButton.SetActive(false);
					}
					else if (!DataHolder.Player.HasWeaponOfType(LevelManager.Instance.GetSingleplayerlevel(MatchInformation.Instance.SingleplayerTask.ID + 1).UsedAimType))
					{
						_nextCareerTaskButton.SetActive(false);
					}
				}
				catch
				{
					_nextCareerTaskButton.SetActive(false);
				}

				// Rewards scale with deltaStars. For example, RewardXp 50 and deltaStars 2 give
				// 100 experience. A zero delta gives none, and the matching MakeReward step is
				// skipped.
				int rewardExp = MatchInformation.Instance.SingleplayerTask.RewardXp * deltaStars;
				if (rewardExp > 0) {
					yield return MakeReward (Reward.RewardType.Exp, rewardExp);
				}
				int rewardMoney = MatchInformation.Instance.SingleplayerTask.RewardCurrency * deltaStars;
				if (rewardMoney > 0) {
					yield return MakeReward (Reward.RewardType.Currency, rewardMoney);
				}
			}
			// The buttons' slide-in sits in a finally block, so it runs once the achievement step
			// ends.
			try
			{
				yield return CheckAchievementsRoutine();
			} finally
			{
				LeanTween.move(_leftButton, initLeftButtonPos, 0.5f).setEaseOutCubic();
				LeanTween.move(_rightButton, initRightButtonPos, 0.5f).setEaseOutCubic();
				LeanTween.move(_midButton, initMidButtonPos, 0.5f).setEaseOutCubic();
			}
		}

		/// <summary>
		/// Practice and tutorial give no rewards. The panel fades to full opacity over half a
		/// second, then the room is left automatically.
		/// </summary>
		private void ShowPracticeResultWindow(object args) {
			_practiceResults.SetActive(true);
			LeanTween.alphaCanvas(_practiceResults.GetComponent<CanvasGroup>(), 1f, 0.5f).setEaseOutCubic().setOnComplete(() => {
				MainSceneManager.Instance.LeaveRoom();
			});
		}

		private void ShowTutorResults(object args) {
			_tutorialResults.SetActive(true);
			LeanTween.alphaCanvas(_tutorialResults.GetComponent<CanvasGroup>(), 1f, 0.5f).setEaseOutCubic().setOnComplete(() => {
				MainSceneManager.Instance.LeaveRoom();
			});
			// Unlocked as the panel appears, before the fade completes.
			MobileServicesManager.Instance.UnlockAchievement(MobileServicesManager.Achievement.CompleteTutorial);
		}

		//Multiplayer logic
		private void ShowMultiplayerResultScreen(object args) {
			_multiplayerResults.SetActive(true);
			StartCoroutine(ShowMultiplayerResultScreenRoutine(args));
		}

		/// <summary>
		/// args must be an object array of [bool won, ScoreItem[] local scores, ScoreItem[] enemy
		/// scores]. The buttons are hidden first and tweened back in the finally block at the end.
		/// </summary>
		private IEnumerator ShowMultiplayerResultScreenRoutine(object args)
		{
			_animating = true;
			Vector3 initAdsButtonPos = _adsButton.transform.position;
			Vector3 initMenuButtonPos = _menuButton.transform.position;
			Vector3 initNextMatchButtonPos = _nextMatchButton.transform.position;

			_adsButton.transform.position = new Vector3(initAdsButtonPos.x,
				initAdsButtonPos.y - 1500f);
			_menuButton.transform.position = new Vector3(initMenuButtonPos.x - 1500f, initMenuButtonPos.y);
			_nextMatchButton.transform.position = new Vector3(initNextMatchButtonPos.x + 1500, initNextMatchButtonPos.y);

			object[] data = args as object[];
			_matchWon = (bool) data[0];
			ScoreItem[] _localPlayerScores = (ScoreItem[]) data[1];
			ScoreItem decisiveLocalResult; 
			// A sixth score item, when present, is the decisive result added to the shown total.
			ExtractDecisiveResult(_localPlayerScores, out decisiveLocalResult);
			ScoreItem[] _enemyPlayerScores = (ScoreItem[]) data[2];
			ScoreItem decisiveEnemyResult;
			ExtractDecisiveResult(_enemyPlayerScores, out decisiveEnemyResult);
			Array.Reverse(_enemyPlayerScores);
			_levelName.text = MatchInformation.Instance.MultiplayerLevel.Name;
			_localPlayerName.text = DataHolder.Player.Name;
			int index = 0;
			// index ends as the local player's slot in Players. Online it is the slot whose Photon
			// player is local. Offline it is the slot that is not the AI, so an AI in slot 0 puts
			// the local player in slot 1.
			if (MainSceneManager.Online)
			{
				_enemyPlayerName.text = MatchInformation.Instance.Players[0].AssosiatedPhotonPlayer.IsLocal ? MatchInformation.Instance.Players[1].AssosiatedPhotonPlayer.NickName : MatchInformation.Instance.Players[0].AssosiatedPhotonPlayer.NickName;
				index = MatchInformation.Instance.Players[0].AssosiatedPhotonPlayer.IsLocal ? 0 : 1;
				// The enemy avatar is replaced only when that player has one; otherwise the
				// prefab's sprite stays.
				if (MatchInformation.Instance.Players[index == 0 ? 1 : 0].Avatar != null)
				{
					Texture2D _enemyTexture = MatchInformation.Instance.Players[index == 0 ? 1 : 0].Avatar;
					_enemyPlayerAvatar.sprite = Sprite.Create(_enemyTexture, new Rect(0f, 0f, _enemyTexture.width, _enemyTexture.height), new Vector2(0.5f, 0.5f));
				}
			}
			else{
				_enemyPlayerName.text = MatchInformation.Instance.Players[0].IsAI ? MatchInformation.Instance.Players[0].Name : MatchInformation.Instance.Players[1].Name;
				index = MatchInformation.Instance.Players[0].IsAI ? 1 : 0;
			}

			if (DataHolder.Player.Avatar != null)
			{
				_localPlayerAvatar.sprite = Sprite.Create(DataHolder.Player.Avatar, new Rect(0f, 0f, DataHolder.Player.Avatar.width, DataHolder.Player.Avatar.height),
					new Vector2(0.5f, 0.5f));
			}
			// Without a decisive score the plain CurrentScore is shown. Otherwise the sum is shown
			// with one decimal and a dot separator, for example 42 plus 3.5 shows "45.5".
			var decisive = decisiveLocalResult != null ? decisiveLocalResult.GetScore() : 0f;
			_localPlayerTotalScore.text = decisive == 0f ? MatchInformation.Instance.Players[index].CurrentScore.ToString() : (MatchInformation.Instance.Players[index].CurrentScore + decisive).ToString("F1", CultureInfo.InvariantCulture);
			// index now flips to the enemy's slot for the second total.
			index = index == 0 ? 1 : 0;
			decisive = decisiveEnemyResult != null ? decisiveEnemyResult.GetScore() : 0f;
			_enemyPlayerTotalScore.text = decisive == 0f ? MatchInformation.Instance.Players[index].CurrentScore.ToString() : (MatchInformation.Instance.Players[index].CurrentScore + decisive).ToString("F1", CultureInfo.InvariantCulture);
			// Both labels show the fee. A win later pays Fee times two, so a fee of 100 shows 100
			// here and pays 200.
			_rewardValue.text = MatchInformation.Instance.MultiplayerLevel.Fee.ToString();
			_betValue.text = MatchInformation.Instance.MultiplayerLevel.Fee.ToString();
			Texture2D newBackground = Resources.Load(MatchInformation.Instance.MultiplayerLevel.BackgroundPath) as Texture2D;
			_background.sprite = Sprite.Create(newBackground, new Rect(0f, 0f, newBackground.width, newBackground.height), Vector2.one * 0.5f);
			// From here index means outcome, 0 for a win and 1 for a loss, and it picks the beam,
			// ad button view and crown.
			index = _matchWon ? 0 : 1;
			_winBeams[index].SetActive(true);
			_matchResultAdButtonViews[index].SetActive(true);

			//General windows
			_currencyBalanceText.text = CommonUtils.RemoveEmptySpaces(DataHolder.Player.Currency.ToString("### ### ##0"));
			_superCurrencyBalanceText.text = CommonUtils.RemoveEmptySpaces(DataHolder.Player.SuperCurrency.ToString("### ### ##0"));
			// Same within-level bar setup as the career panel, applied to the multiplayer bar.
			int expCutOff = CommonUtils.GetExpToCutOff(DataHolder.Player.Experience);
			_expSlider.MaxValue = CommonUtils.GetExpCap(DataHolder.Player.Experience) - expCutOff;
			_expSlider.Value = DataHolder.Player.Experience - expCutOff;
			_levelText.text = DataHolder.Player.Level.ToString();

			// Both player boxes start 1500 units off opposite sides and slide in over half a
			// second; the wait after it lets them land before the crown drops.
			Vector3 _localBoxInitPos = _localBox.transform.position;
			Vector3 _enemyBoxInitPos = _enemyBox.transform.position;
			_localBox.transform.position = new Vector3(_localBoxInitPos.x - 1500f, _localBoxInitPos.y);
			_enemyBox.transform.position = new Vector3(_enemyBoxInitPos.x + 1500f, _enemyBoxInitPos.y);
			LeanTween.moveX(_enemyBox, _enemyBoxInitPos.x, 0.5f).setEaseOutCubic();
			LeanTween.moveX(_localBox, _localBoxInitPos.x, 0.5f).setEaseOutCubic();
			yield return new WaitForSeconds(0.5f);
			// The crown starts 500 units above its place and bounces down over 1.5 seconds, and
			// the rewards begin half a second after it starts falling.
			Vector3 initCrownPos = _winCrowns[index].transform.position;
			_winCrowns[index].transform.position = new Vector3(initCrownPos.x, initCrownPos.y + 500f);
			_winCrowns[index].SetActive(true);
			LeanTween.move(_winCrowns[index], initCrownPos, 1.5f).setEaseOutBounce();
			yield return new WaitForSeconds(0.5f);
			// Experience is paid for both outcomes, using WinExp or LoseExp; currency is paid only
			// on a win.
			yield return MakeReward(Reward.RewardType.Exp, _matchWon ? MatchInformation.Instance.MultiplayerLevel.WinExp : MatchInformation.Instance.MultiplayerLevel.LoseExp);
			if (_matchWon)
			{
				yield return MakeReward(Reward.RewardType.Currency, MatchInformation.Instance.MultiplayerLevel.Fee*2);
			}

			try
			{
				yield return CheckAchievementsRoutine();
			} finally {
				LeanTween.move(_adsButton, initAdsButtonPos, 0.5f).setEaseOutCubic();
				LeanTween.move(_menuButton, initMenuButtonPos, 0.5f).setEaseOutCubic();
				LeanTween.move(_nextMatchButton, initNextMatchButtonPos, 0.5f).setEaseOutCubic();
				// Cleared in the finally block together with the button slide-in.
				_animating = false;
			}
		}

		/// <summary>
		/// Shorthand that slides the reward to the container's local origin.
		/// </summary>
		IEnumerator MakeReward(Reward.RewardType type, int value, float delayBeforeSpend = 0f, float delayBeforeVanish = 0f)
		{
			yield return MakeReward(type, value, Vector3.zero, delayBeforeSpend, delayBeforeVanish);
		}

		/// <summary>
		/// Runs in order: slide in from 1500 units right of moveToPos, wait 1.5 move times plus
		/// delayBeforeSpend, spend and apply by type, wait delayBeforeVanish, slide out and
		/// destroy. With a move time of 1 and no delays, a currency reward takes about 3.5 seconds
		/// before any level-up popup.
		/// </summary>
		IEnumerator MakeReward(Reward.RewardType type, int value, Vector3 moveToPos, float delayBeforeSpend = 0f, float delayBeforeVanish = 0f)
		{
			Reward _reward = Instantiate(_rewardPrefab.gameObject, _rewardContainer).GetComponent<Reward>();
			_reward.Init(type, value);
			_reward.transform.localPosition = new Vector3(moveToPos.x + 1500f, moveToPos.y);
			SoundManager.PlaySound(SoundManager.Sounds.Woosh);
			LeanTween.moveLocal(_reward.gameObject, moveToPos, _rewardMoveTime).setEaseOutCubic();
			yield return new WaitForSeconds(_rewardMoveTime * 1.5f);
			yield return new WaitForSeconds(delayBeforeSpend);
			
			_reward.Spend();

			// The mode name becomes part of the reason string passed with balance changes, for
			// example "match_finished_Career".
			string sourceMode = MatchInformation.Instance.GameMode.GetModeType().ToString();

			switch (type) {
			case Reward.RewardType.Exp:
				// The target bar and labels depend on mode: the multiplayer widgets in Multiplayer
				// and the career widgets in any other mode.
				BarFiller _expFiller = MatchInformation.Instance.GameMode.GetModeType() == ModeType.Multiplayer ? _expSlider : _careerExpSlider;
				EmissionAnimation.Emit (_reward.transform.position, _expFiller.transform.position, type);
				yield return new WaitForSeconds (_rewardMoveTime);
				// The old experience is read before the AddExp event is dispatched, so the bar
				// animates from the value it was showing.
				int oldExp = DataHolder.Player.Experience;
				NetworkingObserver.Dispatch (NetworkingEvent.OnMatchFinished, RequestManager.RequestType.AddExp, value);
				yield return AnimateExpFiller (value, oldExp);
				break;
			case Reward.RewardType.Currency:
				UnityEngine.UI.Text _currencyText = MatchInformation.Instance.GameMode.GetModeType() == ModeType.Multiplayer ? _currencyBalanceText : _careerCurrency;
                EmissionAnimation.Emit (_reward.transform.position, _currencyText.transform.position, type);
				// The label counts up from the callback, after the balance change reports back, so
				// it animates to the updated Currency value.
				CommonUtils.ChangePlayerBalance (value, 0, "match_finished_" + sourceMode, true, () => {
					StartCoroutine (ChangeNumberValueInText (_currencyText, DataHolder.Player.Currency));
				});
				yield return new WaitForSeconds (_rewardMoveTime);
				break;
			case Reward.RewardType.SuperCurrency:
				UnityEngine.UI.Text _superCurrencyText = MatchInformation.Instance.GameMode.GetModeType() == ModeType.Multiplayer ? _superCurrencyBalanceText : _careerSuperCurrency;
				EmissionAnimation.Emit (_reward.transform.position, _superCurrencyText.transform.position, type);
				CommonUtils.ChangePlayerBalance (0, value, "match_finished_" + sourceMode, false, () => {
					StartCoroutine (ChangeNumberValueInText (_superCurrencyText, DataHolder.Player.SuperCurrency));
				});
				yield return new WaitForSeconds(_rewardMoveTime);
				break;
			}

			yield return new WaitForSeconds(delayBeforeVanish);
			SoundManager.PlaySound(SoundManager.Sounds.Woosh);
			// The reward leaves to local x -1500 and is destroyed when the tween completes. The
			// routine waits only half the move time before moving on, so the next reward can start
			// while this one is still leaving.
			LeanTween.moveLocalX(_reward.gameObject, -1500f, _rewardMoveTime).setEaseInCubic().setOnComplete(() => 
			{
				Destroy(_reward.gameObject); 
			});
			yield return new WaitForSeconds(_rewardMoveTime * 0.5f);
			// A level-up found during the experience animation plays after the reward has gone.
			// The flag is cleared first, so the super-currency reward inside LevelUpAnimation does
			// not start a second popup.
			if (_levelUp) {
				_levelUp = false;
				yield return new WaitForSeconds(_rewardMoveTime * 0.5f);
				yield return LevelUpAnimation(DataHolder.Player.Level);
			}
		}
		#endregion

		/// <summary>
		/// Slides a badge for one achievement in, pays any currency tied to its ID, then slides it
		/// out. When the exit finishes, a PlayerPrefs key named by the achievement ID is set to 1,
		/// so CheckAchievementsRoutine will not show it again.
		/// </summary>
		private IEnumerator ShowAchievementReward(AchievementView achievement)
		{
			Reward _achievementReward = Instantiate(_achievementRewardPrefab.gameObject, _rewardContainer).GetComponent<Reward>();
			Sprite _achievementSprite = _emptyAchievementSprite;
			if (achievement.Icon != null)
				_achievementSprite = achievement.Icon;
			_achievementReward.Init(_achievementSprite, achievement.Name);
			_achievementReward.transform.localPosition = new Vector3(1500f, 0f);
			SoundManager.PlaySound(SoundManager.Sounds.Woosh);
			Vector2 _lowerVector = Vector2.zero;

			// In Career the badge first heads for (-200, -15), then a quarter move later rises to
			// (0, 254), leaving space below for the coin rewards. Other modes park it at the
			// centre.
			if (MatchInformation.Instance.GameMode.GetModeType() == ModeType.Career) {
				_lowerVector = new Vector2 (-200f, -15f);
				LeanTween.moveLocal (_achievementReward.gameObject, _lowerVector, _rewardMoveTime).setEaseOutCubic ();
				yield return new WaitForSeconds (_rewardMoveTime * 0.25f);
				SoundManager.PlaySound (SoundManager.Sounds.WooshLow);
				LeanTween.moveLocal (_achievementReward.gameObject, new Vector2 (0f, 254f), _rewardMoveTime * 0.5f).setEaseOutCubic ();
			} else
				LeanTween.moveLocal (_achievementReward.gameObject, _lowerVector, _rewardMoveTime).setEaseOutCubic ();
			yield return new WaitForSeconds(_rewardMoveTime * 1.5f);
			// delay is how long a Career badge waits at the end for the reward coroutines it
			// starts without waiting on them.
			float delay = _rewardMoveTime * 2f;

			int currencyReward;
			int superCurrencyReward;
			if (CommonUtils.GetRewardValue(achievement.GoogleID, out currencyReward, out superCurrencyReward)) {
				// In Career, when the currency reward is positive, the rewards run as separate
				// coroutines beside the badge. With both kinds, currency goes to (450, -15) and
				// vanishes two move times late, and super currency goes to (150, -15) and is spent
				// two move times late. The wait then grows to four move times. Other modes pay
				// super currency and then currency one after the other.
				if (MatchInformation.Instance.GameMode.GetModeType () == ModeType.Career) {
					if (currencyReward > 0) {
						if (superCurrencyReward > 0) {
							StartCoroutine (MakeReward (Reward.RewardType.Currency, currencyReward, new Vector3(450f, -15f), 0f, _rewardMoveTime * 2f));
							StartCoroutine (MakeReward (Reward.RewardType.SuperCurrency, superCurrencyReward, new Vector3(150f, -15f), _rewardMoveTime * 2f));
							delay += _rewardMoveTime * 2f;
						} else
							StartCoroutine (MakeReward (Reward.RewardType.Currency, currencyReward, new Vector3(150f, 0f)));
					}
				} else {
					if (superCurrencyReward > 0) {
						yield return MakeReward (Reward.RewardType.SuperCurrency, superCurrencyReward);
					}
					if (currencyReward > 0) {
						yield return MakeReward (Reward.RewardType.Currency, currencyReward);
					}
				}
			}
			yield return new WaitForSeconds (_rewardMoveTime * 0.5f);
			LeanTween.moveLocal (_achievementReward.gameObject, Vector2.zero, _rewardMoveTime * 0.5f).setEaseOutCubic ();
			yield return new WaitForSeconds (_rewardMoveTime * 1.25f);
			SoundManager.PlaySound(SoundManager.Sounds.Woosh);
			LeanTween.moveLocalX(_achievementReward.gameObject, -1500f, _rewardMoveTime).setEaseInCubic().setOnComplete(() => 
				{
					Destroy(_achievementReward.gameObject);
					PlayerPrefs.SetInt(achievement.GoogleID, 1);
				});
			// Career waits out the parallel rewards; other modes already waited on theirs and wait
			// one move time.
			if (MatchInformation.Instance.GameMode.GetModeType () == ModeType.Career) {
				yield return new WaitForSeconds (delay);
			} else
				yield return new WaitForSeconds(_rewardMoveTime);
		}

		/// <summary>
		/// Shows, one after another, each achievement the mobile service reports unlocked whose
		/// PlayerPrefs flag is still 0. A null achievement list shows nothing.
		/// </summary>
		private IEnumerator CheckAchievementsRoutine()
		{
			if (MainSceneManager.Instance.GetAchievementViews() != null)
			{
				foreach (var achievement in MainSceneManager.Instance.GetAchievementViews())
				{
					if (MobileServicesManager.Instance.IsAchievementUnlocked(achievement.GoogleID) &&
					    PlayerPrefs.GetInt(achievement.GoogleID, 0) == 0)
					{
						yield return ShowAchievementReward(achievement);
					}
				}
			}
		}

		/// <summary>
		/// Counts a label toward newValue, one step per frame, each step a fifth of the remaining
		/// gap and at least 1. For example, 100 to 200 goes 120, 136, 148 and so on, ending with
		/// single steps. Text that doesn't parse after spaces are removed starts the count at 0.
		/// </summary>
		private IEnumerator ChangeNumberValueInText(Text textComponent, int newValue)
		{
			int currentValue = 0;
			try	{
				currentValue = int.Parse (textComponent.text.Replace(" ", string.Empty));
			}
			catch {
			}
			while(currentValue != newValue) {
				int step = Mathf.Abs(newValue - currentValue)  / 5;
				step = step == 0? 1 : step;
				currentValue += currentValue > newValue ? -step : step;
				textComponent.text = CommonUtils.RemoveEmptySpaces(currentValue.ToString("### ### ###"));
				yield return new WaitForEndOfFrame ();
			}
			// After the loop the final value is written with the "##0" format, so a zero balance
			// shows a digit.
			yield return new WaitForEndOfFrame ();
			textComponent.text = CommonUtils.RemoveEmptySpaces(newValue.ToString("### ### ##0"));
		}

		/// <summary>
		/// Adds experience to whichever bar matches the mode, ten points at a time when more than
		/// ten remain and the bar has room, otherwise one point. One step runs every 0.01 seconds.
		/// </summary>
		private IEnumerator AnimateExpFiller(int add, int oldExp) {
			int newExpValue = oldExp + add;
			BarFiller _workingExpFiller = MatchInformation.Instance.GameMode.GetModeType() == ModeType.Multiplayer ? _expSlider : _careerExpSlider;
			while(add > 0) {
				if (add > 10 && _workingExpFiller.MaxValue - _workingExpFiller.Value >= 10f) { // a step of 10 never passes the bar's end, so the level up below is seen
					_workingExpFiller.Value += 10f;
					add -= 10;
				}
				else {
					_workingExpFiller.Value++;
					add--;
				}
				// On reaching the bar's end, the bar is reset to 0 with the range of the level
				// that newExpValue falls in. For example, with the bar at 95 of 100 and 30 to add,
				// five single steps fill it. After the reset, two steps of 10 and five of 1 place
				// 25 in the new range.
				if (_workingExpFiller.Value == _workingExpFiller.MaxValue) {
					int cutOff = CommonUtils.GetExpToCutOff(newExpValue);
					_workingExpFiller.MaxValue = CommonUtils.GetExpCap(newExpValue) - cutOff;
					_workingExpFiller.Value = 0;
					int lvl = CommonUtils.ExpToLevel(newExpValue);
					if (MatchInformation.Instance.GameMode.GetModeType () == ModeType.Multiplayer) { //Multiplayer
						_levelText.text = lvl.ToString();
					}
					else if (MatchInformation.Instance.GameMode.GetModeType () == ModeType.Career) {
						_careerLvlText.text = lvl.ToString();
					}
					_levelUp = true;
				}
				yield return new WaitForSeconds(0.01f);
			}
		}

		/// <summary>
		/// Fades in the popup with the new level, pulses the two lights and pops the level
		/// container in with an elastic scale. After a second it pays that level's super-currency
		/// reward, then shrinks and fades the popup and turns it off.
		/// </summary>
		private IEnumerator LevelUpAnimation(int newLevel) {
			_levelUpContainer.alpha = 0f;
			_lvlUpPopupLevelText.text = newLevel.ToString();
			_levelUpContainer.gameObject.SetActive(true);
			_lvlContainer.transform.localScale = Vector3.zero;
			SoundManager.PlaySound(SoundManager.Sounds.LevelUp);
			LeanTween.scale(_blueLight.gameObject, _blueLight.transform.localScale * 0.9f, 3f).setEaseInOutCubic().setLoopClamp();
			LeanTween.scale(_whiteLight.gameObject, _whiteLight.transform.localScale * 0.9f, 3f).setEaseInOutCubic().setLoopClamp();
			LeanTween.alphaCanvas(_levelUpContainer, 1f, 0.5f).setEaseOutCubic().setOnComplete(() => {
				LeanTween.scale(_lvlContainer, Vector3.one, 0.5f).setEaseOutElastic();
			});
			yield return new WaitForSeconds(1f);
			yield return MakeReward(Reward.RewardType.SuperCurrency, CommonUtils.GetSuperCurrencyRewardForLevel(newLevel));
			LeanTween.scale(_lvlContainer, Vector3.zero, 0.5f).setEaseInElastic().setOnComplete(() => {
				LeanTween.alphaCanvas(_levelUpContainer, 0f, 0.5f).setEaseInCubic().setOnComplete(() => {
					_levelUpContainer.gameObject.SetActive(false);
				});
			});
		}

		/// <summary>
		/// A source with more than five items gives its sixth item, at index 5, as the decisive
		/// result; five or fewer give null.
		/// </summary>
		private void ExtractDecisiveResult(ScoreItem[] source, out ScoreItem decisiveResult)
		{
			if (source.Length > 5)
			{
				ScoreItem[] directScores = new ScoreItem[5];
				decisiveResult = source[5];
				for (int i = 0; i < directScores.Length; i++)
				{
					directScores[i] = source[i];
				}
				source = directScores;
			}
			else
			{
				decisiveResult = null;
			}
		}
	}
}
