// Stands in for the BansheeGz BGSpline package: BGCcMath, the component beside a BGCurve that answers positions along it and its length.
using BansheeGz.BGSpline.Curve;
using UnityEngine;

namespace BansheeGz.BGSpline.Components
{
	/// <summary>
	/// Maths of the BGCurve on the same GameObject: positions by distance or by distance ratio (0 = first point,
	/// 1 = the end; a closed curve ends back at its first point) and lengths. Positions are world positions unless
	/// useLocal asks for the curve's local space; distances and ratios outside the curve are clamped to it.
	/// </summary>
	public class BGCcMath : MonoBehaviour
	{
		private BGCurve _curve;
		private BGCurveBaseMath _math;

		public BGCurve Curve
		{
			get
			{
				BGCurve curve = GetComponent<BGCurve>();
				if (!ReferenceEquals(curve, _curve))
				{
					_curve = curve;
					_math = curve == null ? null : new BGCurveBaseMath(curve);
				}
				return _curve;
			}
		}

		private BGCurveBaseMath Math
		{
			get
			{
				return Curve == null ? null : _math;
			}
		}

		/// <summary>The length from the first point to the point with this index; with no index (−1), the whole length.</summary>
		public float GetDistance(int pointIndex = -1)
		{
			return pointIndex < 0 ? Math.GetDistance() : Math.GetDistance(pointIndex);
		}

		public Vector3 CalcByDistance(BGCurveBaseMath.Field field, float distance, bool useLocal = false)
		{
			Vector3 local = Math.CalcPositionLocalByDistance(distance);
			return useLocal ? local : Curve.transform.TransformPoint(local);
		}

		public Vector3 CalcByDistanceRatio(BGCurveBaseMath.Field field, float ratio, bool useLocal = false)
		{
			return CalcByDistance(field, Mathf.Clamp01(ratio) * Math.GetDistance(), useLocal);
		}

		public Vector3 CalcPositionByDistanceRatio(float ratio, bool useLocal = false)
		{
			return CalcByDistanceRatio(BGCurveBaseMath.Field.Position, ratio, useLocal);
		}
	}
}
