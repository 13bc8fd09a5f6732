/*
 * Static entry point that opens popups by MessageBoxType and logs a Google Analytics screen for
 * all types except YesNoCancel. It keeps a list of open boxes that drives a blocker object. Boxes
 * report through OnMessageBoxClosed when they close, which removes them and hides the blocker once
 * none remain. The single instance is registered in Start, so static calls made before that fail.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Sniper.Menu
{
	public class MessageBoxManager : MonoBehaviour
	{
		[Header("Должны быть в том же порядке что и enum MessageBoxType")]
		[SerializeField] private BaseMessageBox[] _messageBoxes = null;
		[SerializeField] private GameObject _blocker = null;

		private static MessageBoxManager _instance;
		[SerializeField] private List<BaseMessageBox> _openedMessageBoxes = null;
		
		private YesNoCancelMessageBox _infoMessageBox = null;

		public static bool BoxesShown
		{
			get
			{
				return _instance._openedMessageBoxes.Count > 0;
			}
		}

		private void Start()
		{
			_instance = this;
			_openedMessageBoxes = new List<BaseMessageBox>();

			for(int i = 0; i < _messageBoxes.Length; i ++)
			{
				if(_messageBoxes[i] is YesNoCancelMessageBox)
				{
					// The first YesNoCancelMessageBox in the array serves every ShowInfoMessage
					// call.
					_infoMessageBox = (YesNoCancelMessageBox)_messageBoxes[i];
					break;
				}
			}
		}
		public static void Show(BaseMessageBox.MessageBoxType messageBoxType, object data = null)
		{
			_instance._blocker.SetActive(true);
			BaseMessageBox messageBox = _instance._messageBoxes[(int)messageBoxType];
			
			messageBox.Show(data);
			switch(messageBoxType)
			{
				case BaseMessageBox.MessageBoxType.PurchaseConfirmation: 
					string analyticsToLog = messageBox.AnalyticsName;
					CustomUI.IConfirmableItem item = (CustomUI.IConfirmableItem)data;
					// The crate or weapon name is appended after a space; any other item type logs
					// AnalyticsName alone.
					if (item is CustomUI.Crate)
					{
						analyticsToLog += " " + ((CustomUI.Crate)item).Name;
					}
					else
					{
						if (item is CustomUI.WeaponItem)
						{
							analyticsToLog += " " + ((CustomUI.WeaponItem)item).Weapon.Name;
						}
					}
					GoogleAnalyticsV4.instance.LogScreen(analyticsToLog);
					break;
				case BaseMessageBox.MessageBoxType.YesNoCancel:
					break;
				default:
					GoogleAnalyticsV4.instance.LogScreen(messageBox.AnalyticsName);
					break;
			}
			// A box that is already open keeps its place, so showing it again does not make it the
			// top for CloseTopMessageBox.
			if (!_instance._openedMessageBoxes.Contains(messageBox))
			{
				_instance._openedMessageBoxes.Add(messageBox);
			}
		}
		public static void ShowInfoMessage(string header, string message, YesNoCancelMessageBox.MessageBoxFormat format, bool closeable = true, System.Action onPositive = null, System.Action onNegative = null)
		{
			_instance._blocker.SetActive(true);
			_instance._infoMessageBox.Closeable = closeable;
			_instance._infoMessageBox.Show(header, message, format, onPositive, onNegative);
			if (!_instance._openedMessageBoxes.Contains(_instance._infoMessageBox))
			{
				_instance._openedMessageBoxes.Add(_instance._infoMessageBox);
			}
		}
		public void Show(int choice)
		{
			// Accepts 0 through 14, the fifteen MessageBoxType values; e.g. 12 opens
			// IncreaseEnergy. Other values are ignored.
			if(choice >= 0 && choice <= 14)
			{
				Show((BaseMessageBox.MessageBoxType)choice);
			}
		}
		public static void OnMessageBoxClosed(BaseMessageBox messageBox)
		{
			_instance._openedMessageBoxes.Remove(messageBox);
			// Hides the blocker only when the removed box was the last one open.
			_instance._blocker.SetActive(BoxesShown);
		}
		public static void CloseTopMessageBox()
		{
			if(_instance._openedMessageBoxes.Count > 0)
			{
				_instance._openedMessageBoxes[_instance._openedMessageBoxes.Count - 1].Close();
			}
		}
	}
}
