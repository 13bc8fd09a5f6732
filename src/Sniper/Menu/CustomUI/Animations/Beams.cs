/*
 * Spins this object at Speed degrees per second around its Z axis. Unless Round is set, it also
 * narrows and fades each child beam by its current angle. The coroutine runs while the component
 * is enabled and stops when it is disabled.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Sniper.Menu.CustomUI.Animations
{
    public class Beams : MonoBehaviour
    {
        [SerializeField]
        private Transform[] _beams = default;

        private Image[] _beamImgs;

        public float Alpha = 1f;
        public float Speed = -15;
        public bool Round;

        private void OnEnable()
        {

            StartCoroutine(AnimateBeams());
        }

        private IEnumerator AnimateBeams()
        {
            // The Image lookup and the first alpha are done once only, on the first enable.
            if (_beamImgs == null)
            {
                _beamImgs = new Image[_beams.Length];

                for (int i = 0; i < _beams.Length; i++)
                {
                    _beamImgs[i] = _beams[i].GetComponent<Image>();
                    _beamImgs[i].color = new Color(1, 1, 1, Alpha);
                }
            }

            while (true)
            {
                transform.Rotate(Vector3.forward, Speed * Time.deltaTime);
                if (!Round)
                {
                    for (int i = 0; i < _beams.Length; i++)
                    {
                        float beamZ = _beams[i].rotation.eulerAngles.z;
                        // Angles above 100 are mirrored: 330 becomes -30, then 30, so both sides
                        // of zero measure how far the beam is from upright.
                        if (beamZ > 100)
                        {
                            beamZ -= 360;
                            beamZ *= -1;
                        }

                        // Lerp clamps t to 0..1. At 75 degrees t is 0.5, giving x scale 0.625 and
                        // half of Alpha. Beams at 50 degrees or less stay full, and those at 100
                        // or more are at a quarter width and clear.
                        float t = (beamZ - 50) / 50f;
                        float scaleProgress = Mathf.Lerp(1, 0.25f, t);
                        float alphaProgress = Mathf.Lerp(Alpha, 0, t);

                        _beams[i].localScale = new Vector3(scaleProgress, 1, 1);
                        _beamImgs[i].color = new Color(1, 1, 1, alphaProgress);
                    }
                }
                yield return new WaitForEndOfFrame();
            }
        }

        private void OnDisable()
        {
            StopAllCoroutines();
        }
    }
}
