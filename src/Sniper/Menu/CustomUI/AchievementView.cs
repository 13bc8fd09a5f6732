/*
 * Fills one achievement row from a texture, texts, a completion flag and an ID. Incomplete
 * achievements are dimmed and show their reward amounts, looked up by that ID. The Icon, Name and
 * GoogleID properties keep what was passed in, so other code can read them back.
 */
using Sniper.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Sniper.Menu.CustomUI
{
    public class AchievementView : MonoBehaviour
    {
        [SerializeField]
        private Image _icon = default;
        [SerializeField]
        private Text _name = default;
        [SerializeField]
        private Text _description = default;
        [SerializeField]
        private GameObject[] _stateContainers = default;
        [SerializeField]
        private Text[] _currencyValueContainers = default;

        public string GoogleID { get; private set; }
        public Sprite Icon { get; private set; }
        public string Name { get; private set; }

        public void Init(Texture2D icon, string name, string description, bool completed, string googleID)
        {
            // With a null texture, the old sprite and Icon stay as they were.
            if (icon != null)
            {
                // The pivot at (0.5, 0.5) centres the sprite over the full texture rectangle.
                _icon.sprite = Sprite.Create(icon, new Rect(0, 0, icon.width, icon.height), Vector2.one * .5f);
                Icon = _icon.sprite;
            }
            Name = name;
            _name.text = name;
            _description.text = description;
            // Needs a CanvasGroup on the same object; incomplete rows are drawn at half opacity.
            GetComponent<CanvasGroup>().alpha = completed ? 1f : .5f;
            GoogleID = googleID;

            // Index 0 of _stateContainers is the completed look and index 1 the incomplete one, so
            // the array needs at least two entries.
            if (completed)
            {
                _stateContainers[0].SetActive(true);
                _stateContainers[1].SetActive(false);
            }
            else
            {
                _stateContainers[0].SetActive(false);
                _stateContainers[1].SetActive(true);

                if (!string.IsNullOrEmpty(googleID))
                {
                    // Each currency row's parent is hidden when its amount is zero, so an
                    // achievement worth only coins shows no dollar row.
                    CommonUtils.GetRewardValue(GoogleID, out int coins, out int dollars);
                    _currencyValueContainers[0].transform.parent.gameObject.SetActive(coins > 0);
                    _currencyValueContainers[0].text = coins.ToString();
                    _currencyValueContainers[1].transform.parent.gameObject.SetActive(dollars > 0);
                    _currencyValueContainers[1].text = dollars.ToString();
                }
            }
        }
    }
}
