/*
 * Drives the game through text commands and checks the money and weapon flows: the arsenal,
 * crates, the wheel, shop packs, the reward centre, energy, and the player's weapon data. Most
 * tests first run a start that reaches the main scene, dispose it, and start again on the same
 * data folder, which brings the wheel window up. Each command must be answered with "ok". Each
 * check of the screen reads the menu manager's list of opened windows and its transit flag. Timers
 * are opened or checked by writing and reading tick counts in PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Host;
using Sniper.Entity;
using Sniper.Menu;
using Sniper.Menu.CustomUI;
using Sniper.Misc;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using WindowType = Sniper.Menu.BaseWindow.WindowType;

namespace Sniper.Tests
{
    /// <summary>J08 arsenal, J09 crates, J10 wheel, J11 shop, J12 reward centre, J17 energy; weapons and slots.</summary>
    public class ShopTests
    {
        /// <summary>
        /// With only 1000 coins, buying 102 for 1500 is refused and leads to the shop. After 5000
        /// more coins are added, the purchase goes through and leaves 6000 - 1500 = 4500. A second
        /// start on the same folder must keep that balance and keep 102 in the iron-sight slot.
        /// </summary>
        [Fact]
        public void ArsenalComparesRefusesTooLittleMoneyBuysAndEquipsKeptAcrossStarts()
        {
            // Kept outside the first using block so that the second start can open the same data
            // folder.
            string data;
            using (var play = AtWheel())
            {
                data = play.DataPath;
                var player = DataHolder.Player;
                var arsenal = Play.Find<WeaponListWindow>();
                Tap("MenuManager Show 5");
                Assert.True(play.Until(() => Shown(WindowType.WeaponList)));
                // Aim button 2 makes 301 the selected item; aim button 0 goes back to the list,
                // where one swipe selects 102.
                Tap("WeaponListWindow AimButtonOnclick 2");
                // Half a second lets the list settle before the selection is read.
                play.Seconds(0.5f);
                Assert.Equal(301, Play.Get<WeaponItem>(arsenal, "_selectedItem").Weapon.ID);
                Tap("WeaponListWindow AimButtonOnclick 0");
                SwipeToSecond(play, arsenal);
                Assert.Equal(102, Play.Get<WeaponItem>(arsenal, "_selectedItem").Weapon.ID);
                Assert.Equal("10", Play.Get<Text>(arsenal, "_weaponDistanceDelta").text); // 60 against the equipped 101's 50
                Assert.True(Play.Get<GameObject[]>(arsenal, "_actionButtons")[2].activeSelf); // buy

                Tap("WeaponListWindow BuyItem");
                Tap("PurchaseConfirmationMessageBox Buy"); // 1500 > 1000 coins
                // Saying yes to the offer that follows the refusal must open the shop with its
                // second container active, and the balance stays 1000 because nothing was paid.
                Tap("YesNoCancelMessageBox OnPositive");
                Assert.True(play.Until(() => Shown(WindowType.Shop)));
                Assert.True(Play.Get<GameObject[]>(Play.Find<ShopWindow>(), "_itemContainers")[1].activeSelf);
                Assert.Equal(1000, player.Currency);

                Play.Find<ModesWindow>().GiveMoney(5000);   // a developer's button on the Modes window, hidden here
                Tap("MenuManager Show 5");
                Assert.True(play.Until(() => Shown(WindowType.WeaponList)));
                SwipeToSecond(play, arsenal);
                Tap("WeaponListWindow BuyItem");
                Tap("PurchaseConfirmationMessageBox Buy");
                // Both must hold: the received window on top and 102 in the player's list.
                Assert.True(play.Until(() => Shown(WindowType.ItemRecieved) && player.HasWeapon(102)));
                Assert.Equal(102, Play.Get<WeaponItem>(Play.Find<ItemRecievedWindow>(), "_weaponToShow").Weapon.ID);
                Text header = Play.Get<GameObject>(Play.Find<MenuManager>(), "_balanceButton").GetComponentInChildren<Text>(true);
                // The label is given up to 5 seconds to reach 4 500 (1000 + 5000 - 1500), which is
                // written with a space between the thousands.
                Assert.True(play.Until(() => header.text == "4 500", 5f));
                Assert.False(Wire.FindAny<PurchaseConfirmationMessageBox>().IsShown);

                Tap("ItemRecievedWindow Recieve");
                Assert.True(play.Until(() => Shown(WindowType.WeaponList)));
                SwipeToSecond(play, arsenal);
                // UseItem on the swiped-to item equips 102, and action button 1 then shows it as
                // equipped.
                Tap("WeaponListWindow UseItem");
                Assert.Equal(102, player.GetActiveWeaponID(AimType.IronSight));
                Assert.True(Play.Get<GameObject[]>(arsenal, "_actionButtons")[1].activeSelf); // equipped
            }
            // The second start on the same data must again open at the wheel.
            using (var play = new Play(data))
            {
                Assert.True(play.Until(() => Shown(WindowType.WheelOfLuck)));
                Assert.Equal(4500, DataHolder.Player.Currency);
                Assert.Equal(102, DataHolder.Player.GetActiveWeaponID(AimType.IronSight));
            }
        }

        /// <summary>
        /// Buys the 1000-coin wooden crate with exactly 1000 coins, so the balance drops to 0. The
        /// test then gives the player every game weapon and opens the same crate 100 times under a
        /// fixed seed to check its class odds. With every weapon owned, the first draw must be paid
        /// out as money.
        /// </summary>
        [Fact]
        public void CrateBoughtIsOpenedIntoAWeaponOfItsClassesOrMoneyForOneOwned()
        {
            using (var play = AtWheel())
            {
                var player = DataHolder.Player;
                Tap("MenuManager Show 8");
                Assert.True(play.Until(() => Shown(WindowType.Crates)));
                Tap("Crate BuyCrateRequest"); // the wooden crate, 1000 coins
                Tap("PurchaseConfirmationMessageBox Buy");
                // The window and its containers are fetched before the waits so the lambdas can
                // read them while polling.
                var window = Play.Find<ItemRecievedWindow>();
                GameObject[] containers = Play.Get<GameObject[]>(window, "_itemContainers");
                Assert.True(play.Until(() => Shown(WindowType.ItemRecieved) && player.Currency == 0));
                Assert.Equal("Wooden Crate", Play.Get<Text>(window, "_crateName").text);
                Tap("ItemRecievedWindow Recieve");
                // The first Recieve hides the crate container (index 1) and shows what the crate
                // gave.
                Assert.True(play.Until(() => Shown(WindowType.ItemRecieved) && !containers[1].activeSelf));
                Weapon weapon = Play.Get<WeaponItem>(window, "_weaponToShow").Weapon;
                // Either container 2 (money) is showing, or the drawn weapon must reach the
                // player's list.
                Assert.True(containers[2].activeSelf || play.Until(() => player.HasWeapon(weapon.ID)));

                // Owning every weapon turns each later draw into a duplicate.
                foreach (Weapon owned in DataHolder.GameWeapons)
                {
                    player.AddWeapon(owned.ID, 1);
                }
                var crate = Play.Find<CratesWindow>().GetComponentsInChildren<Crate>(true).First(c => c.Name == "Wooden Crate");
                var drawn = new List<Weapon>();
                // A fixed seed makes the 100 draws repeatable, so the 60 to 80 range check cannot
                // fail by chance.
                UnityEngine.Random.InitState(6);
                for (int i = 0; i < 100; i++)
                {
                    // drawn.Add is the callback, so each opened crate appends its weapon to the
                    // list.
                    crate.OpenCrate(drawn.Add);
                }
                Assert.DoesNotContain(drawn, w => w.Class == Weapon.WeaponClass.Legendary); // 0% in this crate
                Assert.InRange(drawn.Count(w => w.Class == Weapon.WeaponClass.Common), 60, 80); // 70%
                // The first duplicate draw must bring up the money container.
                Assert.True(play.Until(() => Shown(WindowType.ItemRecieved) && containers[2].activeSelf));
                // The payout is the weapon's full price or half of it after the int cast; a price
                // of 1500 would give 1500 or 750.
                Assert.Contains(Collect(play, out int currency), new[] { (int)drawn[0].Price, (int)drawn[0].Price / 2 });
                Assert.Equal((int)drawn[0].Currency, currency);
            }
        }

        /// <summary>
        /// A free spin is refused while its time lies a minute ahead. Once that time is a second in
        /// the past, the spin pays 250 and moves the next free spin 6 hours on. An unpaid premium
        /// spin is refused, and so is a second spin on the ads wheel after one ad.
        /// </summary>
        [Fact]
        public void WheelSpinsFreeOnItsTimerAndForAnAdButNotUnpaid()
        {
            using (var play = AtWheel())
            {
                var player = DataHolder.Player;
                var wheel = Play.Find<WheelWindow>();
                // Writing a time a minute ahead makes the free spin not due yet.
                SetTime("spinDateTicks", DateTime.Now.AddMinutes(1));
                Tap("WheelWindow Spin 0");
                // Four seconds is enough for a spin to finish, so the wheel still being on top
                // means no prize came.
                play.Seconds(4);
                Assert.True(Shown(WindowType.WheelOfLuck));
                SetTime("spinDateTicks", DateTime.Now.AddSeconds(-1));
                SeedFor(1, 8); // the free wheel's second prize: 250 coins
                Tap("WheelWindow Spin 0");
                Assert.True(play.Until(() => Shown(WindowType.ItemRecieved)));
                AssertHoursAhead(6, "spinDateTicks");
                Assert.Equal(250, Collect(play, out int currency));

                Tap("WheelWindow PremiumRequest");
                play.Seconds(4);
                Assert.True(Shown(WindowType.WheelOfLuck));
                // The _spinning flag must be false, which confirms the unpaid premium request
                // never started a spin.
                Assert.False(Play.Get<bool>(wheel, "_spinning"));

                Tap("WheelWindow ShowAd");
                // Watching the ad brings up the ads wheel in container 1.
                Assert.True(play.Until(() => Play.Get<GameObject[]>(wheel, "_wheelTypeContainers")[1].activeSelf));
                SeedFor(7, 8); // the ads wheel's crate
                Tap("WheelWindow Spin 1");
                Assert.True(play.Until(() => Shown(WindowType.ItemRecieved)));
                Assert.Equal("Military Crate", Play.Get<Text>(Play.Find<ItemRecievedWindow>(), "_crateName").text);
                Tap("ItemRecievedWindow Recieve");
                GameObject[] containers = Play.Get<GameObject[]>(Play.Find<ItemRecievedWindow>(), "_itemContainers");
                // The first Recieve opens the crate, and its container (index 1) must go away.
                Assert.True(play.Until(() => Shown(WindowType.ItemRecieved) && !containers[1].activeSelf));

                Tap("ItemRecievedWindow Recieve");    // the crate's weapon or money
                Assert.True(play.Until(() => Shown(WindowType.WheelOfLuck)));
                Tap("WheelWindow ShowWheel 1");       // the ads wheel's tab again: one ad gave one spin
                Tap("WheelWindow Spin 1");
                play.Seconds(4);
                Assert.True(Shown(WindowType.WheelOfLuck));
            }
        }

        [Fact]
        public void ShopRefusesUnpaidPacksAndPaysTheAdItem()
        {
            using (var play = AtWheel())
            {
                var player = DataHolder.Player;
                Tap("MenuManager Show 7");
                Assert.True(play.Until(() => Shown(WindowType.Shop)));
                // GetComponentsInChildren(true) also returns items on tabs that are not shown.
                foreach (ShopItem pack in Play.Find<ShopWindow>().GetComponentsInChildren<ShopItem>(true).Where(item => !item.ForAds))
                {
                    pack.OnClick();
                }
                // Two seconds give any purchase time to land before the balances are checked:
                // coins 1000 and dollars 10, unchanged from the start.
                play.Seconds(2);
                Assert.True(Shown(WindowType.Shop));
                Assert.Equal(1000, player.Currency);
                Assert.Equal(10, player.SuperCurrency);

                Tap("ShopWindow ShowTab 2");
                Tap("ShopItem OnClick");
                Assert.True(play.Until(() => Shown(WindowType.ItemRecieved)));
                // The item on tab 2 must pay 100 with no payment asked.
                Assert.Equal(100, Collect(play, out int currency));
            }
        }

        [Fact]
        public void RewardCentrePaysFreeMoneyOnItsTimerAndMoneyForAnAd()
        {
            using (var play = AtWheel())
            {
                var box = Wire.FindAny<RewardCenterMessageBox>();
                Tap("back");    // closes the wheel over the Modes window
                Assert.True(play.Until(() => Shown(WindowType.Modes)));
                Tap("ModesWindow ShowRewardCenter");
                // With the money time a minute ahead, the first request is refused and the box
                // stays shown.
                SetTime("moneyDateTicks", DateTime.Now.AddMinutes(1));
                Tap("RewardCenterMessageBox GetFreeMoney");
                Assert.True(box.IsShown);
                SetTime("moneyDateTicks", DateTime.Now.AddSeconds(-1));
                Tap("RewardCenterMessageBox GetFreeMoney");
                Assert.True(play.Until(() => Shown(WindowType.ItemRecieved) && !box.IsShown));
                // Collecting moves the next free money 4 hours on, and the free money pays 250;
                // the ad then pays 100.
                AssertHoursAhead(4, "moneyDateTicks");
                Assert.Equal(250, Collect(play, out int currency));
                Tap("ModesWindow ShowRewardCenter");
                Tap("RewardCenterMessageBox GetMoneyForAd");
                Assert.True(play.Until(() => Shown(WindowType.ItemRecieved)));
                Assert.Equal(100, Collect(play, out currency));
            }
        }

        /// <summary>
        /// Energy starts at 3. The first free charge is ready and gives 4, then sets the next one 5
        /// hours ahead. The test then gets one unit for an ad and buys units with 10 dollars at 5
        /// each until the dollars run out.
        /// </summary>
        [Fact]
        public void EnergyFreeOnItsTimerForAnAdAndForDollarsUntilTheyRunOut()
        {
            using (var play = AtWheel())
            {
                var player = DataHolder.Player;
                Tap("back");
                Assert.True(play.Until(() => Shown(WindowType.Modes)));
                Tap("ModesWindow OnCareerButton");
                Assert.True(play.Until(() => Shown(WindowType.Career)));
                Tap("CareerWindow GetEnergyIfAvailable"); // the first is ready
                AssertHoursAhead(5, "nextEnergyTick");
                // Refused, because the timer was just set 5 hours ahead.
                Tap("CareerWindow GetEnergyIfAvailable");
                Assert.Equal(4, player.Energy);
                SetTime("nextEnergyTick", DateTime.Now.AddSeconds(-1));
                Tap("CareerWindow GetEnergyIfAvailable");
                Assert.Equal(5, player.Energy);

                // Zero energy forces the not-enough-energy prompt when a level is chosen.
                player.Energy = 0;
                Tap("CareerLevelButton ChooseThisLevel");
                Tap("YesNoCancelMessageBox OnPositive"); // Not enough energy. Get energy?
                var box = Play.Find<AddEnergyMessageBox>();
                Assert.True(box.IsShown);
                Tap("AddEnergyMessageBox ShowAdForEnergy");
                Assert.True(play.Until(() => player.Energy == 1 && !box.IsShown));
                for (int i = 0; i < 3; i++) // 5 dollars each: the third is refused
                {
                    // Each round first opens a message box, then buys. After the third, refused
                    // buy the energy box stays shown with energy 1 + 2 = 3 and 0 dollars.
                    Tap("MessageBoxManager Show 12");
                    Tap("AddEnergyMessageBox BuyEnergy");
                    play.Seconds(1);
                }
                Assert.Equal(3, player.Energy);
                Assert.Equal(0, player.SuperCurrency);
                Assert.True(box.IsShown);
            }
        }

        /// <summary>
        /// Builds PlayerData directly. AddWeapon appends an unowned ID with its level, and for an
        /// owned ID it replaces the level (301 goes from 1 to 3), so both arrays stay parallel. A
        /// weapon that is not owned has level 0. An aim type with no weapon in its slot reads -1.
        /// </summary>
        [Fact]
        public void PlayerDataKeepsWeaponsLevelsAndAnEquippedSlotPerAimType()
        {
            using (new Play())
            {
                // GameWeapons is filled from the Weapons resource folder before any lookup.
                DataHolder.GameWeapons = Resources.LoadAll<Weapon>("Weapons");
                var player = new DataHolder.PlayerData { Weapons = new[] { 101 }, WeaponLevels = new[] { 1 } };
                Assert.Equal(101, player.GetActiveWeaponID(AimType.IronSight));
                // No sniper weapon is owned yet, so the slot reads -1.
                Assert.Equal(-1, player.GetActiveWeaponID(AimType.Sniper));

                player.AddWeapon(301, 1);
                player.AddWeapon(201, 2);
                player.AddWeapon(301, 3);
                Assert.Equal(new[] { 101, 301, 201 }, player.Weapons);
                Assert.Equal(new[] { 1, 3, 2 }, player.WeaponLevels);
                Assert.Equal(0, player.GetWeaponLevel(302));
                // Owning 301 counts as owning a sniper weapon; 201 later fills the marksman slot.
                Assert.True(player.HasWeaponOfType(AimType.Sniper));
                player.SetWeapon(AimType.Sniper, 301);

                // a later load reads the slots back; an empty slot of a type owned takes that weapon
                var later = new DataHolder.PlayerData { Weapons = player.Weapons, WeaponLevels = player.WeaponLevels };
                Assert.Equal(101, later.GetActiveWeaponID(AimType.IronSight));
                Assert.Equal(301, later.GetActiveWeaponID(AimType.Sniper));
                Assert.Equal(201, later.GetActiveWeaponID(AimType.Marksman));
            }
        }

        /// <summary>A later start (the first went into the tutorial), at the wheel, which opens by itself while its spin is free.</summary>
        private static Play AtWheel()
        {
            string data;
            using (var first = new Play())
            {
                data = first.DataPath;
                // The first start must reach the main scene before it is disposed, so the folder
                // holds a finished first run.
                Assert.True(first.Until(() => SceneManager.GetActiveScene().name == "main"));
            }
            // Returned still running; each caller's using block disposes it.
            var play = new Play(data);
            Assert.True(play.Until(() => Shown(WindowType.WheelOfLuck)));
            return play;
        }

        /// <summary>The window is on top and shown, and none is on its way.</summary>
        private static bool Shown(WindowType type)
        {
            var menu = Play.Find<MenuManager>();
            var windows = Play.Get<List<BaseWindow>>(menu, "_openedWindows");
            // The Count > 0 check keeps Last() from throwing on an empty list.
            return windows.Count > 0 && windows.Last().Type == type && windows.Last().IsShown && !Play.Get<bool>(menu, "_isTransiting");
        }

        private static void Tap(string line)
        {
            // Any reply that does not start with "ok" fails the test at once.
            Assert.StartsWith("ok", Program.Execute(line));
        }

        /// <summary>Taps OK on the money shown; its value and currency (0 coins, 1 dollars), once the balance rose by it.</summary>
        private static int Collect(Play play, out int currency)
        {
            var reward = Play.Get<Reward>(Play.Find<ItemRecievedWindow>(), "_reward");
            // The type is copied into a local for the lambda. For example, a 250 coin reward with
            // 1000 coins expects a balance of 1250.
            int type = currency = reward.Type == Reward.RewardType.Currency ? 0 : 1;
            Func<int> balance = () => type == 0 ? DataHolder.Player.Currency : DataHolder.Player.SuperCurrency;
            int expected = balance() + reward.Value;
            Tap("ItemRecievedWindow Recieve");
            // Waits for the balance to reach the sum and for the received window to close.
            Assert.True(play.Until(() => balance() == expected && !Shown(WindowType.ItemRecieved)));
            return reward.Value;
        }

        /// <summary>Swipes the arsenal's list one item (1200 units) to the left and lets it settle.</summary>
        private static void SwipeToSecond(Play play, WeaponListWindow window)
        {
            play.Seconds(0.5f);
            var scroll = Play.Get<SnapScrollRect>(window, "_scrollList");
            // A drag from x 0 to -1200 is fed through begin, drag and end, and the snap list then
            // moves to the next item.
            scroll.OnBeginDrag(new PointerEventData(EventSystem.current) { position = Vector2.zero });
            var end = new PointerEventData(EventSystem.current) { position = new Vector2(-1200f, 0f) };
            scroll.OnDrag(end);
            scroll.OnEndDrag(end);
            play.Seconds(1);
        }

        /// <summary>Seeds the engine's random numbers so that the next Random.Range(0, count) gives the index.</summary>
        private static void SeedFor(int index, int count)
        {
            int seed = 0;
            // Tries seeds 0, 1, 2 and so on until the first Range(0, count) after InitState gives
            // the index.
            for (UnityEngine.Random.InitState(seed); UnityEngine.Random.Range(0, count) != index; UnityEngine.Random.InitState(++seed))
            {
            }
            // Setting the found seed again makes the game's next Range call repeat that index.
            UnityEngine.Random.InitState(seed);
        }

        private static void SetTime(string key, DateTime time)
        {
            // Stored as a string of DateTime ticks, the form AssertHoursAhead parses.
            PlayerPrefs.SetString(key, time.Ticks.ToString());
        }

        private static void AssertHoursAhead(int hours, string key)
        {
            // A window from hours - 0.01 up to hours (36 seconds of slack) accepts a timer set to
            // now plus the full span and read a moment later.
            Assert.InRange((new DateTime(long.Parse(PlayerPrefs.GetString(key))) - DateTime.Now).TotalHours, hours - 0.01, hours);
        }
    }
}
