using System.Linq;
using Sniper.Controllers;
using Sniper.Entity;
using Sniper.Menu;
using Sniper.Menu.CustomUI;
using Sniper.Misc;
using Sniper.Weapons;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;

namespace Sniper.Tests
{
    /// <summary>The aim controller: the joystick turns the main camera while a shot may be made; the bot aims through it.</summary>
    public class AimTests
    {
        [Fact]
        public void StickTurnsTheCameraAtTheWeaponsSpeedOnlyWhileAShotMayBeMade()
        {
            using (var play = new Play())
            {
                Assert.True(play.Until(() => Play.Find<AimController>() != null && !MatchController.CanShoot));
                Vector3 stick = Play.Find<Joystick>().transform.position;
                Quaternion before = Camera.main.transform.rotation;
                Drag(stick, 100f, 100f);   // held before the first move: nothing moves
                Assert.True(play.Until(() => MatchController.CanShoot));
                Assert.Equal(before, Camera.main.transform.rotation);
                Drag(stick, 0f, 0f);

                // Full deflection: between the weapon's speeds (and the wandering's share); right turns yaw up, up turns pitch down.
                Weapon weapon = WeaponController.CurrentWeapon;
                float strength = weapon.InterferenceStrength, comp = WeaponController.Compensation;
                float min = weapon.ActiveRotationSpeedMin * comp, max = weapon.ActiveRotationSpeedMax * comp * (1f + strength);
                Vector3 right = Turn(play, stick, 100f, 0f);
                Assert.InRange(right.y, min, max);
                Assert.InRange(Mathf.Abs(right.x), 0f, strength * max);
                Assert.InRange(-Turn(play, stick, 0f, 100f).x, min, max);
                Assert.InRange(Turn(play, stick, 50f, 0f).y, strength * max, right.y * 0.9f);   // half way: slower

                // Released: only the wandering remains.
                float wander = strength * Mathf.Lerp(weapon.ActiveRotationSpeedMin, weapon.ActiveRotationSpeedMax, strength) * comp;
                Assert.InRange(Turn(play, stick, 0f, 0f).magnitude, 0.01f, wander * 1.01f);

                Play.Find<UIController>().OnClickDispatch("Shoot");
                before = Camera.main.transform.rotation;
                Drag(stick, -100f, 100f);   // held while the hit is shown: nothing moves
                play.Seconds(2f);
                Assert.False(MatchController.CanShoot);
                Assert.Equal(before, Camera.main.transform.rotation);
            }
        }

        [Fact]
        public void TheBotsShotLandsOnTheTarget()
        {
            using (var play = MatchTests.Later())
            {
                DataHolder.Player.Experience = 5950;   // level 15: below level 3 the bot aims off on purpose
                Play.Find<ModesWindow>().OnModePicked((int)AimType.IronSight);
                Assert.True(play.Until(() => MenuManager.CurrentWindow == BaseWindow.WindowType.Levels));
                play.Seconds(0.5f);
                Play.Find<MultiplayerLevelsWindow>().GetComponentsInChildren<LevelButton>(true).First(b => b.Level.ID == 1).OnLevelChosen();
                Assert.True(play.Until(() => SceneManager.GetActiveScene().name == "main" && MatchController.CanShoot, 40f));
                Assert.True(MatchInformation.Instance.Players[1].IsAI);

                // The player's move times out; the bot drags the joystick onto the target and shoots.
                Assert.True(play.Until(() => MatchController.ActivePlayerID == 1 && MatchController.CanShoot, 30f));
                Quaternion before = Camera.main.transform.rotation;
                Assert.True(play.Until(() => !MatchController.CanShoot, 30f));
                Assert.NotEqual(before, Camera.main.transform.rotation);
                Assert.InRange(MatchInformation.Instance.Players[1].CurrentScore, 1f, 10f);
            }
        }

        /// <summary>Holds the stick at the offset for a second, then releases it: the camera's turn in degrees a second (pitch x, yaw y).</summary>
        private static Vector3 Turn(Play play, Vector3 stick, float x, float y)
        {
            Vector3 before = Camera.main.transform.rotation.eulerAngles;
            float start = Time.time;
            Drag(stick, x, y);
            play.Seconds(1f);
            Vector3 after = Camera.main.transform.rotation.eulerAngles;
            Drag(stick, 0f, 0f);
            return new Vector3(Mathf.DeltaAngle(before.x, after.x), Mathf.DeltaAngle(before.y, after.y), 0f) / (Time.time - start);
        }

        /// <summary>The pointer at the offset from the stick's rest position; (0, 0) lets go.</summary>
        private static void Drag(Vector3 stick, float x, float y)
        {
            var pointer = new PointerEventData(EventSystem.current) { position = stick + new Vector3(x, y, 0f) };
            if (x == 0f && y == 0f)
            {
                Play.Find<Joystick>().OnPointerUp(pointer);
            }
            else
            {
                Play.Find<Joystick>().OnDrag(pointer);
            }
        }
    }
}
