/*
 * Timed career task with one moving target following a single curve; Finish sets the flag that
 * IsFinished then reports as true.
 */
using UnityEngine;

namespace Sniper.Entity.Career
{
	public class MovingTargetWithTimeTask : CareerTask, ITargetContaining, ITimeContaining
	{
		public float Time;
		public int TargetID;
		public int CurveID;
		[Range(0, 1)]
		public float TargetMoveSpeed;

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
