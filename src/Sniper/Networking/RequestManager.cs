/*
 * Builds and sends every game-server call and routes the answers. StartRequest is subscribed to
 * networking events and turns a RequestType and an optional extra argument into a JSON object.
 * That object carries a "call" name and, after login, the session id, and it is paired with a
 * response object whose callbacks decide what happens next. ProcessRequest posts the JSON to the
 * dev or production URL and hands the body to the response's Process method, which raises
 * ResponseException for server error codes. Many callbacks dispatch the next RequestType, so
 * startup runs from GetVersion through login, player info, quest, tournaments and ratings until
 * None.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Sniper.Entity;
using Sniper.Menu;
using Sniper.Misc;
using Sniper.Networking.Responses;
using Sniper.Utils;
using UnityEngine;
using BaseResponse = Sniper.Networking.Responses.BaseResponse;

/// <summary>
/// Carries the numeric error code that a server answer reported; BaseResponse throws it when the
/// answer's "error" field is not zero.
/// </summary>
public class ResponseException : Exception
{
	/// <summary>
	/// Values match the server's numeric "error" field. Any non-zero number is cast to this enum,
	/// so an unlisted code still produces an exception holding that raw value.
	/// </summary>
	public enum ErrorCode
	{
		InvalidSessionId = 21,
		EmptyMobileOrFacebookId = 22,
		TournamentNotCreatedOrCalculated = 23,
		EmptyWeaponId = 24,
		NoQuestForCurrentData = 25,
		UnknownCurrencyType = 26,
		NoneOrTooManyBanners = 27,
		NameIsEmpty = 28,
		PlayerIsNotInTableYet = 29,
		CountryNotChosen = 30,
		NoActiveTournament = 31,
		AlreadyInTournament = 32,
		NoFinishedTournaments = 33,
		UpdateBalanceError = 34,
		QuestAlreadyComplete = 35,
		NoUserWithSuchFacebookID = 36,
		NoUserWithSuchMobileID = 37,
		NoSuchWeaponOrUser = 38,
		MaximumWeaponLevel = 39,
		WrongCurrencyType = 40,
		PlayerWasNotInTournamentOrRating = 42,
		RewardForRatingAlreadyRecieved = 43,
		NotFound = 404,
		InternalServerError = 500
	}

	public ResponseException(ErrorCode error)
	{
		this.Error = error;
	}

	public ErrorCode Error { get; private set; }
}

namespace Sniper.Networking
{
    using Sniper.Menu;

    using BaseResponse = Sniper.Networking.Responses.BaseResponse;

	public class RequestManager : MonoBehaviour
	{
		/// <summary>
		/// Selects the call StartRequest builds; None ends a request chain without sending
		/// anything.
		/// </summary>
		public enum RequestType
		{
			GetVersion,
			RegistrationOrAuth,
			AddID,
			RemoveFB,
			ChangeCountry,
			ChangeName,
			UpdateBalance,
			AddWeapon,
			AddExp,
			SetQuestComplete,
			GetPlayerInfo,
			GetQuest,
			GetRatingGlobal,
			GetRatingCountry,
			GetCurrentTournament,
			GetFinishedTournament,
			RegInTournament,
			GetCrossPromo,
			GetPlayerExpByFacebookID,
			GetFinishedGlobalRating,
			GetFinishedCountryRating,
			ResetExp,

			None // last
		}

		/// <summary>
		/// Set by AuthResponse on login and sent as "sessionId" with every call except GetVersion
		/// and RegistrationOrAuth; nothing here persists it.
		/// </summary>
		public static string SessionID;

		/// <summary>
		/// Kept in PlayerPrefs; -1 means no account is stored, which makes RegistrationOrAuth
		/// register instead of logging in.
		/// </summary>
		public static int UserID
		{
			get
			{
				return PlayerPrefs.GetInt(_userIDKey, -1);
			}
			set
			{
				PlayerPrefs.SetInt(_userIDKey, value);
			}
		}

		/// <summary>
		/// Country id taken from the last Auth answer or from a ChangeCountry the server confirmed.
		/// </summary>
		public static int Country;
		/// <summary>
		/// Set when a Facebook id is added, then copied into the local player's tournament row.
		/// </summary>
		public static string FacebookID;
		
		private const string _fieldName = "data";
		private const string _urlDev = "http://dev.gameserver.example/api/";
		private const string _urlProduction = "https://api.gameserver.example/api/";
		private const string _userIDKey = "userID";
		private const string _mobileIDKey = "userID";
		/// <summary>
		/// When true, nothing is posted: each response gets an empty answer after one frame.
		/// </summary>
		public static bool Offline = false;

		private static RequestManager _instance;

		/// <summary>
		/// One pending call: the form to post, the response object that parses the answer and
		/// reacts to it, and whether network failures are retried.
		/// </summary>
		private class Request
		{
			public WWWForm Form;
			public BaseResponse Response;
			public bool IsCritical;
		}

		/// <summary>
		/// Makes this component the instance whose coroutines the static methods use, then
		/// subscribes StartRequest to each event from Initiate through Mock.
		/// </summary>
		private void Start()
		{
			_instance = this;

			// subscribe for events
			for(NetworkingEvent i = NetworkingEvent.Initiate; i <= NetworkingEvent.Mock; ++i)
			{
				NetworkingObserver.Subscribe(i, StartRequest);
			}
		}

		private void OnDestroy()
		{
			NetworkingObserver.Unsubscribe(StartRequest);
		}

		/// <summary>
		/// The meaning of extra depends on the type: bool for RegistrationOrAuth and GetPlayerInfo,
		/// int for ChangeCountry, AddWeapon and AddExp, string for ChangeName and
		/// GetPlayerExpByFacebookID, and object[] for AddID and UpdateBalance. In most cases an
		/// extra of the wrong type throws before anything is sent.
		/// </summary>
		private static void StartRequest(RequestType type, object extra)
		{
			Request request = new Request();
			JObject jObject = new JObject();
			request.Form = new WWWForm();
			switch(type)
			{
			case RequestType.None:
				return;
			// First step of startup. It is critical, so network failures repeat it until it
			// succeeds, and success moves on to RegistrationOrAuth.
			case RequestType.GetVersion:
				jObject.Add("call", "GetVersion");
				request.Response = new GetVersionResponse();
				request.IsCritical = true;
				request.Response.OnCompleteNoError = () =>
				{
					NetworkingObserver.Dispatch(NetworkingEvent.VersionVerified, RequestType.RegistrationOrAuth);
				};
				break;
			case RequestType.RegistrationOrAuth:
				request.IsCritical = true;

				// extra is true when this attempt follows a failed MobileID login; any non-bool
				// extra, including null, leaves it false.
				bool packProceeded = false;
				try
				{
					packProceeded = (bool)extra;
				}
				catch
				{}
				// There are three routes. Log in by MobileID when signed in to mobile services and
				// no MobileID attempt has failed; otherwise register when no UserID is stored;
				// otherwise log in by UserID.
				if(!packProceeded && MobileServicesManager.Instance.IsSignedIn)
				{
					jObject.Add("call", "Auth");
					JArray authData = new JArray();
					JObject authId = new JObject();
					authId.Add("type", "MobileID");
					authId.Add("value", MobileServicesManager.Instance.MobileID);
					authData.Add(authId);
					jObject.Add(_fieldName, authData);
					request.Response = new AuthResponse();
					request.Response.OnCompleteWithError = error =>
					{
						// An unknown MobileID restarts this request with extra true, so the next
						// attempt skips MobileID and logs in with the stored UserID or registers.
						if(error.Error == ResponseException.ErrorCode.NoUserWithSuchMobileID)
						{
							NetworkingObserver.Dispatch(NetworkingEvent.AuthenticationFailed, RequestType.RegistrationOrAuth, true);
						}
						else
						{
							_instance.StartCoroutine(_instance.RetryRequest(request)); // the server failed: asked again, as a lost answer is
						}
					};
					request.Response.OnCompleteNoError = () =>
					{
						NetworkingObserver.Dispatch(NetworkingEvent.Authenticated, RequestType.GetPlayerInfo, true);
					};
				}
				else
				{
					if(UserID == -1)
					{
						jObject.Add("call", "Registration");
						request.Response = new RegistrationResponse();
						// After registering, it links the MobileID to the new account when signed
						// in and joins the tournament unless an earlier RegInTournament succeeded.
						request.Response.OnCompleteNoError = () =>
						{
							NetworkingObserver.Dispatch(NetworkingEvent.Registrated, RequestType.GetPlayerInfo, true);

							if(MobileServicesManager.Instance.IsSignedIn)
							{
								object[] data = new object[2];
								data[0] = false;
								data[1] = MobileServicesManager.Instance.MobileID;
								NetworkingObserver.Dispatch(NetworkingEvent.Mock, RequestType.AddID, data);
							}

							if(PlayerPrefs.GetInt("tournamentRegComplete", 0) == 0)
							{
								NetworkingObserver.Dispatch(NetworkingEvent.Mock, RequestType.RegInTournament);
							}
						};
					}
					else
					{
						jObject.Add("call", "Auth");
						JArray authData = new JArray();
						JObject authId = new JObject();
						authId.Add("type", "UserID");
						authId.Add("value", UserID);
						authData.Add(authId);
						jObject.Add(_fieldName, authData);
						request.Response = new AuthResponse();
						request.Response.OnCompleteWithError = (error) =>
						{
							// Only NoSuchWeaponOrUser means the stored account is gone. In that
							// case UserID becomes -1 and the restart with extra true reaches
							// Registration; for example, a rejected UserID 57 becomes -1 and the
							// next attempt sends "Registration".
							if(error.Error != ResponseException.ErrorCode.NoSuchWeaponOrUser)
							{
								_instance.StartCoroutine(_instance.RetryRequest(request)); // the account may well be there: asked again
								return;
							}
							UserID = -1;
							PlayerPrefs.SetInt("tournamentRegComplete", 0); // the account registered next is not in the tournament yet
							NetworkingObserver.Dispatch(NetworkingEvent.AuthenticationFailed, RequestType.RegistrationOrAuth, true);
						};
						request.Response.OnCompleteNoError = () =>
						{
							NetworkingObserver.Dispatch(NetworkingEvent.Authenticated, RequestType.GetPlayerInfo, true);

							if(MobileServicesManager.Instance.IsSignedIn)
							{
								object[] data = new object[2];
								data[0] = false;
								data[1] = MobileServicesManager.Instance.MobileID;
								NetworkingObserver.Dispatch(NetworkingEvent.Mock, RequestType.AddID, data);
							}

							if(PlayerPrefs.GetInt("tournamentRegComplete", 0) == 0)
							{
								NetworkingObserver.Dispatch(NetworkingEvent.Mock, RequestType.RegInTournament);
							}
						};
					}
				}
				break;
			// Critical. With extra true, success continues startup with GetQuest; with false, as
			// ResetExp passes, it only reopens the Modes window.
			case RequestType.GetPlayerInfo:
				jObject.Add("sessionId", SessionID);
				jObject.Add("call", "GetPlayerInfo");
				request.Response = new GetPlayerInfoResponse();
				request.IsCritical = true;
				request.Response.OnCompleteNoError = () =>
				{
					if((bool)extra)
					{
						NetworkingObserver.Dispatch(NetworkingEvent.PlayerInfoReceived, RequestType.GetQuest);
					}
					else
					{
						MenuManager.ShowWindow(BaseWindow.WindowType.Modes, MenuManager.WindowShowMode.HidePrevious);
					}
				};
				break;
			case RequestType.GetQuest:
				jObject.Add("sessionId", SessionID);
				jObject.Add("call", "GetQuest");
				request.Response = new GetQuestResponse();
				// Uses OnComplete rather than OnCompleteNoError, so the chain goes on to the
				// tournaments even when the quest call fails; the banner request starts alongside
				// it.
				request.Response.OnComplete = () =>
				{
					NetworkingObserver.Dispatch(NetworkingEvent.QuestRequestCompleted, RequestType.GetCurrentTournament);
					NetworkingObserver.Dispatch(NetworkingEvent.Mock, RequestType.GetCrossPromo);
				};
				break;
			// Each tournament and rating step also continues on OnComplete, so one failed call
			// does not stop the rest; GetFinishedCountryRating ends the chain with None.
			case RequestType.GetCurrentTournament:
				jObject.Add("sessionId", SessionID);
				jObject.Add("call", "GetCurrentTournament");
				request.Response = new GetCurrentTournamentResponse();
				request.Response.OnComplete = () =>
				{
					NetworkingObserver.Dispatch(NetworkingEvent.CurrentTournamentRequestCompleted, RequestType.GetFinishedTournament);
				};
				break;
			case RequestType.GetFinishedTournament:
				jObject.Add("sessionId", SessionID);
				jObject.Add("call", "GetFinishedTournament");
				request.Response = new GetFinishedTournamentResponse();
				request.Response.OnComplete = () =>
				{
					NetworkingObserver.Dispatch(NetworkingEvent.FinishedTournamentRequestCompleted, RequestType.GetRatingGlobal);
				};
				break;
			case RequestType.GetRatingGlobal:
				jObject.Add("sessionId", SessionID);
				jObject.Add("call", "GetRatingGlobal");
				request.Response = new GetRatingGlobalResponse();
				request.Response.OnComplete = () =>
				{
					NetworkingObserver.Dispatch(NetworkingEvent.GlobalRatingRequestCompleted, RequestType.GetFinishedGlobalRating);
				};
				break;
			case RequestType.GetFinishedGlobalRating:
				jObject.Add("sessionId", SessionID);
				jObject.Add("call", "GetFinishedGlobal");
				request.Response = new GetFinishedGlobalRatingResponse();
				request.Response.OnComplete = () =>
				{
					NetworkingObserver.Dispatch(NetworkingEvent.FinishedGlobalRatingRequestCompleted, RequestType.GetRatingCountry);
				};
				break;
			case RequestType.GetRatingCountry:
				jObject.Add("sessionId", SessionID);
				jObject.Add("call", "GetRatingCountry");
				request.Response = new GetRatingCountryResponse();
				request.Response.OnComplete = () =>
				{
					NetworkingObserver.Dispatch(NetworkingEvent.CountryRatingRequestCompleted, RequestType.GetFinishedCountryRating);
				};
				break;
			case RequestType.GetFinishedCountryRating:
				jObject.Add("sessionId", SessionID);
				jObject.Add("call", "GetFinishedCountry");
				request.Response = new GetFinishedCountryRatingResponse();
				request.Response.OnComplete = () =>
				{
					NetworkingObserver.Dispatch(NetworkingEvent.FinishedCountryRatingRequestCompleted, RequestType.None);
				};
				break;
			case RequestType.AddID:
				// extra is {bool isFacebook, string id}; a Facebook id is stored in FacebookID
				// before any answer arrives.
				object[] idData = (object[])extra;
				bool isFacebookID = (bool)idData[0];
				string idType, idValue;
				if(isFacebookID)
				{
					idType = "facebook";
					FacebookID = (string)idData[1];
					idValue = FacebookID;
				}
				else
				{
					idType = "mobile";
					idValue = (string)idData[1];
				}
				jObject.Add("sessionId", SessionID);
				jObject.Add("call", "AddID");
				jObject.Add("type", idType);
				jObject.Add("value", idValue);
				request.Response = new AddIdResponse();
				break;
			case RequestType.RemoveFB:
				jObject.Add("sessionId", SessionID);
				jObject.Add("call", "RemoveFB");
				request.Response = new BaseResponse();
				break;
			case RequestType.ChangeCountry:
				jObject.Add("sessionId", SessionID);
				jObject.Add("call", "ChangeCountry");
				// Country changes locally only after the server confirms, so a refused change
				// keeps the old value.
				jObject.Add("countryId", (int)extra);
				request.Response = new BaseResponse();
				request.Response.OnCompleteNoError = () =>
				{
					Country = (int)extra;
					DataHolder.Player.Country = Country;
					MenuManager.OnPlayerUpdated();
				};
				break;
			case RequestType.ChangeName:
				jObject.Add("sessionId", SessionID);
				jObject.Add("call", "ChangeName");
				jObject.Add("name", (string)extra);
				request.Response = new BaseResponse();
				request.Response.OnCompleteNoError = () =>
				{
					DataHolder.Player.Name = (string)extra;
					MenuManager.OnPlayerUpdated();
				};
				break;
			case RequestType.UpdateBalance:
				// extra is {int type, int value, bool add, bool countsForTables, optional Action}.
				// The Action becomes OnComplete, so it runs after success, after a server error,
				// or after a network failure, since this call is not critical.
				object[] param = (object[])extra;
				jObject.Add("sessionId", SessionID);
				jObject.Add("call", "UpdateBalance");
				jObject.Add("type", (int)param[0]);
				jObject.Add("value", (int)param[1]);
				jObject.Add("add", (bool)param[2]);
				jObject.Add("countsForTables", (bool)param[3]);
				request.Response = new UpdateBalanceResponse();
				if(param.Length >= 5 && param[4] != null)
				{
					request.Response.OnComplete = (Action)param[4];
				}
				break;
			case RequestType.AddWeapon:
				jObject.Add("sessionId", SessionID);
				jObject.Add("call", "AddWeapon");
				jObject.Add("weaponId", (int)extra);
				request.Response = new AddWeaponResponse((int)extra);
				break;
			case RequestType.AddExp:
				jObject.Add("sessionId", SessionID);
				jObject.Add("call", "AddExp");
				jObject.Add("value", (int)extra);
				request.Response = new AddExpResponse();
				// Experience rises locally before sending, and AddExpResponse later replaces it
				// with the server's value. For example, 100 experience with extra 20 shows 120 at
				// once.
				DataHolder.UpdatePlayerExp(DataHolder.Player.Experience + (int)extra);
				break;
			case RequestType.SetQuestComplete:
				jObject.Add("sessionId", SessionID);
				jObject.Add("call", "SetQuestComplete");
				request.Response = new SetQuestCompleteResponse();
				break;
			case RequestType.GetCrossPromo:
				jObject.Add("sessionId", SessionID);
				jObject.Add("call", "GetBanner");
				request.Response = new GetBannerResponse();
				break;
			case RequestType.RegInTournament:
				jObject.Add("sessionId", SessionID);
				jObject.Add("call", "RegInTournament");
				request.Response = new BaseResponse();
				// Until this flag is set, every successful login or registration sends
				// RegInTournament again.
				request.Response.OnCompleteNoError = () =>
				{
					PlayerPrefs.SetInt("tournamentRegComplete", 1);
				};
				break;
			case RequestType.GetPlayerExpByFacebookID:
				jObject.Add("sessionId", SessionID);
				jObject.Add("call", "GetPlayerExp");
				jObject.Add("facebookId", (string)extra);
				request.Response = new GetPlayerExpByFacebookIdResponse((string)extra);
				break;
			case RequestType.ResetExp:
				jObject.Add("sessionId", SessionID);
				jObject.Add("call", "ResetExp");
				request.Response = new BaseResponse();
				// Player info is fetched again with extra false, so the startup chain is not
				// restarted.
				request.Response.OnCompleteNoError = () =>
				{
					StartRequest(RequestType.GetPlayerInfo, false);
				};
				break;
			// Reached only by a value outside the named cases; it sends an empty call name.
			default:
				jObject.Add("sessionId", SessionID);
				jObject.Add("call", string.Empty);
				request.Response = new BaseResponse();
				request.Response.OnCompleteNoError = () =>
				{
				};
				break;
			}

			// The whole JSON travels as one form field named "data".
			request.Form.AddField(_fieldName, jObject.ToString());
			_instance.StartCoroutine(_instance.ProcessRequest(request));
		}

		private IEnumerator ProcessRequest(Request request)
		{
			if(Offline)
			{
				// Offline answers still wait a frame, so callbacks never run inside StartRequest
				// itself.
				yield return new WaitForEndOfFrame();
				request.Response.Process(string.Empty);
				yield break;
			}
			
			string url = ApplicationManager.DevServer ? _urlDev : _urlProduction;
			WWW www = null;
			if(request.Form != null)
			{
				www = new WWW(url, request.Form);
				yield return www;
			}
			yield return new WaitForEndOfFrame();
			if(www != null)
			{
				if(string.IsNullOrEmpty(www.error))
				{
					request.Response.Process(www.text);
				}
				else
				{
					Debug.LogError(www.error);
					if(request.IsCritical)
					{
						yield return new WaitForSeconds(3.0f);
						StartCoroutine(ProcessRequest(request));
					}
					else if(request.Response.OnComplete != null)
					{
						request.Response.OnComplete();
					}
				}
			}
		}

		/// <summary>
		/// Used by the Auth error callbacks: it waits 3 seconds and resends the same Request,
		/// reusing its form and callbacks unchanged.
		/// </summary>
		private IEnumerator RetryRequest(Request request)
		{
			yield return new WaitForSeconds(3.0f);
			StartCoroutine(ProcessRequest(request));
		}
	}
}
