using Sniper.Misc;

namespace Sniper.Networking.Responses
{
	/// <summary>
	/// The global rating of the period before, read and shown as the finished tournament is.
	/// </summary>
	public class GetFinishedGlobalRatingResponse : GetFinishedTournamentResponse
	{
		protected override string Title { get { return "Global rating"; } }

		protected override string RewardReceivedKey { get { return Globals.FinishedGlobalRatingRewardReceived; } }
	}
}
