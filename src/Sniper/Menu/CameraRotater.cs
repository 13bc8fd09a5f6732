/*
 * Makes the camera follow a point moving along a spline. Awake aims it at the start, and Update
 * eases halfway toward the point each frame while advancing its 0–1 distance ratio by speed per
 * second, wrapping at 1.
 */
using BansheeGz.BGSpline.Components;
using UnityEngine;

namespace Sniper.Menu
{
    public class CameraRotater : MonoBehaviour
    {
        public float speed;
        [SerializeField]
        private BGCcMath _math;
        private float _ratio;


        private void Awake()
        {
            transform.LookAt(_math.CalcPositionByDistanceRatio(_ratio));
        }

        private void Update()
        {
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(_math.CalcPositionByDistanceRatio(_ratio) - transform.position), 0.5f);
            _ratio += speed * Time.deltaTime;
            if (_ratio >= 1f)
            {
                _ratio = 0f;
            }
        }
    }
}
