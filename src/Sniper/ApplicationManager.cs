/*
 * Acts as a persistent singleton that sets up match data and turns each menu choice into a match:
 * a local practice, tutorial or career match, a random online pairing, or a private room shared
 * with a friend. Online play goes through Connect, then the Photon callbacks (connected to master,
 * random join failed, create room), then GoToMainScene once two players are in the room. While
 * waiting, WaitForOtherPlayer may switch to a bot. The static flags _isConnecting,
 * _waitingForFriend and _AI carry state between the static entry points and the callbacks.
 * GoToMainScene acts only while _isConnecting is set and then clears it, so only the first caller
 * pairs the match.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Sniper.Entity;
using Sniper.Entity.Career;
using Sniper.Networking;
using Sniper.GameModes;
using Sniper.Misc;
using Facebook.Unity;
using System;
using Sniper.Menu;
using System.Collections;

namespace Sniper
{
    public class ApplicationManager : Photon.PunBehaviour
    {
        /// <summary>
        /// Receives the opponent's display data: name, level, country id, weapon id and avatar
        /// bytes. The avatar is null for bots and for players who sent none.
        /// </summary>
        public delegate void OnPlayerFound(string name, int level, int countryId, int weaponID, byte[] avatar);
        /// <summary>
        /// Raised by GoToMainScene once the opponent is fixed, whether that opponent is a human or
        /// a bot.
        /// </summary>
        public static event OnPlayerFound PlayerFound;

        public static bool DevServer { get; private set; }

        public static bool IsReady { get; private set; }
        public static ApplicationManager Instance { get; private set; }

        /// <summary>
        /// Set when matchmaking or a friend room starts. GoToMainScene and CancelConnect clear it.
        /// OnConnectedToMaster joins a room only while it is set.
        /// </summary>
        private static bool _isConnecting;
        /// <summary>
        /// While set, WaitForOtherPlayer stops counting down, so a friend match never falls back to
        /// a bot.
        /// </summary>
        private static bool _waitingForFriend;
        /// <summary>
        /// Records whether the current match is against a bot, and LoadMainSceneMultiplayer uses it
        /// to pick the scene loader.
        /// </summary>
        private static bool _AI;
        /// <summary>
        /// What the last Connect asked for, so OnConnectedToMaster takes the bot room as Connect
        /// would have.
        /// </summary>
        private static bool _withBot;
        [SerializeField]
        private GameObject _matchInformationPrefab;

        public PhotonLogLevel PhotonLogLevel = PhotonLogLevel.Informational;
        /// <summary>
        /// Centre of the random bot wait. With 10, WaitForOtherPlayer waits between 5 and 15
        /// counted seconds.
        /// </summary>
        public int CompetitorWaitTime = 10;
        public float GameStartDelay = 6f;

        private void Awake()
        {
            PhotonNetwork.logLevel = PhotonLogLevel;
            // With this off, the client does not enter a lobby on connect. Matchmaking goes
            // straight from the master server through JoinRandomRoom.
            PhotonNetwork.autoJoinLobby = false;
            // Lets PhotonNetwork.LoadLevel called by the master client move the other client in
            // the room to the same scene.
            PhotonNetwork.automaticallySyncScene = true;
        }

        private void OnEnable()
        {
            // Sets the singleton before Init runs, so the static methods can reach
            // Instance.StartCoroutine. The object also survives scene loads, which keeps the
            // Photon callbacks alive between menu and match.
            ApplicationManager.Instance = this;
            DontDestroyOnLoad(gameObject);
            StartCoroutine(Init());
        }

        private IEnumerator Init()
        {
            _isConnecting = false;
            // Drops any earlier MatchInformation before a fresh one is created from the prefab, so
            // match data starts empty.
            MatchInformation.Dispose();
            MatchInformation matchInformation = Instantiate(_matchInformationPrefab).GetComponent<MatchInformation>();
            gameObject.AddComponent<RequestManager>();
            // Each RunClassConstructor call runs that type's static constructor now, so its static
            // setup is done before the menu appears rather than on first use.
            System.Type observer = typeof(Observer);
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(observer.TypeHandle);
            System.Type netObserver = typeof(NetworkingObserver);
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(netObserver.TypeHandle);
            System.Type playerStats = typeof(PlayerStats);
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(playerStats.TypeHandle);
            System.Type quests = typeof(DailyQuestsManager);
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(quests.TypeHandle);

            _isConnecting = false;
            _waitingForFriend = false;
            _AI = false;
            DevServer = false;
            // IsReady turns true only after every flag is reset. Restart sets it back to false.
            ApplicationManager.IsReady = true;

            // The window is shown on the next end of frame, after every object created above has
            // run its own setup.
            yield return new WaitForEndOfFrame();

            MenuManager.ShowWindow(BaseWindow.WindowType.Preparation, MenuManager.WindowShowMode.OnTopOfPrevious, PreparationWindow.Fragment.Loading);
        }

        /// <summary>
        /// Pass AI=false when a second human has joined the room, and AI=true from
        /// WaitForOtherPlayer when no one came. It fills MatchInformation.Players and raises
        /// PlayerFound, but loads no scene.
        /// </summary>
        public static void GoToMainScene(bool AI = false)
        {
            // Both OnJoinedRoom and OnPhotonPlayerConnected may call this, and the bot timer may
            // fire afterwards. Clearing _isConnecting makes the first call win and the others
            // return here. A friend game takes no bot (the lobby's own bot timer ends here too).
            if (!ApplicationManager._isConnecting || (AI && _waitingForFriend))
                return;
            _isConnecting = false;
            _AI = AI;
            if (!AI)
            {
                PhotonPlayer[] playerList = PhotonNetwork.playerList;
                if (playerList.Length > 2)
                    return;
                MatchInformation.Instance.Players = new PlayerInfo[playerList.Length];
                // The local player takes slot 0 when listed first in playerList, and slot 1
                // otherwise. For example, if the local ID equals playerList[0].ID, the local
                // player is in slot 0 and the opponent is read from slot 1.
                int index = (PhotonNetwork.playerList[0].ID == PhotonNetwork.player.ID ? 0 : 1);
                MatchInformation.Instance.Players[index] = new PlayerInfo(playerList[index], false, DataHolder.Player.GetActiveWeaponID(MatchInformation.Instance.GameMode.GetAimType()), DataHolder.Player.Level);
                index = (index == 0 ? 1 : 0);
                // The opponent's custom properties are those set by Connect, CreateFriendGame or
                // ConnectToFriendGame on their device. The weaponID, countryID and level casts
                // assume those keys hold ints.
                ExitGames.Client.Photon.Hashtable customProperties = PhotonNetwork.playerList[index].CustomProperties;
                int weaponID = (int)customProperties["weaponID"];
                int countryID = (int)customProperties["countryID"];
                byte[] avatar = null;
                // The avatar is optional because senders add it only when they have an avatar
                // texture.
                if (customProperties.ContainsKey("avatar"))
                {
                    avatar = (byte[])customProperties["avatar"];
                }
                MatchInformation.Instance.Players[index] = new PlayerInfo(playerList[index], false, weaponID, (int)customProperties["level"]);
                PlayerFound(PhotonNetwork.playerList[index].NickName, (int)customProperties["level"], countryID, weaponID, avatar);
                return;
            }
            // A bot match leaves the Photon room, so no human can still join it.
            // LoadMainSceneMultiplayer then loads the scene locally.
            PhotonNetwork.LeaveRoom(true);
            MatchInformation.Instance.Players = new PlayerInfo[2];
            int weaponId = DataHolder.Player.GetActiveWeaponID(MatchInformation.Instance.GameMode.GetAimType());
            MatchInformation.Instance.Players[0] = new PlayerInfo(PhotonNetwork.player, false, weaponId, DataHolder.Player.Level);
            // The bot always takes slot 1, with a random weapon that fits the game mode's aim type
            // and a level of 0 in PlayerInfo.
            MatchInformation.Instance.Players[1] = new PlayerInfo(null, true, Utils.CommonUtils.GetRandomBotWeaponOfType(MatchInformation.Instance.GameMode.GetAimType()), 0);
            MatchInformation.Instance.Players[1].Name = Utils.CommonUtils.GetRandomBotName();
            int[] botCountryIds = {
                271,
                245,
                237,
                216,
                186,
                269,
                255,
                234,
                23,
                44,
                52,
                93,
                73,
                109,
                115,
                135,
                129,
                151,
                170
            };
            // One entry of botCountryIds is picked at random as the bot's country id. The event reports
            // the bot at the local player's own level, not the 0 stored in PlayerInfo.
            PlayerFound(MatchInformation.Instance.Players[1].Name, DataHolder.Player.Level, botCountryIds[UnityEngine.Random.Range(0, botCountryIds.Length)], MatchInformation.Instance.Players[1].WeaponID, null);
        }

        public static void GoToPractice(int weaponID)
        {
            MatchInformation.Instance.GameMode = new PracticeMode();
            int id = 1;
            // The weapon id picks the practice level id. Below 200 gives 1, 200 to 299 gives 6,
            // and 300 or more gives 11. For example, weaponID 250 loads multiplayer level 6.
            if (weaponID >= 200 && weaponID < 300)
            {
                id = 6;
            }
            else if (weaponID >= 300)
            {
                id = 11;
            }
            MatchInformation.Instance.MultiplayerLevel = LevelManager.Instance.GetMultiplayerLevel(id);
            MatchInformation.Instance.Players = new PlayerInfo[1];
            MatchInformation.Instance.Players[0] = new PlayerInfo(PhotonNetwork.player, false, weaponID, DataHolder.Player.Level);
            // This and the other local modes load with the plain SceneManager after a zero-length
            // pause, so the load starts on a later frame.
            Instance.StartCoroutine(Instance.LoadSceneAfterPause("main", 0f, false));
        }

        public static void GoToTutorial()
        {
            MatchInformation.Instance.GameMode = new Tutorial();
            (MatchInformation.Instance.GameMode as Tutorial).StartBotGamesAfterTutorial = PlayerStats.Matches == 0;
            int id = 0;
            MatchInformation.Instance.SingleplayerTask = LevelManager.Instance.GetSingleplayerlevel(id);
            MatchInformation.Instance.Players = new PlayerInfo[1];
            // The tutorial always uses weapon 101, whatever the player has equipped.
            MatchInformation.Instance.Players[0] = new PlayerInfo(PhotonNetwork.player, false, 101, DataHolder.Player.Level);
            Instance.StartCoroutine(Instance.LoadSceneAfterPause("main", 0f, false));
        }

        /// <summary>
        /// Calls made while _isConnecting is already set do nothing.
        /// </summary>
        public static void Connect(bool withBot = false)
        {
            if (!ApplicationManager._isConnecting)
            {
                ApplicationManager._AI = false;
                _waitingForFriend = false;
                _withBot = withBot;
                ExitGames.Client.Photon.Hashtable hashtable = new ExitGames.Client.Photon.Hashtable();
                // These properties go on the local Photon player before any room is joined, so the
                // opponent can read them in GoToMainScene. The avatar is sent as PNG bytes.
                hashtable.Add("weaponID", DataHolder.Player.GetActiveWeaponID(MatchInformation.Instance.GameMode.GetAimType()));
                hashtable.Add("level", DataHolder.Player.Level);
                hashtable.Add("countryID", DataHolder.Player.Country);
                if (DataHolder.Player.Avatar != null)
                {
                    byte[] bytes = DataHolder.Player.Avatar.EncodeToPNG();
                    hashtable.Add("avatar", bytes);
                }
                PhotonNetwork.player.SetCustomProperties(hashtable, null, false);
                PhotonNetwork.playerName = DataHolder.Player.Name;
                // The flag is set before connecting, so that OnConnectedToMaster will carry on
                // into the bot room or JoinRandomRoom.
                ApplicationManager._isConnecting = true;
                if (PhotonNetwork.connected)
                {
                    ExitGames.Client.Photon.Hashtable customRoomProperties = new ExitGames.Client.Photon.Hashtable();
                    customRoomProperties.Add("level", MatchInformation.Instance.MultiplayerLevel.ID);
                    // Players asking for a bot, or with fewer than 3 matches played, get a closed
                    // room named after their nickname. No one can join it, so the
                    // WaitForOtherPlayer timeout supplies a bot.
                    if (withBot || PlayerStats.Matches < 3)
                    {
                        RoomOptions roomOptions = new RoomOptions();
                        roomOptions.CustomRoomProperties = customRoomProperties;
                        roomOptions.IsOpen = false;
                        PhotonNetwork.CreateRoom(PhotonNetwork.player.NickName, roomOptions, null);
                    }
                    else
                    {
                        // Matches only rooms whose "level" property equals this player's level,
                        // with at most 2 players. If none exists, OnPhotonRandomJoinFailed creates
                        // one.
                        PhotonNetwork.JoinRandomRoom(customRoomProperties, 2);
                    }
                }
                else
                {
                    PhotonNetwork.ConnectUsingSettings(Application.version);
                }
            }
        }

        /// <summary>
        /// Uses one energy point before the scene loads. The weapon follows the career task's aim
        /// type, not the game mode's.
        /// </summary>
        public static void GoToCareer(CareerTask careerTask)
        {
            DataHolder.Player.Energy--;
            MatchInformation.Instance.SingleplayerTask = careerTask;
            MatchInformation.Instance.MultiplayerLevel = null; //else the scene and the results take a played level's background and sound
            MatchInformation.Instance.GameMode = new CareerMode();
            MatchInformation.Instance.Players = new PlayerInfo[1];
            MatchInformation.Instance.Players[0] = new PlayerInfo(PhotonNetwork.player, false, DataHolder.Player.GetActiveWeaponID(MatchInformation.Instance.SingleplayerTask.UsedAimType), DataHolder.Player.Level);
            Instance.StartCoroutine(Instance.LoadSceneAfterPause("main", 0f, false));
        }

        /// <summary>
        /// Returns either a JSON invitation or "error". When disconnected it only starts connecting
        /// and returns "error", so the caller has to try again once connected.
        /// </summary>
        public static string CreateFriendGame()
        {
            if (!PhotonNetwork.connected)
            {
                PhotonNetwork.ConnectUsingSettings(Application.version);
                return "error";
            }
            // The mode and the level come first: the weapon sent is the one of the level's aim type.
            MatchInformation.Instance.GameMode = new MultiplayerMode();
            MatchInformation.Instance.MultiplayerLevel = LevelManager.Instance.GetMultiplayerLevel(1);
            ExitGames.Client.Photon.Hashtable hashtable = new ExitGames.Client.Photon.Hashtable();
            hashtable.Add("weaponID", DataHolder.Player.GetActiveWeaponID(MatchInformation.Instance.GameMode.GetAimType()));
            hashtable.Add("level", DataHolder.Player.Level);
            hashtable.Add("countryID", DataHolder.Player.Country);
            if (DataHolder.Player.Avatar != null)
            {
                // Unlike Connect, this sends the avatar as raw texture data rather than PNG.
                byte[] rawTextureData = DataHolder.Player.Avatar.GetRawTextureData();
                hashtable.Add("avatar", rawTextureData);
            }
            PhotonNetwork.player.SetCustomProperties(hashtable, null, false);
            // The room is named after the Facebook user id. The invisible option keeps it out of
            // random matchmaking, so it can only be joined by this name.
            string roomId = AccessToken.CurrentAccessToken.UserId;
            RoomOptions roomOptions = new RoomOptions();
            roomOptions.IsVisible = false;
            roomOptions.MaxPlayers = 2;
            ExitGames.Client.Photon.Hashtable roomProperties = new ExitGames.Client.Photon.Hashtable();
            roomProperties.Add("level", 1);
            roomOptions.CustomRoomProperties = roomProperties;
            // CreateRoom returning true means the request was sent. The lobby window opens and
            // _waitingForFriend keeps the bot timer from ever firing.
            if (PhotonNetwork.CreateRoom(roomId, roomOptions, null))
            {
                MenuManager.ShowWindow(BaseWindow.WindowType.Lobby, MenuManager.WindowShowMode.HidePrevious, null);
                _waitingForFriend = true;
                _isConnecting = true;
                long ticks = System.DateTime.Now.Ticks;
                // DateTime ticks are 100 ns each, so dividing by 10000 gives milliseconds of local
                // time.
                long requestCreateTimeMS = ticks / 10000L;
                Newtonsoft.Json.Linq.JObject jobject = new Newtonsoft.Json.Linq.JObject();
                jobject.Add("roomId", roomId);
                jobject.Add("level", MatchInformation.Instance.MultiplayerLevel.ID);
                jobject.Add("requestCreateTimeMS", requestCreateTimeMS);
                return jobject.ToString();
            }
            return "error";
        }

        /// <summary>
        /// Takes the JSON from CreateFriendGame. "roomId" names the room to join, and "level"
        /// chooses the multiplayer level locally.
        /// </summary>
        public static void ConnectToFriendGame(string data)
        {
            if (!PhotonNetwork.connected)
            {
                PhotonNetwork.ConnectUsingSettings(Application.version);
            }
            Newtonsoft.Json.Linq.JObject jobject = Newtonsoft.Json.Linq.JObject.Parse(data);
            string roomName = (string)jobject["roomId"];
            MatchInformation.Instance.GameMode = new MultiplayerMode();
            MatchInformation.Instance.MultiplayerLevel = LevelManager.Instance.GetMultiplayerLevel((int)jobject["level"]);
            ExitGames.Client.Photon.Hashtable hashtable = new ExitGames.Client.Photon.Hashtable();
            hashtable.Add("weaponID", DataHolder.Player.GetActiveWeaponID(MatchInformation.Instance.GameMode.GetAimType()));
            hashtable.Add("level", DataHolder.Player.Level);
            hashtable.Add("countryID", DataHolder.Player.Country);
            if (DataHolder.Player.Avatar != null)
            {
                byte[] rawTextureData = DataHolder.Player.Avatar.GetRawTextureData();
                hashtable.Add("avatar", rawTextureData);
            }
            PhotonNetwork.player.SetCustomProperties(hashtable, null, false);
            // Both flags are set before JoinRoom, so OnJoinedRoom's GoToMainScene goes through
            // when the room holds two players.
            _waitingForFriend = true;
            _isConnecting = true;
            // The lobby shows the pairing and then loads the match, so the room is joined once it is up
            // and the client is connected.
            MenuManager.ShowWindow(BaseWindow.WindowType.Lobby, MenuManager.WindowShowMode.HidePrevious, null);
            Instance.StartCoroutine(Instance.JoinRoomInLobby(roomName));
        }

        private IEnumerator JoinRoomInLobby(string roomName)
        {
            while (MenuManager.CurrentWindow != BaseWindow.WindowType.Lobby || !PhotonNetwork.connected)
            {
                yield return null;
            }
            // One frame more, for the lobby's Start to subscribe to PlayerFound.
            yield return null;
            PhotonNetwork.JoinRoom(roomName);
        }

        /// <summary>
        /// Stops matchmaking and leaves the client connected and idle, able to start again.
        /// </summary>
        public static void CancelConnect()
        {
            if (PhotonNetwork.insideLobby)
            {
                PhotonNetwork.LeaveLobby();
            }
            // A room that already has two players is kept, so a pairing that has just completed is
            // not undone.
            if (PhotonNetwork.inRoom && PhotonNetwork.room.PlayerCount < 2)
            {
                PhotonNetwork.LeaveRoom();
            }
            ApplicationManager._isConnecting = false;
            _waitingForFriend = false;
            // Stops WaitForOtherPlayer and any pending LoadSceneAfterPause started on this object.
            Instance.StopAllCoroutines();
            if (!PhotonNetwork.connected)
            {
                PhotonNetwork.ConnectUsingSettings(Application.version);
            }
        }

        /// <summary>
        /// Destroys both objects kept across scenes and reloads scene 0, so everything is built
        /// again from the start.
        /// </summary>
        public static void Restart()
        {
            Destroy(MatchInformation.Instance.gameObject);
            Destroy(Instance.gameObject);
            ApplicationManager.IsReady = false;
            SceneManager.LoadScene(0);
        }

        public static void LoadMainSceneMultiplayer()
        {
            if (!ApplicationManager._AI)
            {
                // Human matches load through Photon, and automaticallySyncScene then brings the
                // other client along. Bot matches have left the room, so they load only locally.
                PhotonNetwork.LoadLevel("main");
            }
            else
            {
                SceneManager.LoadScene("main");
            }
        }

        private IEnumerator LoadSceneAfterPause(string sceneName, float pause, bool photon)
        {
            yield return new WaitForSeconds(pause);
            if (photon)
            {
                PhotonNetwork.LoadLevel(sceneName);
            }
            else
            {
                SceneManager.LoadScene(sceneName);
            }
            yield break;
        }

        public static void StartWaitingForPlayer()
        {
            Instance.StartCoroutine(Instance.WaitForOtherPlayer());
        }

        /// <summary>
        /// Outside friend mode timeWaited starts at -1 and grows 0.5 per 0.5 s poll. With
        /// timeToWait 8, the loop takes 18 polls: 0.25 + 9 = 9.25 s before the bot check. In friend
        /// mode it never grows, so the loop runs until CancelConnect stops it.
        /// </summary>
        private IEnumerator WaitForOtherPlayer()
        {
            float timeWaited = 0f;
            if (!_waitingForFriend)
            {
                timeWaited = -1f;
            }
            float timeToWait = UnityEngine.Random.Range(CompetitorWaitTime * 0.5f, CompetitorWaitTime * 1.5f);
            yield return new WaitForSeconds(0.25f);
            while (timeWaited < timeToWait)
            {
                if (!_waitingForFriend)
                {
                    timeWaited += 0.5f;
                }
                yield return new WaitForSeconds(0.5f);
            }
            // A bot is used only if no second player has joined. Even then, GoToMainScene returns
            // early if pairing already cleared _isConnecting.
            if (PhotonNetwork.playerList.Length < 2)
            {
                GoToMainScene(true);
            }
            yield break;
        }

        #region Photon callbacks

        public override void OnPhotonJoinRoomFailed(object[] codeAndMsg)
        {
            Debug.Log("random room failed");
            if (!PhotonNetwork.connected)
            {
                PhotonNetwork.ConnectUsingSettings(Application.version);
            }
        }

        /// <summary>
        /// Reached after ConnectUsingSettings. Matchmaking continues here only when Connect set
        /// _isConnecting; a friend's room is joined by JoinRoomInLobby once connected.
        /// </summary>
        public override void OnConnectedToMaster()
        {
            Debug.Log("connected to master");
            if (ApplicationManager._isConnecting && !_waitingForFriend)
            {
                if (_withBot || PlayerStats.Matches < 3)
                {
                    // Connected now, Connect creates the closed bot room itself.
                    _isConnecting = false;
                    Connect(_withBot);
                    return;
                }
                ExitGames.Client.Photon.Hashtable customRoomProperties = new ExitGames.Client.Photon.Hashtable();
                customRoomProperties.Add("level", MatchInformation.Instance.MultiplayerLevel.ID);
                PhotonNetwork.JoinRandomRoom(customRoomProperties, 2);
            }
        }

        public override void OnDisconnectedFromPhoton()
        {
            // Resets the matchmaking state and starts reconnecting at once. A match in progress is
            // also left.
            CancelConnect();
            if (SceneManager.GetActiveScene().name == "main" && MainSceneManager.Online)
            {
                LeaveRoom();
            }
        }

        public override void OnPhotonRandomJoinFailed(object[] codeAndMsg)
        {
            Debug.Log("join random failed");
            if (!PhotonNetwork.connected)
            {
                PhotonNetwork.ConnectUsingSettings(Application.version);
            }
            // Creates a new room with a server-chosen name for others to find. The "level"
            // property is listed for the lobby so other players' JoinRandomRoom level filter can
            // match it.
            RoomOptions roomOptions = new RoomOptions();
            roomOptions.MaxPlayers = 2;
            ExitGames.Client.Photon.Hashtable hashtable = new ExitGames.Client.Photon.Hashtable();
            hashtable.Add("level", MatchInformation.Instance.MultiplayerLevel.ID);
            roomOptions.CustomRoomProperties = hashtable;
            roomOptions.CustomRoomPropertiesForLobby = new string[]
            {
                "level"
            };
            PhotonNetwork.CreateRoom(null, roomOptions, null);
        }

        public override void OnPhotonCreateRoomFailed(object[] codeAndMsg)
        {
            Debug.Log("create room failed");
            if (!PhotonNetwork.connected)
            {
                PhotonNetwork.ConnectUsingSettings(Application.version);
            }
            base.OnPhotonCreateRoomFailed(codeAndMsg);
        }

        public override void OnJoinedRoom()
        {
            Debug.Log("joined room");
            // A count of two means this client was the second to join. The room's creator instead
            // learns of the pairing in OnPhotonPlayerConnected.
            if (PhotonNetwork.room.PlayerCount == 2)
            {
                GoToMainScene(false);
            }
        }

        public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
        {
            Debug.Log("player connected");
            GoToMainScene(false);
        }

        public override void OnLeftRoom()
        {
            if (SceneManager.GetActiveScene().name == "main")
            {
                if (MainSceneManager.Online)
                {
                    // Clears the ready flag on the local Photon player before returning to the
                    // menu.
                    ExitGames.Client.Photon.Hashtable hashtable = new ExitGames.Client.Photon.Hashtable();
                    hashtable.Add("IsPlayerReady", false);
                    PhotonNetwork.player.SetCustomProperties(hashtable, null, false);
                    SceneManager.LoadScene("menu");
                }
            }
        }

        /// <summary>
        /// From the main scene in an online room, this only leaves, and OnLeftRoom then loads the
        /// menu. Without a room it goes straight to scene 0. From the menu it leaves any room and
        /// turns a shown lobby window back into the Modes window.
        /// </summary>
        public static void LeaveRoom()
        {
            if (SceneManager.GetActiveScene().name == "main")
            {
                if (MainSceneManager.Online && PhotonNetwork.room != null)
                {
                    PhotonNetwork.LeaveRoom();
                }
                else
                {
                    SceneManager.LoadScene(0);
                }
            }
            else
            {
                if (PhotonNetwork.room != null)
                {
                    PhotonNetwork.LeaveRoom();
                }
                if (MenuManager.CurrentWindow == BaseWindow.WindowType.Lobby)
                {
                    MenuManager.ShowWindow(BaseWindow.WindowType.Modes, MenuManager.WindowShowMode.ReplacePrevious, null);
                }
            }
        }

        public override void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
        {
            Debug.Log("player dc");
            // During play the match is ended for everyone through a MatchFinished game event. In
            // the menu, a lost opponent sends the local player back out of matchmaking.
            if (MainSceneManager.Playing)
            {
                Observer.DispatchGameEvent(GameEvent.MatchFinished, false, true, ReceiverGroup.All);
                return;
            }
            if (SceneManager.GetActiveScene().name == "menu")
            {
                LeaveRoom();
                CancelConnect();
            }
        }

        #endregion Photon callbacks
    }
}
