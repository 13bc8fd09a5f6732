/*
 * Base behaviour for popups. Showing activates the object, can slide it down from 1500 units above
 * its rest position, and plays a random show sound. Closing reverses this and reports to
 * MessageBoxManager, which tracks open boxes and the input blocker. While Closeable is false,
 * every close request does nothing: the box is not hidden, no sound plays and onClosed is not
 * called.
 */
namespace Sniper.Menu
{
	using Sniper.Misc;
	using UnityEngine;

	public class BaseMessageBox : MonoBehaviour
	{
		public enum MessageBoxType
		{
			ContextMenu,
			BuyWeaponRequest,
			TournamentWelcomeMessage,
			TournamentEnd,
			TournamentEndNoParticipate,
			ItemRecieved,
			PurchaseConfirmation,
			LvlUpNotification,
			RewardCenter,
			QuestInfo,
			UserInfo,
			NewLevelOpened,
			IncreaseEnergy,
			CareerLevelInfo,
			YesNoCancel
		}
		public string AnalyticsName;
		public bool Animated;
		public AudioClip ShowSound;

		[SerializeField] private AudioClip[] _showSounds = null;
		[SerializeField] private AudioClip[] _closeSounds = null;

		public bool Closeable = true;
		private Vector3 _initWorldPos;

		private void Awake()
		{
			// Rest position for both slides. Show calls SetActive first, so this runs on first
			// activation before AnimateShow moves the object.
			_initWorldPos = this.transform.position;
		}

		public bool IsShown
		{
			get
			{
				return this.gameObject.activeInHierarchy;
			}
		}
		public virtual void Show(object data = null)
		{
			this.gameObject.SetActive(true);
			if (Animated)
				AnimateShow();
			PlayShowSound();
		}
		public virtual void OnShownAnimation()
		{
		}
		public virtual void Close()
		{
			Close(null);
		}
		public virtual void Close(System.Action onClosed)
		{
			if (Closeable)
			{
				// With animation, deactivation, the manager notification and onClosed wait until
				// the slide-out ends, so the blocker stays up meanwhile; the close sound starts at
				// once either way.
				if (Animated)
				{
					AnimateClose(delegate ()
					{
						gameObject.SetActive(false);
						MessageBoxManager.OnMessageBoxClosed(this);
						if (onClosed != null)
							onClosed();
					});
				}
				else
				{
					this.gameObject.SetActive(false);
					MessageBoxManager.OnMessageBoxClosed(this);
					if (onClosed != null)
						onClosed();
				}
				PlayCloseSound();
			}
		}
		protected void AnimateShow()
		{
			this.transform.position = new Vector3(_initWorldPos.x, _initWorldPos.y + 1500);
			// OnShownAnimation fires only when this slide-in completes, so boxes with Animated off
			// never get it.
			LeanTween.moveY(this.gameObject, _initWorldPos.y, Globals.MessageBoxAnimationTime).setEaseOutCubic().setOnComplete(delegate ()
			{
				OnShownAnimation();
			});
		}

		protected void AnimateClose(System.Action onComplete)
		{
			LeanTween.moveY(this.gameObject, _initWorldPos.y + 1500, Globals.MessageBoxAnimationTime).setEaseInCubic().setOnComplete(onComplete);
		}

		protected void PlayShowSound()
		{
			// An empty or unset array plays nothing, not even the whoosh. Random.Range with ints
			// excludes the upper bound, so any index from 0 to Length-1 can be picked.
			if (_showSounds != null && _showSounds.Length > 0)
			{
				SoundManager.PlaySound(SoundManager.Sounds.Woosh_1);
				SoundManager.PlaySound(_showSounds[UnityEngine.Random.Range(0, _showSounds.Length)]);
			}
		}

		protected void PlayCloseSound()
		{
			if (_closeSounds != null && _closeSounds.Length > 0)
			{
				SoundManager.PlaySound(SoundManager.Sounds.Woosh_1);
				SoundManager.PlaySound(_closeSounds[UnityEngine.Random.Range(0, _closeSounds.Length)]);
			}
		}
	}
}
