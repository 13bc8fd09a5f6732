/*
 * Shows a reward icon and number, and can animate that number down to zero.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Sniper.Entity
{
	public class Reward : MonoBehaviour
	{
		[SerializeField]
		private Image _icon;
		[SerializeField]
		private Text _value;
		[SerializeField]
		private Sprite[] _rewardIcons;

		public enum RewardType
		{
			Exp,
			Currency,
			SuperCurrency,
			Achievement
		}

		public RewardType Type { get; private set; }

		public int Value { get; private set; }

		public void Init(RewardType type, int value)
		{
			Type = type;
			Value = value;
			// The enum value indexes _rewardIcons, so the array must hold at least four sprites in
			// enum order.
			Init(_rewardIcons[(int)type], value.ToString());
		}

		public void Init(Sprite icon, string value)
		{
			_icon.sprite = icon;
			_value.text = value;
		}

		public void Spend()
		{
			// Counts the displayed text down without changing Value.
			StartCoroutine(Decrease());
		}

		private IEnumerator Decrease()
		{
			int currentValue = 0;
			int newValue = 0;
			
			try
			{
				// Text that does not parse leaves currentValue at 0, so the loop is skipped and 0
				// is shown.
				currentValue = int.Parse(_value.text);
			}
			catch{}
			
			while (currentValue != newValue)
			{
				// Each frame covers a fifth of the remaining gap, at least 1: from 23 the text
				// shows 19, 16, 13, 11, 9, 8 and so on down to 0.
				int step = Mathf.Abs(newValue - currentValue) / 5;
				step = step == 0 ? 1 : step;
				currentValue += currentValue > newValue ? -step : step;
				_value.text = currentValue.ToString();
				yield return new WaitForEndOfFrame();
			}
			yield return new WaitForEndOfFrame();
			_value.text = newValue.ToString();
		}
	}
}
