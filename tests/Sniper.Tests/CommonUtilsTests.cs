/*
 * Checks three groups of static helpers in CommonUtils: experience thresholds against the level
 * they belong to, hex colour strings against the Color32 bytes they convert to, and achievement
 * ids against their step counts and reward lookup.
 */
using Sniper.Utils;
using UnityEngine;
using Xunit;

namespace Sniper.Tests
{
    public class CommonUtilsTests
    {
        [Fact]
        public void LevelAndBarAgreeAtEveryThreshold()
        {
            Assert.Equal(1, CommonUtils.ExpToLevel(0));
            // Stepping by 7 samples every experience value from 0 to 29995 without testing each
            // one.
            for (int exp = 0; exp < 30000; exp += 7)
            {
                int level = CommonUtils.ExpToLevel(exp);
                int start = CommonUtils.GetExpToCutOff(exp);
                int end = CommonUtils.GetExpCap(exp);
                // GetExpToCutOff gives the first experience value of the current level (inclusive)
                // and GetExpCap the first value of the next level (exclusive), so exp must lie in
                // [start, end - 1].
                Assert.InRange(exp, start, end - 1);
                Assert.Equal(level, CommonUtils.ExpToLevel(start));
                Assert.Equal(level + 1, CommonUtils.ExpToLevel(end));
                Assert.Equal(level, CommonUtils.ExpToLevel(end - 1));
            }
        }

        [Fact]
        public void ZoneColoursComeBackAsTheirBytes()
        {
            for (int value = 0; value < 256; value++)
            {
                // Red counts up while blue counts down, so every byte value appears in both
                // channels; for example, value 16 gives "1080EF".
                string hex = value.ToString("X2") + "80" + (255 - value).ToString("X2");
                // The hex string has only six digits, so the expected alpha is 255.
                Assert.Equal(new Color32((byte)value, 0x80, (byte)(255 - value), 255), CommonUtils.ConvertColorToColor32(CommonUtils.HexToColor(hex)));
            }
        }

        [Fact]
        public void AchievementStepsAndRewardsFollowTheirIds()
        {
            Assert.Equal(10, CommonUtils.GetAchievementSteps(GPGSIds.achievement_youre_gonna_go_far));
            Assert.Equal(100, CommonUtils.GetAchievementSteps(GPGSIds.achievement_master_of_bullseyes));
            Assert.Equal(1, CommonUtils.GetAchievementSteps(GPGSIds.achievement_welcome));
            Assert.True(CommonUtils.GetRewardValue(GPGSIds.achievement_first_win, out int coins, out int dollars));
            // An id without a reward returns false and still assigns both out values; they must
            // add up to zero.
            Assert.False(CommonUtils.GetRewardValue("unknown", out coins, out dollars));
            Assert.Equal(0, coins + dollars);
        }
    }
}
