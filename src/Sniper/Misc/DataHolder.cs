/*
 * Holds the session's shared game data in static state: the player profile, the weapon catalogue
 * and four leaderboards. Network handlers push server results in through the Update methods, which
 * sort the incoming rows and wrap them in a RatingTable. The friends board is built in two steps:
 * UpdateFriendsRating fills a buffer and requests each friend's experience, and every
 * OnFriendScoreReceived reply rebuilds the table. PlayerData keeps owned weapons and their levels
 * as parallel arrays and stores the three equipped slots and energy in PlayerPrefs. Changes to the
 * player end with MenuManager.OnPlayerUpdated so menus can refresh.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Sniper.Entity;
using Sniper.Menu;
using Sniper.Networking;
using Sniper.Utils;
using UnityEngine;

namespace Sniper.Misc
{
    public static class DataHolder
    {
        static PlayerData _player;

        public static PlayerData Player
        {
            get
            {
                return _player;
            }

            private set
            {
                _player = value;
            }
        }

        /// <summary>
        /// GetWeaponByID searches this catalogue, so it must be assigned before any weapon lookup,
        /// including the lazy slot loading in PlayerData.
        /// </summary>
        public static Weapon[] GameWeapons;

        /// <summary>
        /// Holds friends in the order received. UpdateFriendsRating fills it, and
        /// OnFriendScoreReceived completes it one entry at a time.
        /// </summary>
        static TableUnit[] _friends;

        public static RatingTable GlobalRating { get; private set; }
        public static RatingTable CountryRating { get; private set; }
        public static RatingTable Tournament { get; private set; }
        public static RatingTable FriendsRating { get; private set; }

        /// <summary>
        /// Sorts a copy with TableUnit's default ordering, so the caller's array keeps its order.
        /// </summary>
        public static void UpdateGlobalRating(TableUnit[] contents, long dateStart, long dateEnd, TableUnit localPlayer)
        {
            List<TableUnit> sortedContents = new List<TableUnit>(contents);
            sortedContents.Sort();
            GlobalRating = new RatingTable(sortedContents.ToArray(), dateStart, dateEnd, "Global Rating");
            GlobalRating.SetLocalPlayer(localPlayer);
        }

        /// <summary>
        /// Each element must be a dictionary with string "name" and "id" entries, or the foreach
        /// cast throws. For a non-empty list the table is built only as replies arrive, so
        /// FriendsRating keeps its previous value until the first reply. An empty list gets an
        /// empty table at once.
        /// </summary>
        public static void UpdateFriendsRating(List<object> friends)
        {
            _friends = new TableUnit[friends.Count];
            int i = 0;
            foreach (Dictionary<string, object> friend in friends)
            {
                _friends[i] = new TableUnit();
                _friends[i].Name = (string)friend["name"];
                _friends[i].FacebookID = (string)friend["id"];
                NetworkingObserver.Dispatch(NetworkingEvent.Mock, RequestManager.RequestType.GetPlayerExpByFacebookID, _friends[i].FacebookID);
                i++;
            }
            if (friends.Count == 0)
            {
                FriendsRating = new RatingTable(new TableUnit[] { }, "Friends Rating");
            }
        }

        /// <summary>
        /// UpdateFriendsRating must run first, because _friends is null before it. Only the first
        /// unit with this ID is updated. The whole board is then rebuilt, so it grows with each
        /// reply and lists only units whose Value is non-negative.
        /// </summary>
        public static void OnFriendScoreReceived(string id, int value, int countryId)
        {
            for (int i = 0; i < _friends.Length; i++)
            {
                if (_friends[i].FacebookID == id)
                {
                    _friends[i].Value = value;
                    _friends[i].Country = countryId;
                    break;
                }
            }

            List<TableUnit> scoredFriends = new List<TableUnit>();
            for (int i = 0; i < _friends.Length; i++)
            {
                if (_friends[i].Value >= 0)
                {
                    scoredFriends.Add(_friends[i]);
                }
            }
            List<TableUnit> rows = new List<TableUnit>(scoredFriends);
            // The local player is appended from Player on every reply, so Player must already be
            // set.
            rows.Add(new TableUnit()
            {
                Name = Player.Name,
                Value = Player.Experience,
                UserID = RequestManager.UserID,
                Country = Player.Country
            });
            // After sorting, positions are 1-based in sorted order, so three entries get 1, 2 and
            // 3.
            rows.Sort(TableUnit.CompareByExp);


            int playerPosition = -1;
            for (int i = 0; i < rows.Count; i++)
            {
                rows[i].Position = i + 1;
                if (rows[i].UserID == _player.ID)
                {
                    playerPosition = rows[i].Position;
                }
            }
            FriendsRating = new RatingTable(rows.ToArray(), "Friends Rating");
        }

        public static void UpdateCountryRating(TableUnit[] contents, int country, long dateStart, long dateEnd, TableUnit localPlayer)
        {
            List<TableUnit> sortedContents = new List<TableUnit>(contents);
            sortedContents.Sort();
            CountryRating = new RatingTable(country, sortedContents.ToArray(), dateStart, dateEnd, "Country Rating");
            CountryRating.SetLocalPlayer(localPlayer);
        }

        public static void UpdateTournament(string description, int playerCount, long dateStart, long dateEnd, TableUnit[] contents, TableUnit localPlayer)
        {
            List<TableUnit> sortedContents = new List<TableUnit>(contents);
            sortedContents.Sort();
            Tournament = new RatingTable(description, playerCount, dateStart, dateEnd, sortedContents.ToArray());
            Tournament.SetLocalPlayer(localPlayer);
        }

        /// <summary>
        /// The Photon nickname follows the profile name.
        /// </summary>
        public static void UpdatePlayer(PlayerData player)
        {
            Player = player;
            PhotonNetwork.player.NickName = player.Name;
            // GetActiveWeaponID loads the slots on first use. If the IronSight slot still reads
            // -1, all three slots become 101, -1 and -1, which also clears any marksman and sniper
            // choice.
            if (Player != null && Player.GetActiveWeaponID(AimType.IronSight) == -1)
            {
                Player.SetWeapons(new int[] {
                    101,
                    -1,
                    -1
                });
            }
            MenuManager.OnPlayerUpdated();
        }

        /// <summary>
        /// Type 0 sets Currency and type 1 sets SuperCurrency. Any other type changes nothing, but
        /// menus are still notified.
        /// </summary>
        public static void UpdatePlayerBalance(int currencyType, int value)
        {
            if (currencyType == 0)
            {
                Player.Currency = value;
            }
            else if (currencyType == 1)
            {
                Player.SuperCurrency = value;
            }
            MenuManager.OnPlayerUpdated();
        }

        public static void UpdatePlayerExp(int value)
        {
            Player.Experience = value;
            MenuManager.OnPlayerUpdated();
        }

        /// <summary>
        /// A linear scan. An unknown ID throws ArgumentException instead of returning null, and
        /// LoadActiveWeapons relies on catching it.
        /// </summary>
        public static Weapon GetWeaponByID(int ID)
        {
            for (int i = 0; i < GameWeapons.Length; i++)
            {
                if (GameWeapons[i].ID == ID)
                {
                    return GameWeapons[i];
                }
            }
            throw new ArgumentException("Wrong ID provided: no weapon with such ID: " + ID);
        }

        /// <summary>
        /// JsonUtility writes only the public fields, so the equipped slots, which live in
        /// PlayerPrefs, are not cached.
        /// </summary>
        static void CachePlayer(PlayerData player)
        {
            string path = Application.temporaryCachePath + "/player.bin";
            File.WriteAllText(path, JsonUtility.ToJson(player));
        }

        /// <summary>
        /// Any read or parse failure, including a missing file, requests fresh player info and
        /// returns null, so callers must handle null.
        /// </summary>
        static PlayerData LoadPlayerFromCache()
        {
            try
            {
                string path = Application.temporaryCachePath + "/player.bin";
                PlayerData cache = JsonUtility.FromJson<PlayerData>(File.ReadAllText(path));

                return cache;
            }
            catch
            {
                NetworkingObserver.Dispatch(NetworkingEvent.UpdateData, RequestManager.RequestType.GetPlayerInfo, false);
                return null;
            }
        }

        /// <summary>
        /// The two-argument constructor used for friends leaves DateStart, DateEnd, Country and
        /// PlayerCount at 0.
        /// </summary>
        public class RatingTable
        {
            public TableUnit[] Contents { get; private set; }
            public int PlayerCount { get; private set; }
            public long DateStart { get; private set; }
            public long DateEnd { get; private set; }
            public string Description { get; private set; }
            public int Country { get; private set; }
            public TableUnit LocalPlayer { get; private set; }

            public RatingTable(string description, int playerCount, long dateStart, long dateEnd, TableUnit[] contents)
            {
                Description = description;
                PlayerCount = playerCount;
                DateStart = dateStart;
                // Adds 23*3600 + 59*60 + 59 = 86,399 seconds, one second short of a day, to the
                // given end time.
                DateEnd = dateEnd + (23 * 3600) + (59 * 60) + 59;
                Contents = contents;
            }

            public RatingTable(int countryCode, TableUnit[] contents, long dateStart, long dateEnd, string description)
            {
                Country = countryCode;
                Contents = contents;
                DateStart = dateStart;
                DateEnd = dateEnd + (23 * 3600) + (59 * 60) + 59;
                Description = description;
            }

            public RatingTable(TableUnit[] contents, long dateStart, long dateEnd, string description)
            {
                Contents = contents;
                DateStart = dateStart;
                DateEnd = dateEnd + (23 * 3600) + (59 * 60) + 59;
                Description = description;
            }

            public RatingTable(TableUnit[] contents, string description)
            {
                Contents = contents;
                Description = description;
            }

            public void SetLocalPlayer(TableUnit localPlayer)
            {
                LocalPlayer = localPlayer;
            }
        }

        /// <summary>
        /// These public fields are the JSON shape used by the player cache.
        /// </summary>
        public class PlayerData
        {
            public string Name;
            public int ID;
            public int[] Weapons;
            public int[] WeaponLevels;
            public int Country;
            public int Currency;
            public int SuperCurrency;
            public int Experience;
            public Texture2D Avatar;

            int[] _activeWeapons;

            public int Level
            {
                get
                {
                    return CommonUtils.ExpToLevel(Experience);
                }
            }

            /// <summary>
            /// Energy lives under one PlayerPrefs key, so it is shared by all instances and is not
            /// part of the JSON. Negative values are clamped: setting -5 stores -5, reads it back,
            /// then sets 0 recursively.
            /// </summary>
            public int Energy
            {
                get
                {
                    return PlayerPrefs.GetInt("energy", 0);
                }
                set
                {
                    PlayerPrefs.SetInt("energy", value);
                    if (PlayerPrefs.GetInt("energy", 0) < 0)
                    {
                        Energy = 0;
                    }
                }
            }

            public PlayerData()
            {

            }

            /// <summary>
            /// Slot i is read from "weapon"+i, or -1 if absent. An empty slot whose type the player
            /// owns is filled by scanning the owned weapons, and with no break the last matching
            /// weapon wins. IDs missing from GameWeapons are skipped through the swallowed
            /// exception. The ownership check uses ID ranges, while the scan uses the catalogue's
            /// AimType.
            /// </summary>
            void LoadActiveWeapons()
            {
                _activeWeapons = new int[3];
                for (int i = 0; i < _activeWeapons.Length; i++)
                {
                    _activeWeapons[i] = PlayerPrefs.GetInt("weapon" + i, -1);
                    if (_activeWeapons[i] == -1 && HasWeaponOfType((AimType)i))
                    {
                        for (int j = 0; j < Weapons.Length; j++)
                        {
                            try
                            {
                                if (DataHolder.GetWeaponByID(Weapons[j]).AimType == (AimType)i)
                                {
                                    SetWeapon((AimType)i, Weapons[j]);
                                }
                            }
                            catch
                            {

                            }
                        }
                    }
                }

                // After loading, slot 0 is never -1, because it falls back to 101.
                if (_activeWeapons[0] == -1)
                {
                    SetWeapon(AimType.IronSight, 101);
                }
            }

            /// <summary>
            /// The slots load lazily on the first call, and the slot index is (int)aimType.
            /// </summary>
            public int GetActiveWeaponID(AimType aimType)
            {
                if (_activeWeapons == null)
                {
                    LoadActiveWeapons();
                }

                return _activeWeapons[(int)aimType];
            }

            /// <summary>
            /// The slots must already be loaded, through GetActiveWeaponID or SetWeapons. Otherwise
            /// _activeWeapons is null and this throws. Both memory and PlayerPrefs are updated.
            /// </summary>
            public void SetWeapon(AimType aimType, int id)
            {
                int key = (int)aimType;
                _activeWeapons[key] = id;
                PlayerPrefs.SetInt("weapon" + key, id);
            }

            /// <summary>
            /// Weapons and WeaponLevels are parallel arrays and must be the same length. An owned
            /// ID only has its level replaced. Otherwise both arrays grow by one: {101,205} with
            /// levels {1,3} plus (310, 1) gives {101,205,310} and {1,3,1}.
            /// </summary>
            public void AddWeapon(int id, int level)
            {
                if (HasWeapon(id))
                {
                    for (int i = 0; i < Weapons.Length; i++)
                    {
                        if (Weapons[i] == id)
                        {
                            WeaponLevels[i] = level;
                            break;
                        }
                    }
                }
                else
                {
                    int[] newWeapons = new int[Weapons.Length + 1];
                    int[] newLevels = new int[Weapons.Length + 1];

                    for (int i = 0; i < newWeapons.Length - 1; i++)
                    {
                        newWeapons[i] = Weapons[i];
                        newLevels[i] = WeaponLevels[i];
                    }

                    newWeapons[newWeapons.Length - 1] = id;
                    newLevels[newLevels.Length - 1] = level;

                    Weapons = newWeapons;
                    WeaponLevels = newLevels;
                }
            }

            /// <summary>
            /// Arrays that are not exactly three long are ignored silently. The caller's array is
            /// kept by reference, so later changes to it alter the slots without being saved.
            /// </summary>
            public void SetWeapons(int[] ids)
            {
                if (ids.Length != 3)
                {
                    return;
                }

                _activeWeapons = ids;
                for (int i = 0; i < _activeWeapons.Length; i++)
                {
                    PlayerPrefs.SetInt("weapon" + i, _activeWeapons[i]);
                }
            }

            public bool HasWeapon(int ID)
            {
                for (int i = 0; i < Weapons.Length; i++)
                {
                    if (Weapons[i] == ID)
                    {
                        return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// IronSight always counts as owned, Marksman needs an ID from 200 to 299, Sniper needs
            /// one from 300 to 399, and any other type gives false.
            /// </summary>
            public bool HasWeaponOfType(AimType type)
            {
                switch (type)
                {
                    case AimType.IronSight:
                        return true;
                    case AimType.Marksman:
                        for (int i = 0; i < Weapons.Length; i++)
                        {
                            if (Weapons[i] >= 200 && Weapons[i] < 300)
                            {
                                return true;
                            }
                        }
                        return false;
                    case AimType.Sniper:
                        for (int i = 0; i < Weapons.Length; i++)
                        {
                            if (Weapons[i] >= 300 && Weapons[i] < 400)
                            {
                                return true;
                            }
                        }
                        return false;
                }

                return false;
            }

            /// <summary>
            /// An unowned weapon reports level 0. Otherwise the level at the first matching index
            /// is returned.
            /// </summary>
            public int GetWeaponLevel(int weaponID)
            {
                int index = -1;
                for (int i = 0; i < Weapons.Length; i++)
                {
                    if (weaponID == Weapons[i])
                    {
                        index = i;
                        break;
                    }
                }

                if (index == -1)
                {
                    return 0;
                }

                return WeaponLevels[index];
            }
        }
    }
}
