// Stands in for the BansheeGz BGSpline package: BGCurveBaseMath, the length table of a BGCurve (sampled segments) and its Field flags.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BansheeGz.BGSpline.Curve
{
	/// <summary>
	/// Approximates a curve by sampled segments in its local space: a straight line between two points without handles,
	/// a cubic Bezier (sampled) where either end has handles; a closed curve adds the segment from the last point to the first.
	/// Distances are measured in the curve's local space.
	/// </summary>
	public class BGCurveBaseMath
	{
		[Flags]
		public enum Field
		{
			Position = 1
		}

		/// <summary>Samples per Bezier segment.</summary>
		private const int BezierSamples = 40;

		private readonly BGCurve _curve;
		private int _builtVersion = -1;
		private readonly List<Vector3> _samples = new List<Vector3>();
		private readonly List<float> _distances = new List<float>();
		private readonly List<float> _pointDistances = new List<float>();

		public BGCurveBaseMath(BGCurve curve)
		{
			_curve = curve;
		}

		public BGCurve Curve
		{
			get { return _curve; }
		}

		/// <summary>The whole length of the curve.</summary>
		public float GetDistance()
		{
			Build();
			return _distances.Count == 0 ? 0f : _distances[_distances.Count - 1];
		}

		/// <summary>The length along the curve from its first point to the point with this index.</summary>
		public float GetDistance(int pointIndex)
		{
			Build();
			return _pointDistances[pointIndex];
		}

		/// <summary>The local position at this distance from the first point (clamped to the curve).</summary>
		public Vector3 CalcPositionLocalByDistance(float distance)
		{
			Build();
			if (_samples.Count == 0)
			{
				return Vector3.zero;
			}
			float total = _distances[_distances.Count - 1];
			distance = Mathf.Clamp(distance, 0f, total);
			int hi = _distances.BinarySearch(distance);
			if (hi >= 0)
			{
				return _samples[hi];
			}
			hi = ~hi;
			if (hi >= _samples.Count)
			{
				return _samples[_samples.Count - 1];
			}
			int lo = hi - 1;
			float span = _distances[hi] - _distances[lo];
			float t = (distance - _distances[lo]) / span;
			return Vector3.Lerp(_samples[lo], _samples[hi], t);
		}

		private void Build()
		{
			if (_builtVersion == _curve.Version)
			{
				return;
			}
			_builtVersion = _curve.Version;
			_samples.Clear();
			_distances.Clear();
			_pointDistances.Clear();

			BGCurvePoint[] points = _curve.Points;
			if (points.Length == 0)
			{
				return;
			}
			_samples.Add(points[0].PositionLocal);
			_distances.Add(0f);
			_pointDistances.Add(0f);
			int segments = _curve.Closed ? points.Length : points.Length - 1;
			for (int i = 0; i < segments; i++)
			{
				BGCurvePoint from = points[i];
				BGCurvePoint to = points[(i + 1) % points.Length];
				bool bezier = from.ControlType != BGCurvePoint.ControlTypeEnum.Absent
					|| to.ControlType != BGCurvePoint.ControlTypeEnum.Absent;
				if (bezier)
				{
					Vector3 p0 = from.PositionLocal;
					Vector3 p3 = to.PositionLocal;
					Vector3 p1 = from.ControlType != BGCurvePoint.ControlTypeEnum.Absent ? p0 + from.ControlSecondLocal : p0;
					Vector3 p2 = to.ControlType != BGCurvePoint.ControlTypeEnum.Absent ? p3 + to.ControlFirstLocal : p3;
					for (int k = 1; k <= BezierSamples; k++)
					{
						AddSample(Bezier(p0, p1, p2, p3, k / (float)BezierSamples));
					}
				}
				else
				{
					AddSample(to.PositionLocal);
				}
				if (i + 1 < points.Length)
				{
					_pointDistances.Add(_distances[_distances.Count - 1]);
				}
			}
		}

		private void AddSample(Vector3 position)
		{
			Vector3 last = _samples[_samples.Count - 1];
			float length = Vector3.Distance(last, position);
			if (length <= 0f)
			{
				return;
			}
			_samples.Add(position);
			_distances.Add(_distances[_distances.Count - 1] + length);
		}

		private static Vector3 Bezier(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
		{
			float u = 1f - t;
			return p0 * (u * u * u) + p1 * (3f * u * u * t) + p2 * (3f * u * t * t) + p3 * (t * t * t);
		}
	}
}
