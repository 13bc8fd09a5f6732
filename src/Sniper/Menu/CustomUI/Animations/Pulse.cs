/*
 * While enabled, scales the object from ScaleFrom to ScaleTo and back with sine easing. Each
 * direction takes ScaleTime seconds, and disabling it cancels the tween.
 */
using UnityEngine;

namespace Sniper.Menu.CustomUI.Animations
{
    public class Pulse : MonoBehaviour
    {
        public float ScaleFrom = 1;
        public float ScaleTo = 1.25f;
        public float ScaleTime = 1;

        private void OnEnable()
        {
            // Resets to ScaleFrom first, so a re-enabled object does not start from a leftover
            // scale.
            transform.localScale = Vector3.one * ScaleFrom;
            LeanTween.scale(gameObject, Vector3.one * ScaleTo, ScaleTime).setEaseInOutSine().setLoopPingPong();
        }

        private void OnDisable()
        {
            LeanTween.cancel(gameObject);
        }
    }
}
