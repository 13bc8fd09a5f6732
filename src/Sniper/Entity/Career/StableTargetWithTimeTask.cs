/*
 * Timed career task with a stationary target; after Finish is called, IsFinished returns true.
 */
namespace Sniper.Entity.Career
{
	public class StableTargetWithTimeTask : CareerTask, ITargetContaining, ITimeContaining
	{
		public float Time;
		public int TargetID;

		private bool _isFinished;

		public int GetTargetID()
		{
			return TargetID;
		}

		public float GetTime()
		{
			return Time;
		}

		public void Finish()
		{
			_isFinished = true;
		}

		public bool IsFinished()
		{
			return _isFinished;
		}
	}
}
