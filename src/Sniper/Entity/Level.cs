/*
 * ScriptableObject describing a multiplayer level: aim type, entry level, target rules for each
 * round, target placement, scene assets, fee and experience rewards.
 */
using UnityEngine;

namespace Sniper.Entity
{
	public class Level : ScriptableObject
	{
		public string Name;
		public string CountryName;
		public Color CountryNameColor;
		public int ID;
		public AimType UsedAimType;
		public int MinEnterLevel;

		#region rules 
		/// <summary>
		/// Read by index together with TargetChangeMoves, so Targets[i] pairs with the move number
		/// TargetChangeMoves[i].
		/// </summary>
		[Header("размерность Targets и TargetChangeMoves должна быть одинаковой")]
		public int[] Targets; // индекс соответствует игре. ID мишени
		public int[] TargetChangeMoves;   // номера первых ходов, на которых нужно менять мишень
		[Header("Ходы, на которых цель должна двигаться(с нуля)")]
		public int[] MovingTargetRounds;
		[Header("кривые, по которым цель двигается. соответствует MovingTargetRounds")]
		public int[] CurveIDs;
		[Header("у массивов должна быть одинаковая размерность")]
		public float[] Distances;
		public Vector2[] TargetPositions;  //  настройки положения цели
		public Vector3[] TargetRotations;
		public Vector3[] TargetScales;
		#endregion

		public string SkyboxPath;
		public Texture2D Preview;
		public string BackgroundPath;
		public string BackgroundSoundPath;
		public int Fee;
		public int WinExp;
		public int LoseExp;
	}
}
