/*
 * Represents one country row in a picker. Init builds a flag sprite and stores the country id and
 * the owning box, so it must run before ChangeCountry, which dispatches a change-country request
 * with that id and hands the flag and name back to the box.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Sniper.Menu.CustomUI
{
	public class CountryItem : MonoBehaviour
	{
		[SerializeField] private Image _flag;
		[SerializeField] private Text _name;

		private UserInfoMessageBox _userInfoMessageBox; 
		private int _id;
		
		public void Init(Texture2D flag, string name, int id, UserInfoMessageBox container)
		{
			_flag.sprite = Sprite.Create(flag, new Rect(0,0,flag.width,flag.height), new Vector2(0.5f, 0.5f));
			_name.text = name;
			_id = id;
			_userInfoMessageBox = container;
		}

		public void ChangeCountry()
		{
			Networking.NetworkingObserver.Dispatch(Networking.NetworkingEvent.Mock, Networking.RequestManager.RequestType.ChangeCountry, _id);
			_userInfoMessageBox.OnCountrySelected(_flag.sprite, _name.text);
		}
	}
}
