/*
 * Abstract ScriptableObject with one career mission's scene setup, rewards and star thresholds;
 * concrete tasks add a target plus a shot count or a time limit.
 */
using UnityEngine;

namespace Sniper.Entity.Career
{
	public abstract class CareerTask : ScriptableObject
	{
		public string Name;
		public int ID;
		public bool IsHard;
		public AimType UsedAimType;
		public string SkyboxPath;
		public string BackgroundSoundPath;
		public string BackgroundPath;
		public int[] Distances;
		public Vector2[] TargetPositions;
		public Vector3[] TargetRotations;
		public Vector3[] TargetScales;
		public int RewardCurrency;
		public int RewardXp;

		#region временное решение - значения очков за звёзды в определённом диапазоне
		[Header("размерность 3 - количество звёзд")]
		public float[] Goals;

		public virtual bool IsMinGoalReached(float score)
		{
			return score >= Goals[0];
		}

		public virtual bool IsTopGoalReahed(float score)
		{
			return score >= Goals[Goals.Length - 1];
		}

		/// <summary>
		/// Counts goals met from the first, stopping at the first missed. With Goals 100, 200, 300,
		/// a score of 250 gives 2 and 50 gives 0; empty Goals gives 0.
		/// </summary>
		public virtual int GetStars(float score)
		{
			int stars = -1;
			for (int i = 0; i < Goals.Length; i++)
			{
				if (score >= Goals[i])
				{
					stars = i;
				}
				else
				{
					break;
				}
			}
			return stars + 1;
		}
		#endregion
	}
}
