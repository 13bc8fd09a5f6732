/*
 * Tests the sign-in chain and balance updates against a local server that RequestManager calls.
 * They check the order of NetworkingObserver events and what ends up in DataHolder and
 * PlayerPrefs. Record subscribes to the login events before a run so their order can be compared.
 * NewMobileId changes the SNIPER_GPGS_ID environment variable so the next Play presents a device
 * id the server has not seen. A returning player is made by reusing one Play's data folder across
 * later Play instances. Server settings that a test changes are restored in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using Sniper.Entity;
using Sniper.Menu;
using Sniper.Misc;
using Sniper.Networking;
using Sniper.Utils;
using UnityEngine;
using Xunit;

namespace Sniper.Tests
{
    /// <summary>The login chain and the balance through RequestManager and the response classes, against the server stand-in on loopback.</summary>
    public class ServerTests
    {
        /// <summary>
        /// A first run registers and then fetches in order; Take(5) fixes the first five events,
        /// and the rest follow before the finished country rating.
        /// </summary>
        [Fact]
        public void NewPlayerChainFillsPlayerQuestTournamentAndRatings()
        {
            using (var play = new Play())
            {
                var seen = Record();
                Assert.True(play.Until(() => seen.Contains(NetworkingEvent.FinishedCountryRatingRequestCompleted)));
                Assert.Equal(new[] { NetworkingEvent.VersionVerified, NetworkingEvent.Registrated, NetworkingEvent.PlayerInfoReceived,
                    NetworkingEvent.QuestRequestCompleted, NetworkingEvent.CurrentTournamentRequestCompleted }, seen.Take(5));

                int id = RequestManager.UserID;
                Assert.True(id > 0);
                Assert.Equal(id, DataHolder.Player.ID);
                Assert.False(string.IsNullOrEmpty(DailyQuestsManager.CurrentQuest.Name));
                Assert.True(DailyQuestsManager.CurrentQuest.Goal.DesiredValue > 0);
                // The new player must appear in the tournament, global and country tables, and the
                // country table must be the player's own country.
                Assert.Contains(DataHolder.Tournament.Contents, row => row.UserID == id);
                Assert.Contains(DataHolder.GlobalRating.Contents, row => row.UserID == id);
                Assert.Contains(DataHolder.CountryRating.Contents, row => row.UserID == id);
                Assert.Equal(DataHolder.Player.Country, DataHolder.CountryRating.Country);
            }
        }

        [Fact]
        public void ReturningPlayerAuthenticatesByStoredIdAndAnUnknownIdRegistersAnew()
        {
            // data and id carry the first run's save folder and user id into the later runs.
            string data;
            int id;
            using (var play = new Play())
            {
                data = play.DataPath;
                Assert.True(play.Until(() => DataHolder.Player != null));
                id = RequestManager.UserID;
            }

            // An unknown device id: the stored user id signs the player in.
            NewMobileId();
            using (var play = new Play(data))
            {
                var seen = Record();
                Assert.True(play.Until(() => seen.Contains(NetworkingEvent.PlayerInfoReceived)));
                Assert.Contains(NetworkingEvent.Authenticated, seen);
                Assert.DoesNotContain(NetworkingEvent.Registrated, seen);
                Assert.Equal(id, DataHolder.Player.ID);
            }

            // A stored user id the server does not know (and a tournament entry of that lost account): a new account, entered anew.
            NewMobileId();
            using (var play = new Play(data))
            {
                // An id the server never issued is written before any frame runs, so the sign-in
                // reads it instead of the saved one.
                PlayerPrefs.SetInt("userID", int.MaxValue - 1);
                var seen = Record();
                Assert.True(play.Until(() => seen.Contains(NetworkingEvent.FinishedCountryRatingRequestCompleted)));
                Assert.Contains(NetworkingEvent.Registrated, seen);
                Assert.DoesNotContain(NetworkingEvent.Authenticated, seen);
                int newId = RequestManager.UserID;
                Assert.NotEqual(int.MaxValue - 1, newId);
                Assert.NotEqual(id, newId);
                Assert.Equal(newId, DataHolder.Player.ID);
                Assert.Contains(DataHolder.Tournament.Contents, row => row.UserID == newId);
            }

            // For a while the server cannot save its players and answers each call with an internal error (500): the sign-in,
            // by the known device id and then by the stored id (an unknown device), waits for it and keeps the account.
            string file = Path.Combine(data, "gameserver.json");
            foreach (bool knownDevice in new[] { true, false })
            {
                if (!knownDevice)
                {
                    NewMobileId();
                }
                using (var play = new Play(data))
                {
                    int stored = RequestManager.UserID;
                    var seen = Record();
                    // On version verification the file becomes a directory, so later calls fail
                    // with 500. Five seconds later the directory is removed and the sign-in must
                    // finish with the stored id.
                    NetworkingObserver.Subscribe(NetworkingEvent.VersionVerified, (type, args) => { File.Delete(file); Directory.CreateDirectory(file); });
                    Assert.True(play.Until(() => seen.Contains(NetworkingEvent.VersionVerified)));
                    play.Seconds(5);
                    Directory.Delete(file);
                    Assert.True(play.Until(() => seen.Contains(NetworkingEvent.PlayerInfoReceived)));
                    Assert.Equal(stored, RequestManager.UserID);
                    Assert.Equal(stored, DataHolder.Player.ID);
                }
            }
        }

        [Fact]
        public void OutdatedVersionStopsAtTheUpdateFragment()
        {
            using (var play = new Play())
            {
                // A required version of 99.0 is newer than the client's, so the chain stops at the
                // Update fragment. No login event fires, no player is loaded, and the user id
                // stays -1.
                string version = Game.Server.Version;
                Game.Server.Version = "99.0";
                try
                {
                    var seen = Record();
                    var preparation = Play.Find<PreparationWindow>();
                    Assert.True(play.Until(() => preparation.ShownFragment == PreparationWindow.Fragment.Update));
                    play.Seconds(3);
                    Assert.Equal(PreparationWindow.Fragment.Update, preparation.ShownFragment);
                    Assert.Empty(seen);
                    Assert.Null(DataHolder.Player);
                    Assert.Equal(-1, RequestManager.UserID);
                }
                finally
                {
                    Game.Server.Version = version;
                }
            }
        }

        [Fact]
        public void BalanceChangeAndAddedWeaponComeBackIntoDataHolder()
        {
            using (var play = new Play())
            {
                NetworkingObserver.NetworkEventHandler once = null;   // a handler that takes itself off as its event comes, before RequestManager's
                once = (type, args) => NetworkingObserver.Unsubscribe(once);
                NetworkingObserver.Subscribe(NetworkingEvent.WeaponReceived, once);
                Assert.True(play.Until(() => DataHolder.Player != null));
                var sent = new List<object[]>();
                // Mock events carry each outgoing request; for UpdateBalance its first four
                // arguments are kept for comparison.
                NetworkingObserver.Subscribe(NetworkingEvent.Mock, (type, args) =>
                {
                    if (type == RequestManager.RequestType.UpdateBalance)
                    {
                        sent.Add(((object[])args).Take(4).ToArray());
                    }
                });

                // The server's totals come back, whatever the local total was.
                DataHolder.Player.Currency = 5;
                int completed = 0;
                // Adds 250 to currency type 0 and -3 to type 1. The local Currency becomes 5 + 250
                // = 255 at once, then the server's totals of 1250 and 7 replace it.
                CommonUtils.ChangePlayerBalance(250, -3, "test", true, () => completed++);
                Assert.Equal(255, DataHolder.Player.Currency);
                Assert.True(play.Until(() => completed > 0, 10));
                play.Seconds(1);
                // One second after completion the callback has still run only once, although two
                // requests were sent.
                Assert.Equal(1, completed);
                Assert.Equal(new[] { new object[] { 0, 250, true, true }, new object[] { 1, -3, true, true } }, sent);
                Assert.Equal(1250, DataHolder.Player.Currency);
                Assert.Equal(7, DataHolder.Player.SuperCurrency);

                // A WeaponReceived event for 301 adds the weapon and makes it the active sniper
                // weapon. A second event for the same id raises its level to 2 instead of adding
                // it again.
                NetworkingObserver.Dispatch(NetworkingEvent.WeaponReceived, RequestManager.RequestType.AddWeapon, 301);
                Assert.True(play.Until(() => DataHolder.Player.HasWeapon(301), 10));
                Assert.Equal(301, DataHolder.Player.GetActiveWeaponID(AimType.Sniper));
                NetworkingObserver.Dispatch(NetworkingEvent.WeaponReceived, RequestManager.RequestType.AddWeapon, 301);
                Assert.True(play.Until(() => DataHolder.Player.WeaponLevels[Array.IndexOf(DataHolder.Player.Weapons, 301)] == 2, 10));
            }
        }

        /// <summary>The login events in the order they come, from now on.</summary>
        private static List<NetworkingEvent> Record()
        {
            var seen = new List<NetworkingEvent>();
            foreach (NetworkingEvent loginEvent in new[] { NetworkingEvent.VersionVerified, NetworkingEvent.Registrated, NetworkingEvent.Authenticated,
                NetworkingEvent.PlayerInfoReceived, NetworkingEvent.QuestRequestCompleted, NetworkingEvent.CurrentTournamentRequestCompleted,
                NetworkingEvent.FinishedCountryRatingRequestCompleted })
            {
                // Each handler captures its own loginEvent, since a foreach variable is a new
                // variable on every iteration in C# 5 and later.
                NetworkingObserver.Subscribe(loginEvent, (type, args) => seen.Add(loginEvent));
            }
            return seen;
        }

        /// <summary>A Google Play id the server has not seen, so the sign-in by device id fails (37).</summary>
        private static void NewMobileId()
        {
            // A new GUID gives a device id that no earlier run has registered.
            Environment.SetEnvironmentVariable("SNIPER_GPGS_ID", "g" + Guid.NewGuid().ToString("N"));
        }
    }
}
