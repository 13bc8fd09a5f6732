// Stands in for the BansheeGz BGSpline package: BGCurvePoint, one point of a BGCurve with optional Bezier control handles.
using UnityEngine;

namespace BansheeGz.BGSpline.Curve
{
	/// <summary>
	/// A point of a BGCurve. PositionLocal is in the curve's local space; the control handles are offsets from the point
	/// (ControlFirst: the handle before the point, ControlSecond: the one after it), used unless ControlType is Absent.
	/// </summary>
	public class BGCurvePoint
	{
		public enum ControlTypeEnum
		{
			/// <summary>No handles: the segments at this point are straight unless the other end has handles.</summary>
			Absent,
			/// <summary>Handles mirror each other: setting one sets the other to its opposite.</summary>
			BezierSymmetrical,
			/// <summary>Handles set separately.</summary>
			BezierIndependent
		}

		private Vector3 _positionLocal;
		private ControlTypeEnum _controlType;
		private Vector3 _controlFirstLocal;
		private Vector3 _controlSecondLocal;

		public BGCurvePoint(BGCurve curve, Vector3 position)
			: this(curve, position, ControlTypeEnum.Absent, Vector3.zero, Vector3.zero)
		{
		}

		/// <summary>position in the curve's local space; control1/control2: handle offsets from the point.</summary>
		public BGCurvePoint(BGCurve curve, Vector3 position, ControlTypeEnum controlType, Vector3 control1, Vector3 control2)
		{
			Curve = curve;
			_positionLocal = position;
			_controlType = controlType;
			_controlFirstLocal = control1;
			_controlSecondLocal = control2;
		}

		public BGCurve Curve { get; internal set; }

		public ControlTypeEnum ControlType
		{
			get { return _controlType; }
			set
			{
				_controlType = value;
				Changed();
			}
		}

		public Vector3 PositionLocal
		{
			get { return _positionLocal; }
			set
			{
				_positionLocal = value;
				Changed();
			}
		}

		public Vector3 PositionWorld
		{
			get { return Curve.transform.TransformPoint(_positionLocal); }
			set { PositionLocal = Curve.transform.InverseTransformPoint(value); }
		}

		/// <summary>The handle before the point, as an offset from it in the curve's local space.</summary>
		public Vector3 ControlFirstLocal
		{
			get { return _controlFirstLocal; }
			set
			{
				_controlFirstLocal = value;
				if (_controlType == ControlTypeEnum.BezierSymmetrical)
				{
					_controlSecondLocal = -value;
				}
				Changed();
			}
		}

		/// <summary>The handle after the point, as an offset from it in the curve's local space.</summary>
		public Vector3 ControlSecondLocal
		{
			get { return _controlSecondLocal; }
			set
			{
				_controlSecondLocal = value;
				if (_controlType == ControlTypeEnum.BezierSymmetrical)
				{
					_controlFirstLocal = -value;
				}
				Changed();
			}
		}

		/// <summary>The world position of the handle before the point.</summary>
		public Vector3 ControlFirstWorld
		{
			get { return Curve.transform.TransformPoint(_positionLocal + _controlFirstLocal); }
			set { ControlFirstLocal = Curve.transform.InverseTransformPoint(value) - _positionLocal; }
		}

		/// <summary>The world position of the handle after the point.</summary>
		public Vector3 ControlSecondWorld
		{
			get { return Curve.transform.TransformPoint(_positionLocal + _controlSecondLocal); }
			set { ControlSecondLocal = Curve.transform.InverseTransformPoint(value) - _positionLocal; }
		}

		private void Changed()
		{
			if (Curve != null)
			{
				Curve.Changed();
			}
		}
	}
}
