/*
 * Popup with an empty constructor and no behaviour of its own.
 */
namespace Sniper.Menu
{
	using UnityEngine;
	using UnityEngine.UI;

	public class TournamentEndNoParticipateMessageBox : BaseMessageBox
	{
		public TournamentEndNoParticipateMessageBox()
		{

		}
	}
}
