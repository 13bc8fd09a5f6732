/*
 * Shows tournament results one at a time from a queue: each Show enqueues a result and displays it
 * only if none is on screen. A displayed result can't be dismissed until OnOk pays the reward,
 * runs its callback and closes. Completion of that close clears the showing flag and displays the
 * next queued result.
 */
namespace Sniper.Menu
{
	using Sniper.Utils;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI;

	public class TournamentEndMessageBox : BaseMessageBox
	{
		[SerializeField] private Text _headerText = null;

		[SerializeField] private Text _message = null;

		[SerializeField] private Text _rewardValueText = null;

		private int _reward;

		private System.Action _onClose;

		private Queue<TournamentMessageBoxData> _queue = new Queue<TournamentMessageBoxData>();

		private bool isShowing = false;
		
		public override void Show(object args = null)
		{
			// Expects five elements in this order: table name, place, participant count, reward,
			// and a callback that may be null.
			object[] argsArray = (object[])args;
			Show((string)argsArray[0], (int)argsArray[1], (int)argsArray[2], (int)argsArray[3], (System.Action)argsArray[4]);
		}

		public override void Close()
		{
			if (Closeable)
			{
				base.Close(delegate ()
					{
						isShowing = false;
						this.ShowNext();
					});
			}
		}
		public void Show(string tableName, int place, int totalParticipants, int reward, System.Action onClose)
		{
			this._queue.Enqueue(new TournamentMessageBoxData(tableName, place, totalParticipants, reward, onClose));
			ShowNext();
		}

		private void ShowNext()
		{
			if (this.isShowing)
			{
				return;
			}

			TournamentMessageBoxData data;
			try
			{
				// Dequeue throws InvalidOperationException on an empty queue; here that just means
				// there is nothing left to show.
				data = this._queue.Dequeue();
			}
			catch(System.InvalidOperationException)
			{
				return;
			}
			
			this._headerText.text = data.TableName.ToUpper() + " REWARD";
			// E.g. table weekly, place 3 of 40 gives the header WEEKLY REWARD and "weekly has been
			// reset! Your place was 3 of 40".
			this._message.text = data.TableName + " has been reset! Your place was " + data.Place + " of " + data.TotalParticipants;
			this._rewardValueText.text = data.Reward.ToString();
			this._reward = data.Reward;
			this._onClose = data.OnClose;
			// With Closeable false, Close and CloseTopMessageBox do nothing while a result waits
			// for OK.
			this.Closeable = false;
			this.isShowing = true;

			base.Show(null);
		}
		public void OnOk()
		{
			// The reward goes in the first balance argument, the slot
			// PurchaseConfirmationMessageBox uses for coins, before the callback runs.
			CommonUtils.ChangePlayerBalance(this._reward, 0, "tournamentReward", false);
			if (this._onClose != null)
				this._onClose();
			this.Closeable = true;
			this.Close();
		}

		private class TournamentMessageBoxData
		{
			public TournamentMessageBoxData(string tableName, int place, int totalParticipants, int reward, System.Action onClose)
			{
				this.TableName = tableName;
				this.Place = place;
				this.TotalParticipants = totalParticipants;
				this.Reward = reward;
				this.OnClose = onClose;
			}

			public string TableName { get; private set; }

			public int Place { get; private set; }

			public int TotalParticipants { get; private set; }

			public int Reward { get; private set; }

			public System.Action OnClose { get; private set; }
		}
	}
}
