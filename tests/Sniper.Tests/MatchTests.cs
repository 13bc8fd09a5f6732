/*
 * Drives whole matches through the Play harness frame by frame and asserts what the menus, results
 * panels, PlayerPrefs and player data show afterwards. Each test disposes its Play so the next one
 * starts clean. Later runs a first launch (which enters the tutorial) and then relaunches on the
 * same data folder, landing in the Modes window. Shots waits until shooting is allowed, records
 * the target distance and calls ShootAt, which turns Camera.main so the shot lands at a given (u,
 * v) on the target. Private fields are read through Play.Get by name.
 */
using System;
using System.Collections.Generic;
using BansheeGz.BGSpline.Components;
using BansheeGz.BGSpline.Curve;
using Sniper.Controllers;
using Sniper.Entity;
using Sniper.Menu;
using Sniper.Menu.CustomUI;
using Sniper.Misc;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Sniper.Tests
{
    /// <summary>J02 tutorial, J03 practice, J04 career: from the menu to the results and back; the rules they rest on.</summary>
    public class MatchTests
    {
        [Fact]
        public void TutorialAdvancesOnHitsOnlyThenOpensTheCareerAtTaskOne()
        {
            // A fresh data folder means a first launch, which goes straight into the tutorial.
            using (var play = new Play())
            {
                // A miss repeats the round (its distance); the hits score 10, 2 (ring 8), 10.
                Assert.Equal(new float[] { 20, 20, 25, 30 }, Shots(play, 0.5f, 1.5f, 0.5f, 0.5f, 0.5f, 0.93f, 0.52f, 0.5f));
                // The 10 + 2 + 10 hits give the 22 checked next; the miss adds nothing.
                Assert.True(play.Until(() => Shown("_tutorialResults")));
                Assert.Equal(22f, MatchInformation.Instance.Players[0].CurrentScore);
                // When the tutorial ends, the career opens with the task-1 info box ("LEVEL 1").
                Assert.Equal("LEVEL 1", Play.Get<Text>(InfoBox(play), "_headerText").text);
                Assert.Equal(BaseWindow.WindowType.Career, MenuManager.CurrentWindow);
            }
        }

        [Fact]
        public void PracticeShootsFiveDistancesScoredFromTheColourMapThenReturnsToTheWeaponList()
        {
            using (var play = Later())
            {
                Play.Find<ModesWindow>().OnTrainingButton();
                Assert.True(play.Until(() => Play.Find<WeaponListWindow>().IsShown));
                Play.Find<WeaponListWindow>().GoToPractice();
                // 10, 1, a miss, 8, 6
                Assert.Equal(new float[] { 30, 45, 60, 75, 90 }, Shots(play, 0.5f, 0.5f, 0.5f, 0.975f, 0.5f, 1.5f, 0.625f, 0.5f, 0.5f, 0.275f));
                Assert.Equal(1, MatchInformation.Instance.MultiplayerLevel.ID);
                Assert.True(play.Until(() => Shown("_practiceResults")));
                Assert.Equal("25", Play.Get<Text>(Play.Find<ScoreController>(), "_practiceTotalText").text);
                // Once the results are shown, the game returns to the menu with the weapon list
                // open on the iron-sight arsenal.
                Assert.True(play.Until(() => In("menu") && Play.Find<WeaponListWindow>().IsShown));
                Assert.Equal(AimType.IronSight, Play.Get<AimType>(Play.Find<WeaponListWindow>(), "_openedArsenal"));
            }
        }

        [Fact]
        public void CareerTaskSpendsEnergySavesStarsRewardsThemAndOffersTheNextTask()
        {
            using (var play = Later())
            {
                // These starting values are the baseline for the energy, experience and currency
                // checks after the task.
                int energy = DataHolder.Player.Energy, coins = DataHolder.Player.Currency, experience = DataHolder.Player.Experience;
                Play.Find<ModesWindow>().OnCareerButton();
                Assert.True(play.Until(() => Play.Find<CareerWindow>().IsShown));
                // Finds the task-1 button by its private _taskID.
                var first = Array.Find(UnityEngine.Object.FindObjectsOfType<CareerLevelButton>(), b => Play.Get<int>(b, "_taskID") == 1);
                Transform aura = Play.Get<GameObject>(first, "_aura").transform;
                Play.Find<MenuManager>().CloseTopWindow();
                // The aura's transform is kept while the career window is closed; the test waits
                // until it has grown past 1.09.
                Assert.True(play.Until(() => MenuManager.CurrentWindow == BaseWindow.WindowType.Modes && aura.localScale.x > 1.09f));
                Play.Find<ModesWindow>().OnCareerButton();   // opened again at the top of the aura's pulse
                Assert.True(play.Until(() => Play.Find<CareerWindow>().IsShown));
                Assert.True(play.Until(() => aura.localScale.x < 1.05f, 2f));   // it still pulses
                first.ChooseThisLevel();
                Assert.Equal("Earn 25-45 points with 5 shots.", Play.Get<Text>(InfoBox(play), "_message").text);
                InfoBox(play).Play();
                // Starting the task from the info box costs one energy.
                Assert.Equal(energy - 1, DataHolder.Player.Energy);
                Shots(play, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f, 0.97f, 0.55f, 0.55f, 0.5f, -0.2f);   // 10, 10, 1, 9, a miss
                // 10 + 10 + 1 + 9 = 30 fills the progress slider and lies inside the 25–45 goal.
                // The (0.55, 0.55) shot is about 0.07 from the centre, which is ring 1 and scores
                // 9.
                Assert.Equal(30f, Play.Get<Slider>(Play.Find<ScoreController>(), "_progressSlider").value);
                Assert.True(play.Until(() => Shown("_careerResults")));
                // The earned stars are saved under career_lvl_ plus the task id.
                Assert.Equal(1, PlayerPrefs.GetInt("career_lvl_1"));
                // After the task, energy is back at its starting value.
                Assert.Equal(energy, DataHolder.Player.Energy);
                // The rewards are polled because they may land some frames after the results
                // appear.
                Assert.True(play.Until(() => DataHolder.Player.Experience == experience + 20 && DataHolder.Player.Currency == coins + 100));

                Play.Find<MatchResultWindow>().OnNextCareerButton();
                Assert.Equal("LEVEL 2", Play.Get<Text>(InfoBox(play), "_headerText").text);
            }
        }

        [Fact]
        public void CareerTimedTaskEndsAtTheTopGoalAndAMovingTaskAfterItsShotsWithTheirStars()
        {
            using (var play = Later())
            {
                ApplicationManager.GoToCareer(LevelManager.Instance.GetSingleplayerlevel(2));   // 60 points in 30 s
                // Twelve centre shots at 10 each would reach 60. Shots skips its remaining pairs
                // once the career results are up.
                Shots(play, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f);
                Assert.True(play.Until(() => Shown("_careerResults")));
                // When this task ends, MoveTimer is between 0 and 1.
                Assert.InRange(MatchController.MoveTimer, 0f, 1f);
                Assert.Equal(3, PlayerPrefs.GetInt("career_lvl_2"));

                Play.Find<MatchResultWindow>().OnNextCareerButton();
                InfoBox(play).Play();   // task 3: five shots at a moving target
                Assert.True(play.Until(() => MatchController.CanShoot && TargetController.IsMovingTarget));
                // A u of 1.3 lies outside the target, so those two shots miss.
                Shots(play, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f, 1.3f, 0.5f, 1.3f, 0.5f);   // 10, 10, 10, two misses
                Assert.True(play.Until(() => Shown("_careerResults")));
                Assert.Equal(30f, MatchInformation.Instance.Players[0].CurrentScore);
                Assert.Equal(2, PlayerPrefs.GetInt("career_lvl_3"));
            }
        }

        [Fact]
        public void CareerLossOffersOneContinuationForEnergyCurrencyOrAnAdThenTheGameGoesOn()
        {
            using (var play = Later())
            {
                ApplicationManager.GoToCareer(LevelManager.Instance.GetSingleplayerlevel(4));   // a moving target against the clock
                // No shot is fired, so the clock runs out and the continuation offer appears.
                TimeOut(play);
                Play.Find<UIController>().OnCareerBuyContinuation();   // for energy: two seconds more
                // Paying with energy leaves 1.
                Assert.Equal(1, DataHolder.Player.Energy);
                Assert.True(play.Until(() => MatchController.CanShoot));
                // After the continuation, MoveTimer is between 28 and 28.5.
                Assert.InRange(MatchController.MoveTimer, 28f, 28.5f);
                Assert.True(play.Until(() => Shown("_careerResults")));
                // Only one continuation is offered per match, so losing again goes straight to the
                // results with no offer.
                Assert.False(Offered());

                // Replay spends the last energy; the offer is then for currency (dollars, with under 2000 coins), and paid.
                Play.Find<MatchResultWindow>().OnReplayCareerButton();
                Assert.True(play.Until(() => In("menu")));
                TimeOut(play);
                Assert.Equal(0, DataHolder.Player.Energy);
                int dollars = DataHolder.Player.SuperCurrency;
                // With no energy left, the private _buySecondChanceFor field shows the offer
                // switching to dollars.
                Assert.Equal(CurrencyType.dollars, Play.Get<CurrencyType>(Play.Find<UIController>(), "_buySecondChanceFor"));
                Play.Find<UIController>().OnCareerBuyContinuation();
                // Two dollars are taken, possibly some frames later.
                Assert.True(play.Until(() => DataHolder.Player.SuperCurrency == dollars - 2));
                Assert.True(play.Until(() => Shown("_careerResults")));

                // An ad on the results gives the energy to replay; this offer is taken for an ad.
                var results = Play.Find<MatchResultWindow>();
                results.OnWatchAdCareerButton();
                // Watching the ad on the results panel grants one energy, which the replay then
                // spends.
                Assert.True(play.Until(() => DataHolder.Player.Energy == 1));
                results.OnReplayCareerButton();
                Assert.True(play.Until(() => In("menu")));
                TimeOut(play);
                // This time the continuation is taken for an ad rather than for energy or
                // currency.
                Play.Find<UIController>().OnCareerWatchAdForContinuation();
                Assert.True(play.Until(() => MatchController.CanShoot));
                Assert.True(play.Until(() => Shown("_careerResults")));
            }
        }

        [Fact]
        public void PracticeLevelFollowsTheWeaponClassAndTheColourMapScoresEachRing()
        {
            using (var play = Later())
            {
                // Each practice argument selects its own level id and target distance, asserted
                // next.
                ApplicationManager.GoToPractice(301);
                Assert.True(play.Until(() => MatchController.CanShoot));
                Assert.Equal(11, MatchInformation.Instance.MultiplayerLevel.ID);
                Assert.Equal(450f, TargetController.DistanceToTarget);
                // Target 2: 12/10/8/6/4/2 inside the radii .05/.10/.20/.30/.40/.50.
                Assert.Equal(new float[] { 12, 10, 8, 6, 4, 2, 0 }, Scores(0.025f, 0.075f, 0.15f, 0.25f, 0.35f, 0.45f, 0.55f));
                // Leaving the room returns to the menu scene, so a second practice can start.
                MainSceneManager.Instance.LeaveRoom();
                Assert.True(play.Until(() => In("menu")));
                ApplicationManager.GoToPractice(201);
                Assert.True(play.Until(() => MatchController.CanShoot && TargetController.DistanceToTarget == 150f));   // (CanShoot stays true from the match left)
                Assert.Equal(6, MatchInformation.Instance.MultiplayerLevel.ID);
                // Target 1: ring k (radius 0.05k to 0.05(k+1)) scores 10 - k; outside, and in a corner, nothing.
                Assert.Equal(new float[] { 10, 9, 8, 7, 6, 5, 4, 3, 2, 1, 0, 0 }, Scores(0.01f, 0.07f, 0.12f, 0.17f, 0.22f, 0.27f, 0.32f, 0.37f, 0.42f, 0.47f, 0.52f, 0.6f));
            }
        }

        /// <summary>
        /// (0.6, 0.8) is a unit vector, so each point lies exactly r from the target's centre (0.5,
        /// 0.5); for example, r = 0.15 gives (0.59, 0.62).
        /// </summary>
        private static float[] Scores(params float[] radii)
        {
            return Array.ConvertAll(radii, r => TargetController.GetScoreForPoint(new Vector2(0.5f + r * 0.6f, 0.5f + r * 0.8f)));
        }

        private static bool In(string scene)
        {
            return SceneManager.GetActiveScene().name == scene;
        }

        /// <summary>
        /// The results window may not exist yet in the current scene, hence the null check before
        /// its private panel is read.
        /// </summary>
        private static bool Shown(string panel)
        {
            var results = Play.Find<MatchResultWindow>();
            return results != null && Play.Get<GameObject>(results, panel).activeSelf;
        }

        /// <summary>
        /// Waits for the menu scene with the career info box shown, then returns that box.
        /// </summary>
        private static CareerLevelInfoMessageBox InfoBox(Play play)
        {
            Assert.True(play.Until(() => In("menu") && Play.Find<CareerLevelInfoMessageBox>().IsShown));
            return Play.Find<CareerLevelInfoMessageBox>();
        }

        private static bool Offered()
        {
            return Play.Get<GameObject>(Play.Find<UIController>(), "_offerPopup").activeSelf;
        }

        /// <summary>Lets the career match run out of time with no shot, until the continuation offer is up.</summary>
        private static void TimeOut(Play play)
        {
            // Gives the offer up to 45 game seconds to appear once shooting is allowed in the main
            // scene.
            Assert.True(play.Until(() => In("main") && MatchController.CanShoot));
            Assert.True(play.Until(() => Offered(), 45f));
        }

        /// <summary>A later start (the first goes into the tutorial), in the Modes window.</summary>
        internal static Play Later()
        {
            // The first launch only has to reach the main scene to get past the tutorial;
            // disposing it keeps its data folder.
            string data;
            using (var first = new Play())
            {
                Assert.True(first.Until(() => In("main")));
                data = first.DataPath;
            }
            // Relaunching on the same folder reloads that progress, so the menu opens on the Modes
            // window.
            var play = new Play(data);
            Assert.True(play.Until(() => Play.Find<ModesWindow>().IsShown));
            return play;
        }

        /// <summary>For each (u, v) pair: waits for the move, shoots there; returns the distances shot at.</summary>
        private static List<float> Shots(Play play, params float[] uv)
        {
            var distances = new List<float>();
            for (int i = 0; i < uv.Length; i += 2)
            {
                // The wait also ends when the career results are shown. After that, CanShoot is
                // false and the remaining pairs fire nothing, so the returned list can be shorter
                // than the number of pairs.
                Assert.True(play.Until(() => MatchController.CanShoot || Shown("_careerResults")));
                if (MatchController.CanShoot)
                {
                    distances.Add(TargetController.DistanceToTarget);
                    ShootAt(uv[i], uv[i + 1]);
                }
            }
            return distances;
        }

        /// <summary>Turns Camera.main so that the shot lands at (u, v) of the target (0..1 from its bottom-left corner), then taps Shoot.</summary>
        private static void ShootAt(float u, float v)
        {
            // The box collider's size maps (u, v) to a point on the target's local plane, e.g. u =
            // 0.5 is its centre. direction is the unit vector from the camera to that point.
            Transform target = TargetController.TargetGO.transform;
            Vector3 size = target.GetComponent<BoxCollider>().size;
            Vector3 direction = (target.TransformPoint(new Vector3((u - 0.5f) * size.x, (v - 0.5f) * size.y, 0f)) - Camera.main.transform.position).normalized;
            // ShootController lifts the shot by yOffset (the drop past the sighting range, the iron sight's offset).
            float yOffset = WeaponController.CurrentWeapon.AimType == AimType.IronSight ? -0.071f : 0f;
            var shooter = Play.Find<ShootController>();
            // Beyond the sighting range, the shot's drop is added to yOffset.
            if (TargetController.DistanceToTarget > WeaponController.CurrentWeapon.SightingRange)
            {
                BGCcMath math = Play.Get<BGCurve>(shooter, "_bulletTrajectory").GetComponent<BGCcMath>();
                // Samples the trajectory curve at the target distance, scaled so that the curve's
                // length up to point 3 corresponds to the sighting range.
                Vector3 aim = math.CalcByDistance(BGCurveBaseMath.Field.Position, math.GetDistance(3) / WeaponController.CurrentWeapon.SightingRange * TargetController.DistanceToTarget, true);
                // The vertical part of the direction to that sampled point, scaled by
                // Compensation, is added to yOffset.
                yOffset += (aim - shooter.transform.position).normalized.y * WeaponController.Compensation;
            }
            // forward + (0, yOffset, 0) along direction, forward of length 1
            float k = yOffset * direction.y;
            Camera.main.transform.rotation = Quaternion.LookRotation(direction * (k + Mathf.Sqrt(k * k - yOffset * yOffset + 1f)) - new Vector3(0f, yOffset, 0f));
            // The shot is fired through the same dispatch the Shoot button uses.
            Play.Find<UIController>().OnClickDispatch("Shoot");
        }
    }
}
