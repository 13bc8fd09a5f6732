/*
 * Shop window where each tab shows one item container, opening on the currency tab when given no
 * argument. ShowTab restyles the tab buttons for the selected index.
 */
using Sniper.Misc;
using Sniper.Networking;
using UnityEngine;
using UnityEngine.UI;

namespace Sniper.Menu
{
	public class ShopWindow : BaseWindow
	{
		public enum ShopTab
		{
			Currency,
			SuperCurrency,
			Specialoffers
		}

		[SerializeField] Image[] _buttonBackgroundImages;
		[SerializeField] Text[] _buttonTexts;
		[SerializeField] Texture2D[] _buttonBackgroundTextures;
		[SerializeField] Color[] _buttonTextColors;
		[SerializeField] GameObject[] _itemContainers;
		

		public override void OnShown(object args = null)
		{
			if(args == null) args = ShopTab.Currency;

			ShopTab tab = (ShopTab) args;
			ShowTab((int)tab);

			base.OnShown(args);
		}

		/// <summary>
		/// Only the container at index tab is active; an index outside the array leaves every
		/// container hidden. New sprites are built from the first texture for the selected button
		/// and the second for the others, with 37-unit nine-slice borders on the left, bottom and
		/// right and none on top.
		/// </summary>
		public void ShowTab(int tab)
		{
			for(int i = 0; i < _itemContainers.Length; i++)
			{
				_itemContainers[i].SetActive(i == tab);
			}

			for(int i = 0; i < _buttonBackgroundImages.Length; i++)
			{
				Texture2D tex = _buttonBackgroundTextures[i == tab ? 0 : 1];
				_buttonBackgroundImages[i].sprite = Sprite.Create
				(tex, 
				new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f), 100f, 1, SpriteMeshType.FullRect, new Vector4(37f, 37f, 37f, 0f));

				_buttonTexts[i].color = _buttonTextColors[i == tab ? 0 : 1];
			}
		}
	}
}
