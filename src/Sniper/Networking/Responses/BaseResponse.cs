/*
 * Parses a server answer and fires callbacks. Process turns the text into JSON, CheckError throws
 * ResponseException on a non-zero "error", and the subclass's HandleData reads the fields.
 * OnCompleteWithError runs on any failure, OnCompleteNoError only on success, and OnComplete runs
 * last in both cases.
 */
using System;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Sniper.Networking.Responses
{
	public class BaseResponse
	{
		public delegate void ErrorDelegate(ResponseException error);

		public Action OnCompleteNoError;

		public ErrorDelegate OnCompleteWithError;

		public Action OnComplete;

		public void Process(string data)
		{
			// Stays true unless parsing and HandleData both finish, so true here means failure.
			bool processingComplete = true;

			try
			{
				if(!RequestManager.Offline)
				{
					JObject jObject = JObject.Parse(data);

					// parse error
					CheckError(jObject);

					// parse data
					HandleData(jObject);
				}
				else
				{
					HandleData(new JObject());
				}

				processingComplete = false;
			}
			catch(ResponseException exeption)
			{
				Debug.LogError("Response error: " + exeption.Error + ", raw response: " + data);

				if(OnCompleteWithError != null)
				{
					OnCompleteWithError(exeption);
				}
			}
			catch(Exception exeption)
			{
				Debug.LogError(exeption + ", raw response: " + data);

				if(OnCompleteWithError != null)
				{
					OnCompleteWithError(new ResponseException(ResponseException.ErrorCode.InternalServerError)); // an answer that could not be read
				}
			}

			if(OnCompleteNoError != null && !processingComplete)
			{
				OnCompleteNoError();
			}

			if(OnComplete != null)
			{
				OnComplete();
			}
		}

		public virtual void HandleData(JObject jObject)
		{}

		private void CheckError(JObject source)
		{
			// For example, {"error":0} passes, while {"error":35} throws QuestAlreadyComplete.
			int NewState = (int)source["error"];
			if(NewState != 0)
			{
				throw new ResponseException((ResponseException.ErrorCode)NewState);
			}
		}
	}
}
