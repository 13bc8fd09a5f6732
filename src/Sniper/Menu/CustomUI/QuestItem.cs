/*
 * Represents one quest entry inside a message box. Init sets the description and reward, then
 * UpdateState recomputes completion and toggles the open, closed, ready, in-progress and Facebook
 * object groups. A daily quest takes its completion from DailyQuestsManager's current goal. The
 * Facebook variant counts as complete only once closed, and its one-time reward flag is kept in
 * PlayerPrefs. ClaimReward shows the received-item window, closes the quest, marks the daily goal
 * as claimed and closes the parent box.
 */
using UnityEngine;
using UnityEngine.UI;
using Sniper.Misc;

namespace Sniper.Menu.CustomUI
{
    public class QuestItem : MonoBehaviour
    {
        public enum State { Open, Closed };
        private State _state;

        [SerializeField]
        private BaseMessageBox _parentMessageBox;
        [SerializeField]
        private Image _rewardIcon;
        [SerializeField]
        private Text _rewardValueText;
        [SerializeField]
        private Text _questInfo;
        [SerializeField]
        private Image _progressRadial;
        [SerializeField]
        private Text _progressInfo;
        [SerializeField]
        private GameObject _openObjects;
        [SerializeField]
        private GameObject _closedObjects;
        [SerializeField]
        private GameObject _rewardReadyObjects;
        [SerializeField]
        private GameObject _inProgressObjects;
        [SerializeField]
        private GameObject _facebookObjects;
        [SerializeField]
        private Sprite[] _rewardSprites;

        private CurrencyType _rewardCurrency;
        private int _rewardValue;
        
        private bool _complete;

        private bool _isFacebookQuest;

        /// <summary>
        /// This is static and backed by PlayerPrefs as 1/0, so every QuestItem shares it across
        /// sessions.
        /// </summary>
        private static bool FacebookQuestRewardClaimed
        {
            get{
                    return PlayerPrefs.GetInt("FB_rewardClaimed", 0) == 1;
            }
            set
                { PlayerPrefs.SetInt("FB_rewardClaimed", value == true ? 1 : 0);}
        }

        public void Init(string description, CurrencyType rewardCurrency, int rewardAmount, State state)
        {
            _questInfo.text = description;
            _rewardCurrency = rewardCurrency;
            _rewardValue = rewardAmount;
            _rewardIcon.sprite = rewardCurrency == CurrencyType.coins ? _rewardSprites[0] : _rewardSprites[1];
            _rewardValueText.text = rewardAmount.ToString();

            _state = state;
            UpdateState();
        }

        public void InitFacebookQuest()
        {
            // Any one of the three conditions closes the item. In that branch _isFacebookQuest
            // stays false, so UpdateState treats it as a daily quest.
            if (FacebookQuestRewardClaimed || FacebookManager.IsLoggedIn || PlayerPrefs.GetInt("FbRewardPayed",0) == 1)
            {
                _state = State.Closed;
            }
            else
            {
                _isFacebookQuest = true;
                Init("Login Facebook", CurrencyType.dollars, 10, State.Open);
                _complete = FacebookQuestRewardClaimed;
            }

            // UpdateState recomputes _complete from the state for Facebook quests, so an open
            // Facebook quest shows as incomplete here.
            UpdateState();
        }


        public void SetProgress(float value, float maxValue)
        {
            // Closed items ignore progress updates.
            if (_state == State.Closed)
                return;

            // The fill is a fraction of the maximum: 3 of 5 gives 0.6.
            _progressRadial.fillAmount = value / maxValue ;
            _progressInfo.text = value.ToString();
            UpdateState();
        }

        public void ClaimReward()
        {
            // A reward is paid only when the quest is both complete and still open, so a second
            // click after closing does nothing.
            if (_complete && _state == State.Open)
            {
                int coinsValue = _rewardCurrency == CurrencyType.coins ? _rewardValue : 0;
                int dollarsValue = _rewardCurrency == CurrencyType.dollars ? _rewardValue : 0;

                // Any positive dollar reward is paid in dollars; otherwise coins are paid.
                var curType = dollarsValue > 0 ? CurrencyType.dollars : CurrencyType.coins;
                int val = dollarsValue > 0 ? dollarsValue : coinsValue;

                MenuManager.ShowWindow(BaseWindow.WindowType.ItemRecieved, MenuManager.WindowShowMode.OnTopOfPrevious, new object[] { curType, val, "quest" });

                _state = State.Closed;
                // This also runs when a Facebook quest is claimed.
                DailyQuestsManager.Quest.QuestGoal.RewardClaimed = true;
                UpdateState();
                _parentMessageBox.Close();
            }
        }

        public void Close()
        {
            _state = State.Closed;
            UpdateState();
        }

        private void UpdateState()
        {
            if(!_isFacebookQuest){
           // When there is no current daily quest, the entry counts as complete.
           if (DailyQuestsManager.CurrentQuest != null)
                 _complete = DailyQuestsManager.CurrentQuest.Goal.IsComplete;
           else 
               _complete = true;
            }
           else {
                _complete =  _state == State.Closed ;
           }

            _closedObjects.SetActive(_state == State.Closed);
            _openObjects.SetActive(_state == State.Open);
            _rewardReadyObjects.SetActive(_complete);
            // A daily quest that is not complete shows its progress; an incomplete Facebook quest
            // shows the Facebook objects instead.
            _inProgressObjects.SetActive(!_complete && !_isFacebookQuest);
            _facebookObjects.SetActive(!_complete && _isFacebookQuest);
        }
    }
}
