/*
 * Shows leaderboard tables of four kinds, switched by buttons, using a reusable pool of row
 * objects plus a separate pinned row for the local player. OnShown requests the current tournament
 * and shows a loading indicator until a tournament table exists. The subscribed networking event
 * then hides the indicator and redraws the current kind. Switching kinds restyles the buttons,
 * asks for a Facebook login for the friends table, and rebuilds the rows, reward values and reset
 * countdown. Scrolling decides which of the local player's two rows is the visible one.
 */
using System;
using System.Collections.Generic;
using Sniper.Menu.CustomUI;
using Sniper.Misc;
using Sniper.Networking;
using Sniper.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Sniper.Menu
{
	public class RatingWindow : BaseWindow
	{
		/// <summary>
		/// These values double as button indexes in ChangeRatingView and as the int arguments sent
		/// from the UI.
		/// </summary>
		enum RatingType : int
		{
			Tournament,
			Country,
			Global,
			FBFriends
		}

		[SerializeField] ScrollRect _ratingsScrollRect;
		[SerializeField] Transform _ratingsContainer;
		[SerializeField] GameObject _rateLinePrefab;
		RatingType _ratingType;
		/// <summary>
		/// Row pool, created on first show and grown as tables need; rows beyond the current table
		/// are hidden, not destroyed.
		/// </summary>
		List<RateLine> _rates;
		[SerializeField] Text _tableDescription;
		[SerializeField] Text _tableResetMessage;
		[SerializeField] GameObject _loadingIndicator;

		[SerializeField] Image[] _ratingChooseButtonImages;
		[SerializeField] Text[] _ratingChooseButtonTexts;
		[SerializeField] Sprite[] _buttonSprites;
		[SerializeField] Color[] _buttonTextColors;
		[SerializeField] Text[] _rewardGroupValues;

		//for scroll view
		[SerializeField] RateLine _independentPlayerRateLine;
		/// <summary>
		/// The pooled row holding the local player in the current table, or null when the player is
		/// not listed.
		/// </summary>
		RateLine _scrollablePlayerRateLine;

		void Start()
		{
			NetworkingObserver.Subscribe(NetworkingEvent.FinishedTournamentRequestCompleted, OnRatingsLoaded);
		}

		void OnDestroy ()
		{
			NetworkingObserver.Unsubscribe(OnRatingsLoaded);
		}

		public override void OnShown(object args = null)
		{
			if(_rates == null)
			{
				_rates = new List<RateLine>();
			}
			
			// If a tournament table is already held, the Global view is drawn right away;
			// otherwise only the indicator shows until the ratings event arrives.
			if(DataHolder.Tournament == null)
			{
				ControlLoading(true);
			}
			else
			{
				ChangeRatingView((int) RatingType.Global);
			}
			// Sent on every show, so tables are refreshed even when data is already present.
			NetworkingObserver.Dispatch(NetworkingEvent.Mock, RequestManager.RequestType.GetCurrentTournament);
			base.OnShown(args);
		}

		/// <summary>
		/// Button i gets the first sprite and text colour when it matches choice and the second
		/// otherwise, so these arrays are indexed like RatingType.
		/// </summary>
		public void ChangeRatingView(int choice)
		{
			_ratingType = (RatingType) choice;

			for(int i = 0; i < _ratingChooseButtonImages.Length; i++)
			{
				_ratingChooseButtonImages[i].sprite = i == choice ? _buttonSprites[0] : _buttonSprites[1];
				_ratingChooseButtonTexts[i].color = i == choice ? _buttonTextColors[0] : _buttonTextColors[1];
			}

			// Without a Facebook login the table is not drawn. Accepting starts a login and
			// retries this view on success; declining or a failed login falls back to Global.
			if(_ratingType == RatingType.FBFriends && !FacebookManager.IsLoggedIn)
            {
                MessageBoxManager.ShowInfoMessage("Must be logged in", "Need to login into Facebook", YesNoCancelMessageBox.MessageBoxFormat.YesNo, false, ()=>
                {
                    _menuManager.FBLogin((success)=>
                    {
                        if(success)
                        {
                            ChangeRatingView((int) RatingType.FBFriends);
                        }
                        else
                        {
                            ChangeRatingView((int) RatingType.Global);
                        }
                    });
                    
                }, ()=>
                {
                    ChangeRatingView((int) RatingType.Global);
                });

				return;
            }

			UpdateTable();
		}

		void ControlLoading(bool activate)
		{
			_loadingIndicator.SetActive(activate);
		}

		void OnRatingsLoaded(RequestManager.RequestType type, object args)
		{
			ControlLoading(false);
			// Redraws whichever view was last chosen, not always Global.
			ChangeRatingView((int) _ratingType);
		}

		void UpdateTable()
		{
			DataHolder.RatingTable chosenTable;

			switch(_ratingType)
			{
				case RatingType.Country:
					chosenTable = DataHolder.CountryRating;
					break;
				case RatingType.Tournament:
					chosenTable = DataHolder.Tournament;
					break;
				case RatingType.FBFriends:
					chosenTable = DataHolder.FriendsRating;
					break;
				default:
					chosenTable = DataHolder.GlobalRating;
					break;
			}

			// A missing table hides every row, including the pinned one, and switches to Global.
			if(chosenTable == null)
			{
				foreach(RateLine line in _rates)
                {
					line.gameObject.SetActive(false);
				}

				_independentPlayerRateLine.gameObject.SetActive(false);
				
				if(_ratingType != RatingType.Global) ChangeRatingView((int) RatingType.Global); //the global table itself not in yet: nothing to fall back to

				return;
			}

			// Only empty tables reach this message. Both answers switch to Global, and accepting
			// also opens the friend invite.
			if(chosenTable.Contents.Length == 0)
			{
				foreach(RateLine line in _rates)
                {
					line.gameObject.SetActive(false);
				}

				_independentPlayerRateLine.gameObject.SetActive(false);
				
				MessageBoxManager.ShowInfoMessage("Nothing to show", "None of your friends play this game. Invite them!", YesNoCancelMessageBox.MessageBoxFormat.YesNo, true, ()=>
                {
                    FacebookManager.Instance.InviteFriend();
                    ChangeRatingView((int) RatingType.Global);
                }, ()=>
                {
                    ChangeRatingView((int) RatingType.Global);
                });

				return;
			}

			FillRatingGroupValues();

			// Rows are reused in order. Example: with 3 pooled rows and a 5-entry table, 2 rows
			// are instantiated; a later 2-entry table hides rows 2 to 4.
			int i = 0;
			for(; i < chosenTable.Contents.Length; i++)
			{
				if(_rates.Count <= i)
				{
					_rates.Add(Instantiate(_rateLinePrefab, _ratingsContainer).GetComponent<RateLine>());
				}

				_rates[i].gameObject.SetActive(true);
			}

			for(; i < _rates.Count; i++)
			{
				_rates[i].gameObject.SetActive(false);
			}

			_tableDescription.text = chosenTable.Description;

			if(_ratingType == RatingType.FBFriends)
			{
				_tableResetMessage.transform.parent.gameObject.SetActive(false);
			}
			else
			{
				_tableResetMessage.transform.parent.gameObject.SetActive(true);

				// DateEnd is a Unix timestamp. Days and hours are left out when zero, while
				// minutes always show: 1 day, 0 hours and 5 minutes reads "1d 5m".
				DateTime target = CommonUtils.UnixTimeStampToLocalDateTime(chosenTable.DateEnd);
				TimeSpan timeLeft = target - DateTime.Now;

				string days = timeLeft.Days > 0 ? timeLeft.Days + "d " : string.Empty;
				string hours = timeLeft.Hours > 0 ? timeLeft.Hours + "h " : string.Empty;
				string minutes = timeLeft.Minutes + "m";

				_tableResetMessage.text = days + hours + minutes;
			}

			bool playerInTable = false;

			for(int row = 0; row < chosenTable.Contents.Length; row++)
			{
				// The player's own row is flagged twice from the same UserID comparison; the last
				// argument says whether this is the friends table.
				_rates[row].Init(
					chosenTable.Contents[row].Name,
					chosenTable.Contents[row].Value,
					chosenTable.Contents[row].Position,
					chosenTable.Contents[row].Country,
					chosenTable.Contents[row].UserID == RequestManager.UserID,
					chosenTable.Contents[row].UserID == RequestManager.UserID,
					_ratingType == RatingType.FBFriends);
				
				// If the UserID appears on several rows, the last of them becomes the scrollable
				// player row.
				if(chosenTable.Contents[row].UserID == RequestManager.UserID)
				{
					_scrollablePlayerRateLine = _rates[row];
					playerInTable = true;
				}
			}

			// The bottom offset of the container's parent is raised by one row height when the
			// player is not listed, which makes room for the pinned row. It goes back to 0 when
			// the player is listed.
			RectTransform rect = _ratingsContainer.transform.parent.GetComponent<RectTransform>();
			
			if(!playerInTable)
			{
				_scrollablePlayerRateLine = null;

				rect.offsetMin = new Vector2(rect.offsetMin.x, _rateLinePrefab.GetComponent<RectTransform>().rect.height);
			}
			else
			{
				rect.offsetMin = new Vector2(rect.offsetMin.x, 0);
			}

			// The pinned row shows LocalPlayer data for every kind except the friends table, where
			// it is hidden.
			if(_ratingType != RatingType.FBFriends)
			{
				_independentPlayerRateLine.gameObject.SetActive(true);

				_independentPlayerRateLine.Init(chosenTable.LocalPlayer.Name, chosenTable.LocalPlayer.Value, chosenTable.LocalPlayer.Position, chosenTable.LocalPlayer.Country, true, false, _ratingType == RatingType.FBFriends);
			}
			else
			{
				_independentPlayerRateLine.gameObject.SetActive(false);
			}

			// Scrolls back to the top and applies row visibility for that position without waiting
			// for a scroll event.
			_ratingsContainer.position = new Vector3(_ratingsContainer.position.x, 0, _ratingsContainer.position.z);

			OnRatingScroll(Vector2.zero);
		}

		/// <summary>
		/// Fills the reward labels for the current table kind from four fixed values, so
		/// _rewardGroupValues must have at most four entries. The friends table hides the whole
		/// reward group instead.
		/// </summary>
		void FillRatingGroupValues()
		{
			_rewardGroupValues[0].transform.parent.parent.gameObject.SetActive(true);

			string[] values = new string[4];
			
			switch(_ratingType)
			{
				case RatingType.Country:
						values[0] = "1000";
						values[1] = "750";
						values[2] = "300";
						values[3] = "100";
					break;
				case RatingType.Tournament:
						values[0] = "5000";
						values[1] = "3000";
						values[2] = "1500";
						values[3] = "500";
					break;
				case RatingType.Global:
						values[0] = "5000";
						values[1] = "2500";
						values[2] = "1000";
						values[3] = "500";
					break;
				case RatingType.FBFriends:
						_rewardGroupValues[0].transform.parent.parent.gameObject.SetActive(false);
						return;
			}

			for(int i = 0; i < _rewardGroupValues.Length; i++)
			{
				_rewardGroupValues[i].text = values[i];
			}
		}

		/// <summary>
		/// Called from the scroll view. The two player rows always get opposite flags: the
		/// scrollable row gets true when it is at or above the pinned row, and always in the
		/// friends table.
		/// </summary>
		public void OnRatingScroll(Vector2 pointerData)
		{
			// Outside the friends table, nothing changes while the pinned row is inactive.
			if(!_independentPlayerRateLine.gameObject.activeInHierarchy && _ratingType != RatingType.FBFriends) return;
			
			if(_scrollablePlayerRateLine != null)
			{
				bool over = _ratingType == RatingType.FBFriends || IsScrollablePlayerLineOverIndependent(); //the friends table has no pinned line to swap with
				
				_scrollablePlayerRateLine.SwitchInvisibility(over);
				_independentPlayerRateLine.SwitchInvisibility(!over);
			}
			else
			{
				// With the player absent from the table, only the pinned row gets a flag, and it
				// is always true.
				_independentPlayerRateLine.SwitchInvisibility(true);
			}
		}

		bool IsScrollablePlayerLineOverIndependent()
		{
			// Compares world-space y, so rows at equal heights count as over.
			return _scrollablePlayerRateLine.transform.position.y >= _independentPlayerRateLine.transform.position.y;
		}
	}
}
