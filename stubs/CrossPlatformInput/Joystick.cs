// Stands in for Unity Standard Assets' CrossPlatformInput: the on-screen Joystick that turns a drag into the virtual axes.
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityStandardAssets.CrossPlatformInput
{
	public class Joystick : MonoBehaviour, IPointerUpHandler, IDragHandler
	{
		public enum AxisOption
		{
			Both,
			OnlyHorizontal,
			OnlyVertical
		}

		/// <summary>How far (in the stick's position units) a drag counts; a larger offset gives the full axis value.</summary>
		public int MovementRange = 100;
		public AxisOption axesToUse = AxisOption.Both;
		public string horizontalAxisName = "Horizontal";
		public string verticalAxisName = "Vertical";

		private Vector3 _startPos;
		private bool _hasStart;

		private bool UseX
		{
			get { return axesToUse == AxisOption.Both || axesToUse == AxisOption.OnlyHorizontal; }
		}

		private bool UseY
		{
			get { return axesToUse == AxisOption.Both || axesToUse == AxisOption.OnlyVertical; }
		}

		private void Start()
		{
			RememberStart();
		}

		private void OnEnable()
		{
			ZeroAxes();
		}

		private void OnDisable()
		{
			ZeroAxes();
		}

		private void RememberStart()
		{
			if (!_hasStart)
			{
				_startPos = transform.position;
				_hasStart = true;
			}
		}

		/// <summary>Axes from the pointer's offset to the stick's start, each clamped to MovementRange and divided by it.</summary>
		public void OnDrag(PointerEventData data)
		{
			RememberStart();
			float range = MovementRange;
			Vector3 offset = Vector3.zero;
			if (UseX)
			{
				offset.x = Mathf.Clamp(data.position.x - _startPos.x, -range, range);
			}
			if (UseY)
			{
				offset.y = Mathf.Clamp(data.position.y - _startPos.y, -range, range);
			}
			transform.position = _startPos + offset;
			if (UseX)
			{
				CrossPlatformInputManager.SetAxis(horizontalAxisName, offset.x / range);
			}
			if (UseY)
			{
				CrossPlatformInputManager.SetAxis(verticalAxisName, offset.y / range);
			}
		}

		public void OnPointerUp(PointerEventData data)
		{
			if (_hasStart)
			{
				transform.position = _startPos;
			}
			ZeroAxes();
		}

		private void ZeroAxes()
		{
			if (UseX)
			{
				CrossPlatformInputManager.SetAxis(horizontalAxisName, 0f);
			}
			if (UseY)
			{
				CrossPlatformInputManager.SetAxis(verticalAxisName, 0f);
			}
		}
	}
}
