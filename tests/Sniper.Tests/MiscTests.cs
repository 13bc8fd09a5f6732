using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using BansheeGz.BGSpline.Components;
using Host;
using Sniper.Entity;
using Sniper.Menu;
using Sniper.Menu.CustomUI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Sniper.Tests
{
    /// <summary>J20 lost connection (menu, match), J21 navigation, J22 FPS, J23 LTtest, J24 SetRenderQueue, J25 menu camera, J26 menu background.</summary>
    public class MiscTests
    {
        /// <summary>
        /// The first half checks the menu: cutting reachability in Modes must bring up the
        /// Preparation window's NoConnection fragment, and Reconnect after reachability returns
        /// leads back to Modes. The second half repeats this from inside a practice match in the
        /// "main" scene.
        /// </summary>
        [Fact]
        public void LostConnectionInTheMenuAndInAMatchShowsNoConnectionAndReconnectLeadsBackToModes()
        {
            using (var play = StartAtModes())
            {
                Game.SetReachable(false);
                Assert.True(play.Until(() => NoConnectionShown(), 10f));
                // The no-connection view is a fragment of the Preparation window, so the menu's
                // current window type becomes Preparation instead of staying Modes.
                Assert.Equal(BaseWindow.WindowType.Preparation, MenuManager.CurrentWindow);
                Game.SetReachable(true);
                Play.Find<PreparationWindow>().Reconnect();
                Assert.True(play.Until(() => Play.Find<ModesWindow>().IsShown && MenuManager.CurrentWindow == BaseWindow.WindowType.Modes, 10f));
                // Settle leaves Modes on top again, closing the free-spin wheel if it opened,
                // before the Training button is pressed.
                Settle(play);

                Play.Find<ModesWindow>().OnTrainingButton();
                Assert.True(play.Until(() => Play.Find<WeaponListWindow>().IsShown));
                // GoToPractice starts a practice match, which loads the "main" scene, so the
                // second half runs the loss of connection inside a match.
                Play.Find<WeaponItem>().GoToPractice();
                Assert.True(play.Until(() => SceneManager.GetActiveScene().name == "main"));
                Game.SetReachable(false);
                Assert.True(play.Until(() => NoConnectionShown(), 20f));
                Game.SetReachable(true);
                Play.Find<PreparationWindow>().Reconnect();
                Assert.True(play.Until(() => Play.Find<ModesWindow>().IsShown, 10f));
            }
        }

        [Fact]
        public void BackClosesTheTopMessageBoxFirstThenTheTopWindowThenGoesToModesAndQuits()
        {
            using (var play = StartAtModes())
            {
                play.Seconds(2f);   // a ready free spin opens the wheel over Modes
                // Records whichever window is on top after the wait, Modes or the wheel, so that
                // closing Rating can be checked against it.
                BaseWindow.WindowType below = MenuManager.CurrentWindow;
                Play.Find<ModesWindow>().OnTournamentClick();
                Assert.True(play.Until(() => MenuManager.CurrentWindow == BaseWindow.WindowType.Rating));
                Play.Find<ModesWindow>().ShowRewardCenter();
                // Two boxes are now stacked over the Rating window: the reward centre, and the
                // info box on top of it.
                MessageBoxManager.ShowInfoMessage("Info", "Over the reward centre", YesNoCancelMessageBox.MessageBoxFormat.Ok);
                var info = Play.Find<YesNoCancelMessageBox>();
                var reward = Play.Find<RewardCenterMessageBox>();

                // One Escape must close only the top box; the reward centre underneath stays
                // shown.
                Back(play, () => !info.IsShown);
                Assert.True(reward.IsShown);
                Back(play, () => !reward.IsShown);
                Assert.True(Play.Find<RatingWindow>().IsShown);
                Play.Find<MenuManager>().CloseTopWindow();   // the header's back button
                Assert.True(play.Until(() => MenuManager.CurrentWindow == below && !Play.Find<RatingWindow>().IsShown, 3f));
                // When the wheel was under Rating, one more Escape closes it to reach Modes.
                if (below != BaseWindow.WindowType.Modes)
                {
                    Back(play, () => MenuManager.CurrentWindow == BaseWindow.WindowType.Modes);
                }

                // ReplacePrevious swaps Modes out rather than stacking Career on it, so Modes must
                // be hidden; Escape from Career must still come back to Modes.
                MenuManager.ShowWindow(BaseWindow.WindowType.Career, MenuManager.WindowShowMode.ReplacePrevious);
                Assert.True(play.Until(() => Play.Find<CareerWindow>().IsShown && !Play.Find<ModesWindow>().IsShown));
                Back(play, () => Play.Find<ModesWindow>().IsShown && MenuManager.CurrentWindow == BaseWindow.WindowType.Modes);
                Assert.False(StandIn.QuitRequested);
                Back(play, () => StandIn.QuitRequested);
            }
        }

        [Fact]
        public void FpsDrawsTheRateCountedOverEachHalfSecond()
        {
            using (var play = StartAtModes())
            {
                play.Seconds(1f);   // past the first window, which also counts the frame the counter started in
                // At a steady step the counted rate is 1/FrameStep, compared to two decimal
                // places; for example, a step of 1/60 s must draw 60.
                Assert.Equal(1f / StandIn.FrameStep, Rate(), 2);
                float step = StandIn.FrameStep;
                // The step is switched mid-run, and 1.2 s covers the half-second window that was
                // in progress at the switch and at least one full window counted only at 1/20 s,
                // so the label must read 20.
                StandIn.FrameStep = 1f / 20f;
                // FrameStep is static, so the finally block puts the earlier step back even when
                // an assertion fails.
                try
                {
                    play.Seconds(1.2f);
                    Assert.Equal(20f, Rate(), 2);
                }
                finally
                {
                    StandIn.FrameStep = step;
                }
            }
        }

        [Fact]
        public void TheTestSceneMovesACubePerCurveWithItsEaseLabelledAndLogsTheXorLines()
        {
            // Console output is sent to a StringWriter for the whole run and put back in the
            // finally block even on failure; the log lines are checked only after the Play is
            // disposed.
            TextWriter console = Console.Out;
            var log = new StringWriter();
            Console.SetOut(log);
            try
            {
                using (var play = new Play(null, "test"))
                {
                    play.Seconds(0.5f);
                    // The list of cubes is read from LTtest's private field through reflection, in
                    // the order the curves are set up.
                    var cubes = Play.Get<List<GameObject>>(Play.Find<LTtest>(), "_animatedObjs");
                    // One cube per curve, spaced 5 units apart on x, each labelled with the name
                    // of its ease.
                    Assert.Equal(new[] { 5f, 10f, 15f }, cubes.Select(cube => cube.transform.position.x));
                    Assert.Equal(new[] { "linear", "easeInQuad", "easeOutQuad" }, cubes.Select(cube => cube.GetComponentInChildren<TextMesh>().text));
                    // Expected z at 0.5 s, matching a 10-unit move over one second: linear 0.5·10
                    // = 5, quad-in 0.5²·10 = 2.5, quad-out (1 − 0.5²)·10 = 7.5; the ±0.5 margin
                    // allows for frame quantisation.
                    float[] halfway = { 5f, 2.5f, 7.5f };
                    for (int i = 0; i < cubes.Count; i++)
                    {
                        Assert.InRange(cubes[i].transform.position.z, halfway[i] - 0.5f, halfway[i] + 0.5f);
                    }
                    play.Seconds(0.75f);   // the clamp loop starts again from 0
                    // At 1.25 s in total the linear cube has looped once and is a quarter of the
                    // way along again, about 2.5, so 2 to 3 is expected.
                    Assert.InRange(cubes[0].transform.position.z, 2f, 3f);
                }
            }
            finally
            {
                Console.SetOut(console);
            }
            string text = log.ToString();
            // The scene prints these exact lines to the console; the test only matches them as
            // text.
            Assert.Contains("first encrypted value: 97", text);
            Assert.Contains("decrypted with first key: 100", text);
            Assert.Contains("decrypted with second key: 107", text);
        }

        [Fact]
        public void SetRenderQueueGivesTheMaterialsTheQueuesInOrder()
        {
            using (new Play(null, "test"))
            {
                // The scene's own SetRenderQueue object has already put queue 3000 on its
                // renderer's material.
                Assert.Equal(3000, Play.Find<SetRenderQueue>().GetComponent<Renderer>().material.renderQueue);

                var go = new GameObject("Glass");
                var renderer = go.AddComponent<MeshRenderer>();
                renderer.sharedMaterials = new[] { new Material(), new Material(), new Material() };
                // The object is inactive while the component is added, so the queue array can be
                // set through reflection before activation; turning the object on then applies the
                // queues.
                go.SetActive(false);
                Wire.Set(go.AddComponent<SetRenderQueue>(), "m_queues", new[] { 3000, 3100 });
                go.SetActive(true);
                // Three materials and two queues: the first two take 3000 and 3100 in order, and
                // the third, with no entry, keeps 2000.
                Assert.Equal(new[] { 3000, 3100, 2000 }, renderer.materials.Select(material => material.renderQueue));
            }
        }

        [Fact]
        public void MenuCameraKeepsLookingAtThePointMovingAlongItsCurve()
        {
            using (var play = StartAtModes())
            {
                var rotater = Play.Find<CameraRotater>();
                Vector3 first = rotater.transform.forward;
                play.Seconds(5f);
                // Works out the point the camera should face from the rotater's own curve math and
                // its current ratio along the curve.
                Vector3 point = Play.Get<BGCcMath>(rotater, "_math").CalcPositionByDistanceRatio(Play.Get<float>(rotater, "_ratio"));
                // After 5 s the camera still faces that point to within 2°.
                Assert.InRange(Vector3.Angle(rotater.transform.forward, point - rotater.transform.position), 0f, 2f);
                // At least 20° of turn since the start shows the camera really moved along the
                // curve rather than staying on one spot.
                Assert.InRange(Vector3.Angle(first, rotater.transform.forward), 20f, 180f);
            }
        }

        [Fact]
        public void EachWindowShownSetsItsBackgroundWhenItDiffers()
        {
            using (var play = StartAtModes())
            {
                var changer = Play.Find<BackgroundChanger>();
                var image = Play.Get<Image>(changer, "_backgroundImage");
                // Modes uses the skybox alone: the image is inactive and the skybox has a
                // material.
                Assert.Equal(Background.BackgroundType.Skybox, changer.GetCurrentBackgroundType());
                Assert.False(image.gameObject.activeSelf);
                Assert.NotNull(Play.Get<Skybox>(changer, "_skybox").material);

                // The wheel may open over Modes, so the background is checked again once Settle
                // has brought Modes back.
                Settle(play);
                Assert.Equal(Background.BackgroundType.Skybox, changer.GetCurrentBackgroundType());
                Play.Find<ModesWindow>().OnCareerButton();
                Assert.True(play.Until(() => MenuManager.CurrentWindow == BaseWindow.WindowType.Career));
                // Career uses Both: the image is turned on, showing the "menu" texture over the
                // skybox.
                Assert.Equal(Background.BackgroundType.Both, changer.GetCurrentBackgroundType());
                Assert.True(image.gameObject.activeSelf);
                Assert.Equal("menu", image.sprite.texture.name);

                // Going back to Modes must switch to the skybox only again and hide the image.
                Play.Find<MenuManager>().CloseTopWindow();
                Assert.True(play.Until(() => MenuManager.CurrentWindow == BaseWindow.WindowType.Modes, 3f));
                Assert.Equal(Background.BackgroundType.Skybox, changer.GetCurrentBackgroundType());
                Assert.False(image.gameObject.activeSelf);
            }
        }

        /// <summary>A start whose data says the game ran before: it reaches the Modes window.</summary>
        private static Play StartAtModes()
        {
            // Play's constructor writes this JSON into playerprefs.json in the data folder before
            // the game starts.
            var play = new Play(prefs: "{\"runs\": 1}");
            // Uses Until's default limit of 60 game seconds.
            Assert.True(play.Until(() => Play.Find<ModesWindow>().IsShown));
            return play;
        }

        /// <summary>Lets a ready free spin open the wheel over Modes (one second after Modes shows), then closes it.</summary>
        private static void Settle(Play play)
        {
            // Two seconds covers the delay before the wheel opens; whatever then sits on top of
            // Modes is closed with the header's back button.
            play.Seconds(2f);
            if (MenuManager.CurrentWindow != BaseWindow.WindowType.Modes)
            {
                Play.Find<MenuManager>().CloseTopWindow();
                Assert.True(play.Until(() => MenuManager.CurrentWindow == BaseWindow.WindowType.Modes && Play.Find<ModesWindow>().IsShown, 3f));
            }
        }

        /// <summary>The rate the FPS counter drew last ("FPS:29.99").</summary>
        private static float Rate()
        {
            // Fails the test outright when the last label drawn is not the FPS counter.
            Assert.StartsWith("FPS:", GUI.LastLabel);
            // Parses the text after the prefix with the current culture.
            return float.Parse(GUI.LastLabel.Substring("FPS:".Length), CultureInfo.CurrentCulture);
        }

        private static bool NoConnectionShown()
        {
            // The null check lets the helper be polled while no PreparationWindow exists yet.
            var preparation = Play.Find<PreparationWindow>();
            return preparation != null && preparation.IsShown && preparation.ShownFragment == PreparationWindow.Fragment.NoConnection;
        }

        /// <summary>Presses Escape (the host's "back") and runs until the condition holds.</summary>
        private static void Back(Play play, Func<bool> condition)
        {
            // Each press waits at most 3 game seconds for its effect.
            StandIn.PressKey(KeyCode.Escape);
            Assert.True(play.Until(condition, 3f));
        }
    }
}
