/*
 * Drives an Image's fillAmount as Value divided by MaxValue, updating it whenever either property
 * is set.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Sniper.Menu.CustomUI
{
    public class BarFiller : MonoBehaviour
    {
        [SerializeField]
        private Image _fill = default;

        private float _value;
        private float _maxValue;

        public float Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
                OnValuesChanged();
            }
        }
        public float MaxValue
        {
            get
            {
                return _maxValue;
            }
            set
            {
                _maxValue = value;
                OnValuesChanged();
            }
        }
        public Image Fill { get { return _fill; } }

        /// <summary>
        /// Because each setter updates the fill, setting MaxValue before Value avoids showing a
        /// ratio against the old maximum. With Value 200 and MaxValue 500, the fill is 0.4.
        /// </summary>
        private void OnValuesChanged()
        {
            _fill.fillAmount = Value / MaxValue;
        }
    }
}
