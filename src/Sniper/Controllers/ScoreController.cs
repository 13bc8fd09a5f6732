/*
 * Keeps the match score display in step with play for four game modes: multiplayer, practice,
 * career and tutorial. Init runs one setup per mode, which builds per-round ScoreItem rows or lays
 * out the career progress bar, and only then subscribes to the Observer events. Scores arrive
 * through UpdateScores and are clamped at zero. Each mode writes them into its round rows and adds
 * them to the players' CurrentScore in MatchInformation, and the totals are then redrawn. The
 * round lists are indexed by MatchController.CurrentRound in several handlers, so they must exist
 * before any event is handled, and at match end the results are handed back to the game mode.
 */
using System.Collections;
using System.Collections.Generic;
using Sniper.Entity;
using Sniper.GameModes;
using Sniper.Misc;
using UnityEngine;
using UnityEngine.UI;

namespace Sniper.Controllers
{
    public class ScoreController : Entity.Initializable
    {
        [Header("Multiplayer")]
        [SerializeField]
        private GameObject _localPlayerScoreTable;

        [SerializeField]
        private GameObject _enemyScoreTable;

        [SerializeField]
        private GameObject _scoreItemPrefab;

        [SerializeField]
        private Text _localPlayerTotalScoreText;

        [SerializeField]
        private Text _enemyTotalScoreText;

        [SerializeField]
        private Color[] _leadingColors;

        [SerializeField]
        private ScoreItem _decisiveLocalScoreItem;

        [SerializeField]
        private ScoreItem _decisiveEnemyScoreItem;

        /// <summary>
        /// One row per round, indexed by round number. In multiplayer this list is reversed after
        /// creation, and in a decisive round a further item is appended at index Rounds.
        /// </summary>
        private List<ScoreItem> _playerScoreItems;
        /// <summary>
        /// Only MultiplayerInit creates this list, so it is only usable in multiplayer.
        /// </summary>
        private List<ScoreItem> _enemyScoreItems;


        [Header("Career")]

        [SerializeField]
        private Slider _progressSlider;

        [SerializeField]
        private Text _progressText;

        [SerializeField]
        private GameObject[] _shots;

        [SerializeField]
        private RectTransform[] _goalIcons;

        [SerializeField]
        private Text[] _starScoresTexts;


        [Header("Practice")]

        [SerializeField]
        private Text _practiceTotalText;

        [SerializeField]
        private Transform _practiceScoreItemContainer;

        /// <summary>
        /// Reads the row for the current round from the chosen side. The side's list must already
        /// have been built by the mode's setup.
        /// </summary>
        public float GetCurrentRoundResult(bool localPlayer = true)
        {
            return localPlayer 
                ? _playerScoreItems[MatchController.CurrentRound].GetScore()
                : _enemyScoreItems[MatchController.CurrentRound].GetScore();
        }

        /// <summary>
        /// Collects every round up to and including the current one. For example, with CurrentRound
        /// 2 this returns three scores taken from rows 0, 1 and 2.
        /// </summary>
        public float[] GetPlayerResults(bool localPlayer = true)
        {
            float[] results = new float[MatchController.CurrentRound + 1];
            List<ScoreItem> scoreItemContainer = localPlayer ? _playerScoreItems : _enemyScoreItems;
            for (int i = 0; i < results.Length; i++)
            {
                results[i] = scoreItemContainer[i].GetScore();
            }
            return results;
        }

        /// <summary>
        /// Each setup is yielded as a nested coroutine, so Init waits for it to finish before
        /// subscribing. That ordering keeps the handlers from indexing lists that are not yet
        /// built.
        /// </summary>
        public override IEnumerator Init(System.Object data = null)
        {
            switch(MatchInformation.Instance.GameMode.GetModeType())
            {
                case ModeType.Multiplayer:
                    yield return MultiplayerInit();
                    break;
                case ModeType.Practice:
                    yield return PracticeInit();
                    break;
                case ModeType.Career:
                    yield return CareerInit();
                    break;
                case ModeType.Tutorial:
                    yield return TutorialInit();
                    break;
                default:
                    break;
            }       

            Observer.Subscribe(GameEvent.UpdateScores, OnScoreChanged);
            Observer.Subscribe(GameEvent.MatchFinished, OnGameOver);
            Observer.Subscribe(GameEvent.PlayerInitiating, OnPlayerChanged); 
            // Only career mode shows a remaining-shots counter, so only it needs the MatchStarted
            // refresh.
            if (MatchInformation.Instance.GameMode.GetModeType() == ModeType.Career)
                Observer.Subscribe(GameEvent.MatchStarted, OnCareerMatchStarted);
            yield return null;
        }

        /// <summary>
        /// Removes all four handlers, including the career one, whatever the mode.
        /// </summary>
        private void OnDestroy()
        {
            Observer.Unsubscribe(OnPlayerChanged);
            Observer.Unsubscribe(OnScoreChanged);
            Observer.Unsubscribe(OnGameOver);
            Observer.Unsubscribe(OnCareerMatchStarted);
        }
        
        /// <summary>
        /// Refreshes the shot icons at match start without deducting a shot.
        /// </summary>
        private void OnCareerMatchStarted(object args)
        {
            UpdateCareerShotsCount();
        }

        /// <summary>
        /// Creates one row per round in each player's table and initialises each row before storing
        /// it.
        /// </summary>
        private IEnumerator MultiplayerInit()
        {

            _playerScoreItems = new List<ScoreItem>();
            _enemyScoreItems = new List<ScoreItem>();


            for (int i = 0; i < MatchController.Rounds; i++)
            {
                ScoreItem localPlayerScoreItem = Instantiate(_scoreItemPrefab, _localPlayerScoreTable.transform).GetComponent<ScoreItem>();
                ScoreItem enemyScoreItem = Instantiate(_scoreItemPrefab, _enemyScoreTable.transform).GetComponent<ScoreItem>();
                localPlayerScoreItem.Init();
                enemyScoreItem.Init();

                _playerScoreItems.Add(localPlayerScoreItem);
                _enemyScoreItems.Add(enemyScoreItem);   
            }

            // Only the local list is reversed, so local index 0 refers to the last row
            // instantiated, while enemy index 0 stays the first.
            _playerScoreItems.Reverse();

            // Shows the starting totals straight away rather than waiting for the first score.
            UpdatePlayerScores();

            yield return null;
        }

        /// <summary>
        /// The slider's maximum is the third goal, so the bar fills at that goal. Each goal also
        /// needs a matching goal icon and star text.
        /// </summary>
        private IEnumerator CareerInit()
        {
            _progressSlider.maxValue = MatchInformation.Instance.SingleplayerTask.Goals[2];
            _progressSlider.value = 0.0f;
            _progressSlider.wholeNumbers = true;

            // The shots panel, found three parents above the first shot icon, is shown only when
            // the current task implements IShotContaining.
            _shots[0].transform.parent.parent.parent.gameObject.SetActive(MatchInformation.Instance.SingleplayerTask is Entity.Career.IShotContaining);
            var sliderHandle = _progressSlider.handleRect;

            // Places each goal icon by moving the slider to that goal and waiting for the end of
            // the frame so layout has moved the handle. The icon then copies the handle's
            // position.
            for (int i = 0; i < MatchInformation.Instance.SingleplayerTask.Goals.Length; i++)
            {
                _progressSlider.value = MatchInformation.Instance.SingleplayerTask.Goals[i];
                yield return new WaitForEndOfFrame();
                _goalIcons[i].transform.position = _progressSlider.handleRect.position;
                _starScoresTexts[i].text = MatchInformation.Instance.SingleplayerTask.Goals[i].ToString();
            }
            // Resets the bar after the icons have been placed, so play starts from zero.
            _progressSlider.value = 0.0f;
            _progressText.text = "0";
        }

        /// <summary>
        /// Same row setup as multiplayer, but with one list under the practice container and no
        /// reversal.
        /// </summary>
        private IEnumerator PracticeInit()
        {

            _playerScoreItems = new List<ScoreItem>();

            for (int i = 0; i < MatchController.Rounds; i++)
            {
                ScoreItem practiceScoreItem = Instantiate(_scoreItemPrefab, _practiceScoreItemContainer).GetComponent<ScoreItem>();             
                practiceScoreItem.Init();

                _playerScoreItems.Add(practiceScoreItem);
            }

            UpdatePlayerScores();

            yield return null;
        }

        /// <summary>
        /// Registers this controller with the Tutorial mode and builds rows in the local player's
        /// table. Unlike the other setups, it does not draw totals.
        /// </summary>
        private IEnumerator TutorialInit()
        {
            (MatchInformation.Instance.GameMode as Tutorial).SetScoreController(this);
            _playerScoreItems = new List<ScoreItem>();

            for (int i = 0; i < MatchController.Rounds; i++)
            {
                ScoreItem practiceScoreItem = Instantiate(_scoreItemPrefab, _localPlayerScoreTable.transform).GetComponent<ScoreItem>();
                practiceScoreItem.Init();

                _playerScoreItems.Add(practiceScoreItem);
            }
            yield return null;
        }


        #region Score control methods


        /// <summary>
        /// The event data is the player ID boxed as an int. Only multiplayer reacts to a player's
        /// turn starting.
        /// </summary>
        private void OnPlayerChanged(System.Object data)
        {
            int playerID = (int)data;



            switch (MatchInformation.Instance.GameMode.GetModeType())
            {
                case ModeType.Multiplayer:
                    OnMultiplayerPlayerInitiating(playerID);
                    break;
                case ModeType.Practice:
                    break;
                case ModeType.Career:
                    break;
                case ModeType.Tutorial:
                    break;
            }
      
        }

        /// <summary>
        /// Marks the current round's row of whichever side is about to shoot. Online, the side is
        /// decided by Photon's local flag, and offline by whether the player is AI.
        /// </summary>
        private void OnMultiplayerPlayerInitiating(int playerID)
        {
            // The activeInHierarchy check means the decisive bars are brought in only once, on the
            // first turn after an additional round is flagged.
            if (MatchInformation.Instance.AdditionalRound && !_decisiveLocalScoreItem.gameObject.activeInHierarchy)
            {
                AnimateAndInitDecisiveBars();
                
            }

            if (MainSceneManager.Online)
            {
                if (MatchInformation.Instance.GetPlayer(playerID).AssosiatedPhotonPlayer.IsLocal)
                {
                    _playerScoreItems[MatchController.CurrentRound].SetMove();

                }
                else
                {
                    _enemyScoreItems[MatchController.CurrentRound].SetMove();
                }
            }
            else if (!MatchInformation.Instance.GetPlayer(playerID).IsAI)
            {
                _playerScoreItems[MatchController.CurrentRound].SetMove();
            }
            else
            {
                _enemyScoreItems[MatchController.CurrentRound].SetMove();
            }
        }

        /// <summary>
        /// Resets both decisive items and flags them as additional moves. It then shifts them 1500
        /// units off screen, local to the left and enemy to the right, and appends them to the
        /// round lists so the next round index reaches them.
        /// </summary>
        private void AnimateAndInitDecisiveBars()
        {       
            _decisiveLocalScoreItem.Init();
            _decisiveLocalScoreItem.SetAdditionalMove();
            Vector3 localPlacement = _decisiveLocalScoreItem.transform.localPosition;

            LeanTween.moveLocalX(_decisiveLocalScoreItem.gameObject, localPlacement.x, 0.5f);
            // For example, a placement x of 200 starts the local bar at -1300 before it slides
            // back.
            _decisiveLocalScoreItem.transform.localPosition = new Vector3(localPlacement.x - 1500.0f, localPlacement.y, localPlacement.z);
            _decisiveLocalScoreItem.gameObject.SetActive(true);

            _decisiveEnemyScoreItem.Init();
            _decisiveEnemyScoreItem.SetAdditionalMove();

            Vector3 enemyPlacement = _decisiveEnemyScoreItem.transform.localPosition;

            _decisiveEnemyScoreItem.transform.localPosition = new Vector3(enemyPlacement.x + 1500.0f, enemyPlacement.y, enemyPlacement.z);
            _decisiveEnemyScoreItem.gameObject.SetActive(true);

            _playerScoreItems.Add(_decisiveLocalScoreItem);
            _enemyScoreItems.Add(_decisiveEnemyScoreItem);

            // Both bars tween back to their stored positions over half a second.
            LeanTween.moveLocalX(_decisiveLocalScoreItem.gameObject, localPlacement.x, 0.5f);
            LeanTween.moveLocalX(_decisiveEnemyScoreItem.gameObject, enemyPlacement.x, 0.5f);

        }

        /// <summary>
        /// The event payload is an object array of local-player flag, move number and score.
        /// </summary>
        private void OnScoreChanged(System.Object args)
        {
            object[] finalArgs = (object[])args;
            bool localPlayer = (bool)finalArgs[0];
            int moveNumber = (int)finalArgs[1];
            float score = (float)finalArgs[2];

            // Negative scores count as zero, so -5 neither lowers a total nor shows on a row.
            if (score < 0.0f)
                score = 0.0f;

            switch (MatchInformation.Instance.GameMode.GetModeType())
            {
                case ModeType.Multiplayer:
                    ProcessMultiplayerScores(localPlayer, moveNumber, score);
                    break;
                case ModeType.Practice:
                    ProcessPracticeScores(moveNumber, score);
                    break;
                case ModeType.Career:
                    ProcessCareerScore(moveNumber, score);
                    break;
                case ModeType.Tutorial:
                    ProcessTutorialScores(moveNumber, score);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Writes the score into the shooter's row, then maps the local flag to an index into
        /// Players. For example, if Players[0] is remote and localPlayer is true, the shooter is 1.
        /// </summary>
        private void ProcessMultiplayerScores(bool localPlayer, int moveNumber, float score)
        {
            List<ScoreItem> scoreItemContainer = localPlayer ? _playerScoreItems : _enemyScoreItems;

            scoreItemContainer[moveNumber].SetScore(score, localPlayer);

            int shooterID = 0;
            if (localPlayer)
                shooterID = MatchInformation.Instance.Players[0].AssosiatedPhotonPlayer.IsLocal ? 0 : 1;
            else
                shooterID = !MatchInformation.Instance.Players[0].AssosiatedPhotonPlayer.IsLocal ? 0 : 1;

            // In an additional round, the score is stored as DecisiveShot instead of being added,
            // so the running totals stay unchanged.
            if (!MatchInformation.Instance.AdditionalRound)
                MatchInformation.Instance.Players[shooterID].CurrentScore += score;
            else
                MatchInformation.Instance.Players[shooterID].DecisiveShot = score;

            UpdatePlayerScores();
        }

        /// <summary>
        /// Adds the score to player 0 and to the slider. The slider keeps whole numbers and stops
        /// at its maximum, so 7 plus 2.6 shows 10, and the bar text can trail CurrentScore once the
        /// third goal is passed.
        /// </summary>
        private void ProcessCareerScore(int moveNumber, float score)
        {
            MatchInformation.Instance.Players[0].CurrentScore += score;

            _progressSlider.value += score;
            _progressText.text = _progressSlider.value.ToString();
            UpdateCareerShotsCount(true);
        }

        /// <summary>
        /// Shots left is Rounds minus CurrentRound, and one less right after a shot. For example,
        /// with 5 rounds, round 1 and a shot just taken, icons 0 to 2 stay active.
        /// </summary>
        private void UpdateCareerShotsCount(bool shot = false)
        {
            int shotsLeft = MatchController.Rounds - MatchController.CurrentRound;
            if (shot)
                --shotsLeft;
            
            for (int i = 0; i < _shots.Length; i++)
            {
                _shots[i].SetActive(i < shotsLeft);
            }
        }

        /// <summary>
        /// Records the tutorial shot without redrawing totals, since the tutorial shows only its
        /// rows.
        /// </summary>
        private void ProcessTutorialScores(int moveNumber, float score)
        {
            _playerScoreItems[moveNumber].SetScore(score, true);
            MatchInformation.Instance.Players[0].CurrentScore += score;
        }

        private void ProcessPracticeScores(int moveNumber, float score)
        {
            _playerScoreItems[moveNumber].SetScore(score, true);
            MatchInformation.Instance.Players[0].CurrentScore += score;
            UpdatePlayerScores();
        }

        /// <summary>
        /// The local index comes from Photon only online and is 0 otherwise. Totals are truncated
        /// for display, so 12.9 shows "12".
        /// </summary>
        private void UpdatePlayerScores()
        {
            int localID = 0;
            if (MainSceneManager.Online)
                localID = MatchInformation.Instance.Players[0].AssosiatedPhotonPlayer.IsLocal ? 0 : 1;

            int score = (int)MatchInformation.Instance.Players[localID].CurrentScore;

            switch (MatchInformation.Instance.GameMode.GetModeType())
            {
                case ModeType.Multiplayer:
                    _localPlayerTotalScoreText.text = score.ToString();
                    break;
                case ModeType.Practice:
                    _practiceTotalText.text = score.ToString();
                    break;
                default:
                    break;
             
            }
       

            // Outside single-player modes, the enemy total is drawn too. The higher total gets its
            // side's leading colour, and a tie leaves both white.
            if (!MatchInformation.Instance.GameMode.IsSinglePlayer)
            {
                int enemyID = localID == 0 ? 1 : 0;

                score = (int)MatchInformation.Instance.Players[enemyID].CurrentScore;
                _enemyTotalScoreText.text = score.ToString();
                           
                // This recomputes the same index as localID, taken as the other side of enemyID.
                int localPlayerID = enemyID == 0 ? 1 : 0;

                _localPlayerTotalScoreText.color = MatchInformation.Instance.Players[localPlayerID].CurrentScore > MatchInformation.Instance.Players[enemyID].CurrentScore 
                    ? _leadingColors[0] : Color.white;
                _enemyTotalScoreText.color = MatchInformation.Instance.Players[enemyID].CurrentScore > MatchInformation.Instance.Players[localPlayerID].CurrentScore 
                    ? _leadingColors[1] : Color.white;
            }          
        }

        /// <summary>
        /// Multiplayer and practice pass both round lists to the game mode. Career passes the
        /// slider value, which is rounded and capped, and tutorial passes player 0's raw total.
        /// </summary>
        private void OnGameOver(System.Object data)
        {
            switch (MatchInformation.Instance.GameMode.GetModeType())
            {
                case ModeType.Multiplayer:
                    MatchInformation.Instance.GameMode.OnGameFinished(new List<ScoreItem>[] { _playerScoreItems, _enemyScoreItems });
                    break;
                case ModeType.Practice:
                    MatchInformation.Instance.GameMode.OnGameFinished(new List<ScoreItem>[] { _playerScoreItems, _enemyScoreItems });
                    break;
                case ModeType.Career:
                    MatchInformation.Instance.GameMode.OnGameFinished(_progressSlider.value);
                    break;
                case ModeType.Tutorial:
                    MatchInformation.Instance.GameMode.OnGameFinished(MatchInformation.Instance.Players[0].CurrentScore);
                    break;
                default:
                    break;
            }            
        }

        #endregion
    }
}
