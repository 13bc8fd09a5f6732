// Stands in for the Unity engine's social API (UnityEngine.SocialPlatforms): ILocalUser and IAchievement, as the Google Play Games stand-in hands them out.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        string id { get; }

        string userName { get; }
    }

    public interface IAchievement
    {
        string id { get; }

        bool completed { get; }

        /// <summary>When it was unlocked; DateTime.MinValue while locked.</summary>
        DateTime lastReportedDate { get; }
    }
}
