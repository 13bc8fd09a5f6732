/*
 * Runs the game through a Play host to test daily quests, rating tables and tournament payouts,
 * the profile box, the Facebook login reward, achievements and career levels. Most tests begin at
 * StartAtModes. They call UI handlers found with Play.Find, advance game time with play.Seconds or
 * poll with play.Until, and read private UI fields through Play.Get and Text. PlayCareer and
 * ShootWhenAllowed play whole matches by turning the main camera to the target on every polled
 * frame where a shot is allowed. Shared server settings (its log, its rating period) are changed
 * and then put back. WaitWallClock ties steps to the real clock, because the tournament test
 * counts rating periods from Unix time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using Host;
using Newtonsoft.Json.Linq;
using Sniper.Controllers;
using Sniper.Entity;
using Sniper.Menu;
using Sniper.Menu.CustomUI;
using Sniper.Misc;
using Sniper.Networking;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Achievement = Sniper.Misc.MobileServicesManager.Achievement;
using Goal = Sniper.Misc.DailyQuestsManager.Quest.QuestGoal;
using Quest = Sniper.Misc.DailyQuestsManager.Quest;
using QuestEvent = Sniper.Misc.DailyQuestsManager.QuestEvent;

namespace Sniper.Tests
{
    /// <summary>J13 daily quest, J14 ratings and tournament, J15 profile, J16 Facebook, J18 achievements, J19 levels.</summary>
    public class ProgressTests
    {
        /// <summary>
        /// One quest passes through every state: shown but not yet claimable, its timer counting,
        /// completed by career matches and reported to the server once, then claimed with the
        /// balance checked.
        /// </summary>
        [Fact]
        public void DailyQuestCountsCareerMatchesSendsItsCompletionOnceAndPaysItsReward()
        {
            using (var play = StartAtModes())
            {
                Quest quest = DailyQuestsManager.CurrentQuest;
                QuestItem item = ShowQuestInfo(play);
                Assert.Equal(quest.Message, Text(item, "_questInfo"));
                item.ClaimReward();     // not reached yet: nothing to claim
                Assert.False(Play.Find<ItemRecievedWindow>().IsShown);
                string timer = TimersManager.GetTimeLeftForQuestString();
                // Sixty-one seconds is more than a full minute, so the time-left string must
                // differ if the quest countdown is running.
                play.Seconds(61);
                Assert.NotEqual(timer, TimersManager.GetTimeLeftForQuestString());

                // The server's log is captured so the completion calls can be counted. It is set
                // back to null afterwards so later tests do not write into this writer.
                var log = new StringWriter();
                Game.Server.Log = log;
                // At most three career matches are played, stopping early once the goal's current
                // value reaches its desired value. The Until below fails if three were not enough.
                for (int i = 0; i < 3 && quest.Goal.CurrentValue < quest.Goal.DesiredValue; i++)
                {
                    PlayCareer(play, 1);
                    ToMenu(play);
                }
                Assert.True(play.Until(() => Goal.AlreadySetComplete));
                // Three more seconds after the completion flag, so that any repeated send would
                // also reach the log before it is read.
                play.Seconds(3);
                Game.Server.Log = null;
                // Exactly one match is required, so the completion was sent once and answered with
                // error 0. The dots in the pattern match any character, such as the quotes around
                // error.
                Assert.Single(Regex.Matches(log.ToString(), "SetQuestComplete -> ..error.:0"));

                item = ShowQuestInfo(play);
                // RewardType 0 pays into Currency and any other value into SuperCurrency. The
                // lambda reads the balance afresh on each call, so the Until below sees the
                // change.
                Func<int> balance = () => quest.RewardType == 0 ? DataHolder.Player.Currency : DataHolder.Player.SuperCurrency;
                int before = balance();
                item.ClaimReward();
                Assert.True(play.Until(() => Play.Find<ItemRecievedWindow>().IsShown));
                play.Seconds(2);
                Play.Find<ItemRecievedWindow>().Recieve();
                Assert.True(play.Until(() => balance() == before + quest.Reward));
                Assert.True(Goal.RewardClaimed);
            }
        }

        /// <summary>
        /// Works on Goal and Quest objects directly through SetQuest, with no menus, to check which
        /// submissions a goal counts.
        /// </summary>
        [Fact]
        public void QuestGoalsCountOnlyTheirEventUnderTheirConditions()
        {
            using (new Play())   // fresh PlayerPrefs; no frame runs, so the server's quest does not come in
            {
                // Of the three submissions only the hit of 9 counts: 5 is under minValue 8, and
                // MatchPlayed is another event. Without cumulative the goal counts one per hit
                // instead of adding the 9, so it reads 1.
                var hits = new Goal(QuestEvent.Hit, 5f, Table("minValue", "8"));
                var quest = SetQuest(3600, hits);
                quest.Submit(QuestEvent.Hit, 9f);
                quest.Submit(QuestEvent.Hit, 5f);
                quest.Submit(QuestEvent.MatchPlayed);
                Assert.Equal(1f, hits.CurrentValue);

                // With cumulative the submitted value is added. AimType 0 must match the event's
                // own table, so only the first 10 counts; the hit marked AimType 2 and the hit
                // with no table are left out.
                var points = new Goal(QuestEvent.Hit, 150f, Table("cumulative", "1", "AimType", "0"));
                Assert.Equal(0f, points.CurrentValue);    // another goal starts from nothing
                quest = SetQuest(3600, points);
                quest.Submit(QuestEvent.Hit, 10f, Table("AimType", "0"));
                quest.Submit(QuestEvent.Hit, 10f, Table("AimType", "2"));
                quest.Submit(QuestEvent.Hit, 10f);
                Assert.Equal(10f, points.CurrentValue);
                // A new Goal with the same settings also reads 10, so progress outlives the
                // object. The hits goal's 1 did not carry over into points.
                Assert.Equal(10f, new Goal(QuestEvent.Hit, 150f, Table("cumulative", "1", "AimType", "0")).CurrentValue);

                SetQuest(0, points).Submit(QuestEvent.Hit, 10f, Table("AimType", "0"));   // time is up
                Assert.Equal(10f, points.CurrentValue);
            }
        }

        /// <summary>
        /// Checks the first three tabs and the login prompt on the friends tab. It then shortens
        /// the server's rating period so that one period ends during the test, and checks that its
        /// first places are paid once.
        /// </summary>
        [Fact]
        public void RatingTabsShowTheServerTablesAndAFinishedPeriodPaysOnce()
        {
            using (var play = StartAtModes())
            {
                var rating = Play.Find<RatingWindow>();
                Play.Find<ModesWindow>().OnTournamentClick();
                Assert.True(play.Until(() => rating.IsShown));
                play.Seconds(2);
                // Each of tabs 0 to 2 shows its title, a reset time whose days and hours parts may
                // be absent (for example "3h 12m"), and the player's own line.
                foreach (int tab in new[] { 0, 1, 2 })
                {
                    rating.ChangeRatingView(tab);
                    Assert.Equal(new[] { "Tournament", "Country Rating", "Global Rating" }[tab], Text(rating, "_tableDescription"));
                    Assert.Matches("^(\\d+d )?(\\d+h )?\\d+m$", Text(rating, "_tableResetMessage"));
                    Assert.Equal(DataHolder.Player.Name, Text(Play.Get<RateLine>(rating, "_independentPlayerRateLine"), "_name"));
                }
                rating.ChangeRatingView(3);      // friends without a login: it is asked first; No goes back to Global
                var ask = Play.Find<YesNoCancelMessageBox>();
                Assert.True(play.Until(() => ask.IsShown));
                ask.OnNegative();
                Assert.Equal("Global Rating", Text(rating, "_tableDescription"));

                // The period is cut to 2 seconds so that a period finishes within the test. The
                // finally block restores the server's value for other tests.
                long period = Game.Server.RatingPeriodSeconds;
                Game.Server.RatingPeriodSeconds = 2;
                try
                {
                    // Waits for the first 500 ms of a 2-second period, so the income below is
                    // earned inside the period that earnedIn names.
                    WaitWallClock(ms => ms % 2000 < 500);
                    // Index of the current 2-second period: at Unix time 1000.4 s, for example, ms
                    // % 2000 is 400 and earnedIn is 500.
                    long earnedIn = DateTimeOffset.UtcNow.ToUnixTimeSeconds() / 2;
                    Play.Find<ModesWindow>().ShowRewardCenter();
                    Play.Find<RewardCenterMessageBox>().GetFreeMoney();    // income that counts for the tables
                    Assert.True(play.Until(() => Play.Find<ItemRecievedWindow>().IsShown));
                    play.Seconds(2);
                    Play.Find<ItemRecievedWindow>().Recieve();
                    play.Seconds(3);
                    // Waits for the start of a later period. At 1002.1 s, ms / 2000 is 501, which
                    // is more than 500, and ms % 2000 is 100, so period 500 is now finished.
                    WaitWallClock(ms => ms / 2000 > earnedIn && ms % 2000 < 500);     // the next period: that one is finished
                    int coins = DataHolder.Player.Currency;
                    Play.Find<ModesWindow>().OnTournamentClick();
                    var end = Play.Find<TournamentEndMessageBox>();
                    for (int i = 0; i < 3; i++)     // tournament, global, country: first places
                    {
                        Assert.True(play.Until(() => end.IsShown));
                        end.OnOk();
                    }
                    // Together the three first-place messages pay 5000 + 5000 + 1000 = 11000
                    // coins.
                    Assert.True(play.Until(() => DataHolder.Player.Currency == coins + 5000 + 5000 + 1000));
                    // Opening the tournament again shows no end message and pays nothing more, so
                    // a finished period is paid only once.
                    Play.Find<ModesWindow>().OnTournamentClick();
                    play.Seconds(3);
                    Assert.False(end.IsShown);
                    Assert.Equal(coins + 11000, DataHolder.Player.Currency);
                }
                finally
                {
                    Game.Server.RatingPeriodSeconds = period;
                }
            }
        }

        /// <summary>
        /// The global table's request is made to fail so that GlobalRating stays null. The rating
        /// window must still open and show the tournament tab.
        /// </summary>
        [Fact]
        public void RatingsOpenedBeforeTheGlobalTableCameInShowTheOtherTables()
        {
            using (var play = new Play(prefs: "{\"runs\": 1, \"energy\": 3}"))
            {
                bool globalAnswered = false;
                // The handler is subscribed before the request finishes, so a failed answer also
                // sets the flag.
                NetworkingObserver.Subscribe(NetworkingEvent.GlobalRatingRequestCompleted, (type, args) => globalAnswered = true);
                // The network is cut only after the tournament table has arrived.
                Assert.True(play.Until(() => DataHolder.Tournament != null));
                Game.SetReachable(false);   // the network drops for a moment: the global table's request fails
                // Allows up to 2 seconds for the failed global request to report back.
                Assert.True(play.Until(() => globalAnswered, 2f));
                Game.SetReachable(true);
                Assert.True(play.Until(() => Play.Find<ModesWindow>().IsShown));
                Assert.Null(DataHolder.GlobalRating);

                var rating = Play.Find<RatingWindow>();
                Play.Find<ModesWindow>().OnTournamentClick();
                Assert.True(play.Until(() => rating.IsShown));
                play.Seconds(2);
                rating.ChangeRatingView(0);
                Assert.Equal("Tournament", Text(rating, "_tableDescription"));
            }
        }

        /// <summary>
        /// Checks that the global table is sorted by position and the friends table by experience,
        /// with the player added to it. It also checks that the player's own row stays visible
        /// after the list is dragged.
        /// </summary>
        [Fact]
        public void RatingTablesGoByPlaceAndTheFriendsTableByExperienceWithThePlayerInIt()
        {
            using (var play = StartAtModes())
            {
                Play.Find<MenuManager>().FBLogin();     // the friends tab needs a login (its friends: none)
                var reward = Play.Find<YesNoCancelMessageBox>();
                Assert.True(play.Until(() => reward.IsShown));
                reward.OnPositive();
                play.Seconds(3);    // its balance and its friends come in
                // Units given with positions 2, 3 and 1 come back sorted by position as A, B, C.
                DataHolder.UpdateGlobalRating(new[] { Unit("B", 2), Unit("C", 3), Unit("A", 1) }, 0, 0, Unit("B", 2));
                Assert.Equal("ABC", string.Concat(DataHolder.GlobalRating.Contents.Select(unit => unit.Name)));

                // A new id on every run, so the account linked below cannot collide with one made
                // earlier on the same server.
                string friendId = "fb-" + Guid.NewGuid().ToString("N");     // another player, linked to Facebook
                // Registers a second account through direct server calls, links the Facebook id to
                // it and gives it 300 experience. Stranger's id has no account and is left out of
                // the table.
                string session = (string)Call("{call:'Registration'}")["sessionId"];
                Call("{call:'AddID',sessionId:'" + session + "',type:'facebook',value:'" + friendId + "'}");
                Call("{call:'AddExp',sessionId:'" + session + "',value:300}");
                DataHolder.UpdateFriendsRating(new List<object> { Friend("Friend", friendId), Friend("Stranger", "fb-nobody") });
                Assert.True(play.Until(() => DataHolder.FriendsRating != null));
                play.Seconds(2);
                TableUnit[] rows = DataHolder.FriendsRating.Contents;
                // The friend with 300 experience ranks above the player with 0, and positions are
                // numbered from 1.
                Assert.Equal(new[] { "Friend", DataHolder.Player.Name }, rows.Select(row => row.Name));
                Assert.Equal(new[] { 300, 0 }, rows.Select(row => row.Value));
                Assert.Equal(new[] { 1, 2 }, rows.Select(row => row.Position));

                var rating = Play.Find<RatingWindow>();
                Play.Find<ModesWindow>().OnTournamentClick();
                Assert.True(play.Until(() => rating.IsShown));
                rating.ChangeRatingView(3);
                // Drags the list down 60 units, then calls the scroll handler by hand, because the
                // drag alone does not run it here.
                var scroll = Play.Get<ScrollRect>(rating, "_ratingsScrollRect");     // the list pulled down a little
                scroll.OnBeginDrag(new PointerEventData(EventSystem.current) { position = Vector2.zero });
                scroll.OnDrag(new PointerEventData(EventSystem.current) { position = new Vector2(0f, -60f) });
                rating.OnRatingScroll(Vector2.zero);    // as the list's onValueChanged calls it
                // Index 1 of _rates is the player's row, second by experience. Its alpha must
                // still be 1 after the scroll.
                Assert.Equal(1f, Play.Get<List<RateLine>>(rating, "_rates")[1].GetComponent<CanvasGroup>().alpha);    // the player's own row stays shown
            }
        }

        /// <summary>
        /// Opens the profile box and checks the starting experience and country. It then renames
        /// the player, has an empty name refused, changes the country through text commands, and
        /// switches to the achievements view.
        /// </summary>
        [Fact]
        public void ProfileShowsTheStatsChangesTheNameAndTheCountry()
        {
            using (var play = StartAtModes())
            {
                var box = Play.Find<UserInfoMessageBox>();
                MessageBoxManager.Show(BaseMessageBox.MessageBoxType.UserInfo);
                Assert.True(play.Until(() => box.IsShown));
                Assert.Equal("0 / 100 XP", Text(box, "_expText"));
                Assert.Equal("Russia", Text(box, "_countryName"));

                box.EditNickname();
                box.ChangeNickname("Sniper42");
                Assert.True(play.Until(() => DataHolder.Player.Name == "Sniper42"));
                box.EditNickname();
                box.ChangeNickname("");         // the server refuses an empty name
                play.Seconds(2);
                // After the refused empty name, the box still shows the last accepted name.
                Assert.Equal("Sniper42", Text(box, "_nickname"));

                // Program.Execute takes a component and a method as text, with #2 picking the
                // second matching item. Each command answers "ok" here.
                Assert.Equal("ok", Program.Execute("UserInfoMessageBox EditCountry"));
                Assert.Equal("ok", Program.Execute("CountryItem#2 ChangeCountry"));     // the list's second country
                // Country 24 appears three ways: as the country rating's id, as the menu icon's
                // texture name, and as Ukraine in the box.
                Assert.True(play.Until(() => DataHolder.CountryRating != null && DataHolder.CountryRating.Country == 24));
                Assert.Equal("24", Play.Get<Image>(Play.Find<MenuManager>(), "_countryIcon").sprite.texture.name);
                Assert.Equal("Ukraine", Text(box, "_countryName"));

                // View 1 of the box is the achievements view.
                box.ChangeView(1);
                Assert.True(Play.Get<GameObject>(box, "_achievementsContainer").activeInHierarchy);
            }
        }

        /// <summary>
        /// Logs in to Facebook and accepts the reward, then checks the name and avatar taken from
        /// the profile. It logs out and in again to check that the reward is not offered twice.
        /// </summary>
        [Fact]
        public void FacebookLoginTakesTheProfileAndPaysItsRewardOnce()
        {
            using (var play = StartAtModes())
            {
                var menu = Play.Find<MenuManager>();
                int dollars = DataHolder.Player.SuperCurrency;
                menu.FBLogin();
                var reward = Play.Find<YesNoCancelMessageBox>();
                // The reward box is told apart from other yes/no boxes by its "Reward" header.
                Assert.True(play.Until(() => reward.IsShown && Text(reward, "_header") == "Reward"));
                reward.OnPositive();
                // Accepting the reward adds 10 SuperCurrency.
                Assert.True(play.Until(() => DataHolder.Player.SuperCurrency == dollars + 10));
                // The login replaces the player's name with the Facebook user's name and puts a
                // 128-pixel-wide avatar in the menu.
                Assert.True(play.Until(() => DataHolder.Player.Name == Facebook.Unity.FacebookStandIn.LocalUserName));
                Assert.Equal(128, Play.Get<Image>(menu, "_playerAvatar").sprite.texture.width);
                Play.Find<UserInfoMessageBox>().ChangeNickname("Sniper42");     // a name of one's own stays
                Assert.True(play.Until(() => DataHolder.Player.Name == "Sniper42"));
                // Three more seconds check that the Facebook profile does not later overwrite the
                // name the player chose.
                play.Seconds(3);
                Assert.Equal("Sniper42", DataHolder.Player.Name);

                menu.FBLogin();     // logged in: logs out
                Assert.Equal("DefaultAvatar", Play.Get<Image>(menu, "_playerAvatar").sprite.name);
                // A second login shows no reward box and leaves SuperCurrency at +10, so the login
                // reward is paid once.
                menu.FBLogin();
                Assert.True(play.Until(() => FacebookManager.IsLoggedIn));
                play.Seconds(3);
                Assert.False(reward.IsShown);
                Assert.Equal(dollars + 10, DataHolder.Player.SuperCurrency);
            }
        }

        /// <summary>
        /// Starts with no saved data, so the first launch's match runs first; it is shot through
        /// until the career info box appears, within 120 seconds.
        /// </summary>
        [Fact]
        public void AMatchsAchievementIsPaidAtItsOwnResultsTheTutorialsAtTheNextAndMatchesStepTheOthers()
        {
            using (var play = new Play())
            {
                Assert.True(play.Until(() =>
                {
                    ShootWhenAllowed();
                    return Play.Find<CareerLevelInfoMessageBox>() != null && Play.Find<CareerLevelInfoMessageBox>().IsShown;
                }, 120f));
                Assert.True(MobileServicesManager.Instance.IsAchievementUnlocked(GPGSIds.achievement_welcome));
                // Puts 150 of the 200 into Earn200, which is not yet enough to unlock beginner.
                MobileServicesManager.Instance.ProgressAchievement(Achievement.Earn200, 150);
                Assert.False(MobileServicesManager.Instance.IsAchievementUnlocked(GPGSIds.achievement_beginner));
                int coins = DataHolder.Player.Currency;
                PlayCareer(play, 1);     // its 50 points put the 200 in
                Assert.True(MobileServicesManager.Instance.IsAchievementUnlocked(GPGSIds.achievement_beginner));
                Assert.Equal(coins + 300 + 100 + 100, DataHolder.Player.Currency);     // three stars, then both achievements
                // Unlocks are stored in PlayerPrefs under each achievement id. Stepped
                // achievements keep their count under the key that Steps builds; sharpshooter has
                // 5 by now.
                Assert.Equal(1, PlayerPrefs.GetInt(GPGSIds.achievement_welcome));
                Assert.Equal(1, PlayerPrefs.GetInt(GPGSIds.achievement_beginner));
                Assert.Equal(5, Steps(GPGSIds.achievement_sharpshooter));
            }
        }

        /// <summary>
        /// Plays career tasks 2 and 1 and follows the experience bar across a level boundary. It
        /// checks the dollars paid for the new level and the message that opens the next level,
        /// which leads to the lobby.
        /// </summary>
        [Fact]
        public void CareerExperienceLevelsUpPaysDollarsAndOpensANewLevel()
        {
            using (var play = StartAtModes())
            {
                // Task 2 alone leaves the player at level 1 with the bar at 75.
                PlayCareer(play, 2);
                ToMenu(play);
                Assert.Equal("1", Text(Play.Find<MenuManager>(), "_lvlText"));
                Assert.Equal(75f, Play.Get<BarFiller>(Play.Find<MenuManager>(), "_exlFiller").Value);
                int dollars = DataHolder.Player.SuperCurrency;
                var results = PlayCareer(play, 1);      // 60 more: the bar's steps of 10 from 75 pass 100, the level's end
                Assert.Equal("2", Text(results, "_careerLvlText"));
                // 75 + 60 = 135, which passes 100 by 35: level 2 with 35 on the bar, paid 5
                // dollars.
                Assert.Equal(35f, Play.Get<BarFiller>(results, "_careerExpSlider").Value);
                Assert.Equal(dollars + 5, DataHolder.Player.SuperCurrency);
                ToMenu(play);
                Assert.Equal("2", Text(Play.Find<MenuManager>(), "_lvlText"));
                Assert.Equal(35f, Play.Get<BarFiller>(Play.Find<MenuManager>(), "_exlFiller").Value);
                var opened = Play.Find<NewLevelOpenedMessageBox>();
                // Reaching level 2 opens Quarry, and its Play button leads to the lobby with
                // multiplayer level 2 selected.
                Assert.True(play.Until(() => opened.IsShown));
                Assert.Equal("Quarry", Text(opened, "_levelName"));
                opened.OnPlay();
                Assert.True(play.Until(() => MenuManager.CurrentWindow == BaseWindow.WindowType.Lobby));
                Assert.Equal(2, MatchInformation.Instance.MultiplayerLevel.ID);
            }
        }

        /// <summary>A start whose data says the game ran before: the Modes window, full energy.</summary>
        private static Play StartAtModes()
        {
            var play = new Play(prefs: "{\"runs\": 1, \"energy\": 3}");
            Assert.True(play.Until(() => Play.Find<ModesWindow>().IsShown));
            return play;
        }

        /// <summary>Plays a career task, every shot at the centre, and waits out the results.</summary>
        private static MatchResultWindow PlayCareer(Play play, int task)
        {
            // The career box may already be open, as it is after the first launch's match.
            // Otherwise the path goes Modes, then Career, then the chosen task.
            if (!Play.Find<CareerLevelInfoMessageBox>().IsShown)
            {
                Play.Find<ModesWindow>().OnCareerButton();
                Assert.True(play.Until(() => Play.Find<CareerWindow>().IsShown));
                Play.Find<CareerWindow>().OnCareerTaskChosen(LevelManager.Instance.GetSingleplayerlevel(task));
                Assert.True(play.Until(() => Play.Find<CareerLevelInfoMessageBox>().IsShown));
            }
            Play.Find<CareerLevelInfoMessageBox>().Play();
            // Each polled frame tries a shot until the result window is active, with a limit of
            // 120 seconds.
            Assert.True(play.Until(() =>
            {
                ShootWhenAllowed();
                return Play.Find<MatchResultWindow>() != null && Play.Find<MatchResultWindow>().gameObject.activeSelf;
            }, 120f));
            // The result window runs for 25 more seconds before it is returned, so callers read
            // its values after they have settled.
            play.Seconds(25);
            return Play.Find<MatchResultWindow>();
        }

        /// <summary>
        /// Leaves the results for the menu scene and waits until the Modes window is shown there.
        /// </summary>
        private static void ToMenu(Play play)
        {
            Play.Find<MatchResultWindow>().BackToMenuButton();
            Assert.True(play.Until(() => SceneManager.GetActiveScene().name == "menu" && Play.Find<ModesWindow>().IsShown));
        }

        /// <summary>When a shot is allowed: aims at the target's centre (iron sights hold a little low) and taps Shoot.</summary>
        private static void ShootWhenAllowed()
        {
            if (SceneManager.GetActiveScene().name == "main" && MatchController.CanShoot)
            {
                Transform camera = Camera.main.transform;
                // The normalized direction to the target is raised by 0.071, so the aim sits
                // slightly above the centre to offset sights that hold low.
                camera.rotation = Quaternion.LookRotation((TargetController.TargetGO.transform.position - camera.position).normalized + new Vector3(0f, 0.071f, 0f));
                Play.Find<UIController>().OnClickDispatch("Shoot");
            }
        }

        /// <summary>
        /// Opens the quest info from Modes and returns its main QuestItem, read from a private
        /// field.
        /// </summary>
        private static QuestItem ShowQuestInfo(Play play)
        {
            Play.Find<ModesWindow>().ShowQuestInfo();
            Assert.True(play.Until(() => Play.Find<QuestInfoMessageBox>().IsShown));
            return Play.Get<QuestItem>(Play.Find<QuestInfoMessageBox>(), "_mainQuestItem");
        }

        private static Quest SetQuest(long timeLeft, Goal goal)
        {
            // A quest with a fixed name and message and the given seconds left. It is made the
            // manager's quest so that its goal is judged against it.
            var quest = new Quest("q", "m", timeLeft, 0, 100, goal);
            DailyQuestsManager.SetQuest(quest);
            return quest;
        }

        private static string Text(Component owner, string field)
        {
            // Reads the text of a private Text field, looked up by name through Play.Get.
            return Play.Get<Text>(owner, field).text;
        }

        private static int Steps(string achievementId)
        {
            // Reads the step count stored for a stepped achievement; PlayerPrefs gives 0 when the
            // key is absent.
            return PlayerPrefs.GetInt(Globals.AchievementKey + achievementId + "_steps");
        }

        private static void WaitWallClock(Func<long, bool> millisecondsFit)
        {
            // Polls the real UTC clock every 20 ms, blocking the test thread, until the predicate
            // on Unix milliseconds holds. No game time passes meanwhile.
            while (!millisecondsFit(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()))
            {
                Thread.Sleep(20);
            }
        }

        private static Hashtable Table(params string[] pairs)
        {
            var table = new Hashtable();
            // Takes alternating keys and values, so Table("AimType", "0") holds the single pair
            // AimType to "0". A repeated key makes Hashtable.Add throw.
            for (int i = 0; i < pairs.Length; i += 2)
            {
                table.Add(pairs[i], pairs[i + 1]);
            }
            return table;
        }

        private static TableUnit Unit(string name, int position)
        {
            // Only Name and Position are set; the global table's order comes from Position.
            return new TableUnit { Name = name, Position = position };
        }

        private static Dictionary<string, object> Friend(string name, string id)
        {
            // The name and id entries that UpdateFriendsRating receives for each friend.
            return new Dictionary<string, object> { { "name", name }, { "id", id } };
        }

        /// <summary>A call to the server stand-in from another player's device.</summary>
        private static JObject Call(string request)
        {
            // Posts the request as a form field named data and parses the JSON answer, blocking on
            // .Result. JObject.Parse accepts the callers' single quotes and unquoted keys, and
            // ToString sends standard JSON.
            using (var http = new HttpClient())
            {
                var form = new FormUrlEncodedContent(new Dictionary<string, string> { { "data", JObject.Parse(request).ToString() } });
                return JObject.Parse(http.PostAsync("http://" + Game.ServerAddress + "/", form).Result.Content.ReadAsStringAsync().Result);
            }
        }
    }
}
