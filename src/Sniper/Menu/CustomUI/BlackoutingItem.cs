/*
 * Darkens an item inside a snap-scroll list as it moves past a screen edge. Awake finds a
 * SnapScrollRect above it and subscribes to its reposition event. On each event, a moved item
 * fades in its left shadow when right of the screen, or its right shadow when left of it. Both
 * shadows are cleared while it is on screen. It unsubscribes in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Sniper.Menu.CustomUI
{
    public class BlackoutingItem : MonoBehaviour
    {
        [SerializeField]
        private Image _leftShadow = default;
        [SerializeField]
        private Image _rightShadow = default;

        private SnapScrollRect _parentSnapScroll;
        private Vector3 _prevPos;
        private float _screenWidth;
        private float _fullAlphaPoint;

        private void Awake()
        {
            // If no scroll is found, nothing is subscribed and the shadows are never changed.
            _parentSnapScroll = FindSnapScrollInParents(transform.parent, 0);
            if (_parentSnapScroll == null)
            {
                Debug.LogWarning("Could not find snap scroll rect in 10 parents above.");
                return;
            }

            _prevPos = transform.position;
            _parentSnapScroll.OnElementsRepositionedEvent += OnScroll;

            _screenWidth = Screen.width;
            // The shadow reaches full alpha after moving 20% of the item's own width past the
            // edge.
            _fullAlphaPoint = GetComponent<RectTransform>().rect.size.x * 0.2f;
        }

        private void OnDestroy()
        {
            if (_parentSnapScroll != null)
                _parentSnapScroll.OnElementsRepositionedEvent -= OnScroll;
        }

        private void OnScroll()
        {
            // Skips the work when the item has not moved since the last event.
            if (_prevPos != transform.position)
            {
                if (transform.position.x > Screen.width)
                {
                    if (_rightShadow.color != Color.clear) _rightShadow.color = Color.clear;

                    Color col = _leftShadow.color;
                    // Example: screen width 1080, fullAlphaPoint 100, x 1130 gives 0.5. Lerp
                    // clamps, so 1180 and beyond stay at 1.
                    col.a = Mathf.Lerp(0, 1, (transform.position.x - _screenWidth) / _fullAlphaPoint);
                    _leftShadow.color = col;
                }
                else if (transform.position.x < 0)
                {
                    if (_leftShadow.color != Color.clear) _leftShadow.color = Color.clear;

                    Color col = _rightShadow.color;
                    // Negated so that moving further left raises alpha; x of -50 with
                    // fullAlphaPoint 100 gives 0.5.
                    col.a = Mathf.Lerp(0, 1, (transform.position.x / _fullAlphaPoint) * -1);
                    _rightShadow.color = col;
                }
                else
                {
                    if (_leftShadow.color != Color.clear) _leftShadow.color = Color.clear;
                    if (_rightShadow.color != Color.clear) _rightShadow.color = Color.clear;
                }

                _prevPos = transform.position;
            }
        }

        /// <summary>
        /// Checks the starting parent, then climbs one level per call until iteration reaches 10 or
        /// the root is passed, and returns the first SnapScrollRect found.
        /// </summary>
        private SnapScrollRect FindSnapScrollInParents(Transform parent, int iteration)
        {
            if (parent == null)
            {
                return null;
            }

            SnapScrollRect snapScroll = parent.GetComponent<SnapScrollRect>();
            if (snapScroll != null)
            {
                return snapScroll;
            }

            if (iteration < 10)
            {
                return FindSnapScrollInParents(parent.parent, ++iteration);
            }

            return null;
        }
    }
}
