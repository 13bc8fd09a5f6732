/*
 * Career task with a stationary target and a fixed number of shots.
 */
namespace Sniper.Entity.Career
{
	public class StableTargetNoTimeTask : CareerTask, ITargetContaining, IShotContaining
	{
		public int Shots;
		public int TargetID;


		public int GetShotsCount()
		{
			return Shots;
		}

		public int GetTargetID()
		{
			return TargetID;
		}
	}
}
