/*
 * Declares small interfaces that let career items report shot counts, target ids and time.
 */
namespace Sniper.Entity.Career
{
	public interface IShotContaining
	{
		int GetShotsCount();
	}
}

namespace Sniper.Entity.Career
{
	public interface ITargetContaining
	{
		int GetTargetID();
	}

	public interface ITimeContaining
	{
		float GetTime();

		void Finish();

		bool IsFinished();
	}
	
}
