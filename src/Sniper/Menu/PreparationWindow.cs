/*
 * Startup screen that shows a loading bar, a no-connection message or an update message, chosen by
 * the argument it is shown with. The loading fragment signs in to mobile services and then asks
 * for the version. Each subscribed networking event advances a step counter shown as a percentage.
 * The fifth step sends the player on: to the main window if a run was stored before, otherwise to
 * the tutorial with starting energy. A null argument goes straight to the main window.
 */
using System.Collections;
using System.Collections.Generic;
using Sniper.Misc;
using Sniper.Networking;
using UnityEngine;
using UnityEngine.UI;

namespace Sniper.Menu
{
	public class PreparationWindow : BaseWindow
	{
		public enum Fragment
		{
			Update,
			NoConnection,
			Loading
		}

		public Fragment ShownFragment {get; private set;}

		[SerializeField] GameObject _messageGameObject;
		[SerializeField] GameObject _loadingGameObject;
		[SerializeField] Text _loadintText;
		[SerializeField] Text _messageHeader;
		[SerializeField] Text _messageText;
		[SerializeField] Image _messageIcon;
		[SerializeField] Button _updateButton;
		[SerializeField] Button _reconnectButton;
		[SerializeField] Sprite _updateSprite;
		[SerializeField] Sprite _noConnectionSprite;
		/// <summary>
		/// Read from the "runs" PlayerPrefs key when loading finishes and written back incremented;
		/// 0 means no earlier run was stored.
		/// </summary>
		public static int RunNubmer;
		int _loadingStep;
		/// <summary>
		/// The step count at which loading counts as finished, reached by the fifth subscribed
		/// event that arrives while the window is shown.
		/// </summary>
		int _maxLoadingSteps = 5;

		void Start()
		{
			// Six events feed the same handler; which one arrives does not matter, only how many
			// arrive.
			NetworkingObserver.Subscribe(NetworkingEvent.VersionVerified, OnLoadStepComplete);
			NetworkingObserver.Subscribe(NetworkingEvent.Registrated, OnLoadStepComplete);
			NetworkingObserver.Subscribe(NetworkingEvent.Authenticated, OnLoadStepComplete);
			NetworkingObserver.Subscribe(NetworkingEvent.PlayerInfoReceived, OnLoadStepComplete);
            NetworkingObserver.Subscribe(NetworkingEvent.QuestRequestCompleted, OnLoadStepComplete);
            NetworkingObserver.Subscribe(NetworkingEvent.CurrentTournamentRequestCompleted, OnLoadStepComplete);
        }

		void OnDestroy()
		{
			NetworkingObserver.Unsubscribe(OnLoadStepComplete);
		}
		
		public override void Show (object args = null)
		{
			base.Show (args);
		}
		
		public override void OnShown (object args = null)
		{
			base.OnShown (args);

			if(args == null)
			{
				ToMainWindow();
				return;
			}

			Fragment fragment = (Fragment) args;
			ShowFragment(fragment);


		
		}

		void ShowFragment(Fragment fragment)
		{
			switch(fragment)
			{
				case Fragment.Loading:
					// The version request waits for the sign-in callback and is sent whether or
					// not sign-in succeeded.
					MobileServicesManager.Instance.SignIn((success)=>
					{
						NetworkingObserver.Dispatch(NetworkingEvent.Initiate, RequestManager.RequestType.GetVersion);
					});
					// Resets the step counter during this call, so events from an earlier attempt
					// do not count toward the new one.
					ShowLoading();
					
					break;
				case Fragment.NoConnection:
					ShowNoConnection();
					break;
				case Fragment.Update:
					ShowUpdate();
					break;
			}

			ShownFragment = fragment;
		}

		void ShowLoading()
		{
			_loadingGameObject.SetActive(true);
			_messageGameObject.SetActive(false);
			
			_loadintText.text = "Connecting...";

			_loadingStep = 0;
		}

		void OnLoadStepComplete(RequestManager.RequestType type, object args)
		{
			// Events that arrive while the window is not shown are dropped and do not advance the
			// counter.
			if(!IsShown) return;

			_loadingStep ++;

			// Example: the second step gives 2 / 5 * 100 = 40, shown as "Loading 40%"; the fifth
			// gives "Loading 100%".
			_loadintText.text = "Loading " + (((float)_loadingStep / (float) _maxLoadingSteps) * 100f).ToString("##") + "%";

			// The equality test means the hand-off happens once; any later event only raises the
			// percentage text.
			if(_loadingStep == _maxLoadingSteps)
			{
				PreparationWindow.RunNubmer =  PlayerPrefs.GetInt("runs", 0);
				if(PreparationWindow.RunNubmer > 0)
				{
					ToMainWindow();
				}
				else
				{
					StartTutorial();
					DataHolder.Player.Energy = Globals.PlayerStartEnergy;
				}
				// Stored after the check, so the first run sees 0 and stores 1.
				PlayerPrefs.SetInt("runs", PreparationWindow.RunNubmer + 1);
			}
            			
		}

		void ShowNoConnection()
		{
			_loadingGameObject.SetActive(false);
			_messageGameObject.SetActive(true);

			_updateButton.gameObject.SetActive(false);
			_reconnectButton.gameObject.SetActive(true);

			_messageHeader.text = "NO INTERNET CONNECTION";
			_messageText.text = "Need Internet connection to run this game";
			_messageIcon.sprite = _noConnectionSprite;
		}

		void ShowUpdate()
		{
			_loadingGameObject.SetActive(false);
			_messageGameObject.SetActive(true);

			_updateButton.gameObject.SetActive(true);
			_reconnectButton.gameObject.SetActive(false);

			_messageHeader.text = "UPDATE AVAILABLE";
			_messageText.text = "Please, update your game";
			_messageIcon.sprite = _updateSprite;
		}

		public void UpdateGame()
		{
			Application.OpenURL("market://details?id=" + Application.identifier);
		}

		public void Reconnect()
		{
			// Restarts sign-in and the version request, and resets the counter, while the
			// connection is checked.
			ShowFragment(Fragment.Loading);

			Sniper.Networking.ConnectionChecker.ForceInternetConnectionCheck((result)=>
			{
				if(result)
				{
					ToMainWindow();
				}
				else
				{
					ShowFragment(Fragment.NoConnection);
				}
			});
		}

		public void Exit()
		{
			Application.Quit();
		}

		void ToMainWindow()
		{
			// The main window replaces this one after a 0.1 second wait.
			StartCoroutine(ShowMainWindowWithDelay(0.1f));
		}

		void StartTutorial()
		{
			ApplicationManager.GoToTutorial();
        }

		IEnumerator ShowMainWindowWithDelay(float delay)
		{
			yield return new WaitForSeconds(delay);
			MenuManager.ShowWindow(BaseWindow.WindowType.Modes, MenuManager.WindowShowMode.ReplacePrevious);
        }
    }
}
