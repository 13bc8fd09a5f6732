/*
 * Turns each Shoot event into a bullet hole on the target and reports where the hit landed. It
 * points the main camera along the received angles and, when the target is beyond the weapon's
 * sighting range, adds a downward aim offset read from a spline. It then raycasts from the camera,
 * parents a hole to the target and broadcasts OnShot with the hit position normalized to the
 * target's box collider. Init must run first, because it supplies the target transform and the
 * hole list that ClearTarget and UpdateHolePositions work on. ShowTargetZoomed and
 * DisableSecondCam slide a zoom view of the latest hole in and out, then dispatch
 * AfterShotAnimationsFinished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Sniper.Misc;
using BansheeGz.BGSpline.Curve;
using BansheeGz.BGSpline.Components;

namespace Sniper.Controllers 
{ 
	public class ShootController : Sniper.Entity.Initializable
	{
		[SerializeField]	private Transform 				_camTransform;
		[SerializeField]	private Transform 				_aimTransform;
		[SerializeField]	private GameObject				_bulletHolePrefab;
		[SerializeField]	private RectTransform			_gun;

		[SerializeField]	private GameObject				_secondCamera;
		[SerializeField]	private GameObject				_secondCameraRT;

		/// <summary>
		/// Saved in Init so the zoom panel can be slid off screen and returned to exactly this
		/// position.
		/// </summary>
		private Vector3									_initSecondCameraRtParentPosition;
		[SerializeField]	private BGCurve					_bulletTrajectory;
		private BGCcMath 								_curveMath;
		[SerializeField]	private Color[]					_bulletColors;
		private Transform								_targetTransform;

		/// <summary>
		/// Most recent hole, whose child sprite stays green until the next shot recolors it.
		/// </summary>
		private GameObject								_lastHit;
		/// <summary>
		/// Picks that recolor: _bulletColors[0] if the shooter was the local player (online) or a
		/// human (offline), otherwise _bulletColors[1].
		/// </summary>
		private bool									_lastHitByLocalPlayer;

		/// <summary>
		/// data must be the target Transform, because every new hole is parented to it.
		/// </summary>
		public override IEnumerator Init(object data = null)
		{
			_targetTransform 		= (Transform)data;
			
			_bulletHoles			= new List<GameObject>();
			_curveMath 				= _bulletTrajectory.GetComponent<BGCcMath>();
			_initSecondCameraRtParentPosition = _secondCameraRT.transform.parent.position;

			Observer.Subscribe(Sniper.Misc.GameEvent.Shoot, Shoot);
			Observer.Subscribe(Sniper.Misc.GameEvent.TargetInited, ClearTarget);
			Observer.Subscribe(Sniper.Misc.GameEvent.InitTarget, UpdateHolePositions);
			Observer.Subscribe(Sniper.Misc.GameEvent.ShowTargetZoomed, ShowTargetZoomed);

			yield return null;
		}

		void OnDestroy()
		{
			Observer.Unsubscribe(Shoot);
			Observer.Unsubscribe(ClearTarget);
			Observer.Unsubscribe(ShowTargetZoomed);
			Observer.Unsubscribe(UpdateHolePositions);
		}

		private void Shoot(object args)
		{
			if (!MatchController.CanShoot)
			{
				return;
			}

			SoundManager.PlaySound(WeaponController.CurrentWeapon.ShotSound);
			
			// Online, args is an object[] with the angles at index 0 (TargetController reads the
			// target position from index 1). Offline, args is the float[] itself.
			float[] direction;
			if(MainSceneManager.Online)
			{
				object[] eventArgs = (object[])args;
				direction = (float[])eventArgs[0];
			}
			else
			{
				direction = (float[])args;
			}

			// The three floats are Euler angles in degrees, so every client aims identically from
			// the same payload.
			Camera.main.transform.rotation = Quaternion.Euler(new Vector3(direction[0], direction[1], direction[2]));
			
			RaycastHit hit;
			float yOffset = 0;
			// Bullet drop is only simulated past the sighting range. Closer shots fly straight
			// along the camera forward.
			if(TargetController.DistanceToTarget > WeaponController.CurrentWeapon.SightingRange)
			{
				_bulletTrajectory.transform.position	= this.transform.position;
				// Worked example: curve distance 200 at point 3 with sighting range 100 gives
				// scale 2. A target 300 away then samples the curve at 600.
				float scaleToTarget 					= (_curveMath.GetDistance(3) / WeaponController.CurrentWeapon.SightingRange);	//converting hardcoded distance with predefined scale 						
				float shootDistance 					= scaleToTarget * TargetController.DistanceToTarget;									//of the curve into distance to the target
				this.transform.LookAt(_curveMath.CalcByDistance(BGCurveBaseMath.Field.Position, shootDistance, true));
				// Looking at the sampled curve point tilts forward downward, and the forward y
				// scaled by Compensation becomes the vertical aim offset.
				yOffset = this.transform.forward.y * WeaponController.Compensation;

			}
			
			if(WeaponController.CurrentWeapon.AimType == Entity.AimType.IronSight)
			{
				yOffset += Globals.MusketAimOffsetY;
			}
			// The offset is added to the unnormalized forward y, which Raycast accepts as a
			// direction.
			Vector3 shootPoint = new Vector3(	_camTransform.forward.x, _camTransform.forward.y + yOffset, _camTransform.forward.z);

			
			Vector2 normalizedAimPoint = new Vector2(0,0);
			//set last shot state to false
			if(_lastHit != null)
			{
				_lastHit.transform.GetChild(0).GetComponent<SpriteRenderer>().color = _lastHitByLocalPlayer ? _bulletColors[0] : _bulletColors[1];
				_lastHit = null;
			}

			if(Physics.Raycast(_camTransform.position, shootPoint, out hit))
			{
				Vector3 holePosition = hit.point;
				// The hole is created at the hit point and then flattened into target space:
				// rotation is reset and local z is set to -0.3 so it sits in front of the target
				// face.
				_lastHit					 		 = Instantiate(_bulletHolePrefab, holePosition, Quaternion.identity, _targetTransform);
				_lastHit.transform.localRotation	 = Quaternion.identity;
				_lastHit.transform.localPosition	 = new Vector3(_lastHit.transform.localPosition.x, _lastHit.transform.localPosition.y, -0.3f);
				// Holes also appear on non-target surfaces, but only a hit on the Target sets the
				// aim point. Otherwise it stays (0,0).
				if(hit.transform.tag == "Target")
				{
					Vector3 targetSize 				 = (hit.collider as BoxCollider).size;
					// Treats the collider as centered on the target origin. Example: size 2x2 and
					// hole at (0.5,-0.5) gives (1.5,0.5), normalized to (0.75,0.25).
					Vector3 targetOrigin			 = Vector3.zero - (targetSize * 0.5f);
					Vector3 localHolePosition		 = _lastHit.transform.localPosition - targetOrigin;
					normalizedAimPoint			 	 = new Vector2(localHolePosition.x / targetSize.x, localHolePosition.y / targetSize.y);
					
				}
				SpriteRenderer bulletRenderer = _lastHit.GetComponent<SpriteRenderer>();
				// The ever-increasing order draws each newer hole above the older ones.
				bulletRenderer.sortingOrder = _bulletSortingLayer++;
				SpriteRenderer bulletChildRenderer 	 = _lastHit.transform.GetChild(0).GetComponent<SpriteRenderer>();	
				bulletChildRenderer.color			 = Color.green;
				Entity.PlayerInfo activePlayer = Entity.MatchInformation.Instance.GetPlayer(MatchController.ActivePlayerID);
				
				if(MainSceneManager.Online)
				{
					_lastHitByLocalPlayer = activePlayer.AssosiatedPhotonPlayer.IsLocal;
				}
				else
				{
					_lastHitByLocalPlayer = !activePlayer.IsAI;
				}	
				_bulletHoles.Add(_lastHit);
			}

			// Sent even when the raycast misses, in which case the coordinates are (0,0).
			float[] aimPointCoords = new float[]{normalizedAimPoint.x, normalizedAimPoint.y};
			Observer.DispatchGameEvent(GameEvent.OnShot, true, aimPointCoords, ReceiverGroup.All);
		}

		private int _bulletSortingLayer;	//постоянное увеличение (чтобы на все клики было разное значение) к Sorting order пули при попадании

		[SerializeField]	private List<GameObject>		_bulletHoles;
		/// <summary>
		/// Runs on InitTarget and re-zeroes each hole's rotation relative to the target, which may
		/// have been rotated for the new round.
		/// </summary>
		private void UpdateHolePositions(object args)
		{
			foreach(var hole in _bulletHoles)
			{
				hole.transform.localRotation	 = Quaternion.identity;
			}
		}

		/// <summary>
		/// TargetController dispatches TargetInited only after loading a different target, so holes
		/// persist across rounds that reuse the same target.
		/// </summary>
		private void ClearTarget(object args)
		{
			foreach(var hole in _bulletHoles)
			{
				Destroy(hole);
			}
			_bulletHoles.Clear();
		}

		private void ShowTargetZoomed(object args)
		{
			if(_lastHit != null)
			{
				_secondCamera.transform.SetParent(_lastHit.transform);
			}
			else
			{
				_secondCamera.transform.SetParent(_targetTransform);
			}
			// Places the camera 16 units back along the parent's local z axis, then aims it at the
			// hole or the target.
			_secondCamera.transform.localPosition = new Vector3(0, 0, -16);
			_secondCamera.transform.LookAt(_secondCamera.transform.parent);
			_secondCamera.gameObject.SetActive(true);

			// The panel starts 1500 units right of its rest position and tweens back in over 0.45
			// s.
			_secondCameraRT.transform.parent.position = new Vector3(_initSecondCameraRtParentPosition.x + 1500, _secondCameraRT.transform.parent.position.y);
			LeanTween.moveX(_secondCameraRT.transform.parent.gameObject, _initSecondCameraRtParentPosition.x, 0.45f);
			_secondCameraRT.transform.parent.gameObject.SetActive(true);
			_secondCameraRT.GetComponent<UnityEngine.UI.RawImage>().SetNativeSize();
			StartCoroutine(DisableSecondCam());
		}

		private IEnumerator DisableSecondCam()
		{
			// Holds for 70% of the animation time, then slides out over 15%. For example, 2 s
			// waits 1.4 s and slides for 0.3 s.
			float usedTime 		= Globals.AfterShotAnimationsTime;
			yield return new WaitForSeconds(usedTime * 0.7f);
			LeanTween.moveX(_secondCameraRT.transform.parent.gameObject, _initSecondCameraRtParentPosition.x + 1500, usedTime * 0.15f).setOnComplete(()=>
			{
				_secondCamera.gameObject.SetActive(false);
				_secondCameraRT.transform.parent.gameObject.SetActive(false);
				// Reparenting to the main camera and restoring the panel position resets the state
				// for the next ShowTargetZoomed.
				_secondCamera.transform.SetParent(Camera.main.transform);
				_secondCameraRT.transform.parent.position = _initSecondCameraRtParentPosition;

				Observer.DispatchGameEvent(GameEvent.AfterShotAnimationsFinished, true, null, ReceiverGroup.All);				
			});
		}
	}
}
