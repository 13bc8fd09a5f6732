// The start: builds the "main" (match) scene that the game's scene file would hold: the controllers, the camera, the target, the curves and the match HUD.
using BansheeGz.BGSpline.Components;
using BansheeGz.BGSpline.Curve;
using Sniper;
using Sniper.Controllers;
using Sniper.Entity;
using Sniper.Menu.CustomUI;
using Sniper.Menu.CustomUI.Animations;
using Sniper.Networking;
using Sniper.Weapons;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

namespace Host
{
    /// <summary>
    /// The "main" scene. Everything is built under inactive roots and wired first, then the roots are switched on, so that
    /// every component comes alive with the fields the scene would have set (the stand-in then fills only what is left null).
    /// World layout: the camera, the controllers, the shot's origin and the bot's tremor curve all sit at the origin,
    /// looking along +z; the target stands at z = distance.
    /// </summary>
    /// <remarks>
    /// Order of the controllers under MainSceneManager (their Init order, and so the order in which their handlers of one
    /// event run): AI first, so that its MoveEnded handler (StopAction) runs before MatchController's, which starts the
    /// next move at once, bot moves included (the other way round the bot's new move is stopped as soon as it is set up);
    /// AI reads WeaponController.Compensation on PlayerInitiating before SetWeapon runs, which is safe since the human
    /// moves first and both players use the level's aim type. Then MatchController (Rounds) before ScoreController;
    /// TargetController (TargetGO; the target is synced before the raycast) before ShootController; WeaponController
    /// (CurrentWeapon) before UIController; UIController before ScoreController (on a forfeit its LeanTween.cancelAll
    /// must come before the results are started); the aim controller last.
    /// </remarks>
    public static class MainScene
    {
        private static readonly Color LocalColor = new Color(0.27f, 0.62f, 0.95f, 1f);
        private static readonly Color EnemyColor = new Color(0.85f, 0.27f, 0.27f, 1f);

        /// <summary>The bullet's path, in the trajectory curve's local space: it crosses the line of sight at point 3 (≙ the weapon's SightingRange).</summary>
        private const float TrajectoryZero = 10f;

        /// <summary>
        /// The drop of the trajectory: the path is y = −Drop·z·(z−L)/L (L: the zero point), so the slope seen from the muzzle
        /// at k times the sighting range is −Drop·(k−1). Drop is 0.1° in radians: the bot aims 0.002° higher for each metre
        /// past SightingRange (AI.Action), which over the 50 m sighting range of the first weapons is 0.1° a sighting range.
        /// </summary>
        private const float Drop = 50f * 0.002f * Mathf.Deg2Rad;

        public static void Build()
        {
            // ---- camera, target, curves ----
            GameObject cameraGo = Wire.Obj("Main Camera", null, false);
            cameraGo.tag = "MainCamera";
            cameraGo.AddComponent<Camera>();
            cameraGo.AddComponent<Skybox>();
            var cameraRotation = cameraGo.AddComponent<PhotonCameraRotation>();
            var cameraView = cameraGo.AddComponent<PhotonView>();
            cameraView.viewID = 1;
            cameraView.ObservedComponents = new System.Collections.Generic.List<Component> { cameraRotation };
            cameraGo.AddComponent<PhotonTransformView>();

            GameObject scopeCamera = Wire.Obj("Scope Camera", cameraGo.transform, false);
            scopeCamera.AddComponent<Camera>().fieldOfView = 10f;
            scopeCamera.AddComponent<Skybox>();

            GameObject secondCamera = Wire.Obj("Zoom Camera", cameraGo.transform, false);
            secondCamera.AddComponent<Camera>().fieldOfView = 10f;
            secondCamera.AddComponent<Skybox>();

            GameObject targetGo = Wire.Obj("Target", null, false);
            targetGo.tag = "Target";
            targetGo.transform.position = new Vector3(0f, 0f, 30f);
            targetGo.AddComponent<SpriteRenderer>();
            var targetPosition = targetGo.AddComponent<PhotonTargetPosition>();
            var targetView = targetGo.AddComponent<PhotonView>();
            targetView.viewID = 2;
            targetView.ObservedComponents = new System.Collections.Generic.List<Component> { targetPosition };
            GameObject wood = Wire.Obj("Stand", targetGo.transform);
            wood.transform.localPosition = new Vector3(0f, -2f, 0.1f);

            GameObject curves = Wire.Obj("Curves", null, false);
            Curve(curves.transform, "1", false, new Vector3(-3f, 0f, 0f), new Vector3(3f, 0f, 0f));
            Curve(curves.transform, "2", true, new Vector3(-3f, -1.5f, 0f), new Vector3(3f, -1.5f, 0f), new Vector3(3f, 1.5f, 0f), new Vector3(-3f, 1.5f, 0f));
            Curve(curves.transform, "3", false, new Vector3(-10f, 0f, 0f), new Vector3(10f, 0f, 0f));
            foreach (Transform curve in curves.transform)
            {
                curve.gameObject.SetActive(false);
            }

            // ---- the canvas and the match HUD ----
            GameObject canvas = Wire.Obj("Canvas", null, false);
            canvas.AddComponent<RectTransform>();
            canvas.AddComponent<Canvas>();
            var scaler = canvas.AddComponent<CanvasScaler>();
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            scaler.referenceResolution = new Vector2(1920f, 1080f);
            Transform ui = canvas.transform;

            GameObject root = Wire.Obj("MainSceneManager", null, false);
            var manager = root.AddComponent<MainSceneManager>();
            // The controllers in the order of their Init and of their subscriptions (see the remarks on the class).
            var bot = Wire.Child<AI>(root.transform, "AI");
            var match = Wire.Child<MatchController>(root.transform, "MatchController");
            var targets = Wire.Child<TargetController>(root.transform, "TargetController");
            var weapons = Wire.Child<WeaponController>(root.transform, "WeaponController");
            var hud = Wire.Child<UIController>(root.transform, "UIController");
            var scores = Wire.Child<ScoreController>(root.transform, "ScoreController");
            var shots = Wire.Child<ShootController>(root.transform, "ShootController");
            Wire.Child<AimController>(root.transform, "AimController");

            // Loading screen (shown until both players are ready).
            GameObject loading = MakeRect("LoadingScreen", ui);
            Wire.Set(manager, "_loadingScreenBackground", Wire.Child<Image>(loading.transform, "Background"));
            Wire.Set(hud, "_loadingScreen", loading);

            // The gun, the scope and the muzzle flash.
            var gun = Wire.Child<Image>(ui, "Gun", false);
            gun.rectTransform.anchorMin = new Vector2(0f, 0f);
            gun.rectTransform.anchorMax = new Vector2(1f, 0.6f);
            var scopeImage = Wire.Child<RawImage>(ui, "ScopeImage", false);
            GameObject scopeLimit = MakeRect("ScopeLimit", scopeImage.transform);
            var explosion = Wire.Child<Image>(ui, "Explosion", false);
            Wire.Set(weapons, "_gun", gun);
            Wire.Set(weapons, "_scopeRawImage", scopeImage.gameObject);
            Wire.Set(weapons, "_scopeCamera", scopeCamera);
            Wire.Set(weapons, "_scopeLimit", scopeLimit);
            Wire.Set(weapons, "_explosion", explosion.rectTransform);

            // In-game UI: scores, timers, controls, messages.
            GameObject inGame = MakeRect("InGameUI", ui);
            Wire.Set(hud, "_inGameUIContainer", inGame);
            Wire.Set(hud, "_distanceText", Wire.Child<Text>(inGame.transform, "Distance"));

            // Multiplayer HUD: both players' boxes, their score tables and totals, the shoot-off cells.
            GameObject mpHud = MakeRect("MultiplayerHUD", inGame.transform, false);
            var localInfo = Wire.Child<CanvasGroup>(mpHud.transform, "LocalPlayer");
            var enemyInfo = Wire.Child<CanvasGroup>(mpHud.transform, "EnemyPlayer");
            Wire.Set(hud, "_multiplayerHUD", mpHud);
            Wire.Set(hud, "_localPlayerInfo", localInfo.gameObject);
            Wire.Set(hud, "_enemyPlayerInfo", enemyInfo.gameObject);
            Wire.Set(hud, "_localPlayerName", Wire.Child<Text>(localInfo.transform, "Name"));
            Wire.Set(hud, "_enemyPlayerName", Wire.Child<Text>(enemyInfo.transform, "Name"));
            Wire.Set(hud, "_localAvatar", Wire.Child<Image>(localInfo.transform, "Avatar"));
            Wire.Set(hud, "_enemyAvatar", Wire.Child<Image>(enemyInfo.transform, "Avatar"));
            Wire.Set(scores, "_localPlayerTotalScoreText", Wire.Child<Text>(localInfo.transform, "Total"));
            Wire.Set(scores, "_enemyTotalScoreText", Wire.Child<Text>(enemyInfo.transform, "Total"));
            Wire.Set(scores, "_enemyScoreTable", MakeRect("ScoreTable", enemyInfo.transform));
            Wire.Set(scores, "_decisiveLocalScoreItem", MakeScoreItem(localInfo.transform, "DecisiveShot", false));
            Wire.Set(scores, "_decisiveEnemyScoreItem", MakeScoreItem(enemyInfo.transform, "DecisiveShot", false));
            Wire.Values(scores, "_leadingColors", new Color(1f, 0.8f, 0.2f, 1f), new Color(1f, 0.8f, 0.2f, 1f));
            // The local table also carries the tutorial's cells, so it sits outside the multiplayer boxes.
            Wire.Set(scores, "_localPlayerScoreTable", MakeRect("LocalScoreTable", inGame.transform));
            Wire.Set(scores, "_scoreItemPrefab", ScoreItemPrefab());

            // Career HUD: the progress slider with its star marks, the shots left.
            GameObject careerHud = MakeRect("CareerHUD", inGame.transform, false);
            Wire.Set(hud, "_careerHUD", careerHud);
            var slider = Wire.Child<Slider>(careerHud.transform, "Progress");
            slider.handleRect = MakeRect("Handle", slider.transform).GetComponent<RectTransform>();
            slider.fillRect = MakeRect("Fill", slider.transform).GetComponent<RectTransform>();
            Wire.Set(scores, "_progressSlider", slider);
            Wire.Set(scores, "_progressText", Wire.Child<Text>(careerHud.transform, "ProgressValue"));
            var goalIcons = new RectTransform[3];
            var goalTexts = new Text[3];
            for (int i = 0; i < 3; i++)
            {
                goalIcons[i] = MakeRect("Goal" + i, slider.transform).GetComponent<RectTransform>();
                goalTexts[i] = Wire.Child<Text>(goalIcons[i], "Score");
            }
            Wire.Set(scores, "_goalIcons", goalIcons);
            Wire.Set(scores, "_starScoresTexts", goalTexts);
            // _shots[0].parent.parent.parent is the panel shown for shot tasks; room for the most shots of a task and the bonus ones.
            GameObject shotsPanel = MakeRect("ShotsPanel", careerHud.transform);
            GameObject shotsRow = MakeRect("Row", MakeRect("Frame", shotsPanel.transform).transform);
            var shotIcons = new GameObject[12];
            for (int i = 0; i < shotIcons.Length; i++)
            {
                shotIcons[i] = Wire.Child<Image>(shotsRow.transform, "Shot" + i).gameObject;
            }
            Wire.Set(scores, "_shots", shotIcons);

            // Practice HUD: cells and total; the weapon's name.
            GameObject practiceHud = MakeRect("PracticeHUD", inGame.transform, false);
            Wire.Set(hud, "_practiceHUD", practiceHud);
            Wire.Set(hud, "_weaponName", Wire.Child<Text>(practiceHud.transform, "WeaponName"));
            Wire.Set(scores, "_practiceTotalText", Wire.Child<Text>(practiceHud.transform, "Total"));
            Wire.Set(scores, "_practiceScoreItemContainer", MakeRect("ScoreTable", practiceHud.transform).transform);

            // Tutorial HUD (faded in on the player's move).
            var tutorialHud = Wire.Child<CanvasGroup>(inGame.transform, "TutorialHUD", false);
            tutorialHud.alpha = 0f;
            Wire.Set(hud, "_tutorialHUD", tutorialHud.gameObject);

            // The player's controls: the joystick and the Shoot button.
            var controls = Wire.Child<CanvasGroup>(inGame.transform, "Controls");
            controls.gameObject.AddComponent<Canvas>();
            var joystick = Wire.Child<Joystick>(controls.transform, "Joystick");
            joystick.gameObject.AddComponent<Image>();
            joystick.transform.localPosition = new Vector3(-700f, -300f, 0f);
            var shoot = Wire.Child<Button>(controls.transform, "Shoot");
            shoot.transform.localPosition = new Vector3(700f, -300f, 0f);
            shoot.onClick.AddListener(() => hud.OnClickDispatch("Shoot"));
            Wire.Set(hud, "_controls", new[] { controls.gameObject });
            Wire.Set(bot, "_joystick", joystick);

            // The move timer, shown to both players.
            var timers = Wire.Child<CanvasGroup>(inGame.transform, "Timer");
            Wire.Set(hud, "_bothPlayersUI", new[] { timers.gameObject });
            Wire.Set(hud, "_timerText", Wire.Child<Text>(timers.transform, "Time"));
            Wire.Set(hud, "_timerBackground", Wire.Child<Image>(timers.transform, "Background"));
            Wire.Set(hud, "_timerFiller", Bar(timers.transform, "Bar"));
            Wire.Values(hud, "_localTimerColors", LocalColor, new Color(0.1f, 0.25f, 0.4f, 1f));
            Wire.Values(hud, "_enemyTimerColors", EnemyColor, new Color(0.4f, 0.1f, 0.1f, 1f));

            // Before-move message: move number badge (its parent's Image takes the mover's colour), text, shoot-off icon.
            GameObject message = MakeRect("Message", inGame.transform, false);
            var badge = Wire.Child<Image>(message.transform, "MoveBadge");
            Wire.Set(hud, "_messageContainer", message);
            Wire.Set(hud, "_messageMoveNumber", Wire.Child<Text>(badge.transform, "Number"));
            Wire.Set(hud, "_messageText", Wire.Child<Text>(message.transform, "Text"));
            Wire.Set(hud, "_shootOffIcon", MakeRect("ShootOffIcon", badge.transform, false));
            GameObject divergence = MakeRect("Divergence", inGame.transform, false);
            Wire.Set(hud, "_divergenceMessageContainer", divergence);
            Wire.Set(hud, "_divergenceValueText", Wire.Child<Text>(divergence.transform, "Value"));
            Wire.Set(hud, "_decisiveShotMessage", MakeRect("DecisiveShot", inGame.transform, false));
            Wire.Set(hud, "_blackout", Wire.Child<Image>(inGame.transform, "Blackout", false).gameObject);
            Wire.Values(hud, "_playerColors", LocalColor, EnemyColor);

            // After-shot panel: the word, and the value in its circle.
            GameObject afterShot = MakeRect("AfterShot", inGame.transform, false);
            Wire.Set(hud, "_afterShotMessage", Wire.Child<Text>(afterShot.transform, "Word"));
            var circle = Wire.Child<Image>(afterShot.transform, "Circle", false);
            Wire.Set(hud, "_circleForValue", circle.gameObject);
            Wire.Set(hud, "_afterShotScoreValue", Wire.Child<Text>(circle.transform, "Value", false));
            Wire.Set(hud, "_afterShotBackground", Wire.Child<Image>(afterShot.transform, "Background").gameObject);

            // WIN/LOSE banner (background and text share a panel); "<name> has left the match".
            GameObject winLost = MakeRect("WinLost", ui, false);
            Wire.Set(hud, "_winLostBackground", Wire.Child<Image>(winLost.transform, "Background"));
            Wire.Set(hud, "_winLostTextImage", Wire.Child<Image>(winLost.transform, "Text"));
            Wire.Values(hud, "_winLostBackgrounds", Wire.Sprite("win_background"), Wire.Sprite("lose_background"));
            Wire.Values(hud, "_winLostTextSprites", Wire.Sprite("win_text"), Wire.Sprite("lose_text"));
            GameObject enemyLeft = MakeRect("EnemyLeft", ui, false);
            Wire.Set(hud, "_enemyLeftContainer", enemyLeft);
            Wire.Set(hud, "_enemyLeftText", Wire.Child<Text>(enemyLeft.transform, "Text"));

            // Pause dialog.
            GameObject pause = MakeRect("PauseDialog", ui, false);
            Wire.Set(hud, "_pauseDialog", pause);
            MakeButton(pause.transform, "Resume", () => hud.OnPauseButton(false));
            MakeButton(pause.transform, "Leave", () => manager.LeaveRoom());
            MakeButton(inGame.transform, "Pause", () => hud.OnPauseButton(true));

            // Career continuation offer: out of ammo or time; an ad, or energy/currency.
            GameObject offer = MakeRect("ContinuationOffer", ui, false);
            Wire.Set(hud, "_offerPopup", offer);
            Wire.Set(hud, "_headerMessage", Wire.Child<Text>(offer.transform, "Header"));
            var adOption = MakeButton(offer.transform, "WatchAd", hud.OnCareerWatchAdForContinuation);
            var buyOption = MakeButton(offer.transform, "Buy", hud.OnCareerBuyContinuation);
            MakeButton(offer.transform, "Decline", () => hud.ControlCareerOfferPopup(false));
            Wire.Set(hud, "_resourceImages", new[] { Wire.Child<Image>(adOption.transform, "Resource"), Wire.Child<Image>(buyOption.transform, "Resource") });
            Wire.Set(hud, "_bonusAmountTexts", new[] { Wire.Child<Text>(adOption.transform, "Amount"), Wire.Child<Text>(buyOption.transform, "Amount") });
            Wire.Values(hud, "_resourceSprites", Wire.Sprite("ammo"), Wire.Sprite("time"));
            Wire.Set(hud, "_buyForImage", Wire.Child<Image>(buyOption.transform, "Currency"));
            Wire.Values(hud, "_buyForSprites", Wire.Sprite("coins"), Wire.Sprite("dollars"), Wire.Sprite("energy"));
            Wire.Set(hud, "_buyPrice", Wire.Child<Text>(buyOption.transform, "Price"));
            Wire.Set(hud, "_secondOptionButton", buyOption);

            // The zoomed replay of the hit: a second camera, shown on a panel that slides in.
            GameObject zoomPanel = MakeRect("ZoomPanel", ui, false);
            var zoomImage = Wire.Child<RawImage>(zoomPanel.transform, "ZoomImage");
            zoomImage.texture = Wire.Texture("zoom_render_texture", 512);
            Wire.Set(shots, "_secondCamera", secondCamera);
            Wire.Set(shots, "_secondCameraRT", zoomImage.gameObject);

            // The results window.
            Wire.Set(hud, "_matchResultWindow", ResultWindow(ui, manager));

            // ---- the controllers' own wiring ----
            Wire.Set(targets, "_wood", wood);
            Wire.Set(targets, "_curvesContainer", curves.transform);
            Wire.Set(targets, "_targetMoveSpeed", 0.1f);

            Wire.Set(shots, "_camTransform", cameraGo.transform);
            Wire.Set(shots, "_gun", gun.rectTransform);
            Wire.Set(shots, "_aimTransform", cameraGo.transform);
            Wire.Set(shots, "_bulletHolePrefab", BulletHolePrefab());
            Wire.Values(shots, "_bulletColors", LocalColor, EnemyColor);
            Wire.Set(shots, "_bulletTrajectory", Trajectory(shots.transform));

            Wire.Set(manager, "_achievementViewPrefab", AchievementViewPrefab());
            Wire.Set(manager, "_coinsAnimationPrefab", CoinsAnimationPrefab());

            Wire.Set(match, "_backgroundMusicSource", Wire.Child<AudioSource>(match.transform, "Ambient"));

            // ---- switch the scene on ----
            cameraGo.SetActive(true);
            targetGo.SetActive(true);
            curves.SetActive(true);
            canvas.SetActive(true);
            root.SetActive(true);
        }

        // ---- parts ----

        private static BGCurve Curve(Transform parent, string name, bool closed, params Vector3[] points)
        {
            GameObject go = Wire.Obj(name, parent);
            var curve = go.AddComponent<BGCurve>();
            go.AddComponent<BGCcMath>();
            foreach (Vector3 point in points)
            {
                curve.AddPoint(new BGCurvePoint(curve, point));
            }
            curve.Closed = closed;
            return curve;
        }

        /// <summary>The bullet's path from the muzzle along +z: rising, back on the line of sight at point 3, then falling.</summary>
        private static BGCurve Trajectory(Transform shooter)
        {
            float[] steps = { 0f, 1f / 3f, 2f / 3f, 1f, 1.5f, 2f, 3f, 4f, 6f, 8f, 12f, 16f };
            var points = new Vector3[steps.Length];
            for (int i = 0; i < steps.Length; i++)
            {
                float z = steps[i] * TrajectoryZero;
                points[i] = new Vector3(0f, -Drop * z * (z - TrajectoryZero) / TrajectoryZero, z);
            }
            return Curve(shooter, "BulletTrajectory", false, points);
        }

        private static GameObject MakeRect(string name, Transform parent, bool active = true)
        {
            GameObject go = Wire.Obj(name, parent, active);
            go.AddComponent<RectTransform>();
            return go;
        }

        private static Button MakeButton(Transform parent, string name, UnityEngine.Events.UnityAction onClick)
        {
            var button = Wire.Child<Button>(parent, name);
            button.gameObject.AddComponent<Image>();
            button.onClick.AddListener(onClick);
            return button;
        }

        private static BarFiller Bar(Transform parent, string name)
        {
            var bar = Wire.Child<BarFiller>(parent, name);
            bar.gameObject.AddComponent<RectTransform>();
            Wire.Set(bar, "_fill", Wire.Child<Image>(bar.transform, "Fill"));
            return bar;
        }

        private static GameObject[] Objects(Transform parent, string name, int count, bool active = false)
        {
            var objects = new GameObject[count];
            for (int i = 0; i < count; i++)
            {
                objects[i] = MakeRect(name + i, parent, active);
            }
            return objects;
        }

        /// <summary>A score cell: every field set, since the cells are used while their table may still be inactive.</summary>
        private static ScoreItem MakeScoreItem(Transform parent, string name, bool active)
        {
            return FillScoreItem(MakeRect(name, parent, active));
        }

        private static ScoreItem FillScoreItem(GameObject go)
        {
            var item = go.AddComponent<ScoreItem>();
            var score = Wire.Child<Image>(go.transform, "Score", false);
            Wire.Set(item, "_scoreContainer", score.gameObject);
            Wire.Set(item, "_scoreText", Wire.Child<Text>(score.transform, "Value"));
            Wire.Set(item, "_moveContainer", MakeRect("Move", go.transform, false));
            Wire.Set(item, "_additionalMoveContainer", MakeRect("AdditionalMove", go.transform, false));
            Wire.Set(item, "_emptyContainer", MakeRect("Empty", go.transform, false));
            Wire.Values(item, "_playerColors", LocalColor, EnemyColor);
            return item;
        }

        private static GameObject ScoreItemPrefab()
        {
            GameObject prefab = StandIn.CreatePrefab("ScoreItem");
            prefab.AddComponent<RectTransform>();
            FillScoreItem(prefab);
            return prefab;
        }

        private static GameObject BulletHolePrefab()
        {
            GameObject prefab = StandIn.CreatePrefab("BulletHole");
            prefab.AddComponent<SpriteRenderer>().sprite = Wire.Sprite("hole");
            GameObject mark = Wire.Obj("Mark", prefab.transform);
            mark.AddComponent<SpriteRenderer>().sprite = Wire.Sprite("hole_mark");
            return prefab;
        }

        private static AchievementView AchievementViewPrefab()
        {
            GameObject prefab = StandIn.CreatePrefab("AchievementView");
            prefab.AddComponent<RectTransform>();
            prefab.AddComponent<CanvasGroup>();
            var view = prefab.AddComponent<AchievementView>();
            Wire.Set(view, "_icon", Wire.Child<Image>(prefab.transform, "Icon"));
            Wire.Set(view, "_name", Wire.Child<Text>(prefab.transform, "Name"));
            Wire.Set(view, "_description", Wire.Child<Text>(prefab.transform, "Description"));
            GameObject completed = MakeRect("Completed", prefab.transform);
            GameObject locked = MakeRect("Locked", prefab.transform);
            Wire.Set(view, "_stateContainers", new[] { completed, locked });
            Wire.Set(view, "_currencyValueContainers", new[]
            {
                Wire.Child<Text>(MakeRect("Coins", locked.transform).transform, "Value"),
                Wire.Child<Text>(MakeRect("Dollars", locked.transform).transform, "Value")
            });
            return view;
        }

        /// <summary>The coins that fly from a reward to a balance (EmissionAnimation re-parents itself to the Canvas).</summary>
        private static GameObject CoinsAnimationPrefab()
        {
            GameObject prefab = StandIn.CreatePrefab("CoinsAnimation");
            prefab.AddComponent<RectTransform>();
            var emission = prefab.AddComponent<EmissionAnimation>();
            Wire.Set(emission, "_coinSprite", Wire.Sprite("coin"));
            Wire.Set(emission, "_dollarSprite", Wire.Sprite("dollar"));
            Wire.Set(emission, "_expSprite", Wire.Sprite("exp"));
            for (int i = 0; i < 10; i++)
            {
                var coin = Wire.Child<Image>(prefab.transform, "Coin" + i);
                coin.gameObject.AddComponent<CanvasGroup>().alpha = 0f;
            }
            return prefab;
        }

        private static Reward RewardPrefab(string name)
        {
            GameObject prefab = StandIn.CreatePrefab(name);
            prefab.AddComponent<RectTransform>();
            var reward = prefab.AddComponent<Reward>();
            Wire.Set(reward, "_icon", Wire.Child<Image>(prefab.transform, "Icon"));
            Wire.Set(reward, "_value", Wire.Child<Text>(prefab.transform, "Value"));
            Wire.Values(reward, "_rewardIcons", Wire.Sprite("reward_exp"), Wire.Sprite("reward_coins"), Wire.Sprite("reward_dollars"), Wire.Sprite("reward_achievement"));
            return reward;
        }

        private static MatchResultWindow ResultWindow(Transform ui, MainSceneManager manager)
        {
            GameObject go = MakeRect("MatchResultWindow", ui, false);
            go.AddComponent<Image>();
            var window = go.AddComponent<MatchResultWindow>();
            Transform t = go.transform;
            Wire.Set(window, "_background", Wire.Child<Image>(t, "Background"));
            Wire.Set(window, "_emptyAchievementSprite", Wire.Sprite("achievement_empty"));
            Wire.Set(window, "_rewardPrefab", RewardPrefab("Reward"));
            Wire.Set(window, "_achievementRewardPrefab", RewardPrefab("AchievementReward"));
            Wire.Set(window, "_rewardContainer", MakeRect("Rewards", t).transform);

            // Multiplayer results.
            GameObject mp = MakeRect("MultiplayerResults", t, false);
            Wire.Set(window, "_multiplayerResults", mp);
            GameObject localBox = MakeRect("LocalBox", mp.transform);
            GameObject enemyBox = MakeRect("EnemyBox", mp.transform);
            Wire.Set(window, "_localBox", localBox);
            Wire.Set(window, "_enemyBox", enemyBox);
            Wire.Set(window, "_levelName", Wire.Child<Text>(mp.transform, "LevelName"));
            Wire.Set(window, "_localPlayerName", Wire.Child<Text>(localBox.transform, "Name"));
            Wire.Set(window, "_localPlayerAvatar", Wire.Child<Image>(localBox.transform, "Avatar"));
            Wire.Set(window, "_localPlayerTotalScore", Wire.Child<Text>(localBox.transform, "Total"));
            Wire.Set(window, "_enemyPlayerName", Wire.Child<Text>(enemyBox.transform, "Name"));
            Wire.Set(window, "_enemyPlayerAvatar", Wire.Child<Image>(enemyBox.transform, "Avatar"));
            Wire.Set(window, "_enemyPlayerTotalScore", Wire.Child<Text>(enemyBox.transform, "Total"));
            Wire.Set(window, "_rewardValue", Wire.Child<Text>(mp.transform, "Reward"));
            Wire.Set(window, "_betValue", Wire.Child<Text>(mp.transform, "Bet"));
            // Index 0 is the local player's side (the winner's when the local player won), 1 the other.
            Wire.Set(window, "_winBeams", new[] { MakeRect("WinBeam", localBox.transform, false), MakeRect("WinBeam", enemyBox.transform, false) });
            Wire.Set(window, "_winCrowns", new[] { MakeRect("Crown", localBox.transform, false), MakeRect("Crown", enemyBox.transform, false) });
            Wire.Set(window, "_matchResultAdButtonViews", Objects(mp.transform, "AdButtonView", 2));
            Wire.Set(window, "_expSlider", Bar(mp.transform, "Experience"));
            Wire.Set(window, "_levelText", Wire.Child<Text>(mp.transform, "Level"));
            Wire.Set(window, "_currencyBalanceText", Wire.Child<Text>(mp.transform, "Coins"));
            Wire.Set(window, "_superCurrencyBalanceText", Wire.Child<Text>(mp.transform, "Dollars"));
            Wire.Set(window, "_menuButton", MakeButton(mp.transform, "Menu", window.BackToMenuButton).gameObject);
            Wire.Set(window, "_nextMatchButton", MakeButton(mp.transform, "NextMatch", window.NextMatchButton).gameObject);
            Wire.Set(window, "_adsButton", MakeButton(mp.transform, "WatchAd", window.WatchVideoButton).gameObject);

            // Level-up popup.
            var levelUp = Wire.Child<CanvasGroup>(t, "LevelUp", false);
            Wire.Set(window, "_levelUpContainer", levelUp);
            Wire.Set(window, "_blueLight", Wire.Child<Image>(levelUp.transform, "BlueLight"));
            Wire.Set(window, "_whiteLight", Wire.Child<Image>(levelUp.transform, "WhiteLight"));
            GameObject levelBadge = MakeRect("Level", levelUp.transform);
            Wire.Set(window, "_lvlContainer", levelBadge);
            Wire.Set(window, "_lvlUpPopupLevelText", Wire.Child<Text>(levelBadge.transform, "Value"));

            // Career results.
            GameObject career = MakeRect("CareerResults", t, false);
            Wire.Set(window, "_careerResults", career);
            Wire.Set(window, "_careerLevelName", Wire.Child<Text>(career.transform, "LevelName"));
            Wire.Set(window, "_headerImg", Wire.Child<Image>(career.transform, "Header"));
            Wire.Values(window, "_headerSprites", Wire.Sprite("header_lost"), Wire.Sprite("header_1"), Wire.Sprite("header_2"), Wire.Sprite("header_3"));
            Wire.Set(window, "_winObjects", Objects(career.transform, "Win", 2));
            Wire.Set(window, "_loseObjects", Objects(career.transform, "Lose", 2));
            Wire.Set(window, "_medalIcon", Wire.Child<Image>(career.transform, "Medal"));
            Wire.Values(window, "_medalTextures", Wire.Texture("medal_bronze"), Wire.Texture("medal_silver"), Wire.Texture("medal_gold"));
            Wire.Set(window, "_careerScoreValue", Wire.Child<Text>(career.transform, "Score"));
            Wire.Set(window, "_careerExpSlider", Bar(career.transform, "Experience"));
            Wire.Set(window, "_careerLvlText", Wire.Child<Text>(career.transform, "Level"));
            Wire.Set(window, "_careerCurrency", Wire.Child<Text>(career.transform, "Coins"));
            Wire.Set(window, "_careerSuperCurrency", Wire.Child<Text>(career.transform, "Dollars"));
            Wire.Set(window, "_energy", Wire.Child<Text>(career.transform, "Energy"));
            Wire.Set(window, "_nextCareerTaskButton", MakeButton(career.transform, "Next", window.OnNextCareerButton).gameObject);
            Wire.Set(window, "_careerWinMenuButton", MakeButton(career.transform, "WinMenu", window.BackToMenuButton).gameObject);
            Wire.Set(window, "_careerLoseMenuButton", MakeButton(career.transform, "LoseMenu", window.BackToMenuButton).gameObject);
            Wire.Set(window, "_careerWinReplayButton", MakeButton(career.transform, "WinReplay", window.OnReplayCareerButton).gameObject);
            Wire.Set(window, "_careerLoseReplayButton", MakeButton(career.transform, "LoseReplay", window.OnReplayCareerButton).gameObject);
            Wire.Set(window, "_careerWatchAdButton", MakeButton(career.transform, "WatchAd", window.OnWatchAdCareerButton).gameObject);

            // Practice and tutorial results fade in, then leave for the menu.
            var practice = Wire.Child<CanvasGroup>(t, "PracticeResults", false);
            practice.alpha = 0f;
            Wire.Set(window, "_practiceResults", practice.gameObject);
            var tutorial = Wire.Child<CanvasGroup>(t, "TutorialResults", false);
            tutorial.alpha = 0f;
            Wire.Set(window, "_tutorialResults", tutorial.gameObject);
            return window;
        }
    }
}
