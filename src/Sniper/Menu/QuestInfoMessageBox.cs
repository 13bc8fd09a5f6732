/*
 * Shows the Facebook quest and the current daily quest with its progress, then pops the listed
 * objects in with staggered scale tweens.
 */
using UnityEngine;

namespace Sniper.Menu
{
	using static Sniper.Menu.CustomUI.QuestItem;

	public class QuestInfoMessageBox : BaseMessageBox
	{
		[SerializeField] private CustomUI.QuestItem _facebookQuestItem = null;
		[SerializeField] private CustomUI.QuestItem _mainQuestItem = null;
		[SerializeField] private GameObject[] _animated = null;

		public override void Show(object data = null)
		{
			base.Show(data);
			this._facebookQuestItem.InitFacebookQuest();
			if (Misc.DailyQuestsManager.CurrentQuest != null)
			{
				// RewardType 0 means coins and any other value dollars; the item starts Closed
				// when the RewardClaimed flag is set.
				this._mainQuestItem.Init(Misc.DailyQuestsManager.CurrentQuest.Message, (Misc.DailyQuestsManager.CurrentQuest.RewardType == 0 ? CustomUI.CurrencyType.coins : CustomUI.CurrencyType.dollars), Misc.DailyQuestsManager.CurrentQuest.Reward, Misc.DailyQuestsManager.Quest.QuestGoal.RewardClaimed ? State.Closed : State.Open);
				if (!Misc.DailyQuestsManager.CurrentQuest.Goal.IsComplete)
				{
					// Progress is drawn only while the goal is incomplete.
					this._mainQuestItem.SetProgress(Misc.DailyQuestsManager.CurrentQuest.Goal.CurrentValue, Misc.DailyQuestsManager.CurrentQuest.Goal.DesiredValue);
				}
			}
			else
			{
				this._mainQuestItem.Close();
			}

			for (int i = 0; i < _animated.Length; i ++)
			{
				var animatedObject = _animated[i];
				animatedObject.transform.localScale = new Vector3(0.1f, 0.1f);

				// Starting from 0.1, each object widens to full size over 0.625 s, delayed 0.05 s
				// per index (the third waits 0.1 s), then reaches full height over 0.125 s.
				LeanTween.scaleX(animatedObject, 1f, 0.625f).setDelay(i * 0.05f).setEaseInOutBounce().setOnComplete(delegate ()
				{
					LeanTween.scaleY(animatedObject, 1f, 0.125f).setEaseInOutBounce();
				});
				
			}
		}


		public void OnClick()
		{
			Close();
		}
	}
}
