// Stands in for the BansheeGz BGSpline package: BGCurve, a curve component made of points (open or closed).
using System.Collections.Generic;
using UnityEngine;

namespace BansheeGz.BGSpline.Curve
{
	/// <summary>
	/// A curve through its points, in the order added; a closed curve also joins the last point to the first.
	/// Point positions are kept in the curve's local space (relative to its transform).
	/// </summary>
	public class BGCurve : MonoBehaviour
	{
		private readonly List<BGCurvePoint> _points = new List<BGCurvePoint>();
		private bool _closed;

		/// <summary>Raised on every change of the points or of Closed; BGCurveBaseMath rebuilds its table from it.</summary>
		internal int Version { get; private set; }

		public bool Closed
		{
			get { return _closed; }
			set
			{
				if (_closed != value)
				{
					_closed = value;
					Changed();
				}
			}
		}

		public BGCurvePoint[] Points
		{
			get { return _points.ToArray(); }
		}

		public int PointsCount
		{
			get { return _points.Count; }
		}

		public BGCurvePoint this[int index]
		{
			get { return _points[index]; }
		}

		public void AddPoint(BGCurvePoint point)
		{
			point.Curve = this;
			_points.Add(point);
			Changed();
		}

		public void Clear()
		{
			_points.Clear();
			Changed();
		}

		internal void Changed()
		{
			Version++;
		}
	}
}
