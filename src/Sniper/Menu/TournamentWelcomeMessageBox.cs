/*
 * Shows the time left in the current tournament, converting its Unix end timestamp to local time.
 */
namespace Sniper.Menu
{
	using Sniper.Utils;
	using UnityEngine;
	using UnityEngine.UI;

	public class TournamentWelcomeMessageBox : BaseMessageBox
	{
		[SerializeField] private Text _message = null;

		public override void Show(object data = null)
		{
			base.Show(data);
			var endTimeStamp = Sniper.Misc.DataHolder.Tournament.DateEnd;
			var endTime = endTimeStamp.UnixTimeStampToLocalDateTime();
			var timeLeft = endTime - System.DateTime.Now;
			// Shows whole days and remaining hours, e.g. 2 days 5 h 30 min reads 2d 5h.
			this._message.text = "Earn money to win.\n\nTournament ends in <b>" + timeLeft.Days + "d " + timeLeft.Hours + "h</b>";
		}
	}
}
