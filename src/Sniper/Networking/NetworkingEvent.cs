/*
 * Enumerates networking and account events using implicit int values counted from zero in
 * declaration order.
 */
namespace Sniper.Networking
{
    /// <summary>
    /// Inserting a member shifts every later value; for example InMainMenu is 27 now and would
    /// become 28 after any insertion above it.
    /// </summary>
    public enum NetworkingEvent
    {
        Initiate,
        VersionVerified,
        Registrated,
        Authenticated,
        AuthenticationFailed,
        PlayerInfoReceived,
        QuestRequestCompleted,
        CurrentTournamentRequestCompleted,
        FinishedTournamentRequestCompleted,
        FinishedGlobalRatingRequestCompleted,
        FinishedCountryRatingRequestCompleted,
        GlobalRatingRequestCompleted,
        CountryRatingRequestCompleted,
        ConnectedToGameServices,
        OnCountryChanged,
        OnMatchFinished,
        OnMatchStarted,
        WeaponReceived,
        QuestComplete,
        UpdateData,
        Disconnect,
        ItemBought,
        CrateOpened,
        FBLogin,
        FBLogout,
        AchievementUnlocked,
        Mock,
        InMainMenu,
    }
}
