using System.Collections;
using Sniper.Controllers;
using Sniper.Entity;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

namespace Sniper.Weapons
{
	/// <summary>
	/// Turns the main camera (the sight) by the on-screen joystick while a shot may be made.
	/// The local player and the bot (AI drags the same joystick) aim through it.
	/// Horizontal +1 turns right (yaw grows), Vertical +1 looks up (pitch, euler x, falls).
	/// </summary>
	public class AimController : Initializable
	{
		public const string HorizontalAxis = "Horizontal";
		public const string VerticalAxis = "Vertical";

		[Tooltip("Предел наклона прицела вверх и вниз, в градусах.")]
		[SerializeField] private float _pitchLimit = 80f;

		private Transform _camTransform;
		private Vector2 _interference;
		private Vector2 _interferenceDirection;
		private float _interferenceTimer;

		public override IEnumerator Init(object data = null)
		{
			_camTransform = Camera.main.transform;
			_interference = Vector2.zero;
			_interferenceTimer = 0f;
			yield return null;
		}

		private void Update()
		{
			Weapon weapon = WeaponController.CurrentWeapon;
			if (_camTransform == null || weapon == null || !MatchController.CanShoot)
			{
				return;
			}
			//Ход соперника по сети: камеру поворачивает PhotonCameraRotation
			if (MainSceneManager.Online && MatchController.ActivePlayerID != PhotonNetwork.player.ID)
			{
				return;
			}

			Vector2 input = new Vector2(CrossPlatformInputManager.GetAxis(HorizontalAxis), CrossPlatformInputManager.GetAxis(VerticalAxis));
			if (input.magnitude > 1f)
			{
				input = input.normalized;
			}
			input += UpdateInterference(weapon) * weapon.InterferenceStrength;

			//Скорость от минимальной до максимальной по отклонению стика, с поправкой на оптику
			float step = Mathf.Lerp(weapon.ActiveRotationSpeedMin, weapon.ActiveRotationSpeedMax, input.magnitude)
				* WeaponController.Compensation * Time.deltaTime;

			Vector3 euler = _camTransform.rotation.eulerAngles;
			float pitch = Mathf.Clamp(Mathf.DeltaAngle(0f, euler.x) - input.y * step, -_pitchLimit, _pitchLimit);
			float yaw = euler.y + input.x * step;
			_camTransform.rotation = Quaternion.Euler(pitch, yaw, 0f);
		}

		/// <summary>Wandering of the sight: a unit vector that turns to a new random direction Tortuosity times a second.</summary>
		private Vector2 UpdateInterference(Weapon weapon)
		{
			_interferenceTimer += Time.deltaTime;
			if (_interferenceTimer * weapon.Tortuosity >= 1f || _interferenceDirection.magnitude == 0f)
			{
				float angle = UnityEngine.Random.Range(0f, 2f * Mathf.PI);
				_interferenceDirection = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
				_interferenceTimer = 0f;
			}
			_interference = Vector2.Lerp(_interference, _interferenceDirection, Time.deltaTime * 3f * Mathf.Max(1, weapon.Tortuosity));
			return _interference;
		}
	}
}
