using System;
using System.Collections.Generic;
using System.Linq;
using BansheeGz.BGSpline.Components;
using BansheeGz.BGSpline.Curve;
using Facebook.Unity;
using Host;
using Newtonsoft.Json.Linq;
using Sniper.Controllers;
using Sniper.Entity;
using Sniper.GameModes;
using Sniper.Menu;
using Sniper.Menu.CustomUI;
using Sniper.Misc;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Sniper.Tests
{
    /// <summary>J05 bot match, J06 online match with a human, J07 friend match; the multiplayer rules.</summary>
    public class OnlineTests
    {
        [Fact]
        public void BotMatchChargesTheFeeTakesTurnsWithTheBotAndPaysTheWinnerTwiceTheFee()
        {
            using (var play = ToModes())
            {
                // The scroll rect is fetched once and reused, so the second pass sees the same
                // list and whether it kept its selection.
                var scroll = Play.Get<SnapScrollRect>(Play.Find<MultiplayerLevelsWindow>(), "_scrollRect");
                for (int open = 0; open < 2; open++)   // swiped to the second level the first time; opened again, the list keeps it
                {
                    // Mode 0 is the iron-sight mode that PickLevel also uses.
                    Assert.Equal("ok", Program.Execute("ModesWindow OnModePicked 0"));
                    Assert.True(play.Until(() => MenuManager.CurrentWindow == BaseWindow.WindowType.Levels, 3f));
                    play.Seconds(1);
                    if (open == 0)
                    {
                        // A drag of −1200 along x swipes the list one step to the left, landing on
                        // the second level; this happens only on the first opening.
                        Assert.Equal("ok", Program.Execute("SnapScrollRect OnBeginDrag 0 0"));
                        Assert.Equal("ok", Program.Execute("SnapScrollRect OnDrag -1200 0"));
                        Assert.Equal("ok", Program.Execute("SnapScrollRect OnEndDrag -1200 0"));
                        play.Seconds(1);
                    }
                    // Both passes expect Level2; on the second pass no swipe was made, so this
                    // shows the list keeps its selection.
                    Assert.Equal("Level2", scroll.SelectedElement.name);
                    Assert.Equal("ok: Escape", Program.Execute("back"));
                    Assert.True(play.Until(() => Play.Find<ModesWindow>().IsShown));
                }
                int coins = DataHolder.Player.Currency, exp = DataHolder.Player.Experience;
                Level level = PickLevel(play, 1);
                PhotonNetwork.Disconnect();   // the search starts while the client connects again: a new player still gets the closed bot room
                StandIn.Frame();
                ApplicationManager.Connect();
                Assert.True(play.Until(() => PhotonNetwork.inRoom, 5f));
                // The bot room is closed, so no human can join the match.
                Assert.False(PhotonNetwork.room.IsOpen);
                Assert.True(play.Until(() => SceneManager.GetActiveScene().name == "main", 40f));
                // The fee is taken once the match scene is reached.
                Assert.Equal(coins - level.Fee, DataHolder.Player.Currency);
                // The second entry in the players' list is the bot.
                Assert.True(MatchInformation.Instance.Players[1].IsAI);

                var shots = Record();
                var scores = Play.Find<ScoreController>();
                PlayMoves(play, () =>
                {
                    Assert.Equal(0f, scores.GetCurrentRoundResult(false));   // the bot moves second: none yet in this round
                    ShootAt(0.5f, 0.5f);
                });
                // Local and bot moves alternate, two per round, for rounds 0 to 4.
                Assert.Equal(new[] { 0, 0, 1, 1, 2, 2, 3, 3, 4, 4 }, shots.Take(10).Select(s => s.Round));
                // Even indices are local moves, so the local player always moves first in a round.
                Assert.All(shots, s => Assert.Equal(shots.IndexOf(s) % 2 == 0, s.Local));
                Assert.All(shots, s => Assert.True(s.Time <= s.ShotTime + StandIn.FrameStep));   // each move within its weapon's shot time
                // Each bot move is recorded with the bot's own weapon.
                Assert.All(shots.Where(s => !s.Local), s => Assert.Equal(MatchInformation.Instance.Players[1].WeaponID, s.WeaponID));
                // Winning pays twice the fee on top of the charge: with a fee of 100, coins − 100
                // + 200 = coins + 100.
                Assert.True(play.Until(() => DataHolder.Player.Currency == coins + level.Fee, 20f));
                Assert.Equal(exp + level.WinExp, DataHolder.Player.Experience);

                // The next-match button goes back to the menu scene and the Lobby, ready to search
                // again.
                Assert.Equal("ok", Program.Execute("MatchResultWindow NextMatchButton"));
                Assert.True(play.Until(() => SceneManager.GetActiveScene().name == "menu" && MenuManager.CurrentWindow == BaseWindow.WindowType.Lobby, 10f));
            }
        }

        [Fact]
        public void OnlineMatchTimesOutTheOpponentsMovesAndSettlesTheTieByShootOff()
        {
            using (var play = ToModes())
            {
                PlayerPrefs.SetInt("matches", 3);   // from 3 matches on, a player is paired with humans
                int coins = DataHolder.Player.Currency;
                Level level = PickLevel(play, 1);
                Assert.True(play.Until(() => PhotonNetwork.inRoom, 5f));
                var rival = Rival();
                rival.Add("avatar", new Texture2D(8, 8).EncodeToPNG());     // the opponent's device sends its avatar
                PhotonStandIn.JoinOpponent("Rival", rival);
                // Waits until the first move is open, allowing up to 60 s for the search, loading
                // and match start.
                Assert.True(play.Until(() => MatchController.CanShoot, 60f));
                Assert.True(MainSceneManager.Online);
                // The room's master client takes the first move.
                Assert.Equal(PhotonNetwork.room.MasterClientId, MatchController.ActivePlayerID);
                // The rival's name and 8-pixel avatar from its player properties reach the match
                // UI.
                Assert.Equal("Rival", Play.Get<Text>(Play.Find<UIController>(), "_enemyPlayerName").text);
                Assert.Equal(8, Play.Get<Image>(Play.Find<UIController>(), "_enemyAvatar").sprite.texture.width);

                // Misses and time-outs give 0 : 0; the shoot-off scores the distance from the bull's-eye: 0.1 off gives 9.
                var shots = Record();
                // In regular rounds, v = 1.5 lies above the target's top edge, so each shot
                // misses; the shoot-off shot uses u = 0.6.
                PlayMoves(play, () => ShootAt(MatchInformation.Instance.AdditionalRound ? 0.6f : 0.5f,
                    MatchInformation.Instance.AdditionalRound ? 0.5f : 1.5f));
                // Twelve moves: five rounds of two, then one shoot-off round of two.
                Assert.Equal(12, shots.Count);
                // The rival never shoots: each of its moves runs out at the 9-second shot time and
                // is scored −1.
                Assert.All(shots.Where(s => !s.Local), s => Assert.True(s.Points == -1f && s.Time >= 9f && s.ShotTime == 9f));
                Assert.All(shots.Where(s => s.Local && s.Round < 5), s => Assert.Equal(0f, s.Points));
                // Index 10 is the local player's shoot-off move, which is round 5.
                Assert.Equal(5, shots[10].Round);
                Assert.Equal(9f, shots[10].Points, 2);
                // A shoot-off win pays like any other win, net +fee against the coins before the
                // match.
                Assert.True(play.Until(() => DataHolder.Player.Currency == coins + level.Fee, 20f));
                Assert.Equal(8, Play.Get<Image>(Play.Find<MatchResultWindow>(), "_enemyPlayerAvatar").sprite.texture.width);   // the results show the opponent's avatar
            }
        }

        [Fact]
        public void OnlineMatchStartsOnlyWhenBothAreReadyElseTheFeeIsRefunded()
        {
            using (var play = ToModes())
            {
                PlayerPrefs.SetInt("matches", 3);
                Level level = PickLevel(play, 1);
                Assert.True(play.Until(() => PhotonNetwork.inRoom, 5f));
                PhotonPlayer rival = PhotonStandIn.JoinOpponent("Rival", Rival());
                Assert.True(play.Until(() => SceneManager.GetActiveScene().name == "main", 40f));
                int charged = DataHolder.Player.Currency;
                bool started = false;
                // Counts whether the match ever started while the rival is kept unready.
                Observer.Subscribe(GameEvent.MatchStarted, args => started = true);

                // The opponent's device never gets ready: each frame starts with its flag off again.
                Assert.True(play.Until(() =>
                {
                    // StandIn.Post queues the reset for the frame, so the rival's ready flag is
                    // off again every frame until the game gives up and returns to the menu.
                    StandIn.Post(() => rival.CustomProperties[PhotonStandIn.ReadyKey] = false);
                    return SceneManager.GetActiveScene().name == "menu";
                }, 15f));
                Assert.False(started);
                // Leaving before the start refunds the fee that was charged when the main scene
                // loaded.
                Assert.Equal(charged + level.Fee, DataHolder.Player.Currency);
            }
        }

        [Fact]
        public void FriendGameWaitsInTheInvisibleRoomNamedAfterTheUserAndLeavingCancels()
        {
            using (var play = ToModes())
            {
                Assert.Equal("ok", Program.Execute("MenuManager FBLogin"));
                Assert.True(play.Until(() => FacebookManager.IsLoggedIn, 5f));
                play.Seconds(1);
                // The first login may show a reward box, which is accepted so it does not block
                // the commands that follow.
                if (MessageBoxManager.BoxesShown)
                {
                    Program.Execute("YesNoCancelMessageBox OnPositive");   // the first login's reward
                }

                string answer = Program.Execute("ApplicationManager CreateFriendGame");
                // The first two characters of the answer are dropped and the rest is parsed as the
                // invitation JSON.
                JObject invitation = JObject.Parse(answer.Substring(2));
                // The room is named after the local user's id, and the invitation carries that
                // name together with level 1.
                Assert.Equal(FacebookStandIn.LocalUserId, (string)invitation["roomId"]);
                Assert.Equal(1, (int)invitation["level"]);
                Assert.True(play.Until(() => PhotonNetwork.inRoom, 2f));
                Assert.Equal(FacebookStandIn.LocalUserId, PhotonNetwork.room.Name);
                // An invisible room can only be reached by its name, through an invitation.
                Assert.False(PhotonNetwork.room.IsVisible);

                play.Seconds(40);   // past every bot timer
                Assert.Equal("menu", SceneManager.GetActiveScene().name);
                Assert.Equal(BaseWindow.WindowType.Lobby, MenuManager.CurrentWindow);
                // After every bot timer has run out, the player is still waiting in the room and
                // no bot match has begun.
                Assert.True(PhotonNetwork.inRoom);

                // Back in the Lobby leaves the room and closes the Lobby.
                Assert.Equal("ok: Escape", Program.Execute("back"));
                Assert.True(play.Until(() => !PhotonNetwork.inRoom && MenuManager.CurrentWindow != BaseWindow.WindowType.Lobby, 3f));
            }
        }

        [Fact]
        public void FriendsChallengeJoinsTheRoomByItsIdWithTheLevelItNamesAndPlaysItToTheResults()
        {
            using (var play = ToModes())
            {
                PhotonPlayer friend = PhotonStandIn.OpenRoom("200000000000002", new RoomOptions { IsVisible = false, MaxPlayers = 2 }, "Friend", Rival());
                // The app request's data names the room and level 1; logging in lets the game pick
                // it up and join.
                FacebookStandIn.ReceiveAppRequest("200000000000002", "Friend", "Duel?", "{\"roomId\":\"200000000000002\",\"level\":1}");
                Assert.Equal("ok", Program.Execute("MenuManager FBLogin"));

                Assert.True(play.Until(() => PhotonNetwork.inRoom, 5f));
                Assert.Equal("200000000000002", PhotonNetwork.room.Name);
                Assert.Equal(PhotonNetwork.player.ID, PhotonNetwork.room.MasterClientId);     // the friend's device hands the master client over
                Assert.Equal(ModeType.Multiplayer, MatchInformation.Instance.GameMode.GetModeType());
                Assert.Equal(1, MatchInformation.Instance.MultiplayerLevel.ID);
                Assert.True(play.Until(() => SceneManager.GetActiveScene().name == "main", 20f));
                // The friend in the match is linked to its Photon player and uses weapon 102 from
                // its properties.
                Assert.Contains(MatchInformation.Instance.Players, p => p.AssosiatedPhotonPlayer == friend && p.WeaponID == 102);

                int coins = DataHolder.Player.Currency;
                PlayMoves(play, () => ShootAt(0.5f, 0.5f));
                // Coins are read after the fee was charged, so a win must add twice the fee.
                Assert.True(play.Until(() => DataHolder.Player.Currency == coins + 2 * MatchInformation.Instance.MultiplayerLevel.Fee, 20f));
            }
        }

        [Fact]
        public void FriendsChallengeTakenWhileTheClientConnectsJoinsTheFriendsRoom()
        {
            using (var play = ToModes())
            {
                PhotonPlayer friend = PhotonStandIn.OpenRoom("200000000000002", new RoomOptions { IsVisible = false, MaxPlayers = 2 }, "Friend", Rival());
                PhotonNetwork.Disconnect();
                StandIn.Frame();   // OnDisconnectedFromPhoton: CancelConnect connects again
                // The challenge arrives while the client is connecting again and must still lead
                // to the friend's room.
                ApplicationManager.ConnectToFriendGame("{\"roomId\":\"200000000000002\",\"level\":1}");
                Assert.True(play.Until(() => PhotonNetwork.inRoom, 5f));
                Assert.Equal("200000000000002", PhotonNetwork.room.Name);
                Assert.True(play.Until(() => SceneManager.GetActiveScene().name == "main", 20f));
                Assert.Contains(MatchInformation.Instance.Players, p => p.AssosiatedPhotonPlayer == friend);
            }
        }

        [Fact]
        public void TooFewCoinsForTheFeeLeadToTheShop()
        {
            using (var play = ToModes())
            {
                // 50 coins is set below level 1's fee, so picking the level must show a message
                // box instead of searching.
                DataHolder.Player.Currency = 50;
                PickLevel(play, 1);
                Assert.True(MessageBoxManager.BoxesShown);
                // Saying yes opens the Shop; no room is joined and no coins are taken.
                Assert.Equal("ok", Program.Execute("YesNoCancelMessageBox OnPositive"));
                Assert.True(play.Until(() => MenuManager.CurrentWindow == BaseWindow.WindowType.Shop, 3f));
                Assert.False(PhotonNetwork.inRoom);
                Assert.Equal(50, DataHolder.Player.Currency);
            }
        }

        [Fact]
        public void TheWinnerHasMoreOverTheRoundsThenInTheShootOffAndAnEarlyEndGoesToWhoStayed()
        {
            using (var play = new Play())
            {
                // Waits only for the singletons to exist; the match state is then filled in by
                // hand.
                Assert.True(play.Until(() => MatchInformation.Instance != null && LevelManager.Instance != null));
                MatchInformation info = MatchInformation.Instance;
                info.MultiplayerLevel = LevelManager.Instance.GetMultiplayerLevel(1);
                var mode = new MultiplayerMode();
                info.GameMode = mode;
                info.Players = new[] { new PlayerInfo(null, false, 101, 1), new PlayerInfo(null, true, 102, 0) };
                // Setting the current round to the full count marks the match as played to its
                // end.
                MatchController.Rounds = mode.GetRounds();
                MatchController.CurrentRound = MatchController.Rounds;

                // Regular rounds tie at 30 each, so the shoot-off decides: 7.5 against 8 loses.
                Assert.False(Won(mode, new[] { 6f, 6f, 6f, 6f, 6f, 7.5f }, new[] { 6f, 6f, 6f, 6f, 6f, 8f }));
                // Regular rounds give 10 against 2+2+2+2+1 = 9, so the local player wins and the
                // opponent's better shoot-off does not count.
                Assert.True(Won(mode, new[] { 10f, 0f, 0f, 0f, 0f, 0f }, new[] { 2f, 2f, 2f, 2f, 1f, 10f }));
                // No shoot-off entry: 5 against 6 over the regular rounds loses.
                Assert.False(Won(mode, new[] { 1f, 1f, 1f, 1f, 1f }, new[] { 2f, 1f, 1f, 1f, 1f }));
                MatchController.CurrentRound = 2;   // ended early: the opponent left
                // Round 2 is less than the round count, so the match counts as ended early and the
                // local player, who stayed, wins despite scoring 0 against 45.
                Assert.True(Won(mode, new[] { 0f, 0f, 0f, 0f, 0f }, new[] { 9f, 9f, 9f, 9f, 9f }));
            }
        }

        /// <summary>
        /// One recorded move; Points is −1 for a timed-out move.
        /// </summary>
        private struct Shot { public bool Local; public int Round; public float Points, Time, ShotTime; public int WeaponID; }

        /// <summary>Records the scored moves: whose, round, points (−1: time out), the move's clock, the shooter's weapon.</summary>
        private static List<Shot> Record()
        {
            var shots = new List<Shot>();
            // The event's payload is an object array of whether the move was local, its round and
            // its points; the clock and the weapon are read from the controllers when the event
            // fires.
            Observer.Subscribe(GameEvent.UpdateScores, args =>
            {
                var data = (object[])args;
                Weapon weapon = WeaponController.CurrentWeapon;
                shots.Add(new Shot { Local = (bool)data[0], Round = (int)data[1], Points = (float)data[2], Time = MatchController.MoveTimer, ShotTime = weapon.ShotTime, WeaponID = weapon.ID });
            });
            return shots;
        }

        /// <summary>Whether MultiplayerMode's results call the local player the winner, for these move scores (index 5: the shoot-off).</summary>
        private static bool Won(MultiplayerMode mode, float[] local, float[] enemy)
        {
            // The handler is subscribed only while OnGameFinished runs and is taken off again
            // before returning.
            bool won = false;
            Observer.EventHandler handler = args => won = (bool)((object[])args)[0];
            Observer.Subscribe(GameEvent.MatchResultsReady, handler);
            // Each score becomes a new ScoreItem whose private _score field is set through
            // reflection.
            Func<float[], List<ScoreItem>> scores = values => values.Select(value =>
            {
                var item = new GameObject("Score").AddComponent<ScoreItem>();
                Wire.Set(item, "_score", value);
                return item;
            }).ToList();
            // The first list is the local player's scores and the second the opponent's.
            mode.OnGameFinished(new[] { scores(local), scores(enemy) });
            Observer.Unsubscribe(handler);
            return won;
        }

        private static ExitGames.Client.Photon.Hashtable Rival()
        {
            // Weapon 102 here is what the friend-room tests check the opponent's weapon against.
            return new ExitGames.Client.Photon.Hashtable { { "weaponID", 102 }, { "level", 4 }, { "countryID", 23 } };
        }

        /// <summary>A later start (the first one goes into the tutorial), in the Modes window.</summary>
        private static Play ToModes()
        {
            string data;
            using (var first = new Play())
            {
                // A fresh launch goes through to the "main" scene; its data folder, now marked as
                // an earlier launch, is kept for the real run.
                Assert.True(first.Until(() => SceneManager.GetActiveScene().name == "main"));
                data = first.DataPath;
            }
            var play = new Play(data);
            Assert.True(play.Until(() => Play.Find<WheelWindow>().IsShown));   // the wheel opens over Modes while a free spin is ready
            play.Seconds(1);
            // Back closes the wheel so that Modes is on top.
            Assert.Equal("ok: Escape", Program.Execute("back"));
            Assert.True(play.Until(() => Play.Find<ModesWindow>().IsShown));
            play.Seconds(1);
            return play;
        }

        /// <summary>Picks the iron sight in Modes, then taps the level's button in the Levels window.</summary>
        private static Level PickLevel(Play play, int id)
        {
            Assert.Equal("ok", Program.Execute("ModesWindow OnModePicked 0"));
            Assert.True(play.Until(() => MenuManager.CurrentWindow == BaseWindow.WindowType.Levels, 3f));
            play.Seconds(0.5f);
            // Inactive buttons are included, so the level is found even when its button is hidden.
            LevelButton button = Play.Find<MultiplayerLevelsWindow>().GetComponentsInChildren<LevelButton>(true).First(b => b.Level.ID == id);
            button.OnLevelChosen();
            return button.Level;
        }

        /// <summary>Plays the moves until the results show: the local player's with the shot given; the other's are awaited.</summary>
        private static void PlayMoves(Play play, Action localShot)
        {
            var results = Play.Find<MatchResultWindow>();
            while (!results.gameObject.activeSelf)
            {
                // Waits for a move to open or for the results to appear, whichever comes first.
                Assert.True(play.Until(() => MatchController.CanShoot || results.gameObject.activeSelf, 30f));
                if (MatchController.CanShoot && MatchInformation.Instance.GetPlayer(MatchController.ActivePlayerID) == MatchInformation.Instance.GetLocalPlayer())
                {
                    localShot();
                }
                // Waits for the move to end, so the same move is not taken twice on the next pass.
                Assert.True(play.Until(() => !MatchController.CanShoot, 30f));
            }
        }

        /// <summary>Aims Camera.main at (u, v) of the target (0..1 from its bottom-left corner), then taps Shoot.</summary>
        private static void ShootAt(float u, float v)
        {
            Transform target = TargetController.TargetGO.transform;
            Vector3 size = target.GetComponent<BoxCollider>().size;
            // Maps (u, v) onto the collider's local face: u 0.5 is the centre and u 0.6 is 0.1 of
            // the width to the right of it.
            Vector3 point = target.TransformPoint(new Vector3((u - 0.5f) * size.x, (v - 0.5f) * size.y, 0f));
            Transform camera = Camera.main.transform;
            Vector3 direction = (point - camera.position).normalized;
            // ShootController shoots along forward + (0, yOffset, 0): the drop past the sighting range, the iron sight's offset.
            Weapon weapon = WeaponController.CurrentWeapon;
            var shooter = Play.Find<ShootController>();
            float yOffset = weapon.AimType == AimType.IronSight ? -0.071f : 0f;
            // Beyond the sighting range the shot also drops: the shooter's curve is sampled at a
            // distance scaled by the target's distance over the sighting range, and the height of
            // the direction to that sample, times Compensation, is added to yOffset.
            if (TargetController.DistanceToTarget > weapon.SightingRange)
            {
                BGCcMath math = Play.Get<BGCcMath>(shooter, "_curveMath");
                Vector3 aim = math.CalcByDistance(BGCurveBaseMath.Field.Position, math.GetDistance(3) / weapon.SightingRange * TargetController.DistanceToTarget, true);
                yOffset += (aim - shooter.transform.position).normalized.y * WeaponController.Compensation;
            }
            // Solves for a unit forward f with f + (0, y, 0) = s·d: setting |s·d − (0, y, 0)| = 1
            // gives s = k + √(k² − y² + 1), where k = y·d.y; with y = 0 this gives s = 1 and f =
            // d.
            float k = yOffset * direction.y;
            camera.rotation = Quaternion.LookRotation(direction * (k + Mathf.Sqrt(k * k - yOffset * yOffset + 1f)) - new Vector3(0f, yOffset, 0f));
            // Fires through the UI's Shoot button, just as a tap would.
            Assert.Equal("ok", Program.Execute("UIController OnClickDispatch Shoot"));
        }
    }
}
