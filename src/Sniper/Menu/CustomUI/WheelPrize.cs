/*
 * Wheel-of-luck prize tile. On Start it applies its inspector sprite and color and shows Value
 * grouped in threes (1500000 formats as 1 500 000), passed through CommonUtils.RemoveEmptySpaces.
 */
using UnityEngine;
using UnityEngine.UI;
using Sniper.Utils;

namespace Sniper.Menu.CustomUI {
    public class WheelPrize: MonoBehaviour {
        public string Description;
        public float Value;
        public CurrencyType Currency;
        public bool IsCrate;
        public Crate Crate;
        [SerializeField]
        private Image _icon;
        [SerializeField]
        private Image _background;
        [SerializeField]
        private Text _value;
        [SerializeField]
        private Color _color;
        [SerializeField]
        private Sprite _sprite;

        private void Start() {
            _icon.sprite = _sprite;
            _background.color = _color;
            _value.text = CommonUtils.RemoveEmptySpaces(Value.ToString("### ### ###"));
        }
    }
}
