/*
 * Crates screen with tabbed item containers. ShowTab activates the container at the tab index and
 * restyles each tab button as selected or not, while a snap scroll rect drives the crate name
 * label. OnShown opens the requested CratesTab, Crates by default, and subscribes to the scroll
 * rect's selection event, which Close removes again.
 */
using UnityEngine;
using UnityEngine.UI;
using Sniper.Menu.CustomUI;

namespace Sniper.Menu {

    public class CratesWindow: BaseWindow {
        public enum CratesTab { Crates, Cases, Specialoffers }

        [SerializeField]
        private Image[] _buttonBackgroundImages;
        [SerializeField]
        private Text[] _buttonTexts;
        [SerializeField]
        private Texture2D[] _buttonBackgroundTextures;
        [SerializeField]
        private Color[] _buttonTextColors;
        [SerializeField]
        private GameObject[] _itemContainers;
        [SerializeField]
        private Text _crateName;
        [SerializeField]
        private SnapScrollRect _scrollRect;

        public override void OnShown(object args = null) {
            if ( args == null ) {
                args = CratesTab.Crates;
            }
            var tab = (CratesTab)args;
            ShowTab((int)tab);
            _scrollRect.OnSelectedItemChanged += OnSelectedItemChanged;
            base.OnShown(args);
        }

        public override void Close() {
            _scrollRect.OnSelectedItemChanged -= OnSelectedItemChanged;
            base.Close();
        }

        private void OnSelectedItemChanged() {
            if ( _scrollRect.SelectedElement != null ) {
                // Expects every scroll element to carry a Crate component.
                _crateName.text = _scrollRect.SelectedElement.GetComponent<Crate>().Name;
            }
        }

        public void ShowTab(int tab) {
            for ( int i = 0; i < _itemContainers.Length; i++ ) {
                _itemContainers[i].SetActive(i == tab);
            }
            for ( int i = 0; i < _buttonBackgroundImages.Length; i++ ) {
                // Index 0 of the texture and color arrays is the selected style and index 1 the
                // normal one, so both arrays need two entries. Button images and texts are matched
                // by index.
                var bgTexture = _buttonBackgroundTextures[i == tab ? 0 : 1];
                // Builds a sliced sprite with a 37-pixel border on the left, bottom and right and
                // none on top.
                _buttonBackgroundImages[i].sprite = Sprite.Create(bgTexture,
                                                                  new Rect(0.0f, 0.0f, bgTexture.width, bgTexture.height),
                                                                  new Vector2(0.5f, 0.5f), 100.0f, 1, SpriteMeshType.FullRect, new Vector4(37.0f, 37.0f, 37.0f, 0.0f));
                _buttonTexts[i].color = _buttonTextColors[i == tab ? 0 : 1];
            }
        }
    }

} // Sniper.Menu
