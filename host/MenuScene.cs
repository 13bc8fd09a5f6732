// The start: builds the "menu" scene as the game's scene file and its prefabs would hold it: the camera on its curve,
// the "Canvas" with the top panel, the windows and message boxes (inactive until shown), the managers, and the prefabs
// MenuManager instantiates on the first start (the app manager with the services, sounds, analytics, levels).
using System;
using System.Linq;
using BansheeGz.BGSpline.Components;
using BansheeGz.BGSpline.Curve;
using Sniper;
using Sniper.Entity;
using Sniper.Entity.Career;
using Sniper.Menu;
using Sniper.Menu.CustomUI;
using Sniper.Menu.CustomUI.Animations;
using Sniper.Misc;
using Sniper.Networking;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Builds the whole menu scene in code. Build is the entry point: it loads levels and career
    /// tasks, creates five inactive roots, fills them through the private Build helpers,
    /// cross-wires the components those helpers return with Wire.Set, and switches the roots on
    /// last. Every child is made with Ui or Ui&lt;T&gt; and handed to a member named by a string. A
    /// member renamed in a window, box or item class must therefore be renamed in the matching
    /// string here as well.
    /// </summary>
    public static class MenuScene
    {
        /// <summary>The Google Play achievement ids in the order of MobileServicesManager.Achievement (FirstWin = 1 first), as CommonUtils maps them.</summary>
        private static readonly string[] AchievementIds =
        {
            GPGSIds.achievement_first_win,
            GPGSIds.achievement_youre_gonna_go_far,
            GPGSIds.achievement_favorite_of_the_crowd,
            GPGSIds.achievement_unstoppable,
            GPGSIds.achievement_try_out_the_iron_sight,
            GPGSIds.achievement_iron_fist,
            GPGSIds.achievement_iron_man,
            GPGSIds.achievement_iron_king,
            GPGSIds.achievement_marksman_rookie,
            GPGSIds.achievement_marksman_sergeant,
            GPGSIds.achievement_marksman_captain,
            GPGSIds.achievement_marksman_general,
            GPGSIds.achievement_first_look,
            GPGSIds.achievement_snipers_confidence,
            GPGSIds.achievement_life_through_sight,
            GPGSIds.achievement_snipers_supremacy,
            GPGSIds.achievement_beginner,
            GPGSIds.achievement_amateur,
            GPGSIds.achievement_professional,
            GPGSIds.achievement_veteran,
            GPGSIds.achievement_sharpshooter,
            GPGSIds.achievement_hawkeye,
            GPGSIds.achievement_perfectionist,
            GPGSIds.achievement_master_of_bullseyes,
            GPGSIds.achievement_welcome
        };

        private static readonly Color Grey = new Color(0.5f, 0.5f, 0.5f, 1f);
        /// <summary>
        /// Four colours shared by every weapon card and by the lobby. Each receiver gets ToArray's
        /// new copy, so a change made through one receiver's array leaves this array and the other
        /// receivers untouched.
        /// </summary>
        private static readonly Color[] ClassColors =
        {
            new Color(0.75f, 0.75f, 0.75f, 1f), new Color(0.2f, 0.5f, 1f, 1f), new Color(0.6f, 0.2f, 0.9f, 1f), new Color(1f, 0.6f, 0.1f, 1f)
        };

        public static void Build()
        {
            // Sorting by ID fixes the order of the level buttons inside each aim-type container,
            // and of the array MenuManager's LevelManager prefab receives.
            Level[] levels = Resources.LoadAll<Level>("Levels").OrderBy(level => level.ID).ToArray();
            // Career tasks are sorted the same way. Tasks with an ID below 1 are still loaded here
            // and passed to LevelManager, but BuildCareer gives them no button.
            CareerTask[] tasks = Resources.LoadAll<CareerTask>("Career").OrderBy(task => task.ID).ToArray();

            // The roots are built inactive and switched on at the end, as a loaded scene wakes once it is whole.
            GameObject path = Wire.Obj("CameraPath", null, false);
            GameObject cameraObject = Wire.Obj("Main Camera", null, false);
            GameObject fps = Wire.Obj("FPS", null, false);
            GameObject canvas = Wire.Obj("Canvas", null, false);
            GameObject managers = Wire.Obj("Managers", null, false);

            // BuildCamera fills both the path and camera roots and returns the camera's Skybox,
            // which is handed to BackgroundChanger further down.
            Skybox skybox = BuildCamera(path, cameraObject);
            fps.AddComponent<FPS>();

            canvas.AddComponent<RectTransform>();
            canvas.AddComponent<Canvas>();
            CanvasScaler scaler = canvas.AddComponent<CanvasScaler>();
            // With ScaleWithScreenSize and a 1920x1080 reference, every size and position in this
            // file is in reference units. On a 3840x2160 screen one unit is two pixels; on
            // 1280x720 it is two thirds of a pixel.
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            scaler.referenceResolution = new Vector2(1920f, 1080f);

            // All four managers live on the Managers root. That root is switched on last, so they
            // wake only after the whole canvas tree they reference exists.
            MenuManager menu = managers.AddComponent<MenuManager>();
            MessageBoxManager messageBoxManager = managers.AddComponent<MessageBoxManager>();
            TimersManager timers = managers.AddComponent<TimersManager>();
            BackgroundChanger backgroundChanger = managers.AddComponent<BackgroundChanger>();

            // Canvas children draw in sibling order, later ones on top, so the order of creation
            // sets the layering. Background is at the bottom, then Windows, Transition and
            // TopPanel, with MessageBoxes uppermost.
            Image backgroundImage = Ui<Image>(canvas.transform, "Background");
            Wire.Set(backgroundChanger, "_backgroundImage", backgroundImage);
            Wire.Set(backgroundChanger, "_skybox", skybox);
            backgroundChanger._allBackgrounds = Resources.LoadAll<Background>("Backgrounds");

            // Windows, in the order of BaseWindow.WindowType.
            Transform windowsRoot = Ui(canvas.transform, "Windows");
            // The build order differs from the array order below. Crates must be built before the
            // wheel, because BuildWheel reads the Crate components out of the crates window.
            var preparation = BuildPreparation(windowsRoot, menu);
            var modes = BuildModes(windowsRoot, menu, levels);
            var levelsWindow = BuildLevels(windowsRoot, menu, levels);
            var career = BuildCareer(windowsRoot, menu, tasks);
            var crates = BuildCrates(windowsRoot, menu);
            var wheel = BuildWheel(windowsRoot, menu, crates);
            var weaponList = BuildWeaponList(windowsRoot, menu);
            var lobby = BuildLobby(windowsRoot, menu);
            var shop = BuildShop(windowsRoot, menu);
            var itemRecieved = BuildItemRecieved(windowsRoot, menu);
            var rating = BuildRating(windowsRoot, menu);
            // Crates is built fifth but goes at index 8 here. A new window must be inserted at its
            // enum position in this array, not at its place in the build sequence.
            Wire.Set(menu, "_windows", new BaseWindow[]
            {
                preparation, modes, levelsWindow, career, wheel, weaponList, lobby, shop, crates, itemRecieved, rating
            });

            Image transition = Ui<Image>(canvas.transform, "Transition");
            // The CanvasGroup at alpha 0 keeps the full-screen transition image invisible until
            // that alpha is raised. It is created after Windows so it covers every window, and
            // before TopPanel so the panel still draws over it.
            transition.gameObject.AddComponent<CanvasGroup>().alpha = 0f;
            Wire.Set(menu, "_transitionImage", transition);

            // Building the panel here, after Transition and before MessageBoxes, puts it above the
            // transition image but under every message box.
            BuildTopPanel(canvas.transform, menu);

            // Message boxes, in the order of BaseMessageBox.MessageBoxType, over the blocker.
            Transform boxesRoot = Ui(canvas.transform, "MessageBoxes");
            // The blocker is the first child of MessageBoxes and starts inactive, so every box
            // created after it draws over it.
            Wire.Set(messageBoxManager, "_blocker", Ui<Image>(boxesRoot, "Blocker", false).gameObject);
            // These two boxes are kept in locals because, besides their slots in the array,
            // TimersManager and MenuManager get direct references to them below.
            var rewardCenter = BuildRewardCenter(boxesRoot);
            var userInfo = BuildUserInfo(boxesRoot);
            // The bool passed to Box sets Animated. It is false for the context menu, both
            // tournament-end boxes and the YesNoCancel box, and true for the rest. BuildAddEnergy
            // needs the career window built earlier, which is one reason windows come before
            // boxes.
            Wire.Set(messageBoxManager, "_messageBoxes", new BaseMessageBox[]
            {
                Box<ContextMenuMessageBox>(boxesRoot, "Context menu", false),
                Box<BuyWeaponRequestMessageBox>(boxesRoot, "Buy weapon request", true),
                BuildTournamentWelcome(boxesRoot),
                BuildTournamentEnd(boxesRoot),
                Box<TournamentEndNoParticipateMessageBox>(boxesRoot, "Tournament end (no participation)", false),
                BuildItemRecievedBox(boxesRoot),
                BuildPurchaseConfirmation(boxesRoot),
                Box<LvlUpMessageBox>(boxesRoot, "Level up", true),
                rewardCenter,
                BuildQuestInfo(boxesRoot),
                userInfo,
                BuildNewLevelOpened(boxesRoot),
                BuildAddEnergy(boxesRoot, career),
                BuildCareerLevelInfo(boxesRoot),
                BuildYesNoCancel(boxesRoot)
            });

            // TimersManager reaches the reward center and the wheel window through these direct
            // references rather than through the MenuManager or MessageBoxManager arrays.
            Wire.Set(timers, "_rewardCenter", rewardCenter);
            Wire.Set(timers, "_wheelWindow", wheel);
            Wire.Set(menu, "_userInfoMessageBox", userInfo);
            Wire.Set(menu, "_backgroundChanger", backgroundChanger);
            Wire.Set(menu, "_defaulAvatar", Wire.Sprite("DefaultAvatar", 64));

            // The prefabs MenuManager instantiates.
            Wire.Set(menu, "_appManagerPrefab", BuildAppManagerPrefab());
            Wire.Set(menu, "_coinsAnimationPrefab", BuildCoinsAnimationPrefab());
            GameObject soundManager = StandIn.CreatePrefab("SoundManager");
            soundManager.AddComponent<AudioSource>();
            // The SoundManager component itself is handed over, while the analytics and
            // level-manager prefabs go in as GameObjects. The value type must match each receiving
            // member. The AudioSource is added before SoundManager, so it is already on the
            // object.
            Wire.Set(menu, "_soundManagerPrefab", soundManager.AddComponent<SoundManager>());
            GameObject analytics = StandIn.CreatePrefab("GoogleAnalytics");
            analytics.AddComponent<GoogleAnalyticsV4>();
            Wire.Set(menu, "_googleAnalyticsPrefab", analytics);
            GameObject levelManager = StandIn.CreatePrefab("LevelManager");
            LevelManager levelData = levelManager.AddComponent<LevelManager>();
            // The same sorted arrays used for the window buttons. SingleplayerLevels takes the
            // career tasks.
            levelData.MultiplayerLevels = levels;
            levelData.SingleplayerLevels = tasks;
            Wire.Set(menu, "_levelManagerPrefab", levelManager);

            // Setting an inactive root active runs Awake and OnEnable on its components at that
            // moment, so this line order is the wake order. The curve wakes before the camera
            // whose rotater holds its BGCcMath, and the canvas tree wakes before the managers that
            // reference it.
            path.SetActive(true);
            cameraObject.SetActive(true);
            fps.SetActive(true);
            canvas.SetActive(true);
            managers.SetActive(true);
        }

        // ---- camera ----

        private static Skybox BuildCamera(GameObject path, GameObject cameraObject)
        {
            // Closed joins the fourth point back to the first. The four points circle the origin
            // at radius 40 in the X/Z plane, at heights 12, 15, 12 and 9.
            BGCurve curve = path.AddComponent<BGCurve>();
            curve.Closed = true;
            curve.AddPoint(new BGCurvePoint(curve, new Vector3(40f, 12f, 0f)));
            curve.AddPoint(new BGCurvePoint(curve, new Vector3(0f, 15f, 40f)));
            curve.AddPoint(new BGCurvePoint(curve, new Vector3(-40f, 12f, 0f)));
            curve.AddPoint(new BGCurvePoint(curve, new Vector3(0f, 9f, -40f)));
            // The BGCcMath is added after the points and returned to the camera code below as the
            // rotater's _math.
            BGCcMath math = path.AddComponent<BGCcMath>();

            // The MainCamera tag is what makes Camera.main return this camera.
            cameraObject.tag = "MainCamera";
            cameraObject.transform.position = new Vector3(0f, 5f, 0f);
            cameraObject.AddComponent<Camera>();
            Skybox skybox = cameraObject.AddComponent<Skybox>();
            // The rotater gets speed 0.02 and the path's BGCcMath, while the camera itself starts
            // at (0, 5, 0), inside the loop of the path.
            CameraRotater rotater = cameraObject.AddComponent<CameraRotater>();
            rotater.speed = 0.02f;
            Wire.Set(rotater, "_math", math);
            return skybox;
        }

        // ---- top panel ----

        private static void BuildTopPanel(Transform canvas, MenuManager menu)
        {
            // Anchors 0.875 to 1 stretch the panel across the full width and the top eighth of the
            // canvas. At the 1080 reference height that is 135 units tall.
            RectTransform panel = Ui(canvas, "TopPanel");
            panel.anchorMin = new Vector2(0f, 0.875f);
            panel.anchorMax = new Vector2(1f, 1f);
            Wire.Set(menu, "_headCrossScreenPanel", panel);

            // Balances and PlayerInfo each carry a CanvasGroup, so each group's alpha and
            // interactivity can be set as a whole.
            RectTransform balances = Ui(panel, "Balances");
            balances.gameObject.AddComponent<CanvasGroup>();
            GameObject coins = BalanceButton(balances, "CoinsButton", out GameObject addCoins);
            GameObject dollars = BalanceButton(balances, "DollarsButton", out GameObject addDollars);
            Wire.Set(menu, "_balanceButton", coins);
            Wire.Set(menu, "_superBalanceButton", dollars);
            // The add buttons pair with the balance buttons by index: 0 belongs to coins, 1 to
            // dollars.
            Wire.Set(menu, "_addBalanceButtons", new[] { addCoins, addDollars });
            GameObject energy = Ui<Button>(balances, "EnergyButton").gameObject;
            Ui<Text>(energy.transform, "Value");
            Wire.Set(menu, "_energyButton", energy);

            Wire.Set(menu, "_nonBalanceButtons", new[]
            {
                Ui<Button>(panel, "AchievementsButton").gameObject,
                Ui<Button>(panel, "SettingsButton").gameObject
            });
            // The back button starts inactive. transform.position is in world space, so this
            // places it at x 100, y 1000 regardless of the panel's anchors.
            GameObject back = Ui<Button>(panel, "BackButton", false).gameObject;
            back.transform.position = new Vector3(100f, 1000f, 0f);
            Wire.Set(menu, "_backButton", back);

            RectTransform playerInfo = Ui(panel, "PlayerInfo");
            playerInfo.gameObject.AddComponent<CanvasGroup>();
            Wire.Set(menu, "_playerInfo", playerInfo.gameObject);
            // Bar builds a BarFiller whose child Fill image is set to horizontal fill.
            Wire.Set(menu, "_exlFiller", Bar(playerInfo, "ExpBar"));
            Wire.Set(menu, "_lvlText", Ui<Text>(playerInfo, "Level"));
            Wire.Set(menu, "_playerAvatar", Ui<Image>(playerInfo, "Avatar"));
            Wire.Set(menu, "_countryIcon", Ui<Image>(playerInfo, "Flag"));
        }

        /// <summary>
        /// Builds a Button object that also carries an Image, with a Value text starting at "0" and
        /// a nested Add button. The nested button goes back through the out parameter so both can
        /// be wired separately.
        /// </summary>
        private static GameObject BalanceButton(Transform parent, string name, out GameObject add)
        {
            GameObject button = Ui<Button>(parent, name).gameObject;
            button.AddComponent<Image>();
            Ui<Text>(button.transform, "Value").text = "0";
            add = Ui<Button>(button.transform, "Add").gameObject;
            return button;
        }

        // ---- windows ----

        private static T Window<T>(Transform parent, MenuManager menu, BaseWindow.WindowType type, string analyticsName, string background, string flags,
            MenuManager.Transition transition = MenuManager.Transition.BlackFlash) where T : BaseWindow
        {
            // The object name comes from the enum, so WindowType.Modes gives "ModesWindow". Every
            // window starts inactive and is linked back to the MenuManager.
            T window = Ui<T>(parent, type + "Window", false);
            window.Type = type;
            window.AnalyticsName = analyticsName;
            window._backgroundFileName = background;
            window.Transition = transition;
            Wire.Set(window, "_menuManager", menu);
            // Flags are space-separated words. RemoveEmptyEntries makes an empty string or double
            // spaces yield no flags, so ItemRecieved keeps every default. Any unknown word throws,
            // so a typo stops Build at once. For example, "coins dollars" sets only
            // HasCurrencyButton and HasSuperCurrencyButton.
            foreach (string flag in flags.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                switch (flag)
                {
                    case "back": window.HasBackButton = true; break;
                    case "coins": window.HasCurrencyButton = true; break;
                    case "dollars": window.HasSuperCurrencyButton = true; break;
                    case "add": window.BalanceButtonsHaveAddBtns = true; break;
                    case "energy": window.HasEnergyButton = true; break;
                    case "buttons": window.HasNonBalanceButtons = true; break;
                    case "player": window.HasPlayerInfo = true; break;
                    case "closeable": window.Closeable = true; break;
                    default: throw new ArgumentException("unknown window flag " + flag);
                }
            }
            return window;
        }

        private static PreparationWindow BuildPreparation(Transform parent, MenuManager menu)
        {
            // The loading part starts active and the message part inactive. The message part's
            // icon can use either the update sprite or the no_connection sprite wired below.
            var window = Window<PreparationWindow>(parent, menu, BaseWindow.WindowType.Preparation, "Preparation", "menu", "coins dollars");
            RectTransform loading = Ui(window.transform, "Loading");
            Wire.Set(window, "_loadingGameObject", loading.gameObject);
            Wire.Set(window, "_loadintText", Ui<Text>(loading, "LoadingText"));
            RectTransform message = Ui(window.transform, "Message", false);
            Wire.Set(window, "_messageGameObject", message.gameObject);
            Wire.Set(window, "_messageHeader", Ui<Text>(message, "Header"));
            Wire.Set(window, "_messageText", Ui<Text>(message, "Text"));
            Wire.Set(window, "_messageIcon", Ui<Image>(message, "Icon"));
            Wire.Set(window, "_updateButton", Ui<Button>(message, "UpdateButton"));
            Wire.Set(window, "_reconnectButton", Ui<Button>(message, "ReconnectButton"));
            Ui<Button>(message, "ExitButton");
            Wire.Set(window, "_updateSprite", Wire.Sprite("update"));
            Wire.Set(window, "_noConnectionSprite", Wire.Sprite("no_connection"));
            return window;
        }

        private static ModesWindow BuildModes(Transform parent, MenuManager menu, Level[] levels)
        {
            // The main menu uses the "sky" background and is the only window with the "buttons"
            // flag.
            var window = Window<ModesWindow>(parent, menu, BaseWindow.WindowType.Modes, "Main menu", "sky", "coins dollars add buttons player");
            RectTransform top = Ui(window.transform, "TopButtons");
            GameObject questButton = Ui<Button>(top, "QuestButton").gameObject;
            GameObject moneyButton = Ui<Button>(top, "FreeMoneyButton").gameObject;
            GameObject tournamentButton = Ui<Button>(top, "TournamentButton").gameObject;
            GameObject wheelButton = Ui<Button>(top, "WheelButton").gameObject;
            Wire.Set(window, "_questTimeLeftText", Ui<Text>(questButton.transform, "TimeLeft"));
            Wire.Set(window, "_questIcon", Ui<Image>(questButton.transform, "Icon").gameObject);
            Wire.Set(window, "_freeMoneyTimeLeftText", Ui<Text>(moneyButton.transform, "TimeLeft"));
            Wire.Set(window, "_moneyIcon", Ui<Image>(moneyButton.transform, "Icon").gameObject);
            Wire.Set(window, "_tournamentTimeLeftText", Ui<Text>(tournamentButton.transform, "TimeLeft"));
            Wire.Set(window, "_wheelTimeLeftText", Ui<Text>(wheelButton.transform, "TimeLeft"));
            Wire.Set(window, "_wheelIcon", Ui<Image>(wheelButton.transform, "Icon").gameObject);
            // The top buttons are ordered quest, free money, tournament, wheel. Their TimeLeft
            // texts and icons are wired separately above, and the tournament button has a TimeLeft
            // text but no Icon.
            Wire.Set(window, "_topButtons", new[] { questButton, moneyButton, tournamentButton, wheelButton });

            RectTransform bottom = Ui(window.transform, "BottomButtons");
            // The bottom buttons are ordered iron sight, marksman, sniper, career, training.
            Wire.Set(window, "_bottomButtons", new[]
            {
                Ui<Button>(bottom, "IronSightButton").gameObject,
                Ui<Button>(bottom, "MarksmanButton").gameObject,
                Ui<Button>(bottom, "SniperButton").gameObject,
                Ui<Button>(bottom, "CareerButton").gameObject,
                Ui<Button>(bottom, "TrainingButton").gameObject
            });
            // The main menu receives the full sorted level list as well.
            Wire.Set(window, "_allLevels", levels);
            return window;
        }

        private static MultiplayerLevelsWindow BuildLevels(Transform parent, MenuManager menu, Level[] levels)
        {
            var window = Window<MultiplayerLevelsWindow>(parent, menu, BaseWindow.WindowType.Levels, "Levels", "menu", "back coins dollars add player closeable");
            Image weaponIcon = Ui<Image>(window.transform, "ActiveWeaponIcon");
            weaponIcon.sprite = Wire.Sprite("ActiveWeaponIcon");
            Wire.Set(window, "_activeWeaponIcon", weaponIcon);
            Wire.Set(window, "_activeWeaponName", Ui<Text>(window.transform, "ActiveWeaponName"));
            Wire.Set(window, "_currentModeName", Ui<Text>(window.transform, "ModeName"));

            SnapScrollRect scroll = Ui<SnapScrollRect>(window.transform, "LevelsScroll");
            // One container per AimType value 0, 1 and 2, named from the enum cast plus "Levels".
            // Only container 0 starts active and serves as the scroll content, so the list opens
            // on the first aim type.
            var containers = new GameObject[3];
            for (int i = 0; i < containers.Length; i++)
            {
                containers[i] = Ui(scroll.transform, ((AimType)i) + "Levels", i == 0).gameObject;
            }
            scroll.content = containers[0].GetComponent<RectTransform>();
            Wire.Set(window, "_scrollRect", scroll);
            Wire.Set(window, "_modeLevelContainers", containers);

            // Each level is placed by its UsedAimType index, so a value outside 0..2 throws
            // IndexOutOfRangeException here. For example, ID 7 with aim type 1 becomes "Level7"
            // under container 1. Because levels are sorted, buttons in a container run in ID
            // order.
            foreach (Level level in levels)
            {
                LevelButton button = Ui<LevelButton>(containers[(int)level.UsedAimType].transform, "Level" + level.ID);
                button.gameObject.AddComponent<Image>();
                button.gameObject.AddComponent<Button>();
                button.Level = level;
                Wire.Set(button, "_levelsWindow", window);
            }
            return window;
        }

        private static CareerWindow BuildCareer(Transform parent, MenuManager menu, CareerTask[] tasks)
        {
            var window = Window<CareerWindow>(parent, menu, BaseWindow.WindowType.Career, "Career", "menu", "back coins dollars add energy player closeable");
            // EnergyRegenHours is 5.
            window.EnergyRegenHours = 5;
            Wire.Set(window, "_energy", Ui<Text>(window.transform, "Energy"));
            Wire.Set(window, "_timer", Ui<Text>(window.transform, "EnergyTimer"));
            Wire.Set(window, "_eneIcon", Ui<Image>(window.transform, "EnergyIcon").gameObject);
            Button energyButton = Ui<Button>(window.transform, "EnergyButton");
            // Only the Add mark inside the energy button is wired; the button itself stays
            // unwired.
            Wire.Set(window, "_energyButtonAdd", Ui<Image>(energyButton.transform, "Add").gameObject);

            SnapScrollRect scroll = Ui<SnapScrollRect>(window.transform, "Chapters");
            RectTransform pages = Ui(scroll.transform, "Pages");
            scroll.content = pages;
            Wire.Set(window, "_scrollRect", scroll);
            // Four chapter pages, named Chapter1 to Chapter4, under the scroll content Pages.
            var chapters = new Transform[4];
            for (int i = 0; i < chapters.Length; i++)
            {
                chapters[i] = Ui(pages, "Chapter" + (i + 1));
            }
            foreach (CareerTask task in tasks)
            {
                // Tasks with an ID below 1 get no button.
                if (task.ID < 1)
                {
                    continue;
                }
                // Fifteen tasks per chapter, with the last chapter taking the overflow. IDs 1-15
                // go to index 0, 16 to 1, 45 to 2 and 46 to 3. ID 70 gives min(4, 3) = 3, so
                // Chapter4 holds every task from 46 up.
                int chapter = Math.Min((task.ID - 1) / 15, chapters.Length - 1);
                CareerLevelButton button = Ui<CareerLevelButton>(chapters[chapter], "Task" + task.ID);
                button.gameObject.AddComponent<Button>();
                Wire.Set(button, "_careerWindow", window);
                Wire.Set(button, "_taskID", task.ID);
                Wire.Set(button, "_pathToThisTask", Ui<Image>(button.transform, "Path"));
                Wire.Set(button, "_aura", Ui<Image>(button.transform, "Aura").gameObject);
                Transform locked = Ui(button.transform, "Locked");
                Transform unlocked = Ui(button.transform, "Unlocked");
                Transform finished = Ui(button.transform, "Finished");
                // The state containers are ordered locked, unlocked, finished. The level number
                // appears in both the unlocked and finished parts, and the star sprites stars1 to
                // stars3 are given to every button.
                Wire.Set(button, "_stateContainers", new[] { locked.gameObject, unlocked.gameObject, finished.gameObject });
                Wire.Set(button, "_unlockedLevelNumberText", Ui<Text>(unlocked, "Number"));
                Wire.Set(button, "_finishedLevelNubmerText", Ui<Text>(finished, "Number"));
                Wire.Set(button, "_starImage", Ui<Image>(finished, "Stars"));
                Wire.Set(button, "_starsSprites", new[] { Wire.Sprite("stars1"), Wire.Sprite("stars2"), Wire.Sprite("stars3") });
                Wire.Set(button, "_hardObjs", new[] { Ui<Image>(button.transform, "HardMark").gameObject });
            }
            return window;
        }

        private static CratesWindow BuildCrates(Transform parent, MenuManager menu)
        {
            var window = Window<CratesWindow>(parent, menu, BaseWindow.WindowType.Crates, "Crates", "menu", "back coins dollars add player closeable");
            GameObject[] tabs = Tabs(window, new[] { "Crates", "Cases", "Specialoffers" });
            Wire.Set(window, "_crateName", Ui<Text>(window.transform, "CrateName"));
            SnapScrollRect scroll = Ui<SnapScrollRect>(tabs[0].transform, "CratesScroll");
            RectTransform content = Ui(scroll.transform, "Content");
            scroll.content = content;
            Wire.Set(window, "_scrollRect", scroll);
            // Each options array holds four percentages, one per weapon class index, and each sums
            // to 100: 70+25+5+0, 40+40+15+5, 0+30+45+25. The creation order here is also the order
            // GetComponentsInChildren returns in BuildWheel: wooden, military, fortune.
            BuildCrate(content, "Wooden Crate", new[] { 70, 25, 5, 0 }, 1000f, CurrencyType.coins);
            BuildCrate(content, "Military Crate", new[] { 40, 40, 15, 5 }, 5000f, CurrencyType.coins);
            // The crate named by Globals.FortuneCrateName costs 50 dollars; the other two are
            // priced in coins.
            BuildCrate(content, Globals.FortuneCrateName, new[] { 0, 30, 45, 25 }, 50f, CurrencyType.dollars);
            return window;
        }

        private static Crate BuildCrate(Transform parent, string name, int[] options, float price, CurrencyType currency)
        {
            Crate crate = Ui<Crate>(parent, name);
            crate.gameObject.AddComponent<Button>();
            crate.Name = name;
            crate.CrateOptions = options;
            crate.Price = price;
            crate.ValueToPay = currency;
            crate.Preview = Wire.Sprite(name);
            Transform chances = Ui(crate.transform, "Chances");
            // One chance text per option, named after (Weapon.WeaponClass)i, so four options give
            // texts for classes 0 to 3. An index the enum does not define would get its number as
            // the name, since Enum.ToString returns the number for undefined values.
            Wire.Set(crate, "_crateChanceTexts", Enumerable.Range(0, options.Length).Select(i => Ui<Text>(chances, ((Weapon.WeaponClass)i).ToString())).ToArray());
            Wire.Set(crate, "_price", Ui<Text>(crate.transform, "Price"));
            Wire.Set(crate, "_previewIcon", Ui<Image>(crate.transform, "Preview"));
            // Currency images are ordered coins, then dollars.
            Wire.Set(crate, "_currencyImages", new[] { Ui<Image>(crate.transform, "Coins").gameObject, Ui<Image>(crate.transform, "Dollars").gameObject });
            return crate;
        }

        /// <summary>The tab buttons and containers the shop windows share; only the first container starts active.</summary>
        private static GameObject[] Tabs(BaseWindow window, string[] names)
        {
            // Each tab gets an Image with a Button and a Label holding the upper-cased name, so
            // "Specialoffers" reads "SPECIALOFFERS". The matching container carries the exact name
            // and sits directly under the window. The returned array lets callers fill each tab's
            // container.
            RectTransform buttons = Ui(window.transform, "TabButtons");
            var images = new Image[names.Length];
            var texts = new Text[names.Length];
            var containers = new GameObject[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                images[i] = Ui<Image>(buttons, names[i] + "Tab");
                images[i].gameObject.AddComponent<Button>();
                texts[i] = Ui<Text>(images[i].transform, "Label");
                texts[i].text = names[i].ToUpper();
                containers[i] = Ui(window.transform, names[i], i == 0).gameObject;
            }
            Wire.Set(window, "_buttonBackgroundImages", images);
            Wire.Set(window, "_buttonTexts", texts);
            // Index 0 is the active texture and 1 the inactive one, paired with black and white
            // text colours in the same order.
            Wire.Set(window, "_buttonBackgroundTextures", new[] { Wire.Texture("tab_active", 80), Wire.Texture("tab_inactive", 80) });
            Wire.Set(window, "_buttonTextColors", new[] { Color.black, Color.white });
            Wire.Set(window, "_itemContainers", containers);
            return containers;
        }

        private static WheelWindow BuildWheel(Transform parent, MenuManager menu, CratesWindow crates)
        {
            // Unlike the black flash most windows use, the wheel enters with FallFromTop.
            var window = Window<WheelWindow>(parent, menu, BaseWindow.WindowType.WheelOfLuck, "Wheel of luck", "menu", "back coins dollars player closeable",
                MenuManager.Transition.FallFromTop);
            // Hours is 6 and the ease is easeOutQuad.
            window.Hours = 6;
            window.Ease = LeanTweenType.easeOutQuad;
            // includeInactive must be true. The crates window was created inactive, and without
            // the flag the array would be empty, so crateItems[0] would throw.
            Crate[] crateItems = crates.GetComponentsInChildren<Crate>(true);

            string[] names = { "Free", "Ads", "Premium" };
            // Three wheels of eight prizes each, with the last entry being the crate at the same
            // index. The runtime type of each entry picks the prize kind in the loop below.
            object[][] prizes =
            {
                new object[] { 100, 250, 500, 1000, "1$", 150, "2$", crateItems[0] },
                new object[] { 200, 500, 1000, 2000, "2$", 300, "5$", crateItems[1] },
                new object[] { 1000, 5000, 10000, 20000, "10$", "20$", "50$", crateItems[2] }
            };
            RectTransform buttons = Ui(window.transform, "WheelTabs");
            var wheels = new GameObject[3];
            var prizeContainers = new GameObject[3];
            var buttonImages = new Image[3];
            var buttonTexts = new Text[3];
            for (int i = 0; i < 3; i++)
            {
                // Wheels are named FreeWheel, AdsWheel and PremiumWheel, and only the Free wheel
                // starts active.
                wheels[i] = Ui(window.transform, names[i] + "Wheel", i == 0).gameObject;
                prizeContainers[i] = Ui(wheels[i].transform, "Prizes").gameObject;
                for (int p = 0; p < prizes[i].Length; p++)
                {
                    WheelPrize prize = Ui<WheelPrize>(prizeContainers[i].transform, "Prize" + p);
                    // Prizes are spread evenly around the wheel. With eight prizes, prize p turns
                    // p × 45 degrees about Z, so Prize3 sits at 135 degrees.
                    prize.transform.localRotation = Quaternion.Euler(0f, 0f, p * 360f / prizes[i].Length);
                    // Even-numbered prizes are gold and odd ones blue, so neighbouring slices
                    // alternate.
                    Wire.Set(prize, "_color", p % 2 == 0 ? new Color(0.9f, 0.8f, 0.3f, 1f) : new Color(0.3f, 0.6f, 0.9f, 1f));
                    object value = prizes[i][p];
                    // A Crate becomes a crate prize described by the crate's name. A string has
                    // its trailing $ stripped and is parsed, so "20$" gives 20 dollars. Anything
                    // else is unboxed as an int of coins, so 150 is described as "150 coins". A
                    // non-numeric string would make int.Parse throw, and any other type would fail
                    // the cast.
                    if (value is Crate crate)
                    {
                        prize.IsCrate = true;
                        prize.Crate = crate;
                        prize.Description = crate.Name;
                    }
                    else if (value is string dollars)
                    {
                        prize.Currency = CurrencyType.dollars;
                        prize.Value = int.Parse(dollars.TrimEnd('$'));
                        prize.Description = dollars;
                    }
                    else
                    {
                        prize.Currency = CurrencyType.coins;
                        prize.Value = (int)value;
                        prize.Description = value + " coins";
                    }
                }
                // The tab buttons are built in the same loop, so button i switches to wheel i.
                buttonImages[i] = Ui<Image>(buttons, names[i] + "Button");
                buttonImages[i].gameObject.AddComponent<Button>();
                buttonTexts[i] = Ui<Text>(buttonImages[i].transform, "Label");
                buttonTexts[i].text = names[i].ToUpper();
            }
            Wire.Set(window, "_wheelTypeContainers", wheels);
            Wire.Set(window, "_prizesContainers", prizeContainers);
            Wire.Set(window, "_buttonImages", buttonImages);
            Wire.Set(window, "_buttonTexts", buttonTexts);
            Wire.Set(window, "_textColors", new[] { Color.black, Color.white });
            Wire.Set(window, "_headerBottomLineColors", new[] { new Color(1f, 0.8f, 0.2f, 1f), Color.white });
            Wire.Set(window, "_buttonBackgroundSprites", new[] { Wire.Sprite("wheel_tab_active"), Wire.Sprite("wheel_tab_inactive") });
            Wire.Set(window, "_headerBottomLine", Ui<Image>(window.transform, "HeaderBottomLine"));
            RectTransform nextSpinPanel = Ui(window.transform, "NextSpinPanel");
            // The next-spin text is nested at NextSpinPanel/Timer/Text. Ui returns a
            // RectTransform, which serves directly as the parent for Ui<Text>.
            Wire.Set(window, "_nextSpinText", Ui<Text>(Ui(nextSpinPanel, "Timer"), "Text"));
            // The premium price sits on the third tab button, which is why it can only be wired
            // after the loop has filled buttonImages.
            Wire.Set(window, "_premiumPriceText", Ui<Text>(buttonImages[2].transform, "Price"));
            return window;
        }

        private static WeaponListWindow BuildWeaponList(Transform parent, MenuManager menu)
        {
            var window = Window<WeaponListWindow>(parent, menu, BaseWindow.WindowType.WeaponList, "Arsenal", "menu", "back coins dollars add player closeable");
            // Active aim-type buttons use black and disabled ones white.
            Wire.Set(window, "_activeButtonColor", Color.black);
            Wire.Set(window, "_disabledButtonColor", Color.white);
            RectTransform aimButtons = Ui(window.transform, "AimTypeButtons");
            var buttons = new Button[3];
            for (int i = 0; i < buttons.Length; i++)
            {
                // One button per AimType 0 to 2, each with its own Image, an upper-cased enum-name
                // label and an icon.
                buttons[i] = Ui<Button>(aimButtons, ((AimType)i) + "Button");
                buttons[i].gameObject.AddComponent<Image>();
                Ui<Text>(buttons[i].transform, "Label").text = ((AimType)i).ToString().ToUpper();
                Ui<Image>(buttons[i].transform, "Icon");
            }
            Wire.Set(window, "_aimTypeButtons", buttons);
            // The order here is inactive first, then active, the reverse of the texture pair that
            // Tabs uses.
            Wire.Set(window, "_aimTypeBackgrounds", new[] { Wire.Texture("aim_tab_inactive", 80), Wire.Texture("aim_tab_active", 80) });

            SnapScrollRect scroll = Ui<SnapScrollRect>(window.transform, "WeaponsScroll");
            var containers = new GameObject[3];
            for (int i = 0; i < containers.Length; i++)
            {
                containers[i] = Ui(scroll.transform, ((AimType)i) + "Weapons", i == 0).gameObject;
            }
            scroll.content = containers[0].GetComponent<RectTransform>();
            Wire.Set(window, "_scrollList", scroll);
            Wire.Set(window, "_weaponListContainers", containers);

            // The arsenal list fills its containers from this prefab, which WeaponCard turns into
            // a full card.
            GameObject itemPrefab = StandIn.CreatePrefab("WeaponItem");
            itemPrefab.AddComponent<RectTransform>();
            WeaponCard(itemPrefab);
            Wire.Set(window, "_itemPrefab", itemPrefab);

            RectTransform info = Ui(window.transform, "InfoPanel");
            Wire.Set(window, "_infoPanel", info.gameObject.AddComponent<CanvasGroup>());
            Wire.Set(window, "_deltaColors", new[] { Color.green, Color.red });
            // Member names are built by concatenation. "Distance" fills _weaponDistance,
            // _weaponDistanceArrow and _weaponDistanceDelta, and Time and Zoom do the same. The
            // delta colours are green first, then red.
            foreach (string stat in new[] { "Distance", "Time", "Zoom" })
            {
                Wire.Set(window, "_weapon" + stat, Ui<Text>(info, stat));
                Wire.Set(window, "_weapon" + stat + "Arrow", Ui<Image>(info, stat + "Arrow"));
                Wire.Set(window, "_weapon" + stat + "Delta", Ui<Text>(info, stat + "Delta"));
            }
            RectTransform actions = Ui(info, "Actions");
            GameObject use = Ui<Button>(actions, "UseButton").gameObject;
            GameObject equipped = Ui<Image>(actions, "Equipped").gameObject;
            GameObject buy = Ui<Button>(actions, "BuyButton").gameObject;
            GameObject practice = Ui<Button>(actions, "PracticeButton").gameObject;
            // Actions are ordered use, equipped, buy, practice. The price and currency icon live
            // on the buy button.
            Wire.Set(window, "_actionButtons", new[] { use, equipped, buy, practice });
            Wire.Set(window, "_priceText", Ui<Text>(buy.transform, "Price"));
            Wire.Set(window, "_currencyIcon", Ui<Image>(buy.transform, "CurrencyIcon"));
            Wire.Set(window, "_currencyTextures", new[] { Wire.Texture("coin", 32), Wire.Texture("dollar", 32) });
            // UsePracticeButton is a separate object from PracticeButton above and is the one
            // wired with its own label.
            Button practiceButton = Ui<Button>(actions, "UsePracticeButton");
            Wire.Set(window, "_practiceButton", practiceButton);
            Wire.Set(window, "_practiceText", Ui<Text>(practiceButton.transform, "Label"));
            return window;
        }

        /// <summary>A weapon card (WeaponItem) on the object: icon, name, class text and colour, four stars.</summary>
        private static WeaponItem WeaponCard(GameObject card)
        {
            // Turns an existing object into a card. It is used for the arsenal prefab and for the
            // single cards in the item-received window, the item-received box and the purchase
            // confirmation.
            card.AddComponent<Image>();
            card.AddComponent<Button>();
            WeaponItem item = card.AddComponent<WeaponItem>();
            Wire.Set(item, "_classColors", ClassColors.ToArray());
            Wire.Set(item, "_icon", Ui<Image>(card.transform, "Icon"));
            Wire.Set(item, "_name", Ui<Text>(card.transform, "Name"));
            Image classImage = Ui<Image>(card.transform, "Class");
            Wire.Set(item, "_classImage", classImage);
            Wire.Set(item, "_classText", Ui<Text>(classImage.transform, "Label"));
            RectTransform stars = Ui(card.transform, "Stars");
            // Four stars, named Star0 to Star3, are wired in index order.
            Wire.Set(item, "_stars", Enumerable.Range(0, 4).Select(i => Ui<Image>(stars, "Star" + i).gameObject).ToArray());
            return item;
        }

        private static LobbyWindow BuildLobby(Transform parent, MenuManager menu)
        {
            var window = Window<LobbyWindow>(parent, menu, BaseWindow.WindowType.Lobby, "Lobby", "menu", "back closeable");
            // The lobby is the only window given its own AudioSource.
            window.gameObject.AddComponent<AudioSource>();
            Transform t = window.transform;
            // Mode content containers are ordered multiplayer, practice, career, tutorial.
            Wire.Set(window, "_modeContentContainers", new[]
            {
                Ui(t, "MultiplayerContent").gameObject, Ui(t, "PracticeContent").gameObject, Ui(t, "CareerContent").gameObject, Ui(t, "TutorialContent").gameObject
            });
            Wire.Set(window, "_background", Ui<Image>(t, "LevelBackground"));
            Wire.Set(window, "_levelName", Ui<Text>(Ui(t, "LevelNamePanel"), "LevelName"));
            Wire.Set(window, "_careerText", Ui<Text>(t, "CareerText"));
            Wire.Set(window, "_weaponClassColors", ClassColors.ToArray());

            RectTransform bet = Ui(t, "BetHolder");
            // The bet holder is sized 180 by 160 units.
            bet.sizeDelta = new Vector2(180f, 160f);
            Wire.Set(window, "_betHolder", bet);
            Wire.Set(window, "_betValue", Ui<Text>(bet, "BetValue"));
            Wire.Set(window, "_rewardText", Ui<Text>(bet, "Reward"));

            RectTransform local = Ui(t, "LocalBox");
            RectTransform enemy = Ui(t, "EnemyBox");
            Wire.Set(window, "_localBox", local.gameObject);
            Wire.Set(window, "_enemyBox", enemy.gameObject);
            GameObject localFee = Ui<Image>(local, "LocalFee").gameObject;
            GameObject enemyFee = Ui<Image>(enemy, "EnemyFee").gameObject;
            // Fee objects are ordered local, then enemy. Each Fee text is nested inside its own
            // fee image.
            Wire.Set(window, "_feeObjects", new[] { localFee, enemyFee });
            Wire.Set(window, "_localPlayerFeeText", Ui<Text>(localFee.transform, "Fee"));
            Wire.Set(window, "_enemyPlayerFeeText", Ui<Text>(enemyFee.transform, "Fee"));

            Wire.Set(window, "_localPlayerName", Ui<Text>(local, "Name"));
            Wire.Set(window, "_localPlayerAvatar", Ui<Image>(local, "Avatar"));
            Wire.Set(window, "_localPlayerLevel", Ui<Text>(local, "Level"));
            Wire.Set(window, "_localPlayerCountryIcon", Ui<Image>(local, "Flag"));
            // With prefix "_local" this fills _localWeaponName, _localWeaponClass and so on,
            // directly under LocalBox.
            PlayerWeapon(window, local, "_local");

            Wire.Set(window, "_enemyPlayerName", Ui<Text>(enemy, "Name"));
            RectTransform enemyInfo = Ui(enemy, "EnemyInfo");
            Wire.Set(window, "_enemyPlayerLevel", Ui<Text>(Ui(enemyInfo, "LevelPanel"), "Level"));
            Wire.Set(window, "_enemyPlayerCountryIcon", Ui<Image>(Ui(enemyInfo, "FlagPanel"), "Flag"));
            // The enemy's profile picture starts hidden, while the loading frame next to it starts
            // visible.
            GameObject picture = Ui(enemy, "ProfilePicture", false).gameObject;
            Wire.Set(window, "_multiplayerEnemyProfilePictureContainer", picture);
            Wire.Set(window, "_enemyPlayerAvatar", Ui<Image>(picture.transform, "Avatar"));
            RectTransform loadingFrame = Ui(enemy, "LoadingFrame");
            Wire.Set(window, "_multiplayerLoadingFrame", loadingFrame.gameObject);
            var avatars = new RectTransform[4];
            for (int i = 0; i < avatars.Length; i++)
            {
                // Four 200 by 200 avatars stacked exactly one height apart, at y 0, -200, -400 and
                // -600, forming a single column.
                avatars[i] = Ui<Image>(loadingFrame, "Avatar" + i).rectTransform;
                avatars[i].sizeDelta = new Vector2(200f, 200f);
                avatars[i].localPosition = new Vector3(0f, -200f * i, 0f);
            }
            Wire.Set(window, "_avatars", avatars);
            // The enemy weapon view lives under a WeaponPanel that starts inactive, unlike the
            // local one, which sits directly in LocalBox.
            GameObject enemyWeapon = Ui(enemy, "WeaponPanel", false).gameObject;
            Wire.Set(window, "_enemyPlayerWeaponContainer", enemyWeapon);
            PlayerWeapon(window, enemyWeapon.transform, "_enemy");

            RectTransform beams = Ui(t, "Beams");
            beams.gameObject.AddComponent<CanvasGroup>();
            Wire.Set(window, "_beamsContainer", beams.gameObject);
            Wire.Set(window, "_pulse", Ui<Image>(t, "Pulse").gameObject);
            Wire.Set(window, "_vsIcon", Ui<Image>(t, "VsIcon").gameObject);
            return window;
        }

        /// <summary>A player's weapon view in the lobby: name, class image with an icon per class, preview and stats.</summary>
        private static void PlayerWeapon(LobbyWindow window, Transform parent, string prefix)
        {
            // prefix + "WeaponName" gives names such as "_enemyWeaponName", and this string must
            // match the lobby's member.
            Wire.Set(window, prefix + "WeaponName", Ui<Text>(parent, "WeaponName"));
            Image weaponClass = Ui<Image>(parent, "WeaponClass");
            // Four class icons, ClassIcon0 to ClassIcon3, are created under the class image but
            // not wired; only the WeaponClass image is.
            for (int i = 0; i < 4; i++)
            {
                Ui<Image>(weaponClass.transform, "ClassIcon" + i);
            }
            Wire.Set(window, prefix + "WeaponClass", weaponClass);
            Wire.Set(window, prefix + "WeaponIcon", Ui<Image>(parent, "WeaponIcon"));
            Wire.Set(window, prefix + "WeaponDistance", Ui<Text>(parent, "Distance"));
            Wire.Set(window, prefix + "WeaponTime", Ui<Text>(parent, "Time"));
            Wire.Set(window, prefix + "WeaponZoom", Ui<Text>(parent, "Zoom"));
        }

        private static ShopWindow BuildShop(Transform parent, MenuManager menu)
        {
            var window = Window<ShopWindow>(parent, menu, BaseWindow.WindowType.Shop, "Shop", "menu", "back coins dollars player closeable");
            GameObject[] tabs = Tabs(window, new[] { "Currency", "SuperCurrency", "Specialoffers" });
            // Arguments are product id, price, the currency and amount received, and a message.
            // The product id also names the object and its icon texture.
            ShopItemOf(tabs[0].transform, "cur_1k", 0.99f, CurrencyType.coins, 1000, "");
            ShopItemOf(tabs[0].transform, "cur_5k", 3.99f, CurrencyType.coins, 5000, "");
            ShopItemOf(tabs[0].transform, "cur_30k", 19.99f, CurrencyType.coins, 30000, "Popular");
            ShopItemOf(tabs[0].transform, "cur_120k", 49.99f, CurrencyType.coins, 120000, "");
            ShopItemOf(tabs[0].transform, "cur_250k", 89.99f, CurrencyType.coins, 250000, "Best value");
            ShopItemOf(tabs[1].transform, "scur_5", 0.99f, CurrencyType.dollars, 5, "");
            ShopItemOf(tabs[1].transform, "scur_10", 1.99f, CurrencyType.dollars, 10, "");
            ShopItemOf(tabs[1].transform, "scur_50", 7.99f, CurrencyType.dollars, 50, "");
            ShopItemOf(tabs[1].transform, "scur_150", 19.99f, CurrencyType.dollars, 150, "Popular");
            ShopItemOf(tabs[1].transform, "scur_400", 44.99f, CurrencyType.dollars, 400, "");
            ShopItemOf(tabs[1].transform, "scur_1k", 99.99f, CurrencyType.dollars, 1000, "Best value");
            // The free-coins offer has price 0 and ForAds set, giving 100 coins.
            ShopItem ad = ShopItemOf(tabs[2].transform, "free_coins", 0f, CurrencyType.coins, 100, "Watch a video");
            ad.ForAds = true;
            return window;
        }

        private static ShopItem ShopItemOf(Transform parent, string productId, float price, CurrencyType currencyToGet, int value, string message)
        {
            ShopItem item = Ui<ShopItem>(parent, productId);
            item.gameObject.AddComponent<Image>();
            item.gameObject.AddComponent<Button>();
            item._productID = productId;
            item.Price = price;
            item.CurrencyToSpend = CurrencyType.Donate;
            item.CurrencyToGet = currencyToGet;
            item.ValueToGet = value;
            item.Message = message;
            item.Icon = Wire.Texture(productId, 64);
            Wire.Set(item, "_currencyPreview", Ui<Image>(item.transform, "Preview"));
            Wire.Set(item, "_valueToGetText", Ui<Text>(item.transform, "Value"));
            // There are two price texts: one alone under PriceNoMessage, and one beside the
            // message text under PriceWithMessage.
            Wire.Set(item, "_valueToSpendTextNoMessage", Ui<Text>(Ui(item.transform, "PriceNoMessage"), "Price"));
            RectTransform withMessage = Ui(item.transform, "PriceWithMessage");
            Wire.Set(item, "_valueToSpendTextWithMessage", Ui<Text>(withMessage, "Price"));
            Wire.Set(item, "_message", Ui<Text>(withMessage, "Message"));
            // Currency icons are ordered coin, then dollar.
            Wire.Set(item, "_currencyIcons", new[] { Wire.Texture("coin", 32), Wire.Texture("dollar", 32) });
            return item;
        }

        private static ItemRecievedWindow BuildItemRecieved(Transform parent, MenuManager menu)
        {
            // The empty flag string sets no flags, so this window has no back, balance or player
            // info and is not closeable. It enters with WhiteFlash.
            var window = Window<ItemRecievedWindow>(parent, menu, BaseWindow.WindowType.ItemRecieved, "Item recieved", "menu", "", MenuManager.Transition.WhiteFlash);
            Transform t = window.transform;
            Wire.Set(window, "_background", Ui<Image>(t, "Background"));
            Wire.Set(window, "_backgroundSprites", new[] { Wire.Sprite("item_background"), Wire.Sprite("fortune_background") });
            GameObject weapon = Ui(t, "WeaponContainer").gameObject;
            GameObject crate = Ui(t, "CrateContainer").gameObject;
            GameObject money = Ui(t, "MoneyContainer").gameObject;
            // Item containers are ordered weapon, crate, money. Each holds the preview parts wired
            // after it.
            Wire.Set(window, "_itemContainers", new[] { weapon, crate, money });
            // The weapon card is built on a child object, and the resulting WeaponItem goes in as
            // _weaponToShow.
            Wire.Set(window, "_weaponToShow", WeaponCard(Ui(weapon.transform, "WeaponCard").gameObject));
            Wire.Set(window, "_cratePreview", Ui<Image>(crate.transform, "Preview"));
            Wire.Set(window, "_crateName", Ui<Text>(crate.transform, "Name"));
            Wire.Set(window, "_currencyPreview", Ui<Image>(money.transform, "Preview"));
            // Sprites are ordered coins pile, then dollars pile.
            Wire.Set(window, "_currencyPreviewSprites", new[] { Wire.Sprite("coins_pile"), Wire.Sprite("dollars_pile") });
            Wire.Set(window, "_reward", RewardView(money.transform, "Reward"));
            RectTransform ok = Ui(t, "OkButton");
            ok.gameObject.AddComponent<Button>();
            Wire.Set(window, "_okCanvasGroup", ok.gameObject.AddComponent<CanvasGroup>());
            return window;
        }

        /// <summary>A reward view (icon and value) with an icon per Reward.RewardType.</summary>
        private static Reward RewardView(Transform parent, string name)
        {
            Reward reward = Ui<Reward>(parent, name);
            Wire.Set(reward, "_icon", Ui<Image>(reward.transform, "Icon"));
            Wire.Set(reward, "_value", Ui<Text>(reward.transform, "Value"));
            // Enum.GetNames lists names by underlying value, so entry i of _rewardIcons is the
            // sprite named after the i-th RewardType. Adding a RewardType adds a request for a
            // sprite of that name.
            Wire.Set(reward, "_rewardIcons", Enum.GetNames(typeof(Reward.RewardType)).Select(type => Wire.Sprite(type)).ToArray());
            return reward;
        }

        private static RatingWindow BuildRating(Transform parent, MenuManager menu)
        {
            // The rating window has back, coins, player info and closeable, but neither a dollars
            // balance nor add buttons.
            var window = Window<RatingWindow>(parent, menu, BaseWindow.WindowType.Rating, "Rating", "menu", "back coins player closeable");
            Transform t = window.transform;
            ScrollRect scroll = Ui<ScrollRect>(t, "RatingsScroll");
            RectTransform viewport = Ui(scroll.transform, "Viewport");
            RectTransform content = Ui(viewport, "Content");
            // Both the viewport and the content are set, so rows placed under Content scroll
            // inside Viewport.
            scroll.viewport = viewport;
            scroll.content = content;
            Wire.Set(window, "_ratingsScrollRect", scroll);
            Wire.Set(window, "_ratingsContainer", content);

            GameObject linePrefab = StandIn.CreatePrefab("RateLine");
            // The list prefab and the independent player row are both 1000 by 120, so the player's
            // own row matches the list rows.
            linePrefab.AddComponent<RectTransform>().sizeDelta = new Vector2(1000f, 120f);
            RateLineOn(linePrefab);
            Wire.Set(window, "_rateLinePrefab", linePrefab);
            RectTransform independent = Ui(t, "PlayerRateLine");
            independent.sizeDelta = new Vector2(1000f, 120f);
            Wire.Set(window, "_independentPlayerRateLine", RateLineOn(independent.gameObject));

            Wire.Set(window, "_tableDescription", Ui<Text>(t, "TableDescription"));
            Wire.Set(window, "_tableResetMessage", Ui<Text>(Ui(t, "ResetPanel"), "ResetIn"));
            // The loading indicator starts inactive.
            Wire.Set(window, "_loadingIndicator", Ui<Image>(t, "Loading", false).gameObject);

            RectTransform tabs = Ui(t, "RatingTabs");
            string[] names = { "Tournament", "Country", "Global", "Friends" };
            var images = new Image[names.Length];
            var texts = new Text[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                images[i] = Ui<Image>(tabs, names[i] + "Tab");
                images[i].gameObject.AddComponent<Button>();
                texts[i] = Ui<Text>(images[i].transform, "Label");
                texts[i].text = names[i].ToUpper();
            }
            Wire.Set(window, "_ratingChooseButtonImages", images);
            Wire.Set(window, "_ratingChooseButtonTexts", texts);
            Wire.Set(window, "_buttonSprites", new[] { Wire.Sprite("rating_tab_active"), Wire.Sprite("rating_tab_inactive") });
            Wire.Set(window, "_buttonTextColors", new[] { Color.black, Color.white });
            RectTransform rewards = Ui(t, "RewardGroups");
            // Four reward groups, Group0 to Group3, each with its own Value text.
            Wire.Set(window, "_rewardGroupValues", Enumerable.Range(0, 4).Select(i => Ui<Text>(Ui(rewards, "Group" + i), "Value")).ToArray());
            return window;
        }

        /// <summary>A rating row (RateLine with its Image and CanvasGroup) on the object.</summary>
        private static RateLine RateLineOn(GameObject row)
        {
            // Turns an existing object into a rating row. It is used for the list prefab and for
            // the player row already placed in the window.
            row.AddComponent<Image>();
            row.AddComponent<CanvasGroup>();
            RateLine line = row.AddComponent<RateLine>();
            Transform t = row.transform;
            Wire.Set(line, "_positionText", Ui<Text>(t, "Position"));
            Wire.Set(line, "_positionIcon", Ui<Image>(t, "PositionIcon"));
            Wire.Set(line, "_countryIcon", Ui<Image>(t, "Flag"));
            Wire.Set(line, "_name", Ui<Text>(t, "Name"));
            Wire.Set(line, "_score", Ui<Text>(t, "Score"));
            Wire.Set(line, "_scoreIcon", Ui<Image>(t, "ScoreIcon"));
            // State textures are ordered other players, then local player. Position textures cover
            // places 1 to 3.
            Wire.Set(line, "_stateTextures", new[] { Wire.Texture("row_other", 16), Wire.Texture("row_local", 16) });
            Wire.Set(line, "_positionTextures", new[] { Wire.Texture("place1", 16), Wire.Texture("place2", 16), Wire.Texture("place3", 16) });
            Wire.Set(line, "_itemColors", new[] { Color.white, new Color(1f, 0.9f, 0.5f, 1f) });
            Wire.Set(line, "_scoreSprites", new[] { Wire.Sprite("score"), Wire.Sprite("xp") });
            return line;
        }

        // ---- message boxes ----

        private static T Box<T>(Transform parent, string analyticsName, bool animated) where T : BaseMessageBox
        {
            // The object is named after the component type, for example "LvlUpMessageBox", and
            // every box starts inactive.
            T box = Ui<T>(parent, typeof(T).Name, false);
            box.AnalyticsName = analyticsName;
            box.Animated = animated;
            return box;
        }

        private static TournamentWelcomeMessageBox BuildTournamentWelcome(Transform parent)
        {
            var box = Box<TournamentWelcomeMessageBox>(parent, "Tournament welcome", true);
            Wire.Fill(box, "_message");
            return box;
        }

        private static TournamentEndMessageBox BuildTournamentEnd(Transform parent)
        {
            var box = Box<TournamentEndMessageBox>(parent, "Tournament end", false);
            Wire.Fill(box, "_headerText", "_message", "_rewardValueText");
            return box;
        }

        private static ItemRecievedMessageBox BuildItemRecievedBox(Transform parent)
        {
            var box = Box<ItemRecievedMessageBox>(parent, "Item recieved", true);
            Wire.Set(box, "_weaponToShow", WeaponCard(Ui(box.transform, "WeaponCard").gameObject));
            Wire.Fill(box, "_message");
            return box;
        }

        private static PurchaseConfirmationMessageBox BuildPurchaseConfirmation(Transform parent)
        {
            var box = Box<PurchaseConfirmationMessageBox>(parent, "Purchase confirmation", true);
            Wire.Fill(box, "_priceValue", "_currencyIcon");
            Wire.Set(box, "_currencySprites", new[] { Wire.Sprite("coin"), Wire.Sprite("dollar") });
            RectTransform weapon = Ui(box.transform, "WeaponConfirmation", false);
            Wire.Set(box, "_weaponConfirmationContainer", weapon.gameObject);
            Wire.Set(box, "_weaponItem", WeaponCard(Ui(weapon, "WeaponCard").gameObject));
            Wire.Set(box, "_aimTypeIcon", Ui<Image>(weapon, "AimTypeIcon"));
            Wire.Set(box, "_aimTypeText", Ui<Text>(weapon, "AimType"));
            Wire.Set(box, "_weaponDistanceValue", Ui<Text>(weapon, "Distance"));
            Wire.Set(box, "_weaponTimeValue", Ui<Text>(weapon, "Time"));
            Wire.Set(box, "_weaponZoomValue", Ui<Text>(weapon, "Zoom"));
            Wire.Set(box, "_aimTypeSprites", Enumerable.Range(0, 3).Select(i => Wire.Sprite(((AimType)i).ToString())).ToArray());
            RectTransform crate = Ui(box.transform, "CrateConfirmation", false);
            Wire.Set(box, "_crateConfirmationContainer", crate.gameObject);
            Wire.Set(box, "_crateName", Ui<Text>(crate, "Name"));
            Wire.Set(box, "_crateIcon", Ui<Image>(crate, "Icon"));
            return box;
        }

        private static RewardCenterMessageBox BuildRewardCenter(Transform parent)
        {
            var box = Box<RewardCenterMessageBox>(parent, "Reward center", true);
            // Reward (250) and Hours (4) are set before the text below, because the Value text
            // takes its initial "250" from box.Reward.
            box.Reward = 250;
            box.Hours = 4;
            RectTransform free = Ui(box.transform, "FreeMoney");
            Wire.Set(box, "_freeMoneyBackground", free.gameObject.AddComponent<Image>());
            // The FreeMoney object is itself the background image and the claim button.
            Wire.Set(box, "_getMoneyButton", free.gameObject.AddComponent<Button>());
            Wire.Set(box, "_freeMoneyMessage", Ui<Text>(free, "Message"));
            Wire.Set(box, "_freeMoneyCurrencyIcon", Ui<Image>(free, "CurrencyIcon"));
            Text value = Ui<Text>(free, "Value");
            value.text = box.Reward.ToString();
            Wire.Set(box, "_freeMoneyValue", value);
            Wire.Set(box, "_freeMoneyBackgroundSprites", new[] { Wire.Sprite("free_money_ready"), Wire.Sprite("free_money_waiting") });
            GameObject ad = Ui<Button>(box.transform, "MoneyForAd").gameObject;
            // The animated entries are the free-money object and the ad button.
            Wire.Set(box, "_animated", new[] { free.gameObject, ad });
            return box;
        }

        private static QuestInfoMessageBox BuildQuestInfo(Transform parent)
        {
            var box = Box<QuestInfoMessageBox>(parent, "Quest info", true);
            QuestItem main = QuestItemOf(box, "DailyQuest");     // first: a typed "QuestItem ClaimReward" taps the daily quest's claim button
            QuestItem facebook = QuestItemOf(box, "FacebookQuest");
            Wire.Set(box, "_facebookQuestItem", facebook);
            Wire.Set(box, "_mainQuestItem", main);
            // The animated order is facebook quest first, then main quest, the reverse of their
            // creation order.
            Wire.Set(box, "_animated", new[] { facebook.gameObject, main.gameObject });
            return box;
        }

        private static QuestItem QuestItemOf(QuestInfoMessageBox box, string name)
        {
            QuestItem item = Ui<QuestItem>(box.transform, name);
            Wire.Set(item, "_parentMessageBox", box);
            Wire.Set(item, "_rewardSprites", new[] { Wire.Sprite("coin"), Wire.Sprite("dollar") });
            Transform open = Ui(item.transform, "Open");
            // The open and closed parts are siblings. Open holds the info, reward, claim button,
            // progress and Facebook login objects.
            Wire.Set(item, "_openObjects", open.gameObject);
            Wire.Set(item, "_closedObjects", Ui(item.transform, "Closed").gameObject);
            Wire.Set(item, "_questInfo", Ui<Text>(open, "Info"));
            Wire.Set(item, "_rewardIcon", Ui<Image>(open, "RewardIcon"));
            Wire.Set(item, "_rewardValueText", Ui<Text>(open, "RewardValue"));
            Wire.Set(item, "_rewardReadyObjects", Ui<Button>(open, "ClaimButton").gameObject);
            Transform progress = Ui(open, "InProgress");
            Wire.Set(item, "_inProgressObjects", progress.gameObject);
            Image radial = Ui<Image>(progress, "Radial");
            // An Image draws its fillAmount only when its type is Filled, so the radial needs this
            // to show progress.
            radial.type = Image.Type.Filled;
            Wire.Set(item, "_progressRadial", radial);
            Wire.Set(item, "_progressInfo", Ui<Text>(progress, "Value"));
            Wire.Set(item, "_facebookObjects", Ui<Button>(open, "FacebookLoginButton").gameObject);
            return item;
        }

        private static UserInfoMessageBox BuildUserInfo(Transform parent)
        {
            var box = Box<UserInfoMessageBox>(parent, "User info", true);
            Transform t = box.transform;
            // Two tabs, Profile and Achievements. Each gets an Image with a Button, an upper-cased
            // label and a content container, and only the Profile content starts active.
            string[] views = { "Profile", "Achievements" };
            RectTransform tabs = Ui(t, "Tabs");
            var tabImages = new Image[views.Length];
            var tabTexts = new Text[views.Length];
            var contents = new GameObject[views.Length];
            var extraButtons = new GameObject[views.Length];
            for (int i = 0; i < views.Length; i++)
            {
                tabImages[i] = Ui<Image>(tabs, views[i] + "Tab");
                tabImages[i].gameObject.AddComponent<Button>();
                tabTexts[i] = Ui<Text>(tabImages[i].transform, "Label");
                tabTexts[i].text = views[i].ToUpper();
                contents[i] = Ui(t, views[i] + "Content", i == 0).gameObject;
            }
            // Extra buttons pair with the tabs by index. The Facebook button goes with Profile;
            // the native achievements button, which starts inactive, goes with Achievements.
            extraButtons[0] = Ui<Button>(t, "FacebookButton").gameObject;
            extraButtons[1] = Ui<Button>(t, "NativeAchievementsButton", false).gameObject;
            Wire.Set(box, "_fbButtonText", Ui<Text>(extraButtons[0].transform, "Label"));
            Wire.Set(box, "_contentContainers", contents);
            Wire.Set(box, "_additionalButtons", extraButtons);
            Wire.Set(box, "_subWindowButtons", tabImages);
            Wire.Set(box, "_subWindowTexts", tabTexts);
            Wire.Set(box, "_buttonSprites", new[] { Wire.Sprite("profile_tab_active"), Wire.Sprite("profile_tab_inactive") });
            Wire.Set(box, "_buttonTextColors", new[] { Color.black, Color.white });

            Transform profile = contents[0].transform;
            Wire.Set(box, "_userAvatar", Ui<Image>(profile, "Avatar"));
            Wire.Set(box, "_userCountryIcon", Ui<Image>(profile, "Flag"));
            Wire.Set(box, "_countryName", Ui<Text>(profile, "CountryName"));
            Wire.Set(box, "_nickname", Ui<Text>(profile, "Nickname"));
            // The nickname input starts inactive, and the Nickname text beside it starts active.
            Wire.Set(box, "_nicknameInput", Ui<InputField>(profile, "NicknameInput", false));
            Wire.Set(box, "_expFiller", Bar(profile, "ExpBar"));
            Wire.Set(box, "_lvlText", Ui<Text>(profile, "Level"));
            Wire.Set(box, "_expText", Ui<Text>(profile, "Exp"));
            RectTransform stats = Ui(profile, "Stats");
            Wire.Set(box, "_totalMatchesValue", Ui<Text>(stats, "Matches"));
            Wire.Set(box, "_winRateValue", Ui<Text>(stats, "WinRate"));
            Wire.Set(box, "_shotsTotalValue", Ui<Text>(stats, "Shots"));
            Wire.Set(box, "_bullsEyeHitsValue", Ui<Text>(stats, "BullsEyes"));
            Wire.Set(box, "_missesValue", Ui<Text>(stats, "Misses"));

            // The country popup starts inactive. Its country buttons go under Scroll/Countries,
            // built from the prefab below.
            RectTransform popup = Ui(t, "ChangeCountryPopup", false);
            Wire.Set(box, "_changeCountryPopup", popup.gameObject);
            Wire.Set(box, "_countryChooserCountryIcon", Ui<Image>(popup, "CurrentFlag"));
            Wire.Set(box, "_countryChooserCountryName", Ui<Text>(popup, "CurrentName"));
            Wire.Set(box, "_countryButtonsContainer", Ui(Ui(popup, "Scroll"), "Countries"));
            GameObject countryPrefab = StandIn.CreatePrefab("CountryButton");
            countryPrefab.AddComponent<RectTransform>();
            countryPrefab.AddComponent<Image>();
            countryPrefab.AddComponent<Button>();
            CountryItem country = countryPrefab.AddComponent<CountryItem>();
            Wire.Set(country, "_flag", Ui<Image>(countryPrefab.transform, "Flag"));
            Wire.Set(country, "_name", Ui<Text>(countryPrefab.transform, "Name"));
            Wire.Set(box, "_countryButtonPrefab", countryPrefab);
            // "as TextAsset" gives null if the resource is missing or is not a TextAsset, and in
            // that case the box receives null.
            Wire.Set(box, "_countriesXmlDataFile", Resources.Load("Data/countries") as TextAsset);

            RectTransform list = Ui(contents[1].transform, "List");
            Wire.Set(box, "_achievementsContainer", list.gameObject);
            // One row per achievement id, in array order, under the Achievements content.
            foreach (string id in AchievementIds)
            {
                AchievementViewOf(list, id);
            }
            return box;
        }

        private static AchievementView AchievementViewOf(Transform parent, string id)
        {
            // Trim removes angle brackets only from the two ends of the id when forming the row
            // name. Ids without them are used unchanged.
            RectTransform row = Ui(parent, "Achievement " + id.Trim('<', '>'));
            row.gameObject.AddComponent<CanvasGroup>();
            AchievementView view = row.gameObject.AddComponent<AchievementView>();
            Wire.Set(view, "_icon", Ui<Image>(row, "Icon"));
            Wire.Set(view, "_name", Ui<Text>(row, "Name"));
            Wire.Set(view, "_description", Ui<Text>(row, "Description"));
            GameObject completed = Ui<Image>(row, "Completed").gameObject;
            RectTransform open = Ui(row, "NotCompleted");
            // State containers are ordered completed, then not completed. The coin and dollar
            // rewards live in the not-completed part.
            Wire.Set(view, "_stateContainers", new[] { completed, open.gameObject });
            // Reward values are ordered coins, then dollars.
            Wire.Set(view, "_currencyValueContainers", new[] { Ui<Text>(Ui(open, "CoinsReward"), "Value"), Ui<Text>(Ui(open, "DollarsReward"), "Value") });
            return view;
        }

        private static NewLevelOpenedMessageBox BuildNewLevelOpened(Transform parent)
        {
            var box = Box<NewLevelOpenedMessageBox>(parent, "New level opened", true);
            Wire.Set(box, "_levelPreview", Ui<Image>(box.transform, "Preview"));
            Wire.Set(box, "_levelName", Ui<Text>(box.transform, "Name"));
            Wire.Set(box, "_levelCountry", Ui<Text>(box.transform, "Country"));
            // Action buttons are ordered go to store, then play.
            Wire.Set(box, "_actionButtons", new[] { Ui<Button>(box.transform, "GoToStoreButton").gameObject, Ui<Button>(box.transform, "PlayButton").gameObject });
            return box;
        }

        private static AddEnergyMessageBox BuildAddEnergy(Transform parent, CareerWindow career)
        {
            var box = Box<AddEnergyMessageBox>(parent, "Add energy", true);
            // Extra energy costs 5 super currency. The box also holds the career window built
            // earlier.
            box.SuperCurrencyPrice = 5;
            Wire.Set(box, "_careerWindow", career);
            Button buy = Ui<Button>(box.transform, "BuyButton");
            Wire.Set(box, "_superCurrencyPriceText", Ui<Text>(buy.transform, "Price"));
            Ui<Button>(box.transform, "AdButton");
            return box;
        }

        private static CareerLevelInfoMessageBox BuildCareerLevelInfo(Transform parent)
        {
            var box = Box<CareerLevelInfoMessageBox>(parent, "Career level info", true);
            Wire.Fill(box, "_headerText", "_message");
            RectTransform goals = Ui(box.transform, "Goals");
            // Creates the goal panels Star1 to Star3, which become children 0 to 2 of Goals. Each
            // gets a Score text.
            Wire.Set(box, "_goalScores", Enumerable.Range(0, 3).Select(i => Ui<Text>(Ui(goals, "Star" + (i + 1)), "Score")).ToArray());
            // GetChild(i) reuses the star panels created on the line above, so each reward text
            // lands beside its score. This must run after that line, or GetChild would throw.
            Wire.Set(box, "_rewards", Enumerable.Range(0, 3).Select(i => Ui<Text>(goals.GetChild(i), "Reward")).ToArray());
            Ui<Button>(box.transform, "PlayButton");
            return box;
        }

        private static YesNoCancelMessageBox BuildYesNoCancel(Transform parent)
        {
            var box = Box<YesNoCancelMessageBox>(parent, "Info", false);
            Wire.Fill(box, "_header", "_message");
            RectTransform ok = Ui(box.transform, "OkButtons");
            Ui<Button>(ok, "Ok");
            RectTransform yesNo = Ui(box.transform, "YesNoButtons");
            Ui<Button>(yesNo, "Yes");
            Ui<Button>(yesNo, "No");
            RectTransform yesNoCancel = Ui(box.transform, "YesNoCancelButtons");
            Ui<Button>(yesNoCancel, "Yes");
            Ui<Button>(yesNoCancel, "No");
            Ui<Button>(yesNoCancel, "Cancel");
            // Format objects are ordered single OK, yes/no, yes/no/cancel. Button names repeat
            // under different parents, so each set is found through its own container.
            Wire.Set(box, "_formatObjects", new[] { ok.gameObject, yesNo.gameObject, yesNoCancel.gameObject });
            return box;
        }

        // ---- prefabs ----

        private static GameObject BuildAppManagerPrefab()
        {
            // The MatchInformation prefab is made first, so the ApplicationManager can take it as
            // _matchInformationPrefab.
            GameObject matchInformation = StandIn.CreatePrefab("MatchInformation");
            matchInformation.AddComponent<MatchInformation>();

            GameObject app = StandIn.CreatePrefab("ApplicationManager");
            ApplicationManager manager = app.AddComponent<ApplicationManager>();
            Wire.Set(manager, "_matchInformationPrefab", matchInformation);
            app.AddComponent<ConnectionChecker>();
            MobileServicesManager services = app.AddComponent<MobileServicesManager>();
            // MobileServicesManager gets its own copy of the achievement id list, in the same
            // order as the profile rows.
            Wire.Set(services, "_ids", AchievementIds.ToArray());
            GooglePlayGames.PlayGamesStandIn.AchievementIds = AchievementIds.ToArray();
            app.AddComponent<FacebookManager>();
            app.AddComponent<Purchaser>();
            AdsProvider ads = app.AddComponent<AdsProvider>();
            Wire.Set(ads, "_admobAppID", "ca-app-pub-0000000000000000~0000000000");
            Wire.Set(ads, "_admobInterID", "ca-app-pub-0000000000000000/0000000000");
            return app;
        }

        private static GameObject BuildCoinsAnimationPrefab()
        {
            GameObject prefab = StandIn.CreatePrefab("CoinsAnimation");
            prefab.AddComponent<RectTransform>();
            prefab.AddComponent<EmissionAnimation>();
            // Ten coin images, each with its own CanvasGroup at alpha 0, so every coin stays
            // invisible until its alpha is raised.
            for (int i = 0; i < 10; i++)
            {
                Image coin = Ui<Image>(prefab.transform, "Coin" + i);
                coin.gameObject.AddComponent<CanvasGroup>().alpha = 0f;
            }
            return prefab;
        }

        // ---- tools ----

        /// <summary>A UI object (with a RectTransform) under the parent.</summary>
        private static RectTransform Ui(Transform parent, string name, bool active = true)
        {
            // Every UI node in this file comes through here, named and parented as given,
            // optionally inactive.
            return Wire.Child<RectTransform>(parent, name, active);
        }

        /// <summary>A UI object under the parent carrying the component.</summary>
        private static T Ui<T>(Transform parent, string name, bool active = true) where T : Component
        {
            GameObject go = Ui(parent, name, active).gameObject;
            // If the new object already has a T, that component is returned, which is how
            // Ui<RectTransform> gets the one made above. Otherwise a T is added, for example an
            // Image or a ScrollRect.
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }

        /// <summary>A bar (BarFiller) with its filled image.</summary>
        private static BarFiller Bar(Transform parent, string name)
        {
            // The Fill child is set to horizontal fill and wired as _fill, so the bar shows its
            // value through the image's fill amount.
            BarFiller bar = Ui<BarFiller>(parent, name);
            Image fill = Ui<Image>(bar.transform, "Fill");
            fill.type = Image.Type.Filled;
            fill.fillMethod = Image.FillMethod.Horizontal;
            Wire.Set(bar, "_fill", fill);
            return bar;
        }
    }
}
