/*
 * Profile window with parallel tabs, for example profile and achievements. Show fills the
 * nickname, avatar, flag, experience bar and match stats from DataHolder.Player and PlayerStats.
 * It then opens tab 0, loads achievement rows, builds the country list if it is empty, and calls
 * the base Show. Nickname and country edits switch widgets on and off in place and dispatch
 * networking requests. The nickname label is also refreshed from DataHolder whenever MenuManager
 * raises its player-updated event.
 */
using Sniper.Entity;
using Sniper.Menu.CustomUI;
using Sniper.Menu.CustomUI.Animations;
using Sniper.Misc;
using Sniper.Networking;
using Sniper.Utils;
using System.Xml;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

namespace Sniper.Menu
{
    public class UserInfoMessageBox : BaseMessageBox
    {
        [Header("Common")]
        [SerializeField]
        private GameObject[] _contentContainers = default;
        [SerializeField]
        private GameObject[] _additionalButtons = default;
        [SerializeField]
        private Image[] _subWindowButtons = default;
        [SerializeField]
        private Text[] _subWindowTexts = default;
        [SerializeField]
        private Sprite[] _buttonSprites = default;
        /// <summary>
        /// Index 0 of _buttonSprites and _buttonTextColors is the selected tab style, and index 1
        /// the unselected one.
        /// </summary>
        [SerializeField]
        private Color[] _buttonTextColors = default;

        [Header("Profile")]
        [SerializeField]
        private Image _userAvatar = default;
        [SerializeField]
        private Image _userCountryIcon = default;
        [SerializeField]
        private Text _countryName = default;
        [SerializeField]
        private Text _fbButtonText = default;
        [SerializeField]
        private Text _nickname = default;
        [SerializeField]
        private InputField _nicknameInput = default;
        [SerializeField]
        private BarFiller _expFiller = default;
        [SerializeField]
        private Text _lvlText = default;
        [SerializeField]
        private Text _expText = default;
        [SerializeField]
        private Text _totalMatchesValue = default;
        [SerializeField]
        private Text _winRateValue = default;
        [SerializeField]
        private Text _shotsTotalValue = default;
        [SerializeField]
        private Text _bullsEyeHitsValue = default;
        [SerializeField]
        private Text _missesValue = default;

        [SerializeField]
        private GameObject _changeCountryPopup = default;
        [SerializeField]
        private GameObject _countryButtonPrefab = default;
        [SerializeField]
        private Transform _countryButtonsContainer = default;
        [SerializeField]
        private TextAsset _countriesXmlDataFile = default;
        [SerializeField]
        private Image _countryChooserCountryIcon = default;
        [SerializeField]
        private Text _countryChooserCountryName = default;

        [Header("Achievements")]
        [SerializeField]
        private GameObject _achievementsContainer = default;

        /// <summary>
        /// Filled once on first Show, including inactive rows, and reused afterwards.
        /// </summary>
        private AchievementView[] _achievements;
        private void Start()
        {
            MenuManager.OnPlayerUpdatedEvent += OnPlayerChanged;
        }

        private void OnDestroy()
        {
            MenuManager.OnPlayerUpdatedEvent -= OnPlayerChanged;
        }

        private void OnPlayerChanged()
        {
            _nickname.text = DataHolder.Player.Name;
        }

        #region Public interface

        public override void Show(object args = null)
        {
            _nickname.text = DataHolder.Player.Name;
            _lvlText.text = DataHolder.Player.Level.ToString();

            if (DataHolder.Player.Avatar != null)
            {
                _userAvatar.sprite = Sprite.Create(DataHolder.Player.Avatar, new Rect(0, 0, DataHolder.Player.Avatar.width, DataHolder.Player.Avatar.height), new Vector2(.5f, .5f));
            }

            Texture2D flagIcon = FlagLoader.GetFlag(DataHolder.Player.Country);
            // Unlike the avatar, the flag has no null check; a null texture from GetFlag would
            // throw here.
            _userCountryIcon.sprite = Sprite.Create(flagIcon, new Rect(0, 0, flagIcon.width, flagIcon.height), new Vector2(0.5f, 0.5f));

            int expCutOff = CommonUtils.GetExpToCutOff(DataHolder.Player.Experience);
            // The bar shows progress within the current level only. Cutoff 1000, cap 1500 and
            // experience 1200 give "200 / 500 XP". MaxValue is set first so the fill uses the new
            // maximum.
            _expFiller.MaxValue = CommonUtils.GetExpCap(DataHolder.Player.Experience) - expCutOff;
            _expFiller.Value = DataHolder.Player.Experience - expCutOff;
            _expText.text = _expFiller.Value + " / " + _expFiller.MaxValue + " XP";

            _totalMatchesValue.text = PlayerStats.Matches.ToString();
            // With no wins it shows "0%" without dividing. Otherwise, 3 wins in 4 matches gives
            // 75, formatted with thousands grouping and no decimals as "75%".
            if (PlayerStats.Wins > 0)
            {
                _winRateValue.text = ((float)PlayerStats.Wins / PlayerStats.Matches * 100).ToString("###,##0") + "%";
            }
            else
            {
                _winRateValue.text = "0%";
            }
            _shotsTotalValue.text = PlayerStats.Shots.ToString();
            _bullsEyeHitsValue.text = PlayerStats.BullsEyeHits.ToString();
            _missesValue.text = PlayerStats.Misses.ToString();

            ChangeView(0);

            if (_achievements == null)
            {
                _achievements = _achievementsContainer.GetComponentsInChildren<AchievementView>(true);
            }
            // Rows are passed to MobileServicesManager to fill every time the window opens.
            MobileServicesManager.Instance.LoadAchievementsInto(_achievements);

            // The country list is built only on the first Show, while its container has no
            // children.
            if (_countryButtonsContainer.childCount == 0)
            {
                InitCountryButtons();
            }

            base.Show(args);
        }

        /// <summary>
        /// Each of the four arrays is indexed by tab number. _additionalButtons is looped with
        /// _contentContainers' length, so it must be at least as long. A choice outside the range
        /// shows no content and marks every tab as unselected.
        /// </summary>
        public void ChangeView(int choice)
        {
            for (int i = 0; i < _subWindowButtons.Length; i++)
            {
                _subWindowButtons[i].sprite = _buttonSprites[i == choice ? 0 : 1];
                _subWindowTexts[i].color = _buttonTextColors[i == choice ? 0 : 1];
            }

            for (int i = 0; i < _contentContainers.Length; i++)
            {
                _contentContainers[i].SetActive(i == choice);
                _additionalButtons[i].SetActive(i == choice);
            }

            // The Facebook button label is refreshed here and in the other public handlers.
            _fbButtonText.text = FacebookManager.IsLoggedIn ? "logout" : "login";
        }

        public void UpdatePlayerAvatar(Sprite avatar)
        {
            _fbButtonText.text = FacebookManager.IsLoggedIn ? "logout" : "login";
            _userAvatar.sprite = avatar;
        }

        public void UpdatePlayerName(string name)
        {
            _fbButtonText.text = FacebookManager.IsLoggedIn ? "logout" : "login";
            _nickname.text = name;

        }

        /// <summary>
        /// Swaps the label for the input field, pre-filled with the current name; ChangeNickname
        /// swaps them back.
        /// </summary>
        public void EditNickname()
        {
            _nickname.gameObject.SetActive(false);
            _nicknameInput.gameObject.SetActive(true);

            _nicknameInput.text = _nickname.text;
        }

        public void ChangeNickname(string newNickname)
        {
            _fbButtonText.text = FacebookManager.IsLoggedIn ? "logout" : "login";
            // A request is sent only when the text differs from the stored name. The label itself
            // is not changed here.
            if (!DataHolder.Player.Name.Equals(newNickname))
            {
                NetworkingObserver.Dispatch(NetworkingEvent.Mock, RequestManager.RequestType.ChangeName, newNickname);
            }

            _nickname.gameObject.SetActive(true);
            _nicknameInput.gameObject.SetActive(false);
        }

        public void EditCountry()
        {
            _changeCountryPopup.SetActive(true);
        }

        public void CancelCountrySelection()
        {
            _changeCountryPopup.SetActive(false);
        }
        #endregion

        /// <summary>
        /// Each child of the root "countries" element is named after its numeric code with
        /// underscores removed: an element "_643" gives code 643. Its "name" child supplies the
        /// display text. One button is made per country. The name matching the player's code fills
        /// both country labels, or they are left empty when none matches.
        /// </summary>
        private void InitCountryButtons()
        {
            XmlDocument countriesXml = new XmlDocument();
            countriesXml.LoadXml(_countriesXmlDataFile.text);
            XmlNodeList countries = countriesXml.SelectSingleNode("countries").ChildNodes;
            string countryName = string.Empty;
            foreach (XmlNode country in countries)
            {
                // int.Parse throws on an element name that is not digits once underscores are
                // removed.
                int code = int.Parse(country.Name.Replace("_", string.Empty));
                string name = country.SelectSingleNode("name").InnerText;
                if (code == DataHolder.Player.Country)
                {
                    countryName = name;
                }
                var countryButton = Instantiate(_countryButtonPrefab, _countryButtonsContainer);
                CountryItem item = countryButton.GetComponent<CountryItem>();
                Texture2D flag = FlagLoader.GetFlag(code);
                item.Init(flag, name, code, this);
            }
            Texture2D currentFlag = FlagLoader.GetFlag(DataHolder.Player.Country);
            _countryChooserCountryIcon.sprite = Sprite.Create(currentFlag, new Rect(0, 0, currentFlag.width, currentFlag.height), Vector2.one * .5f);
            _countryChooserCountryName.text = countryName;
            _countryName.text = countryName;
        }

        /// <summary>
        /// Only the displayed flag and name change here, and the popup is closed before the
        /// tournament request is dispatched.
        /// </summary>
        public void OnCountrySelected(Sprite newCountryIcon, string newCountryName)
        {
            _countryName.text = newCountryName;
            _userCountryIcon.sprite = newCountryIcon;

            _changeCountryPopup.SetActive(false);

            NetworkingObserver.Dispatch(NetworkingEvent.Mock, RequestManager.RequestType.GetCurrentTournament);
        }
    }
}
