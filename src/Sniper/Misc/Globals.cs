/*
 * Shared constants: player property names, PlayerPrefs keys, gameplay values, UI animation times,
 * and currency and career figures. Values in the PlayerPrefs region name data saved on the device,
 * so changing one leaves earlier saves under the old key unread.
 */
namespace Sniper.Misc
{
    public class Globals
    {
        #region PlayerProperties

        public const string IsPlayerReady = "IsPlayerReady";

        #endregion

        #region PlayerPrefs Keys

        public const string FinishedTournamentRewardReceived = "FinishedTournamentRewardReceived";
        public const string FinishedGlobalRatingRewardReceived = "FinishedGlobalRatingRewardReceived";
        public const string FinishedCountryRatingRewardReceived = "FinishedCountryRatingRewardReceived";

        public const string RegInTournamentKey = "tournamentRegComplete";
        /// <summary>
        /// Prefix of the per-achievement step counter key, built as achievement_ + achievement id +
        /// _steps in MobileServicesManager.
        /// </summary>
        public const string AchievementKey = "achievement_";
        public const string FBRewardKey = "FbRewardPayed";
        public const string CareerLevelProgressString = "career_lvl_";
        public const string AdditionalRoundKey = "additionalMove";

        #endregion
        #region Gameplay

        public const string MuzzleModeName = "Iron sight";
        public const string OpticalMediumModeName = "Marksman rifles";
        public const string OpticalFarModeName = "Sniper rifles";

        /// <summary>
        /// MobileServicesManager.ProcessScore counts a shot toward the Bullseye achievements when
        /// its score, truncated to int, equals this or SecondBullsEye, so 10.9 counts and 11 does
        /// not.
        /// </summary>
        public const float Bullseye = 10f;
        public const float SecondBullsEye = 12f;
        public const float MusketAimOffsetY = -0.071f;
        public const float AfterShotAnimationsTime = 3f;

        public const string FortuneCrateName = "Fortune Crate";
        #endregion

        #region UI

        public const float WindowCloseAnimationTime = 0.25f;
        public const float WindowOpenAnimationTime = 0.25f;
        public const float MessageBoxAnimationTime = 0.5f;

        #endregion

        #region Currency

        public const int SuperCurrencyPerCent = 1;
        public const int CurrencyPerSuperCurrency = 1000;

        public const int PlayerStartEnergy = 3;

        #endregion
        #region Career
        public const int CareerLevelsCount = 60;
        #endregion
    }
}
