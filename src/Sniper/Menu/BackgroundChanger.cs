/*
 * Loads a menu background asset by file name from the Resources "Backgrounds/" folder and applies
 * it to the skybox, the full-screen image, or both, depending on its type.
 * SetBackgroundIfNotTheSame is the entry point. It skips assets that are missing or already
 * applied, unloads the previous asset, applies the new one and only then records it as current.
 */
using Sniper.Entity;
using UnityEngine;
using UnityEngine.UI;

namespace Sniper.Menu
{
    public class BackgroundChanger : MonoBehaviour
    {
        [SerializeField]
        private Image _backgroundImage;
        [SerializeField]
        private Skybox _skybox;
        public Background[] _allBackgrounds;
        private const string _backgroundsFolderPath = "Backgrounds/";

        private Background _currentBackground;

        public void SetBackgroundIfNotTheSame(string backgroundFileName)
        {
            // The path is the folder prefix plus the name, so "city" loads "Backgrounds/city". The
            // as-cast yields null when nothing is found or the asset is not a Background, and
            // either case leaves the current background untouched.
            var background = Resources.Load(_backgroundsFolderPath + backgroundFileName) as Background;
            if (background == null)
            {
                return;
            }
            if (IsAlreadySet(background))
            {
                return;
            }
            // The old asset is unloaded before the field is overwritten, because after the
            // assignment the old reference is gone.
            DisposeOldBackgrounds();
            SetAccordingToType(background);
            _currentBackground = background;
        }

        private Background GetBackgroundByName(string name)
        {
            for (int i = 0; i < _allBackgrounds.Length; i++)
            {
                if (_allBackgrounds[i].name.Equals(name))
                {
                    return _allBackgrounds[i];
                }
            }

            return null;
        }
        
        public Background.BackgroundType GetCurrentBackgroundType()
        {
            return _currentBackground.Type;
        }

        private void DisposeOldBackgrounds()
        {
            if(_currentBackground != null)
            {
                Resources.UnloadAsset(_currentBackground);
            }
        }

        private bool IsAlreadySet(Background background)
        {
            if (_currentBackground == null)
            {
                return false;
            }
            return _currentBackground.Equals(background);
        }

        private void SetAccordingToType(Background background)
        {
            // Only the image's visibility differs per case. The skybox case hides the image so the
            // skybox shows through, the other two cases show it, and any other type value throws.
            switch (background.Type)
            {
                case Background.BackgroundType.Skybox:
                    background.SetBackgroundTo(_skybox);
                    _backgroundImage.gameObject.SetActive(false);
                    break;
                case Background.BackgroundType.StaticImage:
                    background.SetBackgroundTo(_backgroundImage);
                    _backgroundImage.gameObject.SetActive(true);
                    break;
                case Background.BackgroundType.Both:
                    background.SetBackgroundTo(_skybox, _backgroundImage);
                    _backgroundImage.gameObject.SetActive(true);
                    break;
                default:
                    throw new System.NotImplementedException();
            }
        }
    }
}
