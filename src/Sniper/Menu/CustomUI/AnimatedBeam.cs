/*
 * While enabled, scales the object between 1 and 1.25 and back, once each way per second, with
 * cubic easing.
 */
using UnityEngine;

namespace Sniper.Menu.CustomUI
{
    public class AnimatedBeam : MonoBehaviour
    {
        private void OnEnable()
        {
            // Resetting the scale first makes each enable begin the pulse from 1, even if it was
            // disabled mid-tween.
            transform.localScale = Vector3.one;
            LeanTween.scale(gameObject, Vector3.one * 1.25f, 1).setLoopPingPong().setEaseInOutCubic();
        }

        private void OnDisable()
        {
            LeanTween.cancel(gameObject);
        }
    }
}
