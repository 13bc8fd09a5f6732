using Newtonsoft.Json.Linq;
using Sniper.Menu;
using UnityEngine;

namespace Sniper.Networking.Responses
{
	/// <summary>
	/// The server names the lowest client version it still serves. An older client is sent to the
	/// Preparation window's Update fragment, and the login stops there: the version is not reported
	/// as verified, so no registration or authentication follows.
	/// </summary>
	public class GetVersionResponse : BaseResponse
	{
		public override void HandleData(JObject jObject)
		{
			if(RequestManager.Offline)
			{
				return;
			}

			string serverVersion = (string)jObject["version"];
			if(CompareVersions(Application.version, serverVersion) < 0)
			{
				Debug.LogWarning("Client version " + Application.version + " is older than the server's " + serverVersion + ": update required");
				OnCompleteNoError = null;
				MenuManager.ShowWindow(BaseWindow.WindowType.Preparation, MenuManager.WindowShowMode.ReplacePrevious, PreparationWindow.Fragment.Update);
			}
		}

		/// <summary>
		/// Compares dot-separated versions part by part as numbers ("1.10" is newer than "1.9");
		/// a missing part counts as 0, and only the leading digits of a part are read.
		/// </summary>
		public static int CompareVersions(string left, string right)
		{
			string[] leftParts = (left ?? string.Empty).Split('.');
			string[] rightParts = (right ?? string.Empty).Split('.');
			int count = System.Math.Max(leftParts.Length, rightParts.Length);
			for(int i = 0; i < count; i++)
			{
				int leftValue = i < leftParts.Length ? LeadingNumber(leftParts[i]) : 0;
				int rightValue = i < rightParts.Length ? LeadingNumber(rightParts[i]) : 0;
				if(leftValue != rightValue)
				{
					return leftValue.CompareTo(rightValue);
				}
			}

			return 0;
		}

		static int LeadingNumber(string part)
		{
			int value = 0;
			for(int i = 0; i < part.Length && char.IsDigit(part[i]); i++)
			{
				value = value * 10 + (part[i] - '0');
			}

			return value;
		}
	}
}
