/*
 * Checks start-up and login across two starts on one data folder. The first start must load to
 * 100%, enter the main scene in tutorial mode with energy 3 and weapon 101, and then receive 500
 * coins. The second start must open the Modes window as the same user, with the same weapons and
 * balance, in the menu scene, and with the run count at 2.
 */
using Host;
using Sniper.Entity;
using Sniper.GameModes;
using Sniper.Menu;
using Sniper.Misc;
using Sniper.Networking;
using Sniper.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Sniper.Tests
{
    /// <summary>J01 start-up and login.</summary>
    public class StartTests
    {
        [Fact]
        public void FirstStartCountsItsStepsAndGoesIntoTheTutorialThenALaterStartReachesModesAsTheSamePlayer()
        {
            string data;
            DataHolder.PlayerData first;
            using (var play = new Play())
            {
                data = play.DataPath;
                var preparation = Play.Find<PreparationWindow>();
                Assert.True(play.Until(() => SceneManager.GetActiveScene().name == "main"));
                Assert.Equal("Loading 100%", Play.Get<Text>(preparation, "_loadintText").text);
                Assert.Equal(ModeType.Tutorial, MatchInformation.Instance.GameMode.GetModeType());
                Assert.Equal(3, DataHolder.Player.Energy);
                Assert.Equal(101, DataHolder.Player.Weapons[0]);
                bool paid = false;
                // The callback sets paid, so waiting on it ensures the 500 coins landed before
                // disposal and the second start's Currency can be compared.
                CommonUtils.ChangePlayerBalance(500, 0, "test", false, () => paid = true);
                Assert.True(play.Until(() => paid));
                first = DataHolder.Player;
            }
            using (var play = new Play(data))   // its own new server stand-in, on the same data folder
            {
                Assert.True(play.Until(() => Play.Find<ModesWindow>().IsShown));
                Assert.Equal(first.ID, RequestManager.UserID);
                Assert.Equal(first.Weapons, DataHolder.Player.Weapons);
                Assert.Equal(first.Currency, DataHolder.Player.Currency);
                Assert.Equal(BaseWindow.WindowType.Modes, MenuManager.CurrentWindow);
                Assert.Equal("menu", SceneManager.GetActiveScene().name);
                // Each start adds one to "runs", so two starts read 2.
                Assert.Equal(2, PlayerPrefs.GetInt("runs"));
            }
        }
    }
}
