/*
 * Renders one leaderboard row. Init may run many times on the same row; each call destroys the
 * sprites its previous call created before making new ones. The local player's row swaps in the
 * player's own name and country and uses a highlighted background. A CanvasGroup controls
 * visibility. It is fetched in Init, so SwitchInvisibility only works after Init has run.
 */
using UnityEngine;
using UnityEngine.UI;
using Sniper.Misc;

namespace Sniper.Menu.CustomUI
{
    public class RateLine : MonoBehaviour
    {
        [SerializeField]
        private Text _name;
        [SerializeField]
        private Text _score;
        [SerializeField]
        private Text _positionText;

        [SerializeField]
        private Image _positionIcon;
        [SerializeField]
        private Image _countryIcon;
        [SerializeField]
        private Image _scoreIcon;

        [SerializeField]
        private Texture2D[] _stateTextures;

        [SerializeField]
        private Texture2D[] _positionTextures;

        [SerializeField]
        private Color[] _itemColors;

        [SerializeField]
        private Sprite[] _scoreSprites;

        private CanvasGroup _canvasGroup;
        private Sprite _positionSprite, _countrySprite, _lineSprite; //made by the last Init

        public void Init(string name, int score, int position, int countryId, bool isLocalPlayer, bool invisible = false,bool isExperience = false)
        {
            // Positions start at 1: positions 1–3 show a medal indexed by position − 1, so
            // position 2 uses _positionTextures[1], and later positions show the number as text.
            bool isTopThree = position <= 3;
            _positionIcon.gameObject.SetActive(isTopThree);
            _positionText.gameObject.SetActive(!isTopThree);

            if (isTopThree)
            {
                var positionTexture = _positionTextures[position - 1];
                Destroy(_positionSprite);
                _positionIcon.sprite = _positionSprite = Sprite.Create(positionTexture, new Rect(0, 0, positionTexture.width, positionTexture.height), new Vector2(0.5f, 0.5f));
            }
            else
            {
                _positionText.text = position.ToString();
            }

            // For the local player, countryId is ignored and the saved player country is used
            // instead.
            var flag = isLocalPlayer ? FlagLoader.GetFlag(DataHolder.Player.Country) : FlagLoader.GetFlag(countryId);
            Destroy(_countrySprite);
            _countryIcon.sprite = _countrySprite = Sprite.Create(flag, new Rect(0, 0, flag.width, flag.height), new Vector2(0.5f, 0.5f));

            _name.text = name;
            if (isLocalPlayer)
                _name.text = DataHolder.Player.Name;

            _score.text = score.ToString();

            // Index 1 is the local-player background; index 0 is used for everyone else.
            var lineTexture = isLocalPlayer ? _stateTextures[1] : _stateTextures[0];
            Destroy(_lineSprite);
            GetComponent<Image>().sprite = _lineSprite = Sprite.Create(lineTexture, new Rect(0, 0, lineTexture.width, lineTexture.height), new Vector2(0.5f, 0.5f));

            _canvasGroup = GetComponent<CanvasGroup>();
            _canvasGroup.alpha = invisible ? 0 : 1;
            
            // Score sprite 1 marks an experience score, and sprite 0 marks any other score.
            if (isExperience)
            {
                _scoreIcon.sprite = _scoreSprites[1];
            }
            else
            {
                _scoreIcon.sprite = _scoreSprites[0];
            }
        }

        public void SwitchInvisibility(bool visible)
        {
            _canvasGroup.alpha = visible ? 1 : 0;
        }
    }
}
