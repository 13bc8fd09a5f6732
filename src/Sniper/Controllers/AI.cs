/*
 * Drives a computer opponent by feeding synthetic drag events to the on-screen joystick until the
 * camera points at the current target, then dispatching a Shoot event. Init subscribes to game
 * events; PlayerInitiating rolls per-turn timing and accuracy values, and WeaponReady computes the
 * aim angles and starts the per-frame Action loop. Each frame, Action compares the camera's Euler
 * angles with the desired ones and turns the difference into a pointer position. It also adds a
 * wobble sampled from a small random closed spline. StopAction, reached by ShootRoutine, by a
 * near-timeout check or by MoveEnded, fires when needed and releases the joystick.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BansheeGz.BGSpline.Components;
using BansheeGz.BGSpline.Curve;
using Facebook.Unity;
using Sniper.Entity;
using Sniper.Misc;
using Sniper.Utils;
using Sniper.Weapons;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
using Math = System.Math;
using Object = System.Object;

namespace Sniper.Controllers
{
    public class AI : Initializable
    {
        //Public
        [Tooltip("Чем выше значение, тем хуже играет бот.")]
        public float Difficulty = 1f;

        //Inspector
        [SerializeField]
        private Joystick _joystick;
        private Transform _camTransform;
        [SerializeField]
        private Vector3 _desiredRotationEuler;
        private Vector3 _camRotationEuler;
        private BoxCollider _targetBoxCollider;
        private bool _acting;
        //Private
        private float _timerEndShotDelta = 0.5f;
        /// <summary>
        /// Seconds ShootRoutine waits between locking on and firing.
        /// </summary>
        private float _shootDelay;
        /// <summary>
        /// Seconds accumulated by Action since the turn began; ShootRoutine refuses to fire until
        /// it reaches _noShootTime.
        /// </summary>
        private float _noShootTimer;
        /// <summary>
        /// Angular distance in degrees under which the bot counts as on target; 0.5× and 4× of it
        /// are also used as aim thresholds in Action.
        /// </summary>
        private float _shootTimerStartDistance = 0.25f;
        private Vector2 _shootDelayDelta = Vector2.one;
        private float _noShootTime = 2f;
        /// <summary>
        /// Joystick rest position, captured once in Init and used as the centre for fine pointer
        /// moves.
        /// </summary>
        private Vector3 _initJoystickPos;
        private BGCurve _curve;
        private BGCcMath _math;
        /// <summary>
        /// Interference sampled from _curve via _math, which is a point on a closed spline around
        /// the origin.
        /// </summary>
        private Vector3 _aiInput;
        private Vector3 _lastInput;
        private float _pointerCoordX;
        private float _pointerCoordY;
        /// <summary>
        /// Set once ShootRoutine has committed to firing, so Action does not start a second
        /// ShootRoutine.
        /// </summary>
        private bool _shooting;

        private float _curveProgress;
        private float _step;

        /// <summary>
        /// settings[0] turns the bot on or off and settings[1] is its Difficulty. When the bot is
        /// off, the object is deactivated and the thrown exception skips every subscription. Any
        /// exception is swallowed, so the coroutine still yields once and reports completion either
        /// way.
        /// </summary>
        public override IEnumerator Init(object data = null)
        {
            try
            {
                var settings = (object[]) data;
                gameObject.SetActive((bool)settings[0]);
                if (!gameObject.activeInHierarchy)
                {
                    throw new Exception("AI is disabled");
                }
                Difficulty = (float) settings[1];
                _camTransform = Camera.main.transform;
                _initJoystickPos = _joystick.transform.position;
                // The spline components are added at runtime. The curve is closed so the wobble
                // path returns to its start.
                _curve = gameObject.AddComponent<BGCurve>();
                _math = gameObject.AddComponent<BGCcMath>();
                _curve.Closed = true;
                Observer.Subscribe(GameEvent.PlayerInitiating, ConfigurateAI);
                Observer.Subscribe(GameEvent.WeaponReady, OnMoveStarted);
                Observer.Subscribe(GameEvent.MoveEnded, StopAction);
                Observer.Subscribe(GameEvent.TargetInited, OnTargetInited);
            }
            catch (Exception)
            {
            }
            yield return null;
        }

        private void OnDestroy()
        {
            Observer.Unsubscribe(ConfigurateAI);
            Observer.Unsubscribe(OnMoveStarted);
            Observer.Unsubscribe(StopAction);
            Observer.Unsubscribe(OnTargetInited);
        }

        private void OnTargetInited(object args)
        {
            
        }

        /// <summary>
        /// Returns the camera Euler angles that look from the camera at the target collider's
        /// centre, with each angle wrapped into (-180, 180] so they match the wrapped camera angles
        /// in Action. Players below level 3 get up to ±3° of random error per axis, scaled by
        /// Compensation. Iron-sight weapons subtract 4° of pitch, which tilts the view up.
        /// </summary>
        private Vector3 CalculateDesiredRotationEuler()
        {
            var rOriginVertices = Vector3.zero - _targetBoxCollider.size*0.5f;

            var rCoordInTargetSpace = new Vector3(
                TargetController.CurrentTarget.bullsEye.x, TargetController.CurrentTarget.bullsEye.y, 0) - rOriginVertices;

            var rLocalCoord = new Vector3(rCoordInTargetSpace.x/_targetBoxCollider.size.x,
                rCoordInTargetSpace.y/_targetBoxCollider.size.y);

            var desiredTargetNormPoint =
                _targetBoxCollider.transform.InverseTransformPoint(rLocalCoord);

            var desiredRotationEuler =
                Quaternion.LookRotation(_targetBoxCollider.transform.position - _camTransform.position).eulerAngles;

            if (desiredRotationEuler.x > 180f)
            {
                desiredRotationEuler.x -= 360f;
            }
            if (desiredRotationEuler.x < -180f)
            {
                desiredRotationEuler.x += 360f;
            }
            if (desiredRotationEuler.y > 180f)
            {
                desiredRotationEuler.y -= 360f;
            }
            if (desiredRotationEuler.y < -180f)
            {
                desiredRotationEuler.y += 360f;
            }

            if (DataHolder.Player.Level < 3)
            {
                desiredRotationEuler.x += UnityEngine.Random.Range(-3f, 3f)*WeaponController.Compensation;
                desiredRotationEuler.y += UnityEngine.Random.Range(-3f, 3f)*WeaponController.Compensation;
            }

            if (WeaponController.CurrentWeapon.AimType == AimType.IronSight)
            {
                desiredRotationEuler.x -= 4f;
            }

            return desiredRotationEuler;
        }

        /// <summary>
        /// args is the index of the player about to move, and only an AI player is configured. With
        /// Difficulty 1, the shot delay is 0.25–1 s and the on-target threshold is 1×Compensation.
        /// The late-shot margin is 0.4–2 s. Below Difficulty 1 the threshold is fixed at
        /// 0.5×Compensation.
        /// </summary>
        private void ConfigurateAI(object args)
        {
            var current = MatchInformation.Instance.GetPlayer((int) args);
            if (!current.IsAI)
            {
                return;
            }

            _acting = true;
            _shootDelay = UnityEngine.Random.Range(0.25f, 1f)*Difficulty;
            _noShootTime = UnityEngine.Random.Range(1f, 2.75f);
            // Range over ints excludes 101, giving 1..100, so 5 of 100 outcomes (5%) make the bot
            // hold fire for 10 s.
            if (UnityEngine.Random.Range(1, 101) <= 5)
            {
                _noShootTime = 10f;
            }
            _shootTimerStartDistance = (Difficulty >= 1f ? Difficulty : 0.5f)*WeaponController.Compensation;
            _timerEndShotDelta = UnityEngine.Random.Range(1.4f - Difficulty, 2f);
            _noShootTimer = 0f;
            //the pointer starts at the stick's rest position (not at 0, which drags the stick away at the first move)
            _pointerCoordX = _initJoystickPos.x;
            _pointerCoordY = _initJoystickPos.y;

            // At 0.005 per sample, one pass along the wobble curve takes 200 Action frames before
            // ResetCurve builds a new one.
            _step = 0.005f;
            ResetCurve();
        }

        private void OnMoveStarted(object data)
        {
            _shooting = false;
            // The collider must be cached before CalculateDesiredRotationEuler runs, because that
            // method reads its transform.
            _targetBoxCollider = TargetController.TargetGO.GetComponent<BoxCollider>();
            _desiredRotationEuler = CalculateDesiredRotationEuler();
            StartCoroutine(Action());
        }

        /// <summary>
        /// args is the MoveEnded payload or true from the bot's own calls. Null or a non-bool cast
        /// throws inside the try, so no shot is sent. Only an acting bot with a true flag fires a
        /// Shoot at the current camera angles. Coroutines stop first so Action cannot drag again,
        /// and the joystick is released before _acting is cleared.
        /// </summary>
        private void StopAction(object args = null)
        {
            _shooting = false;
            StopAllCoroutines();
            try
            {
                var isTimeout = (bool) args;
                if (_acting && isTimeout)
                {
                    var eulers = Camera.main.transform.rotation.eulerAngles;
                    Observer.DispatchGameEvent(GameEvent.Shoot, false,
                        new[] {eulers.x, eulers.y, eulers.z}, ReceiverGroup.All);
                }
            }
            catch
            {
            }
            _joystick.OnPointerUp(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current));
            _acting = false;
        }

        /// <summary>
        /// Runs once per frame while _acting is set, which is true only for a bot configured in
        /// ConfigurateAI. Each iteration measures the angular error, decides whether to fire, and
        /// otherwise moves the virtual pointer to reduce the error.
        /// </summary>
        private IEnumerator Action()
        {
            while (_acting)
            {
                if (MatchController.MoveTimer >= WeaponController.CurrentWeapon.ShotTime)
                {
                    // Past the weapon's ShotTime, only a bot with Difficulty ≤ 0.5 fires; any
                    // other bot just stops steering.
                    if (Difficulty <= 0.5f) StopAction(true);
                    yield break;
                }

                _noShootTimer += Time.deltaTime;

                _camRotationEuler = _camTransform.rotation.eulerAngles;
                if (_camRotationEuler.x > 180f)
                {
                    _camRotationEuler.x -= 360f;
                }
                if (_camRotationEuler.x < -180f)
                {
                    _camRotationEuler.x += 360f;
                }
                if (_camRotationEuler.y > 180f)
                {
                    _camRotationEuler.y -= 360f;
                }
                if (_camRotationEuler.y < -180f)
                {
                    _camRotationEuler.y += 360f;
                }

                // A moving target changes the aim point each frame, while a static target keeps
                // the angles computed in OnMoveStarted.
                if (TargetController.IsMovingTarget)
                {
                    _desiredRotationEuler = CalculateDesiredRotationEuler();
                }

                var trueDesiredRotationEuler = _desiredRotationEuler;

                var yCorrection = 0f;
                // Bullet-drop compensation raises the aim by 0.002° per unit beyond SightingRange.
                // For example, a distance of 600 with a range of 100 gives a rest of 500 and a 1°
                // correction, scaled by Compensation.
                if(TargetController.DistanceToTarget > WeaponController.CurrentWeapon.SightingRange)
                {
                    var rest = TargetController.DistanceToTarget - WeaponController.CurrentWeapon.SightingRange;
                    yCorrection = rest * 0.002f;
                }

                trueDesiredRotationEuler.x += -yCorrection*WeaponController.Compensation;

                // The error is the Euclidean distance between the two Euler triples, in degrees.
                var eulerRotationDelta = Vector3.Distance(_camRotationEuler, trueDesiredRotationEuler);

                // Close to the end of the turn, being within 4× the threshold is good enough to
                // fire.
                if (MatchController.MoveTimer >= (WeaponController.CurrentWeapon.ShotTime - _timerEndShotDelta)
                    && eulerRotationDelta < _shootTimerStartDistance * 4f)
                {
                    StopAction(true);
                    yield break;
                }

                // Outside half the threshold, the bot steers by the real angle error. Inside it,
                // the bot reuses half the last error so the pointer keeps a small drift instead of
                // snapping to zero.
                if (eulerRotationDelta > _shootTimerStartDistance*0.5f)
                {
                    _aiInput = _camRotationEuler - trueDesiredRotationEuler + GetInterference();
                    _lastInput = _aiInput;
                }
                else
                {
                    _aiInput = _lastInput*0.5f + GetInterference();
                }

                _aiInput *= (0.5f / WeaponController.Compensation);

                // A large error moves the pointer relative to the joystick's current position,
                // which produces a coarse swing. Yaw error moves the pointer horizontally and
                // pitch error moves it vertically.
                if (eulerRotationDelta > 4f * WeaponController.Compensation)
                {
                    _pointerCoordX = _joystick.transform.position.x - _aiInput.y;
                    _pointerCoordY = _joystick.transform.position.y + _aiInput.x;
                }
                else
                {
                    if (TargetController.IsMovingTarget)
                    {
                        // Lerp clamps t to 1, so for an error of ≤1° the gain is 50. At a 2° error
                        // the gain is 30 for moving targets and 27.5 for static ones.
                        _aiInput *= Mathf.Lerp(10f, 50f, 1f / eulerRotationDelta);
                    }
                    else
                    {
                        _aiInput *= Mathf.Lerp(5f, 50f, 1f / eulerRotationDelta);
                    }
                    // The pointer eases 10% per frame toward the rest position plus the amplified
                    // input, which smooths fine corrections.
                    _pointerCoordX = Mathf.Lerp(_pointerCoordX, _initJoystickPos.x - _aiInput.y, 0.1f);
                    _pointerCoordY = Mathf.Lerp(_pointerCoordY, _initJoystickPos.y + _aiInput.x, 0.1f);
                }

                var data = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current)
                {
                    position = new Vector2(_pointerCoordX, _pointerCoordY)
                };
                _joystick.OnDrag(data);

                // Locking on starts ShootRoutine. If ShootRoutine bails early, _shooting stays
                // false and the check repeats on the next frame.
                if (!_shooting && eulerRotationDelta < _shootTimerStartDistance)
                {
                    StartCoroutine(ShootRoutine());
                }

                yield return new WaitForEndOfFrame();
            }
        }
        
        /// <summary>
        /// Rebuilds the wobble path from the origin plus two random points within
        /// ±0.2·Difficulty·Compensation on x and y. The fixed handles on each random point give
        /// them curved segments. Restarting progress at 0 begins sampling from the origin.
        /// </summary>
        private void ResetCurve()
        {
            _curve.Clear();
            _curveProgress = 0f;
            _curve.AddPoint(new BGCurvePoint(_curve, Vector3.zero));
            for (var i = 0; i < 2; i++)
            {
                _curve.AddPoint(
                    new BGCurvePoint(_curve,
                            new Vector3(
                                UnityEngine.Random.Range(-Difficulty*0.2f*WeaponController.Compensation,
                                    Difficulty*0.2f*WeaponController.Compensation),
                                UnityEngine.Random.Range(-Difficulty*0.2f*WeaponController.Compensation,
                                    Difficulty*0.2f*WeaponController.Compensation),
                                0),
                            BGCurvePoint.ControlTypeEnum.Absent,
                            new Vector3(-0.5f, 0.5f, 0),
                            new Vector3(0.5f, -0.5f, 0))
                    );
            }
        }

        /// <summary>
        /// Returns the spline point at the current distance ratio, then advances the ratio by
        /// _step. The curve is rebuilt once the ratio reaches 1.
        /// </summary>
        private Vector3 GetInterference()
        {
            if (_curveProgress >= 1f)
            {
                ResetCurve();
            }
            var loc = _math.CalcPositionByDistanceRatio(_curveProgress);
            _curveProgress += _step;
            return loc;
        }

        /// <summary>
        /// Fires only after _noShootTime has elapsed in the turn. Setting _shooting before the wait
        /// blocks duplicate routines during the _shootDelay pause.
        /// </summary>
        private IEnumerator ShootRoutine()
        {
            if (_noShootTimer < _noShootTime)
            {
                yield break;
            }
            _shooting = true;
            yield return new WaitForSeconds(_shootDelay);
            StopAction(true);
        }
    }
}
