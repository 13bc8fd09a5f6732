// Stands in for the game's server: the calls RequestManager sends, answered from players, sessions, tournament entrants and rating periods kept in one JSON file, and a daily quest.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    internal sealed class Player
    {
        public int Id;
        public string Name;
        public int Country;
        public int Coins;
        public int Dollars;
        public int Experience;
        public readonly SortedDictionary<int, int> WeaponLevels = new SortedDictionary<int, int>();
        public string FacebookId;
        public string MobileId;
        public bool FacebookRewardGiven;
        public bool InTournament;
        public long QuestCompletedDay = -1;

        /// <summary>Coins earned where they count for the tables, by rating period (the current and the one before).</summary>
        public readonly Dictionary<long, int> EarnedByPeriod = new Dictionary<long, int>();

        public int Earned(long period)
        {
            int value;
            return EarnedByPeriod.TryGetValue(period, out value) ? value : 0;
        }
    }

    /// <summary>A call that ends with one of the error codes the game knows (ResponseException.ErrorCode).</summary>
    internal sealed class CallError : Exception
    {
        public CallError(int code) : base("error " + code)
        {
            Code = code;
        }

        public int Code { get; private set; }
    }

    [JsonObject(MemberSerialization.OptIn)]
    internal sealed class Game
    {
        public const int InvalidSessionId = 21;
        public const int EmptyMobileOrFacebookId = 22;
        public const int EmptyWeaponId = 24;
        public const int NoQuestForCurrentData = 25;
        public const int UnknownCurrencyType = 26;
        public const int NameIsEmpty = 28;
        public const int CountryNotChosen = 30;
        public const int AlreadyInTournament = 32;
        public const int NoFinishedTournaments = 33;
        public const int UpdateBalanceError = 34;
        public const int QuestAlreadyComplete = 35;
        public const int NoUserWithSuchFacebookID = 36;
        public const int NoUserWithSuchMobileID = 37;
        public const int NoSuchWeaponOrUser = 38;
        public const int MaximumWeaponLevel = 39;
        public const int PlayerWasNotInTournamentOrRating = 42;
        public const int NotFound = 404;
        public const int InternalServerError = 500;

        private const int StartCoins = 1000;
        private const int StartDollars = 10;
        private const int StartWeapon = 101;
        private const int DefaultCountry = 23;
        private const int MaxWeaponLevel = 5;
        private const int TableRows = 100;
        private const long Day = 86400;

        // Rewards for places 1, 2, 3 and 4 to 10, as the Rating window lists them.
        private static readonly int[] TournamentRewards = { 5000, 3000, 1500, 500 };
        private static readonly int[] GlobalRewards = { 5000, 2500, 1000, 500 };
        private static readonly int[] CountryRewards = { 1000, 750, 300, 100 };

        private static readonly JsonSerializerSettings StateSettings = new JsonSerializerSettings { PreserveReferencesHandling = PreserveReferencesHandling.Objects };

        private readonly object _lock = new object();
        [JsonProperty] private readonly Dictionary<int, Player> _players = new Dictionary<int, Player>();
        [JsonProperty] private readonly Dictionary<string, Player> _sessions = new Dictionary<string, Player>();
        private readonly JArray _quests;
        private string _stateFile;
        [JsonProperty] private int _nextId = 1;

        public string Version;
        public long RatingPeriodSeconds;
        public TextWriter Log;

        /// <summary>What it holds is read from the state file, when there is one, and written to it after each call that went well.</summary>
        public Game(string questsFile, string stateFile)
        {
            string version = Environment.GetEnvironmentVariable("SNIPER_SERVER_VERSION");
            Version = string.IsNullOrEmpty(version) ? "1.0" : version;

            long period;
            string periodSetting = Environment.GetEnvironmentVariable("SNIPER_RATING_PERIOD_SECONDS");
            RatingPeriodSeconds = long.TryParse(periodSetting, out period) && period > 0 ? period : 7 * Day;

            _quests = File.Exists(questsFile) ? JArray.Parse(File.ReadAllText(questsFile)) : new JArray();
            _stateFile = stateFile;
            if (File.Exists(stateFile))
            {
                JsonConvert.PopulateObject(File.ReadAllText(stateFile), this, StateSettings);
            }
        }

        /// <summary>Writes no more: calls still being served once the server stopped leave the state file as it is.</summary>
        public void CloseStateFile()
        {
            lock (_lock)
            {
                _stateFile = null;
            }
        }

        public static string ErrorAnswer(int code)
        {
            return "{\"error\":" + code + "}";
        }

        /// <summary>Answers one call (the form field "data"), as JSON text.</summary>
        public string Handle(string data)
        {
            lock (_lock)
            {
                string call = "?";
                string answer;
                try
                {
                    JObject request = JObject.Parse(data);
                    call = (string)request["call"] ?? string.Empty;
                    JObject result = new JObject();
                    result["error"] = 0;
                    Answer(call, request, result);
                    if (_stateFile != null)
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_stateFile)));
                        File.WriteAllText(_stateFile, JsonConvert.SerializeObject(this, StateSettings));
                    }
                    answer = result.ToString(Formatting.None);
                }
                catch (CallError error)
                {
                    answer = ErrorAnswer(error.Code);
                }
                catch (Exception exception)
                {
                    if (Log != null)
                    {
                        Log.WriteLine(call + ": " + exception.Message);
                    }
                    answer = ErrorAnswer(InternalServerError);
                }

                if (Log != null)
                {
                    Log.WriteLine(call + " -> " + answer);
                }
                return answer;
            }
        }

        private void Answer(string call, JObject request, JObject result)
        {
            switch (call)
            {
                case "GetVersion":
                    result["version"] = Version;
                    return;
                case "Registration":
                    Registration(result);
                    return;
                case "Auth":
                    Auth(request, result);
                    return;
            }

            Player player = SessionPlayer(request);
            switch (call)
            {
                case "GetPlayerInfo":
                    PlayerInfo(player, result);
                    break;
                case "GetQuest":
                    Quest(result);
                    break;
                case "SetQuestComplete":
                    SetQuestComplete(player);
                    break;
                case "GetCurrentTournament":
                    Table(player, _players.Values.Where(p => p.InTournament), result);
                    break;
                case "GetRatingGlobal":
                    Table(player, _players.Values, result);
                    break;
                case "GetRatingCountry":
                    result["countryId"] = player.Country;
                    Table(player, _players.Values.Where(p => p.Country == player.Country), result);
                    break;
                case "GetFinishedTournament":
                    FinishedTable(player, _players.Values.Where(p => p.InTournament), TournamentRewards, result);
                    break;
                case "GetFinishedGlobal":
                    FinishedTable(player, _players.Values, GlobalRewards, result);
                    break;
                case "GetFinishedCountry":
                    result["countryId"] = player.Country;
                    FinishedTable(player, _players.Values.Where(p => p.Country == player.Country), CountryRewards, result);
                    break;
                case "RegInTournament":
                    if (player.InTournament)
                    {
                        throw new CallError(AlreadyInTournament);
                    }
                    player.InTournament = true;
                    break;
                case "AddID":
                    AddId(player, request, result);
                    break;
                case "RemoveFB":
                    player.FacebookId = null;
                    break;
                case "ChangeCountry":
                    int country = Int(request, "countryId");
                    if (country <= 0)
                    {
                        throw new CallError(CountryNotChosen);
                    }
                    player.Country = country;
                    break;
                case "ChangeName":
                    string name = (string)request["name"];
                    if (string.IsNullOrWhiteSpace(name))
                    {
                        throw new CallError(NameIsEmpty);
                    }
                    player.Name = name;
                    break;
                case "UpdateBalance":
                    UpdateBalance(player, request, result);
                    break;
                case "AddWeapon":
                    AddWeapon(player, request, result);
                    break;
                case "AddExp":
                    player.Experience = Math.Max(0, player.Experience + Int(request, "value"));
                    result["value"] = player.Experience;
                    break;
                case "ResetExp":
                    player.Experience = 0;
                    break;
                case "GetBanner":
                    result["isActive"] = 0;
                    break;
                case "GetPlayerExp":
                    PlayerExp(request, result);
                    break;
                default:
                    throw new CallError(NotFound);
            }
        }

        private void Registration(JObject result)
        {
            Player player = new Player();
            player.Id = _nextId++;
            player.Name = "Player" + player.Id;
            player.Country = DefaultCountry;
            player.Coins = StartCoins;
            player.Dollars = StartDollars;
            player.WeaponLevels[StartWeapon] = 1;
            _players.Add(player.Id, player);
            OpenSession(player, result);
        }

        /// <summary>data: [{type: "MobileID", value: "<id>"}] or [{type: "UserID", value: <id>}].</summary>
        private void Auth(JObject request, JObject result)
        {
            JArray ids = request["data"] as JArray;
            if (ids == null || ids.Count == 0)
            {
                throw new CallError(EmptyMobileOrFacebookId);
            }

            string type = (string)ids[0]["type"];
            string value = ids[0]["value"] == null ? null : ids[0]["value"].ToString();
            if (string.IsNullOrEmpty(value))
            {
                throw new CallError(EmptyMobileOrFacebookId);
            }

            Player player;
            switch (type)
            {
                case "MobileID":
                    player = _players.Values.FirstOrDefault(p => p.MobileId == value);
                    if (player == null)
                    {
                        throw new CallError(NoUserWithSuchMobileID);
                    }
                    break;
                case "UserID":
                    int id;
                    if (!int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out id) || !_players.TryGetValue(id, out player))
                    {
                        throw new CallError(NoSuchWeaponOrUser);
                    }
                    break;
                default:
                    throw new CallError(EmptyMobileOrFacebookId);
            }
            OpenSession(player, result);
        }

        private void OpenSession(Player player, JObject result)
        {
            string session = Guid.NewGuid().ToString("N");
            _sessions[session] = player;
            result["sessionId"] = session;
            result["countryId"] = player.Country;
            result["userId"] = player.Id;
        }

        private Player SessionPlayer(JObject request)
        {
            string session = (string)request["sessionId"];
            Player player;
            if (session == null || !_sessions.TryGetValue(session, out player))
            {
                throw new CallError(InvalidSessionId);
            }
            return player;
        }

        private static void PlayerInfo(Player player, JObject result)
        {
            result["name"] = player.Name;
            result["userId"] = player.Id;
            result["countryId"] = player.Country;
            result["currency"] = player.Coins;
            result["superCurrency"] = player.Dollars;
            result["experience"] = player.Experience;
            JArray weapons = new JArray();
            foreach (KeyValuePair<int, int> weapon in player.WeaponLevels)
            {
                JObject item = new JObject();
                item["weaponId"] = weapon.Key;
                item["level"] = weapon.Value;
                weapons.Add(item);
            }
            result["weapons"] = weapons;
        }

        /// <summary>The quest of the day (UTC): quests.json's entries in turn, one a day.</summary>
        private void Quest(JObject result)
        {
            if (_quests.Count == 0)
            {
                throw new CallError(NoQuestForCurrentData);
            }
            long now = Now();
            long day = now / Day;
            JObject quest = (JObject)_quests[(int)(day % _quests.Count)];
            result["name"] = quest["name"];
            result["message"] = quest["message"];
            result["timeLeft"] = (day + 1) * Day - now;
            result["rewardType"] = quest["rewardType"];
            result["reward"] = quest["reward"];
            result["goal"] = quest["goal"].DeepClone();
        }

        private void SetQuestComplete(Player player)
        {
            if (_quests.Count == 0)
            {
                throw new CallError(NoQuestForCurrentData);
            }
            long day = Now() / Day;
            if (player.QuestCompletedDay == day)
            {
                throw new CallError(QuestAlreadyComplete);
            }
            player.QuestCompletedDay = day;
        }

        /// <summary>The current period's table: every member, most coins earned first.</summary>
        private void Table(Player player, IEnumerable<Player> members, JObject result)
        {
            long period = CurrentPeriod();
            List<Player> ranked = members.OrderByDescending(p => p.Earned(period)).ThenBy(p => p.Id).ToList();
            PeriodDates(period, result);
            result["playerCount"] = ranked.Count;

            JArray rows = new JArray();
            for (int i = 0; i < ranked.Count && i < TableRows; i++)
            {
                JObject row = new JObject();
                row["name"] = ranked[i].Name;
                row["userId"] = ranked[i].Id;
                row["position"] = i + 1;
                row["countryId"] = ranked[i].Country;
                row["value"] = ranked[i].Earned(period);
                if (ranked[i].FacebookId != null)
                {
                    row["facebookId"] = ranked[i].FacebookId;
                }
                rows.Add(row);
            }
            result["players"] = rows;

            int index = ranked.IndexOf(player);
            JObject localPlayer = new JObject();
            localPlayer["position"] = index >= 0 ? index + 1 : ranked.Count + 1;
            localPlayer["value"] = player.Earned(period);
            result["localPlayer"] = localPlayer;
        }

        /// <summary>The period before: those who earned in it, the player's place and reward.</summary>
        private void FinishedTable(Player player, IEnumerable<Player> members, int[] rewards, JObject result)
        {
            long period = CurrentPeriod() - 1;
            List<Player> ranked = members.Where(p => p.Earned(period) > 0)
                .OrderByDescending(p => p.Earned(period)).ThenBy(p => p.Id).ToList();
            if (ranked.Count == 0)
            {
                throw new CallError(NoFinishedTournaments);
            }
            int index = ranked.IndexOf(player);
            if (index < 0)
            {
                throw new CallError(PlayerWasNotInTournamentOrRating);
            }

            int position = index + 1;
            PeriodDates(period, result);
            result["playerCount"] = ranked.Count;
            result["playerPosition"] = position;
            JObject reward = new JObject();
            reward["currency"] = position <= 3 ? rewards[position - 1] : position <= 10 ? rewards[3] : 0;
            reward["superCurrency"] = 0;
            result["reward"] = new JArray(reward);
        }

        /// <summary>The game adds 23:59:59 to every dateEnd, so the end sent is that much before the period's end.</summary>
        private void PeriodDates(long period, JObject result)
        {
            long start = period * RatingPeriodSeconds;
            result["dateStart"] = start;
            result["dateEnd"] = start + RatingPeriodSeconds - (Day - 1);
        }

        private void AddId(Player player, JObject request, JObject result)
        {
            string type = (string)request["type"];
            string value = (string)request["value"];
            if (string.IsNullOrEmpty(value))
            {
                throw new CallError(EmptyMobileOrFacebookId);
            }

            switch (type)
            {
                case "facebook":
                    foreach (Player other in _players.Values.Where(p => p.FacebookId == value))
                    {
                        other.FacebookId = null;
                    }
                    player.FacebookId = value;
                    result["reward"] = !player.FacebookRewardGiven;
                    player.FacebookRewardGiven = true;
                    break;
                case "mobile":
                    foreach (Player other in _players.Values.Where(p => p.MobileId == value))
                    {
                        other.MobileId = null;
                    }
                    player.MobileId = value;
                    result["reward"] = false;
                    break;
                default:
                    throw new CallError(EmptyMobileOrFacebookId);
            }
        }

        /// <summary>type 0 coins, 1 dollars; add: value is a change, else the new total. Income that counts for the tables is added to the current period.</summary>
        private void UpdateBalance(Player player, JObject request, JObject result)
        {
            int type = Int(request, "type");
            int value = Int(request, "value");
            bool add = Bool(request, "add");
            bool countsForTables = Bool(request, "countsForTables");
            if (type != 0 && type != 1)
            {
                throw new CallError(UnknownCurrencyType);
            }

            long total = add ? (long)(type == 0 ? player.Coins : player.Dollars) + value : value;
            if (total < 0 || total > int.MaxValue)
            {
                throw new CallError(UpdateBalanceError);
            }
            if (type == 0)
            {
                player.Coins = (int)total;
            }
            else
            {
                player.Dollars = (int)total;
            }

            if (add && countsForTables && value > 0)
            {
                long period = CurrentPeriod();
                player.EarnedByPeriod[period] = player.Earned(period) + value;
                foreach (long old in player.EarnedByPeriod.Keys.Where(p => p < period - 1).ToList())
                {
                    player.EarnedByPeriod.Remove(old);
                }
            }

            result["type"] = type;
            result["value"] = (int)total;
        }

        /// <summary>A new weapon comes at level 1; one already owned goes up a level.</summary>
        private static void AddWeapon(Player player, JObject request, JObject result)
        {
            int id = Int(request, "weaponId");
            if (id <= 0)
            {
                throw new CallError(EmptyWeaponId);
            }
            if (id < 100 || id >= 400)
            {
                throw new CallError(NoSuchWeaponOrUser);
            }

            int level;
            if (player.WeaponLevels.TryGetValue(id, out level))
            {
                if (level >= MaxWeaponLevel)
                {
                    throw new CallError(MaximumWeaponLevel);
                }
                level++;
            }
            else
            {
                level = 1;
            }
            player.WeaponLevels[id] = level;
            result["level"] = level;
        }

        private void PlayerExp(JObject request, JObject result)
        {
            string facebookId = (string)request["facebookId"];
            if (string.IsNullOrEmpty(facebookId))
            {
                throw new CallError(EmptyMobileOrFacebookId);
            }
            Player friend = _players.Values.FirstOrDefault(p => p.FacebookId == facebookId);
            if (friend == null)
            {
                throw new CallError(NoUserWithSuchFacebookID);
            }
            result["value"] = friend.Experience;
            result["countryId"] = friend.Country;
        }

        private long CurrentPeriod()
        {
            return Now() / RatingPeriodSeconds;
        }

        private static long Now()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        private static int Int(JObject request, string name)
        {
            JToken token = request[name];
            int value;
            if (token == null || !int.TryParse(token.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                throw new CallError(InternalServerError);
            }
            return value;
        }

        private static bool Bool(JObject request, string name)
        {
            JToken token = request[name];
            if (token == null || token.Type != JTokenType.Boolean)
            {
                throw new CallError(InternalServerError);
            }
            return (bool)token;
        }
    }
}
