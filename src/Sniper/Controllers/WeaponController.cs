/*
 * Drives the on-screen weapon. It loads the active player's weapon asset, sizes the gun image to
 * the canvas, slides the gun in and out, and does the same for the scope view when the weapon is
 * not an iron sight. It also plays a muzzle flash and recoil on each shot. Init must run first,
 * because it caches the canvas scaler that ResizeWeapon reads. SetWeapon must run before
 * ShowWeapon and PlayShotAnimation, because they read CurrentWeapon and the resting gun position
 * it stores.
 */
using Sniper.Entity;
using Sniper.Misc;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Sniper.Controllers
{
	public class WeaponController : Initializable
	{
		[SerializeField] private Image _gun;
		[SerializeField] private GameObject _scopeRawImage;
		[SerializeField] private GameObject _scopeCamera;
		[SerializeField] private GameObject _scopeLimit;
		[SerializeField] private RectTransform _explosion;

		private Vector3 _initGunLocalPos;
		private Vector3 _initScopeCamRotationEuler;
		/// <summary>
		/// Static so the static ResizeWeapon can read it; it stays null until some instance's Init
		/// has run.
		/// </summary>
		private static CanvasScaler _mainCanvasScaler;

		/// <summary>
		/// Set in SetWeapon: 1 for iron sights, 0.2 for marksman and 0.05 for sniper; any other aim
		/// type keeps the previous value.
		/// </summary>
		public static float Compensation { get; private set; }
		public static Weapon CurrentWeapon { get; private set; }

		public override IEnumerator Init(object data = null)
		{
			_mainCanvasScaler = GameObject.Find("Canvas").GetComponent<CanvasScaler>();
			CurrentWeapon = null;

			Observer.Subscribe(GameEvent.PlayerInitiating, SetWeapon);
			Observer.Subscribe(GameEvent.OnShot, PlayShotAnimation);
			Observer.Subscribe(GameEvent.ShowWeapon, ShowWeapon);
			Observer.Subscribe(GameEvent.HideWeapon, HideWeapon);

			_gun.gameObject.SetActive(false);
			_initScopeCamRotationEuler = _scopeCamera.transform.localRotation.eulerAngles;

			yield return null;
		}

		private void OnDestroy()
		{
			Observer.Unsubscribe(SetWeapon);
			Observer.Unsubscribe(PlayShotAnimation);
			Observer.Unsubscribe(ShowWeapon);
			Observer.Unsubscribe(HideWeapon);
		}

		/// <summary>
		/// Starts three sequences at once. The flash grows from 0.1 to 1.5 scale in 0.05 s, then
		/// hides. The gun swells to 1.7 and returns to 1 over 0.25 s, then requests the zoomed
		/// target view and hides the weapon. Scoped weapons give the scope image the same recoil.
		/// </summary>
		private void PlayShotAnimation(object data)
		{
			_explosion.transform.position = _gun.transform.position;
			_explosion.transform.localScale = Vector3.one * 0.1f;
			_explosion.gameObject.SetActive(true);

			LTSeq explosionSeq = LeanTween.sequence(true);
			explosionSeq.append(LeanTween.scale(_explosion, Vector3.one * 1.5f, 0.05f));
			explosionSeq.append(() =>
			{
				_explosion.gameObject.SetActive(false);
			});

			LTSeq gunSeq = LeanTween.sequence(true);
			gunSeq.append(LeanTween.scale(_gun.gameObject, Vector3.one * 1.7f, 0.15f).setEaseOutBack());
			gunSeq.append(LeanTween.scale(_gun.gameObject, Vector3.one, 0.1f).setEaseInOutQuad());
			gunSeq.append(() =>
			{
				Observer.DispatchGameEvent(GameEvent.ShowTargetZoomed, true);
				HideWeapon();
			});

			if (CurrentWeapon.AimType != AimType.IronSight)
			{
				LTSeq seqOfScope = LeanTween.sequence(true);
				seqOfScope.append(LeanTween.scale(_scopeRawImage, Vector3.one * 1.7f, 0.15f).setEaseOutBack());
				seqOfScope.append(LeanTween.scale(_scopeRawImage, Vector3.one, 0.1f).setEaseInOutQuad());
			}
		}

		private void SetWeapon(object args)
		{
			PlayerInfo activePlayer = MatchInformation.Instance.GetPlayer((int)args);

			CurrentWeapon = Resources.Load("Weapons/" + activePlayer.WeaponID) as Weapon;
			Texture2D gunTexture = Resources.Load(CurrentWeapon.PathToTexture) as Texture2D;
			_gun.sprite = Sprite.Create(gunTexture, new Rect(0f, 0f, gunTexture.width, gunTexture.height), new Vector2(0.5f, 0.5f));
			_gun.SetNativeSize();

			RectTransform gunRect = _gun.GetComponent<RectTransform>();
			ResizeWeapon(gunRect, CurrentWeapon.pivot);
			// Stored after resizing, because ResizeWeapon zeroes the position and ShowWeapon
			// animates back to this y.
			_initGunLocalPos = gunRect.localPosition;

			if (CurrentWeapon.AimType != AimType.IronSight)
			{
				// By the formula below, Zoom 800 gives 10 - 400 × 0.00625 = 7.5 degrees of view
				// and Zoom 0 gives 12.5.
				_scopeLimit.transform.localScale = new Vector3(CurrentWeapon.ScopeScale, CurrentWeapon.ScopeScale, CurrentWeapon.ScopeScale);

				// (10 - (levelZoom - 400) * 0.00625) --- 10 is maximum zoom for field of view == 400
				_scopeCamera.GetComponent<Camera>().fieldOfView = 10 - (CurrentWeapon.Zoom - 400) * 0.00625f;
			}

			switch (CurrentWeapon.AimType)
			{
				case AimType.IronSight:
					Compensation = 1;
					break;
				case AimType.Marksman:
					Compensation = 0.2f;
					break;
				case AimType.Sniper:
					Compensation = 0.05f;
					break;
			}
		}

		/// <summary>
		/// Scoped weapons start the scope image 1000 units down and the scope camera pitched 50
		/// degrees off its initial angle, and both return over 0.25 s; iron sights deactivate both.
		/// The gun rises from the same offset. When it finishes, the camera rotation is set exactly
		/// and WeaponReady is dispatched.
		/// </summary>
		private void ShowWeapon(object args)
		{
			const float animationDuration = 0.25f;
			if (CurrentWeapon.AimType != AimType.IronSight)
			{
				_scopeRawImage.GetComponent<RectTransform>().localPosition = new Vector3(0, -1000);
				_scopeCamera.transform.localRotation = Quaternion.Euler(new Vector3(_initScopeCamRotationEuler.x - 50, 0));

				_scopeRawImage.SetActive(true);
				_scopeCamera.SetActive(true);

				// The scope image goes to the gun's resting y, not to a position of its own.
				LeanTween.moveLocalY(_scopeRawImage, _initGunLocalPos.y, animationDuration);
				LeanTween.rotateLocal(_scopeCamera, _initScopeCamRotationEuler, animationDuration);
			}
			else
			{
				_scopeRawImage.SetActive(false);
				_scopeCamera.SetActive(false);
			}

			_gun.GetComponent<RectTransform>().localPosition = new Vector3(0, -1000);
			_gun.gameObject.SetActive(true);
			LeanTween.moveLocalY(_gun.gameObject, _initGunLocalPos.y, animationDuration).setOnComplete(() =>
			{
				_scopeCamera.transform.localRotation = Quaternion.Euler(_initScopeCamRotationEuler);
				Observer.DispatchGameEvent(GameEvent.WeaponReady, true);
			});
		}

		private void HideWeapon(object args = null)
		{
			const float animationDuration = 0.5f;

			if (_scopeCamera.activeInHierarchy)
			{
				LeanTween.moveLocalY(_scopeRawImage, -1000, animationDuration);
				LeanTween.rotateLocal(_scopeCamera, new Vector3(50, 0), animationDuration);
			}

			// True only when the game mode is CareerMode and its HasTime returns true; it is sent
			// with -1 in the ControlPlayerUI payload.
			bool hasTime = false;
			if (MatchInformation.Instance.GameMode is GameModes.CareerMode && MatchInformation.Instance.GameMode.HasTime())
			{
				hasTime = true;
			}

			Observer.DispatchGameEvent(GameEvent.ControlPlayerUI, true, new object[] { -1, hasTime });

			LeanTween.moveLocalY(_gun.gameObject, -1000, animationDuration).setOnComplete(() =>
			{
				_scopeRawImage.SetActive(false);
				_scopeCamera.SetActive(false);
				_gun.gameObject.SetActive(false);

				Observer.DispatchGameEvent(GameEvent.WeaponHidden, true);
			});
		}

		/// <summary>
		/// Makes the rect as wide as the reference resolution and sets height = reference height ×
		/// anchorMax.y / pivot.y, so the part below the pivot fills the anchored height. Example:
		/// 1080 tall, anchorMax.y 0.5 and pivot.y 0.9 give 540 / 0.9 = 600. A pivot.y of zero gives
		/// an infinite height.
		/// </summary>
		public static void ResizeWeapon(RectTransform gunRect, Vector2 pivot)
		{
			gunRect.pivot = pivot;
			gunRect.localPosition = Vector3.zero;
			Vector2 referenceResolution = new Vector2(Screen.width, Screen.height);

			if (_mainCanvasScaler.uiScaleMode == CanvasScaler.ScaleMode.ScaleWithScreenSize)
			{
				referenceResolution = _mainCanvasScaler.referenceResolution;
			}

			float anchoredWeaponHeight = (referenceResolution.y * gunRect.anchorMax.y);
			float gunScale = (anchoredWeaponHeight / (pivot.y * 100));
			gunRect.sizeDelta = new Vector2(referenceResolution.x, gunScale * 100);
			gunRect.anchoredPosition = Vector3.zero;
		}
	}
}
