/*
 * Drives the main menu as a stack of windows in _openedWindows, whose last entry is the window on
 * screen. Start creates shared services when ApplicationManager is not ready, or otherwise picks
 * the opening window from the finished match. ShowWindow logs analytics and starts
 * ShowWindowRoutine, which hides or pops the previous top, waits, shows the new window, swaps the
 * background and restyles the shared top panel. A closed window raises WindowClosed, which pops it
 * and re-shows the one beneath. Most members are static and go through _instance, so Start must
 * run first.
 */
using Facebook.Unity;
using Sniper.Entity;
using Sniper.GameModes;
using Sniper.Menu.CustomUI;
using Sniper.Misc;
using Sniper.Networking;
using Sniper.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Sniper.Menu
{
    public class MenuManager : MonoBehaviour
    {
        /// <summary>
        /// Raised at the start of OnPlayerUpdated, in any scene, before the menu widgets are
        /// refreshed.
        /// </summary>
        public static event Action OnPlayerUpdatedEvent;

        [SerializeField]
        private Transform _headCrossScreenPanel;
        private Vector2 _initHeadCrossScreenPanelPosition;
        [SerializeField]
        private BarFiller _exlFiller;
        [SerializeField]
        private Text _lvlText;
        [SerializeField]
        private Image _playerAvatar;
        [SerializeField]
        private Image _countryIcon;
        [SerializeField]
        private GameObject _energyButton;
        [SerializeField]
        private GameObject _balanceButton;
        [SerializeField]
        private GameObject _superBalanceButton;
        [SerializeField]
        private GameObject[] _addBalanceButtons;
        [SerializeField]
        private GameObject _backButton;
        /// <summary>
        /// These buttons are toggled together by HasNonBalanceButtons and shifted together by
        /// NonBalanceButtonsOffset in ControlCrossScreenPanel.
        /// </summary>
        [SerializeField]
        private GameObject[] _nonBalanceButtons;
        [SerializeField]
        private GameObject _playerInfo;
        [SerializeField]
        private Image _transitionImage;
        [SerializeField]
        private UserInfoMessageBox _userInfoMessageBox;

        [Header("Порядок должен быть такой же как в BaseWindow.WindowType")]
        [SerializeField]
        private BaseWindow[] _windows;
        /// <summary>
        /// Index 0 is the bottom of the stack. It is serialized, but Start replaces it with an
        /// empty list.
        /// </summary>
        [SerializeField]
        private List<BaseWindow> _openedWindows;
        [SerializeField]
        private BackgroundChanger _backgroundChanger;

        [SerializeField]
        private GameObject _appManagerPrefab;
        [SerializeField]
        private GameObject _coinsAnimationPrefab;
        [SerializeField]
        private SoundManager _soundManagerPrefab;
        [SerializeField]
        private GameObject _googleAnalyticsPrefab;
        [SerializeField]
        private GameObject _levelManagerPrefab;

        [SerializeField]
        private Sprite _defaulAvatar;
        
        /// <summary>
        /// Set by ShowWindow and cleared only at the end of ShowWindowRoutine. While it is set,
        /// further ShowWindow calls and back presses are ignored.
        /// </summary>
        private bool _isTransiting;
        /// <summary>
        /// Resting X of the back button, captured at the end of Start. ControlBackButton slides the
        /// button between this X and 1500 units to its left.
        /// </summary>
        private float _initBackPosX;

        /// <summary>
        /// Single instance behind every static member, assigned first in Start.
        /// </summary>
        private static MenuManager _instance;

        void Start()
        {
            _instance = this;
            _openedWindows = new List<BaseWindow>();
            _initHeadCrossScreenPanelPosition = _headCrossScreenPanel.position;
            // The coin animation is created on every menu start, unlike the prefabs below, which
            // are created only when ApplicationManager is not ready.
            Instantiate(_instance._coinsAnimationPrefab);
            
            if (!PhotonNetwork.connected)
            {
                // PUN uses the string passed here as the game version, so clients on different
                // application versions are kept apart.
                PhotonNetwork.ConnectUsingSettings(Application.version);
            }
            if (!ApplicationManager.IsReady)
            {
                Instantiate(_appManagerPrefab);

                // Only weapons flagged IsInGame among everything under Resources/Weapons become
                // DataHolder.GameWeapons. For example, 12 assets with 9 flagged give a 9-entry
                // array.
                List<Weapon> weapons = new List<Weapon>();
                Weapon[] all = Resources.LoadAll<Weapon>("Weapons");
                for(int i = 0; i < all.Length; i++)
                {
                    if (all[i].IsInGame)
                    {
                        weapons.Add(all[i]);
                    }
                }

                DataHolder.GameWeapons = weapons.ToArray();
                Instantiate(_soundManagerPrefab);
                Instantiate(_googleAnalyticsPrefab);

                Instantiate(_levelManagerPrefab);
            }
            else
            {
                // On this branch services are already up, so the header is refreshed first and the
                // opening window is chosen from MatchInformation.
                OnPlayerUpdated();
                if (MatchInformation.Instance != null)
                {
                    // The extra-round flag is reset before any opening window is chosen.
                    MatchInformation.Instance.AdditionalRound = false;
                }
                if (MatchInformation.Instance == null) //no match to return from: the same start as after any other mode
                {
                    ShowWindow(BaseWindow.WindowType.Preparation, WindowShowMode.OnTopOfPrevious);
                }
                else if(MatchInformation.Instance.GameMode.GetModeType() == ModeType.Tutorial &&
                   (MatchInformation.Instance.GameMode as Tutorial).StartBotGamesAfterTutorial)
                {
                    // After a tutorial set to continue into bot games, the career window opens on
                    // level 1.
                    ShowWindow(BaseWindow.WindowType.Career, WindowShowMode.HidePrevious, LevelManager.Instance.GetSingleplayerlevel(1));
                }
                else if (MatchInformation.Instance.ReplaySameMatch)
                {
                    // The replay flag is consumed here so a later menu start does not act on it
                    // again.
                    MatchInformation.Instance.ReplaySameMatch = false;
                    // A multiplayer replay reconnects and opens the lobby. A career replay opens
                    // the next task when NextCareerTask is set (task ID 3 gives level 4),
                    // otherwise it hands the same task to ApplicationManager.GoToCareer. Other
                    // modes open no window here.
                    switch (MatchInformation.Instance.GameMode.GetModeType())
                    {
                        case ModeType.Multiplayer:
                            ApplicationManager.Connect(false);
                            ShowWindow(BaseWindow.WindowType.Lobby, WindowShowMode.HidePrevious, false);
                            break;
                        case ModeType.Career:
                            if (MatchInformation.Instance.NextCareerTask)
                            {
                                ShowWindow(BaseWindow.WindowType.Career, WindowShowMode.HidePrevious, LevelManager.Instance.GetSingleplayerlevel(MatchInformation.Instance.SingleplayerTask.ID + 1));
                            }
                            else
                            {
                                ApplicationManager.GoToCareer(MatchInformation.Instance.SingleplayerTask);
                            }
                            break;
                        default:
                            break;
                    }
                }
                else if (MatchInformation.Instance.GameMode.GetModeType() == ModeType.Practice)
                {
                    // Practice returns to the weapon list, passing the mode's aim type as an int
                    // argument.
                    ShowWindow(BaseWindow.WindowType.WeaponList, WindowShowMode.OnTopOfPrevious, (int)MatchInformation.Instance.GameMode.GetAimType());
                }
                else
                {
                    ShowWindow(BaseWindow.WindowType.Preparation, WindowShowMode.OnTopOfPrevious);
                }
            }

            // IsReady is read again after the prefabs above are created, so this reflects its
            // value at this point and not at the top of Start.
            StartCoroutine(UpdateData(!ApplicationManager.IsReady));

            foreach (var window in _windows)
            {
                // Every window reports back here. OnWindowClosed is the only handler with a body;
                // it keeps the stack in step with closed windows.
                window.WindowShown += OnWindowShown;
                window.WindowHidden += OnWindowHidden;
                window.WindowClosed += OnWindowClosed;
            }

            // Paired with the Unsubscribe in OnDestroy.
            NetworkingObserver.Subscribe(NetworkingEvent.Disconnect, OnDisconnect);
            _initBackPosX = _backButton.transform.position.x;
        }

        void OnDestroy()
        {
            NetworkingObserver.Unsubscribe(OnDisconnect);   
        }

        public static BaseWindow.WindowType CurrentWindow
        {
            get
            {
                // Returns the top of the stack and throws if no window has been shown yet.
                return _instance._openedWindows[_instance._openedWindows.Count - 1].Type;
            }
        }

        public static void ShowWindow(BaseWindow.WindowType windowType, WindowShowMode mode, object args = null)
        {
            // Requests made while a transition runs are dropped, not queued.
            if (_instance._isTransiting)
            {
                return;
            }
            _instance._isTransiting = true;

            // The enum value indexes _windows directly, so the array order decides which window
            // opens.
            var window = _instance._windows[(int)windowType];
            switch (windowType)
            {
                case BaseWindow.WindowType.Levels:
                    // For Levels, args is unboxed as an AimType, and its name is appended to the
                    // screen name.
                    GoogleAnalyticsV4.instance.LogScreen(window.AnalyticsName + " " + (AimType)args);
                    break;
                case BaseWindow.WindowType.ItemRecieved:
                    var analyticsMessage = window.AnalyticsName;
                    // ItemRecieved accepts three argument shapes, tried in turn as each cast
                    // fails: a weapon ID int, a Crate, or an object[] with a CurrencyType at index
                    // 0 and an amount at index 1. For {type, 500} the log gets " 500 " followed by
                    // the type name.
                    try
                    {
                        int id = (int)args;
                        analyticsMessage += " " + DataHolder.GetWeaponByID(id).Name;
                    }
                    catch
                    {
                        try
                        {
                            var crate = (Crate)args;
                            analyticsMessage += " " + crate.Name;
                        }
                        catch
                        {
                            var arguments = (object[])args;
                            analyticsMessage += " " + arguments[1] + " " + (CurrencyType)arguments[0];
                        }
                    }

                    GoogleAnalyticsV4.instance.LogScreen(analyticsMessage);
                    break;
                default:
                    GoogleAnalyticsV4.instance.LogScreen(window.AnalyticsName);
                    break;
            }
            
            // Analytics is logged immediately, while the window itself appears only after the
            // coroutine's waits.
            _instance.StartCoroutine(_instance.ShowWindowRoutine(mode, window, args));
        }

        private IEnumerator ShowWindowRoutine(WindowShowMode mode, BaseWindow window, object args)
        {
            if (_instance._openedWindows.Count > 0)
            {
                var previousWindow = _instance._openedWindows[_instance._openedWindows.Count - 1];
                // If the requested window is the current one, or the move is between any two of
                // the weapon list, crates and shop windows, ReplacePrevious is forced. These
                // windows therefore never stack on each other or on themselves.
                if(previousWindow == window || 
                    ((previousWindow is WeaponListWindow || previousWindow is CratesWindow || previousWindow is ShopWindow)
                    && (window is WeaponListWindow || window is CratesWindow || window is ShopWindow)))
                {
                    mode = WindowShowMode.ReplacePrevious;
                }
                switch (mode)
                {
                    // HidePrevious and OnTopOfPrevious behave the same here. Both hide the top but
                    // keep it on the stack for a later close to return to, and only
                    // ReplacePrevious also pops it.
                    case WindowShowMode.HidePrevious:
                        _instance._openedWindows[_instance._openedWindows.Count - 1].Hide();
                        break;
                    case WindowShowMode.OnTopOfPrevious:
                        _instance._openedWindows[_instance._openedWindows.Count - 1].Hide();
                        break;
                    case WindowShowMode.ReplacePrevious:
                        _instance._openedWindows[_instance._openedWindows.Count - 1].Hide();
                        _instance._openedWindows.Remove(_instance._openedWindows[_instance._openedWindows.Count - 1]);
                        break;
                }
                // The routine waits for the previous window's close transition time. Nothing is
                // waited on when the stack is empty.
                yield return new WaitForSeconds(previousWindow.GetCloseTransitionTime());
            }
            if(window.ShowSounds != null && window.ShowSounds.Length > 0)
            {
                SoundManager.PlaySound(SoundManager.Sounds.Woosh_1);
                // The window's show sound is picked at random. The int overload of Random.Range
                // excludes its upper bound, so the index runs from 0 to Length-1.
                SoundManager.PlaySound(window.ShowSounds[UnityEngine.Random.Range(0, window.ShowSounds.Length)]);
            }
            // A fixed 0.1 s pause comes before every Show, including the very first window.
            yield return new WaitForSeconds(0.1f);
            window.Show(args);
            _instance._backgroundChanger.SetBackgroundIfNotTheSame(window.GetBackgroundFileName());
            _instance.ControlCrossScreenPanel(window);

            // The window is pushed only after Show and the panel update, and the lock is released
            // last. CurrentWindow therefore still reports the previous window during the
            // transition.
            _instance._openedWindows.Add(window);
            _instance._isTransiting = false;
        }

        //reverse - если убираем с экрана, то двигаем в обратном направлении
        public static void PlayTransition(BaseWindow window, bool reverse = false)
        {
            // The flashes set the overlay colour and fade its CanvasGroup. Showing starts opaque
            // and fades to clear over the show time; hiding starts clear and fades to opaque over
            // the close time. FallFromTop drops the window from 1000 units above its current Y
            // with an elastic ease, or on hide lifts it 1000 units and then snaps it back so the
            // next show starts from the same place.
            switch (window.Transition)
            {
                case Transition.BlackFlash:
                    _instance._transitionImage.color = Color.black;
                    _instance._transitionImage.GetComponent<CanvasGroup>().alpha = reverse ? 0 : 1;
                    LeanTween.alphaCanvas(_instance._transitionImage.GetComponent<CanvasGroup>(), reverse ? 1 : 0, reverse ? window.GetCloseTransitionTime() : window.GetShowTransitionTime());
                    break;
                case Transition.WhiteFlash:
                    _instance._transitionImage.color = Color.white;
                    _instance._transitionImage.GetComponent<CanvasGroup>().alpha = reverse ? 0 : 1;
                    LeanTween.alphaCanvas(_instance._transitionImage.GetComponent<CanvasGroup>(), reverse ? 1 : 0, reverse ? window.GetCloseTransitionTime() : window.GetShowTransitionTime());
                    break;
                case Transition.FallFromTop:
                    float initPosY = window.transform.position.y;
                    if (!reverse)
                    {
                        window.transform.position = new Vector3(window.transform.position.x, initPosY + 1000);
                        LeanTween.moveY(window.gameObject, initPosY, window.GetShowTransitionTime()).setEaseOutElastic();
                    }
                    else
                    {
                        LeanTween.moveY(window.gameObject, initPosY + 1000, window.GetCloseTransitionTime()).setOnComplete(() =>
                        {
                            window.transform.position = new Vector3(window.transform.position.x, initPosY);
                        });
                    }
                    break;
            }
        }
        //Контроль кнопки назад
        public static void ControlBackButton(bool enable)
        {
            // A running slide is cancelled first, so an earlier hide's completion callback cannot
            // deactivate the button after it is shown again.
            LeanTween.cancel(_instance._backButton);
            if (enable)
            {
                _instance._backButton.SetActive(true);
                // Showing starts 1500 units left of the resting X and slides in over 0.25 s.
                // Hiding slides out the same distance, then deactivates the button and restores
                // its X.
                _instance._backButton.transform.position = new Vector3(_instance._initBackPosX - 1500, _instance._backButton.transform.position.y);
                LeanTween.moveX(_instance._backButton, _instance._initBackPosX, 0.25f);
            }
            else
            {
                LeanTween.moveX(_instance._backButton, _instance._initBackPosX - 1500, 0.25f).setEaseInOutCubic().setOnComplete(() =>
                {
                    _instance._backButton.SetActive(false);
                    _instance._backButton.transform.position = new Vector3(_instance._initBackPosX, _instance._backButton.transform.position.y);
                });
            }
        }

        public void Show(int choice)
        {
            // Values 0 to 10 are cast straight to WindowType, and anything outside that range is
            // ignored.
            if (choice >= 0 && choice <= 10)
            {
                WindowShowMode mode = WindowShowMode.HidePrevious;
                if (choice == 4) //Если это список оружия, то показываем его поверх
                {
                    mode = WindowShowMode.OnTopOfPrevious;
                }
                ShowWindow((BaseWindow.WindowType)choice, mode);
            }
        }

        public void ShowShop(int shopType)
        {
            // The shop opens only when the top window shows the add-balance buttons; this is the
            // same flag that makes those buttons visible.
            if (!_openedWindows[_openedWindows.Count - 1].BalanceButtonsHaveAddBtns)
            {
                return;
            }
            ShowWindow(BaseWindow.WindowType.Shop, WindowShowMode.HidePrevious, shopType);
        }

        public void DisableCrossScreenPanelAnimated()
        {
            ControlBackButton(false);
            // The balance panel and player info fade to transparent over 0.25 s and become
            // non-interactive only once the fade ends. ControlCrossScreenPanel fades them back in.
            LeanTween.alphaCanvas(_balanceButton.transform.parent.GetComponent<CanvasGroup>(), 0f, 0.25f).setEaseInOutCubic().setOnComplete(() =>
            {
                _balanceButton.transform.parent.GetComponent<CanvasGroup>().interactable = false;
            });
            LeanTween.alphaCanvas(_playerInfo.GetComponent<CanvasGroup>(), 0f, 0.25f).setOnComplete(() =>
            {
                _playerInfo.GetComponent<CanvasGroup>().interactable = false;
            });
        }

        public void OnClickSound()
        {
            SoundManager.PlaySound(SoundManager.Sounds.Click);
        }

        private void ControlCrossScreenPanel(BaseWindow showingWindow)
        {
            // Fades started by DisableCrossScreenPanelAnimated are cancelled, so their callbacks
            // cannot switch interactivity off after this method switches it on.
            LeanTween.cancel(_balanceButton.transform.parent.gameObject);

            LeanTween.cancel(_playerInfo.gameObject);

            // The back button is only slid in here, never hidden. Hiding it is left to
            // ControlBackButton(false), as in DisableCrossScreenPanelAnimated.
            if (showingWindow.HasBackButton)
            {
                ControlBackButton(true);
            }

            _balanceButton.SetActive(showingWindow.HasCurrencyButton);
            _superBalanceButton.SetActive(showingWindow.HasSuperCurrencyButton);
            foreach (var button in _addBalanceButtons)
            {
                button.SetActive(showingWindow.BalanceButtonsHaveAddBtns);
            }

            _energyButton.SetActive(showingWindow.HasEnergyButton);

            foreach(var button in _instance._nonBalanceButtons)
            {
                button.SetActive(showingWindow.HasNonBalanceButtons);
            }

            _playerInfo.SetActive(showingWindow.HasPlayerInfo);

            RectTransform panelRect = _headCrossScreenPanel.GetComponent<RectTransform>(); //Panel
            // TopPanelAnchorY holds the vertical anchor min in x and the max in y. Zero selects
            // the default band from 0.875 to 1, which is the top eighth of the parent.
            if(showingWindow.TopPanelAnchorY != Vector2.zero)
            {
                panelRect.anchorMin = new Vector2(panelRect.anchorMin.x, showingWindow.TopPanelAnchorY.x);
                panelRect.anchorMax = new Vector2(panelRect.anchorMax.x, showingWindow.TopPanelAnchorY.y);
            }
            else
            {
                panelRect.anchorMin = new Vector2(panelRect.anchorMin.x, 0.875f);
                panelRect.anchorMax = new Vector2(panelRect.anchorMax.x, 1f);
            }

            // Writing the same offset to offsetMin and offsetMax shifts each button by that amount
            // while it keeps the size of its anchor area. Zero removes the shift.
            if (showingWindow.NonBalanceButtonsOffset != Vector2.zero)
            {
                foreach (var button in _instance._nonBalanceButtons)
                {
                    RectTransform nonBalanceRect = button.GetComponent<RectTransform>();
                    nonBalanceRect.offsetMin = new Vector2(showingWindow.NonBalanceButtonsOffset.x, showingWindow.NonBalanceButtonsOffset.y);
                    nonBalanceRect.offsetMax = new Vector2(showingWindow.NonBalanceButtonsOffset.x, showingWindow.NonBalanceButtonsOffset.y);
                }
            }
            else
            {
                foreach (var button in _instance._nonBalanceButtons)
                {
                    RectTransform nonBalanceRect = button.GetComponent<RectTransform>();
                    nonBalanceRect.offsetMin = nonBalanceRect.offsetMax = Vector2.zero;
                }
            }

            // Zeroing position and size makes the panel fill exactly the anchor band set above.
            panelRect.anchoredPosition = Vector2.zero;
            panelRect.sizeDelta = Vector2.zero;

            LeanTween.alphaCanvas(_balanceButton.transform.parent.GetComponent<CanvasGroup>(), 1f, 0.25f).setOnComplete(() =>
            {
                _balanceButton.transform.parent.GetComponent<CanvasGroup>().interactable = true;
            });
            LeanTween.alphaCanvas(_playerInfo.GetComponent<CanvasGroup>(), 1f, 0.25f).setOnComplete(() =>
            {
                _playerInfo.GetComponent<CanvasGroup>().interactable = true;
            });
        }

        public void CloseTopWindow()
        {
            // The bottom window is never closed this way, and a top window that is not Closeable
            // stays open.
            if (_openedWindows.Count > 1)
            {
                var window = _openedWindows[_openedWindows.Count - 1];
                if (window.Closeable)
                {
                    window.Close();
                }
            }
        }

        public void OnBackPressed()
        {
            if (_isTransiting)
            {
                return;
            }
            // Back presses are handled in priority order: an open message box first, then the top
            // window if more than one is stacked, otherwise the single window's own submenu
            // handling.
            if (MessageBoxManager.BoxesShown)
            {
                MessageBoxManager.CloseTopMessageBox();
            }
            else if (_openedWindows.Count > 1)
            {
                CloseTopWindow();
            }
            else
            {
                // A true result from CloseSubmenuIfHasAny is treated as nothing left to close. On
                // the modes window this quits the app; on any other single window it replaces that
                // window with the modes window.
                if (_openedWindows.Count > 0 && _openedWindows[_openedWindows.Count - 1].CloseSubmenuIfHasAny())
                {
                    if (_openedWindows[_openedWindows.Count - 1] is ModesWindow)
                    {
                        Application.Quit();
                    }
                    else
                    {
                        ShowWindow(BaseWindow.WindowType.Modes, WindowShowMode.ReplacePrevious);
                    }
                }
            }
        }

        public static void OnPlayerUpdated()
        {
            if(OnPlayerUpdatedEvent != null)
            {
                OnPlayerUpdatedEvent.Invoke();
            }

            // The event above fires in any scene, but the widget updates run only in the scene
            // named "menu".
            if (SceneManager.GetActiveScene().name == "menu")
            {
                // The balance texts count toward their new values over several frames instead of
                // jumping.
                ChangeNubmerValueInTextOverTime(_instance._balanceButton.GetComponentInChildren<Text>(true), DataHolder.Player.Currency);
                ChangeNubmerValueInTextOverTime(_instance._superBalanceButton.GetComponentInChildren<Text>(true), DataHolder.Player.SuperCurrency);

                _instance.UpdateExp();

                var countryFlag = FlagLoader.GetFlag(DataHolder.Player.Country);
                // The flag texture is wrapped in a sprite that covers the whole texture, with a
                // centred pivot.
                _instance._countryIcon.sprite = Sprite.Create(countryFlag, new Rect(0f, 0f, countryFlag.width, countryFlag.height), new Vector2(0.5f, 0.5f));

                if (FacebookManager.IsLoggedIn) //Обновляем имя/аву из ФБ, если залогинен
                {
                    FacebookManager.Instance.UpdatePlayerInfo();
                    FacebookManager.Instance.GetHqAvatar(() =>
                    {
                        _instance.UpdatePlayerAvatarFromTexture();
                    });
                }
            }
        }

        /// <summary>
        /// This is a static entry point that runs the count coroutine on the menu instance.
        /// </summary>
        public static void ChangeNubmerValueInTextOverTime(Text textComponent, int newValue)
        {
            _instance.StartCoroutine(_instance.ChangeNubmerValueInText(textComponent, newValue));
        }
        private IEnumerator ChangeNubmerValueInText(Text textComponent, int newValue)
        {
            // The start value is parsed from the text with spaces stripped, so "12 500" gives
            // 12500. Text that does not parse starts the count from 0.
            var currentValue = 0;
            try
            {
                currentValue = int.Parse(textComponent.text.Replace(" ", string.Empty));
            }
            catch
            {
                currentValue = 0;
            }
            while(currentValue != newValue)
            {
                // Each frame moves a ninth of the remaining gap, at least 1, so the count slows
                // near the target. From 0 to 100 the steps are 11, 9, 8 and so on, then 1 until
                // equal. The loop ends because the step never exceeds the gap.
                int step = Mathf.Abs(newValue - currentValue) / 9;
                step = step <= 0 ? 1 : step;

                currentValue += currentValue > newValue ? -step : step;

                textComponent.text = CommonUtils.RemoveEmptySpaces(currentValue.ToString("### ### ###"));
                yield return new WaitForEndOfFrame();
            }
            yield return new WaitForEndOfFrame();
            // The final format ends in a 0 placeholder so that a target of 0 still shows a digit.
            // The in-loop format, made only of # placeholders, would print no digits for 0.
            textComponent.text = CommonUtils.RemoveEmptySpaces(newValue.ToString("### ### ##0"));
        }

        public void UpdateExp()
        {
            _lvlText.text = DataHolder.Player.Level.ToString();
            // The bar shows experience above the cut-off against the cap minus that cut-off. For
            // example, a cut-off of 1000, a cap of 1500 and experience of 1200 fill 200 of 500.
            int expToCutOff = CommonUtils.GetExpToCutOff(DataHolder.Player.Experience);
            _exlFiller.MaxValue = CommonUtils.GetExpCap(DataHolder.Player.Experience) - expToCutOff;
            _exlFiller.Value = DataHolder.Player.Experience - expToCutOff;
        }
        public Vector3 GetSuperCurrencyViewWorldPos()
        {
            return _superBalanceButton.transform.position;
        }
        public Vector3 GetCurrencyViewWorldPos()
        {
            return _balanceButton.transform.position;
        }

        /// <summary>
        /// When logged out, this logs in; if a user comes back, it updates the nickname and then
        /// the avatar. onComplete receives the success flag whether or not a user is present. When
        /// logged in, it logs out and restores the default avatar in the player data, the info box
        /// and the header.
        /// </summary>
        public void FBLogin(Action<bool> onComplete) //Вызывается из MessageBoxButton
        {
            if (!FacebookManager.IsLoggedIn)
            {
                FacebookManager.Instance.Login((success) =>
                {
                    if(FacebookManager.Instance.User != null)
                    {
                        _userInfoMessageBox.ChangeNickname(FacebookManager.Instance.User.Name);
                        FacebookManager.Instance.GetHqAvatar(() =>
                        {
                            UpdatePlayerAvatarFromTexture();
                        });
                    }
                    if(onComplete != null)
                    {
                        onComplete(success);
                    }
                });
            }
            else
            {
                FacebookManager.Instance.Logout();
                DataHolder.Player.Avatar = _defaulAvatar.texture;
                _userInfoMessageBox.UpdatePlayerAvatar(_defaulAvatar);
                UpdatePlayerAvatarFromURL(false);
            }
        }

        public void FBLogin()
        {
            FBLogin(null);
        }

        public void FBLoginFromQuestItem(QuestItem item)
        {
            // The quest item is closed only after a successful login. The logout branch never
            // invokes the callback.
            FBLogin((success) =>
            {
                if (success)
                {
                    item.Close();
                }
            });
        }

        public void OpenNativeAchievements()
        {
            MobileServicesManager.Instance.OpenNativeAchievementsWindow();
        }

        private void OnWindowShown(BaseWindow window)
        {
        }

        private void OnWindowClosed(BaseWindow window)
        {
            // The closed window is popped wherever it sits, and then the new top is re-shown with
            // its sounds, panel and background. Unlike ShowWindowRoutine, the panel is restyled
            // before Show and no transition lock is taken. An empty stack leaves the screen as it
            // is.
            _instance._openedWindows.Remove(window);

            if (_instance._openedWindows.Count > 0)
            {
                var topWindow = _instance._openedWindows[_instance._openedWindows.Count - 1];
                if (topWindow.ShowSounds != null && topWindow.ShowSounds.Length > 0)
                {
                    SoundManager.PlaySound(SoundManager.Sounds.Woosh_1);
                    SoundManager.PlaySound(topWindow.ShowSounds[UnityEngine.Random.Range(0, topWindow.ShowSounds.Length)]);
                }
                _instance.ControlCrossScreenPanel(topWindow);
                topWindow.Show();
                _instance._backgroundChanger.SetBackgroundIfNotTheSame(topWindow.GetBackgroundFileName());
            }
        }

        private void OnWindowHidden(BaseWindow window)
        {
        }

        private void OnDisconnect(RequestManager.RequestType requestType, object args)
        {
            bool showDisconnectMessage = true;
            if(_openedWindows.Count > 0)
            {
                // Both branches pick the top window, because with one entry index 0 is also the
                // last.
                var current = _openedWindows.Count > 1 ? _openedWindows[_openedWindows.Count - 1] : _openedWindows[0];
                // No message is shown when the preparation window already displays its
                // no-connection fragment, so repeated disconnects don't reopen it.
                if(current is PreparationWindow && ((PreparationWindow)current).ShownFragment == PreparationWindow.Fragment.NoConnection)
                {
                    showDisconnectMessage = false;
                }
            }

            if (showDisconnectMessage)
            {
                // Windows are closed from the top down to index 1, which keeps the bottom one. The
                // ShowWindow call below then replaces the top with the no-connection fragment.
                for (int i = _instance._openedWindows.Count - 1; i > 0; i--)
                {
                    _instance._openedWindows[i].Close();
                }
                MenuManager.ShowWindow(BaseWindow.WindowType.Preparation, WindowShowMode.ReplacePrevious, PreparationWindow.Fragment.NoConnection);
            }
        }

        public void UpdatePlayerAvatarFromTexture()
        {
            // A null avatar falls back to the default sprite. Otherwise the whole texture becomes
            // a centred sprite, which the info box also receives.
            if (DataHolder.Player.Avatar != null)
            {
                var tex = DataHolder.Player.Avatar;
                _playerAvatar.sprite = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), Vector2.one * 0.5f);
                _userInfoMessageBox.UpdatePlayerAvatar(_playerAvatar.sprite);
            }
            else
            {
                _playerAvatar.sprite = _defaulAvatar;
                _userInfoMessageBox.UpdatePlayerAvatar(_playerAvatar.sprite);
            }
        }

        public void UpdatePlayerAvatarFromURL(bool enable)
        {
            if (enable)
            {
                // Loading happens only when enabled and logged in. Disabling just restores the
                // header's default sprite, without touching DataHolder or the info box.
                if (FacebookManager.IsLoggedIn)
                {
                    StartCoroutine(LoadFBAvatar(FacebookManager.Instance.User.AvatarUrl));
                }
            }
            else //Устанавливаем дефолтную аватарку
            {
                _playerAvatar.sprite = _defaulAvatar;
            }
        }

        private IEnumerator LoadFBAvatar(string url)
        {
            // The downloaded texture becomes both the stored player avatar and the header and info
            // box sprite. The WWW object is disposed when the block ends.
            using (WWW www = new WWW(url))
            {
                yield return www;
                DataHolder.Player.Avatar = www.texture;
                _playerAvatar.sprite = Sprite.Create(www.texture, new Rect(0f, 0f, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f));
                _userInfoMessageBox.UpdatePlayerAvatar(_playerAvatar.sprite);
            }
        }

        void Update()
        {
            // Unity maps the Android back key to Escape, so both go through the same back logic.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                OnBackPressed();
            }
        }

        private IEnumerator UpdateData(bool forceUpdate)
        {
            // With forceUpdate, a mock GetCurrentTournament event is dispatched through
            // NetworkingObserver. The coroutine does nothing else and ends at once.
            if (forceUpdate)
            {
                NetworkingObserver.Dispatch(NetworkingEvent.Mock, RequestManager.RequestType.GetCurrentTournament);
            }
            yield break;
        }

        public enum WindowShowMode
        {
            HidePrevious,
            OnTopOfPrevious,
            ReplacePrevious
        }
        /// <summary>
        /// Each window selects one of these through its Transition property, and PlayTransition
        /// plays it.
        /// </summary>
        public enum Transition
        {
            BlackFlash,
            WhiteFlash,
            FallFromTop
        }
    }
}
