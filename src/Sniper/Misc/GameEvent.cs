/*
 * Enumerates match event codes stored in a byte, each pinned to an explicit number from 0 to 24.
 */
namespace Sniper.Misc
{
    /// <summary>
    /// The byte base caps codes at 255, and explicit values keep existing codes unchanged if
    /// members are reordered.
    /// </summary>
    public enum GameEvent : byte
    {
        BothPlayersReady = 0,
        InitStarted = 1,
        MatchStarted = 2,
        ReportPlayerInited = 3,
        Shoot = 4,
        OnShot = 5,
        UpdateScores = 6,
        WeaponReady = 7,
        MoveEnded = 8,
        PlayerInitiating = 9,
        ShowWeapon = 10,
        HideWeapon = 11,
        WeaponHidden = 12,
        ControlPlayerUI = 13,
        ShowTargetZoomed = 14,
        AfterShotAnimationsFinished = 15,
        MatchFinished = 16,
        MatchResultsReady = 17,
        StartOfflineMatch = 18,
        InitTarget = 19,
        TargetInited = 20,
        SyncViewRotation = 21,
        AchievementUnlocked = 22,
        AchievementReadyToShow = 23,
        OfflinePlayerReady = 24,
    }
}
