/*
 * Career task with a moving target and a fixed number of shots; each shot picks its movement curve
 * from CurveIDs by shot index.
 */
using UnityEngine;

namespace Sniper.Entity.Career
{
	public class MovingTargetNoTimeTask : CareerTask, ITargetContaining, IShotContaining
	{
		public int Shots;
		public int TargetID;
		[Header("индекс соответствует номеру выстрела")]
		public int[] CurveIDs;
		[Range(0, 1)]
		public float TargetMoveSpeed = 0.05f;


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
