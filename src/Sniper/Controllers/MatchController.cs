/*
 * Runs the match as a sequence of moves driven by Observer events, keeping the shared static
 * state: the active player, the current round, the move timer and whether shooting is allowed.
 * Init reads the game mode and sets up the players; online, it also polls until two ready players
 * are in the room. Proceed prepares each move by raising InitTarget and PlayerInitiating.
 * WeaponReady starts the move and its timer. OnShot scores the shot, and MoveEnded either starts
 * the next move or asks the mode whether the match is over.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Sniper.Entity;
using Sniper.Entity.Career;
using Sniper.GameModes;
using Sniper.Misc;
using Sniper.Utils;
using UnityEngine;

namespace Sniper.Controllers
{
    public class MatchController : Initializable
    {
        /// <summary>
        /// Seconds elapsed in the current move; TimerEnumerator advances it only while CanShoot is
        /// set, and Proceed resets it only in turn-based modes.
        /// </summary>
        public static float MoveTimer;
        private static int _currentRound = 0;
        public static int CurrentRound { get { return _currentRound; } set { _currentRound = value; } }
        public static int ActivePlayerID;
        // для офлайна и вабинара
        public static List<int> PlayerIds { get; private set; }
        [SerializeField]
        private AudioSource _backgroundMusicSource;
        public static int Rounds = 7;
        public static bool CanShoot { get; private set; }
        private PhotonView _viewForOwnershipTransfer;
        private BaseMode _mode;

        /// <summary>
        /// Online, the master client moves first and PlayerIds is filled later by
        /// WaitForPlayersReady. Offline, player 0 moves first, and a second id of 1 is added only
        /// in multiplayer mode.
        /// </summary>
        public override IEnumerator Init(object data = null)
        {
            _mode = MatchInformation.Instance.GameMode;
            Rounds = _mode.GetRounds();
            PlayerIds = new List<int>();

			if (MainSceneManager.Online)
			{
                ActivePlayerID = PhotonNetwork.room.MasterClientId;
                _viewForOwnershipTransfer = Camera.main.GetComponent<PhotonView>();
            }
			else
			{
			    ActivePlayerID = 0;
			    PlayerIds.Add(0);

			    if (_mode is MultiplayerMode) { PlayerIds.Add(1); }
            }
            CurrentRound = 0;
            MoveTimer = 0f;
            
            Observer.Subscribe(GameEvent.WeaponReady, StartMove);
            Observer.Subscribe(GameEvent.OnShot,OnShot);
            Observer.Subscribe(GameEvent.AfterShotAnimationsFinished,OnAfterMoveAnimationsFinished);
            Observer.Subscribe(GameEvent.MoveEnded, OnMoveEnded);
            Observer.Subscribe(GameEvent.StartOfflineMatch, StartOfflineMatch);
            Observer.Subscribe(GameEvent.MatchStarted, OnMatchStarted);
            Observer.Subscribe(GameEvent.MatchFinished, OnMatchFinishedBeforehand);

			if (MainSceneManager.Online)
			{
                StartCoroutine(WaitForPlayersReady());
			}

            yield return null;
        }
        
        private void OnMatchStarted(object args)
        {
            Proceed();
            AudioClip clip = null;
            if (MatchInformation.Instance.MultiplayerLevel != null)
            {
                clip = Resources.Load(MatchInformation.Instance.MultiplayerLevel.BackgroundSoundPath) as AudioClip;
            }
            else if (MatchInformation.Instance.SingleplayerTask != null)
            {
                clip = Resources.Load(MatchInformation.Instance.SingleplayerTask.BackgroundSoundPath) as AudioClip;
            }
            SoundManager.PlayAmbient(_backgroundMusicSource, clip);
        }

        private void OnDestroy()
        {
            Observer.Unsubscribe(OnMatchStarted);
            Observer.Unsubscribe(StartMove);
            Observer.Unsubscribe(OnShot);
            Observer.Unsubscribe(OnAfterMoveAnimationsFinished);
            Observer.Unsubscribe(OnMoveEnded);
            Observer.Unsubscribe(StartOfflineMatch);
            Observer.Unsubscribe(OnMatchFinishedBeforehand);
        }

        private void StartOfflineMatch(object data)
        {
            GameEvent ev = _mode.IsSinglePlayer
                ? GameEvent.OfflinePlayerReady
                : GameEvent.BothPlayersReady;
            Observer.DispatchGameEvent(ev, true, null, ReceiverGroup.All);
            
            AudioClip clip = null;
            if (MatchInformation.Instance.MultiplayerLevel != null)
            {
                clip = Resources.Load(MatchInformation.Instance.MultiplayerLevel.BackgroundSoundPath) as AudioClip;
            }
            else if (MatchInformation.Instance.SingleplayerTask != null)
            {
                clip = Resources.Load(MatchInformation.Instance.SingleplayerTask.BackgroundSoundPath) as AudioClip;
            }
            SoundManager.PlayAmbient(_backgroundMusicSource, clip);
        }

        /// <summary>
        /// Polls every 0.5 s. Each poll adds 0.5 to the total, so after 20 unsuccessful polls (10
        /// s) the fee is returned and the room is left. PlayerIds is rebuilt on every poll, so it
        /// reflects the final player list when the loop ends.
        /// </summary>
        private IEnumerator WaitForPlayersReady()
        {
            var initiating = true;
            float waitTimeTotal = 0;
            var waitTime = 10;
            while (initiating)
            {
                if (waitTimeTotal >= waitTime)
                {
                    //return money back & refund to lobby
                    CommonUtils.ChangePlayerBalance(MatchInformation.Instance.MultiplayerLevel.Fee, 0, "online_player_not_ready:fee_returned");
                    MainSceneManager.Instance.LeaveRoom();
                    yield break;
                }

                var playerList = PhotonNetwork.playerList;
                // The loop ends only with at least two players who all have IsPlayerReady set to
                // true.
                initiating = playerList.Length < 2; //both players must be in the room and ready
                foreach (var player in playerList)
                {
                    var props = player.CustomProperties;
                    if (!props.ContainsKey("IsPlayerReady") || !(bool) props["IsPlayerReady"])
                    {
                        //this detects when player was not yet initialized, so he does not has "IsPlayerReady" tag, and we must not proceed to game
                        initiating = true;
                        break;
                    }
                }

                PlayerIds = new List<int>();
                foreach (var player in playerList)
                {
                    PlayerIds.Add(player.ID);
                }
                waitTimeTotal += 0.5f;

                yield return new WaitForSeconds(0.5f);
            }

            //PlayerIDs[0] == room.masterId must be TRUE ALWAYS
            if (PlayerIds[0] != PhotonNetwork.room.MasterClientId)
            {
                var t = PlayerIds[0];
                PlayerIds[0] = PlayerIds[1];
                PlayerIds[1] = t;
            }
            Observer.DispatchGameEvent(GameEvent.BothPlayersReady, true, null, ReceiverGroup.All);
        }

        private void OnMatchFinishedBeforehand(object args)
        {
            StopMove();
            StopAllCoroutines();
        }

        /// <summary>
        /// args holds marker coordinates, which are scored by TargetController. A first value of -1
        /// marks a timeout and scores -1. Turn-based modes stop the move timer here so it cannot
        /// also time out.
        /// </summary>
        private void OnShot(object args)
        {
            CanShoot = false;

            var input = (float[])args;
            var markerCoords = new Vector2(input[0], input[1]);
            var points = TargetController.GetScoreForPoint(markerCoords);

            if (input[0] == -1)
            {
                points = -1;
                //if it was timeout then first float == -1
            }
            BroadcastScore(points);
            if (_mode.IsTurnBased)
            {
                StopAllCoroutines();
            }
        }

        /// <summary>
        /// The payload is a flag for whether the active player is the local player online or the
        /// human player offline, followed by the round and the score.
        /// </summary>
        private void BroadcastScore(float score)
        {
            var data = new object[3];
            if (MainSceneManager.Online)
            {
                data[0] = ActivePlayerID == PhotonNetwork.player.ID;
            }
            else
            {
                data[0] = !MatchInformation.Instance.GetPlayer(ActivePlayerID).IsAI;
            }
            data[1] = CurrentRound;
            data[2] = score;
            Observer.DispatchGameEvent(GameEvent.UpdateScores, true, data, ReceiverGroup.All);
        }

        private void OnAfterMoveAnimationsFinished(object args)
        {
            // A false payload tells OnMoveEnded and the bot's StopAction that the move did not end
            // by timeout.
            Observer.DispatchGameEvent(GameEvent.MoveEnded, false, false, ReceiverGroup.All);
        }

        /// <summary>
        /// Does nothing unless a game is in progress. A timed single-player task ends as soon as
        /// player 0 reaches its third goal score. Otherwise the next target and the active player
        /// are announced.
        /// </summary>
        private void Proceed()
        {
            if (!MainSceneManager.Playing)
            {
                return;
            }

            if (_mode.IsSingleplayerTask && (MatchInformation.Instance.SingleplayerTask is ITimeContaining) //the last career task stays set in other modes
                && (MatchInformation.Instance.Players[0].CurrentScore >= MatchInformation.Instance.SingleplayerTask.Goals[2]))
            {
                _backgroundMusicSource.Stop();
                // Unsubscribing before raising MatchFinished keeps this controller's own handler
                // from being called by that dispatch.
                Observer.Unsubscribe(OnMatchFinishedBeforehand);
                Observer.DispatchGameEvent(GameEvent.MatchFinished, false, null, ReceiverGroup.All);
                StopMove(false);
                StopAllCoroutines();
                enabled = false;
            }
            else
            {
                Observer.DispatchGameEvent(GameEvent.InitTarget, true, null, ReceiverGroup.All);
                Observer.DispatchGameEvent(GameEvent.PlayerInitiating, false, ActivePlayerID, ReceiverGroup.All);
                if (MainSceneManager.Online)
                {
                    // Only the master client hands camera view ownership to the player now moving.
                    if (PhotonNetwork.room.MasterClientId == PhotonNetwork.player.ID)
                    {
                        _viewForOwnershipTransfer.TransferOwnership(ActivePlayerID);
                    }
                }

                if (_mode.IsTurnBased)
                {
                    MoveTimer = 0f;
                }
            }
        }

        /// <summary>
        /// Career mode stops any running coroutine first, so only one TimerEnumerator counts down.
        /// </summary>
        private void StartMove(object data = null)
        {
            Observer.DispatchGameEvent(GameEvent.ControlPlayerUI, true, new object[] { ActivePlayerID, true }, ReceiverGroup.All);
            CanShoot = true;
            if (_mode.HasTime())
            {
                if (MatchInformation.Instance.GameMode.GetModeType() == ModeType.Career)
                {
                    StopAllCoroutines();
                }
                StartCoroutine(TimerEnumerator());
            }
        }
        
        /// <summary>
        /// The timeOut flag travels as the MoveEnded payload and decides in OnMoveEnded whether the
        /// next move is delayed.
        /// </summary>
        private void StopMove(bool timeOut = false)
        {
            CanShoot = false;
            Observer.DispatchGameEvent(GameEvent.HideWeapon, false, null, ReceiverGroup.All);
            Observer.DispatchGameEvent(GameEvent.MoveEnded, false, timeOut, ReceiverGroup.All);
        }

        /// <summary>
        /// data is the timeout flag. In modes that are not turn-based, a normal move ending goes
        /// straight to the next target. Otherwise the task timer is finished if there is one, and
        /// the mode decides whether the match ends. A timeout waits 3 s through a LeanTween
        /// sequence before Proceed, while a normal ending proceeds at once.
        /// </summary>
        private void OnMoveEnded(object data = null)
        {
            if (!_mode.IsTurnBased && !((bool) data))
            {
                Proceed();
            }
            else
            {
                if (_mode.IsSingleplayerTask && _mode.HasTime())
                {
                    ((ITimeContaining)MatchInformation.Instance.SingleplayerTask).Finish();
                }

                StopAllCoroutines();
                if (_mode.CheckTaskFinishedOrGoToNextRound())
                {
                    _backgroundMusicSource.Stop();
                    Observer.Unsubscribe(OnMatchFinishedBeforehand);
                    Observer.DispatchGameEvent(GameEvent.MatchFinished, false, null, ReceiverGroup.All);
                    enabled = false;
                }
                else
                {
                    if ((bool) data)
                    {
                        var targetInitDelay = 3f;
                        var seq = LeanTween.sequence();
                        seq.append(targetInitDelay);
                        seq.append(()=> {Proceed();});
                    }
                    else
                    {
                        Proceed();
                    }
                }
            }
        }

        /// <summary>
        /// The time only counts while CanShoot is true. When the round time runs out, a turn-based
        /// move first scores a -1 timeout shot. Online only the master client ends the move, while
        /// offline it ends with the timeout flag set.
        /// </summary>
        private IEnumerator TimerEnumerator()
        {
            var usedTime = _mode.GetRoundTime();
            while (true)
            {
                if (CanShoot)
                {
                    MoveTimer += Time.deltaTime;
                    if (MoveTimer >= usedTime)
                    {
                        if (_mode.IsTurnBased)
                        {
                            OnShot(new[] { -1f, -1f });
                        }

                        if (MainSceneManager.Online)
                        {
                            if (PhotonNetwork.room.MasterClientId == PhotonNetwork.player.ID)
                            {
                                StopMove(false);
                            }
                        }
                        else
                        {
                            StopMove(true);
                        }

                        yield break;
                    }
                }
                yield return new WaitForEndOfFrame();
            }
        }
    }
}
