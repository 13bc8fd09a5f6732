/*
 * Sets up the main match scene. Start stores the singleton and runs the Init coroutine. Init
 * applies the level's skybox and loading background, decides whether the match is online and logs
 * an analytics screen. It then initializes every Initializable child in hierarchy order, giving
 * each kind of controller its own arguments. Only after that does it mark the Photon player as
 * ready or strip the camera's Photon components, subscribe to match-finished and disconnect
 * events, and build the achievement views; OnDestroy removes those subscriptions, and the static
 * Online and Playing flags hold the scene state.
 */
using ExitGames.Client.Photon;
using Sniper.GameModes;
using Sniper.Controllers;
using Sniper.Entity;
using Sniper.Misc;
using Sniper.Networking;
using Sniper.Menu.CustomUI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Sniper
{
    /// <summary>
    /// Management of Main game scene
    /// </summary>
    public class MainSceneManager : MonoBehaviour
    {
        public static MainSceneManager Instance { private set; get; }
        [SerializeField]
        private Image _loadingScreenBackground;

        /// <summary>
        /// Static, so the value set by Init stays until the next Init overwrites it; it is true
        /// only for a non-singleplayer match whose second player is not AI.
        /// </summary>
        public static bool Online;
        /// <summary>
        /// Raised at the start of Init and lowered by OnMatchFinished.
        /// </summary>
        public static bool Playing;

        /// <summary>
        /// Stays null until the end of Init, so GetAchievementViews returns null before then.
        /// </summary>
        private AchievementView[] _achievementViews;
        [SerializeField]
        private AchievementView _achievementViewPrefab;

        [SerializeField]
        private GameObject _coinsAnimationPrefab;


        // Use this for initialization
        void Start()
        {
            Instance = this;
            StartCoroutine(Init());
        }

        IEnumerator Init()
        {
            Playing = true;

            Observer.DispatchGameEvent(GameEvent.InitStarted, true);

            ModeType currentGameType = MatchInformation.Instance.GameMode.GetModeType();
            if (currentGameType == ModeType.Multiplayer || currentGameType == ModeType.Career)
            {
                MobileServicesManager.Instance.InitForGameScene();
            }

            //Get skybox for current level and apply
            string skyboxPath = MatchInformation.Instance.GameMode.IsSingleplayerTask? MatchInformation.Instance.SingleplayerTask.SkyboxPath : MatchInformation.Instance.MultiplayerLevel.SkyboxPath;
            Material skyboxMat = Resources.Load(skyboxPath) as Material;
            Skybox[] skyboxes = Camera.main.GetComponentsInChildren<Skybox>(true);
            foreach (var skybox in skyboxes)
            {
                skybox.material = skyboxMat;
            }


            // The && short-circuits, so Players[1] is only read in non-singleplayer modes, which
            // must then have at least two players.
            Online = !MatchInformation.Instance.GameMode.IsSinglePlayer && !MatchInformation.Instance.Players[1].IsAI;

            //Coins show proggress animation
            Instantiate(_coinsAnimationPrefab);

            //GOOGLE:
            if(MatchInformation.Instance.MultiplayerLevel != null)
            {
                string onlineOffline = Online ? "_online" : "_offline";
                GoogleAnalyticsV4.instance.LogScreen((MatchInformation.Instance.GameMode.GetModeType()) + "_" + MatchInformation.Instance.GameMode.GetAimType() + "_" + MatchInformation.Instance.MultiplayerLevel.Name + onlineOffline);
            }
            else if(MatchInformation.Instance.SingleplayerTask != null)
            {
                GoogleAnalyticsV4.instance.LogScreen((MatchInformation.Instance.GameMode.GetModeType()) + "_" + MatchInformation.Instance.GameMode.GetAimType() + "_" + MatchInformation.Instance.SingleplayerTask.Name);
            }
            else
            {
                GoogleAnalyticsV4.instance.LogScreen(MatchInformation.Instance.GameMode.GetModeType() + "_" + MatchInformation.Instance.GameMode.GetAimType() + "_unknownLevel");
            }

            // Falls back to the singleplayer task whenever no multiplayer level is set, so one of
            // the two must be present; the skybox above chooses by IsSingleplayerTask instead.
            string backgroundPath = MatchInformation.Instance.MultiplayerLevel != null ? MatchInformation.Instance.MultiplayerLevel.BackgroundPath
                : MatchInformation.Instance.SingleplayerTask.BackgroundPath;
            var newBackground = Resources.Load(backgroundPath) as Texture2D;
            _loadingScreenBackground.sprite = Sprite.Create(newBackground, new Rect(0, 0, newBackground.width, newBackground.height), Vector2.one * 0.5f);

            // Passing true also picks up controllers on inactive objects; each Init result is
            // yielded from this coroutine in hierarchy order.
            var _controllers = GetComponentsInChildren<Initializable>(true); //includeInactive = true
            foreach (var controller in _controllers)
            {
                if (controller is AI)
                {
                    float difficulty = 4f;
                    // Levels up to 2 keep 4. From level 3 the lerp factor is 1/(level-2): level 3
                    // gives 4, level 4 gives 2.5 and level 12 gives 1.3, approaching 1 as the
                    // level grows.
                    if (DataHolder.Player.Level > 2)
                    {
                        difficulty = Mathf.Lerp(1, 4, 1f / (DataHolder.Player.Level - 2f));  //LERP PLAYER LEVEL 2-15 TO AI KILL CHANCE 4-1
                    }

                    yield return controller.Init(new object[] { !Online, difficulty });

                }
                else if (controller is ShootController)
                {
                    yield return controller.Init(TargetController.TargetGO.transform);
                }
                else
                {
                    yield return controller.Init(null);
                }
            }

            // Offline, the camera's Photon sync components are destroyed so that it is not driven
            // over the network.
            if (Online)
            {
                ExitGames.Client.Photon.Hashtable PlayerReady = new ExitGames.Client.Photon.Hashtable();
                PlayerReady.Add("IsPlayerReady", true);
                PhotonNetwork.player.SetCustomProperties(PlayerReady);
            }
            else
            {
                Destroy(Camera.main.GetComponent<PhotonTransformView>());
                Destroy(Camera.main.GetComponent<PhotonView>());
            }

            // Subscribed only after every controller has been initialized; OnDestroy removes both
            // handlers.
            Observer.Subscribe(GameEvent.MatchFinished, OnMatchFinished);
            NetworkingObserver.Subscribe(NetworkingEvent.Disconnect, OnDisconnect);

            // A half-second pause comes before the player UI is enabled and, offline, before the
            // match is started.
            yield return new WaitForSeconds(.5f);
            Observer.DispatchGameEvent(GameEvent.ControlPlayerUI, true, new object[] { -1, false });

            if (!Online)
                Observer.DispatchGameEvent(GameEvent.StartOfflineMatch, true);

            // Twenty-five views are created and handed to MobileServicesManager to fill.
            _achievementViews = new AchievementView[25];
            for (int i = 0; i < _achievementViews.Length; i++)
            {
                _achievementViews[i] = Instantiate(_achievementViewPrefab.gameObject).GetComponent<AchievementView>();
            }
            MobileServicesManager.Instance.LoadAchievementsInto(_achievementViews);

            yield return null;
        }

        private void OnDestroy()
        {
            MobileServicesManager.Instance.Unsubscribe();
            Observer.Unsubscribe(OnMatchFinished);
            NetworkingObserver.Unsubscribe(OnDisconnect);
        }

        public void LeaveRoom()
        {
            ApplicationManager.LeaveRoom();
        }

        public void InstantNewGame(bool nextCareerTask = false)
        {
            // Both flags are written before the room is left, so they are already set when
            // LeaveRoom runs.
            MatchInformation.Instance.ReplaySameMatch = true;
            MatchInformation.Instance.NextCareerTask = nextCareerTask;
            ApplicationManager.LeaveRoom();
        }

        private void OnMatchFinished(object args)
        {
            Playing = false;
        }

        public AchievementView[] GetAchievementViews()
        {
            return _achievementViews;
        }

        /// <summary>
        /// Any disconnect, whatever the request type, restarts the application.
        /// </summary>
        private void OnDisconnect(RequestManager.RequestType requestType, object args)
        {
            ApplicationManager.Restart();
        }
    }
}
