/*
 * Shows a career task's point goals and rewards before starting it, and Play hands that task to
 * ApplicationManager.
 */
namespace Sniper.Menu
{
	using Sniper.Entity.Career;
	using UnityEngine;
	using UnityEngine.UI;

	public class CareerLevelInfoMessageBox : BaseMessageBox
	{
		[SerializeField] private Text _headerText = null;
		[SerializeField] private Text _message = null;
		[SerializeField] private Text[] _goalScores = null;
		[SerializeField] private Text[] _rewards = null;

		private CareerTask _chosenLevel;
		
		public override void Show(object data = null)
		{
			this._chosenLevel = (CareerTask)data;

			_headerText.text = "LEVEL " + _chosenLevel.ID;
			// Goals needs at least three entries. The task must implement ITimeContaining or
			// IShotContaining, with time checked first, or the cast fails.
			_message.text = "Earn " + _chosenLevel.Goals[0] + "-" + _chosenLevel.Goals[2] + " points " +
				((_chosenLevel is ITimeContaining) ? ("in " + ((ITimeContaining)_chosenLevel).GetTime() + " seconds.") : ("with " + ((IShotContaining)_chosenLevel).GetShotsCount() + " shots."));
			for(int i = 0; i< _goalScores.Length; i ++)
			{
				_goalScores[i].text = _chosenLevel.Goals[i].ToString();
				// Tier i pays RewardCurrency times i+1, e.g. 50 gives 50, 100 and 150; _rewards
				// must be at least as long as _goalScores.
				_rewards[i].text = (_chosenLevel.RewardCurrency * (i + 1)).ToString();
			}
			base.Show(data);
		}
		public void Play()
		{
			ApplicationManager.GoToCareer(this._chosenLevel);
		}
	}
}
