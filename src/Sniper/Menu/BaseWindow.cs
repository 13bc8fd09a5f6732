/*
 * Base for menu screens. Show activates the object, plays its transition and raises WindowShown
 * through OnShown. Hide and Close run a LeanTween sequence that plays the transition with true
 * (Show passes false), waits GetCloseTransitionTime seconds, deactivates the object, and then
 * raises WindowHidden or WindowClosed. The inspector flags describe which top-panel buttons and
 * options a window wants. Subclasses override OnShown, Close, CloseSubmenuIfHasAny and the timing
 * methods to add their own steps.
 */
using UnityEngine;
using Sniper.Misc;

namespace Sniper.Menu {

    public class BaseWindow: MonoBehaviour {
        public string AnalyticsName;
        public enum WindowType { Preparation, Modes, Levels, Career, WheelOfLuck, WeaponList, Lobby, Shop, Crates, ItemRecieved, Rating }
        public  bool HasBackButton;
        public  bool HasCurrencyButton;
        public bool HasSuperCurrencyButton;
        public  bool HasNonBalanceButtons;
        public bool BalanceButtonsHaveAddBtns;
        public bool HasEnergyButton;
        public bool HasPlayerInfo;
        public bool Closeable;
        public Vector2 TopPanelAnchorY;
        public Vector2 NonBalanceButtonsOffset;
        public WindowType Type;
        public MenuManager.Transition Transition;
		public AudioClip[] ShowSounds;
		[SerializeField]
        public string _backgroundFileName;
		[SerializeField]
		protected MenuManager _menuManager;
        /// <summary>
        /// Uses activeInHierarchy, so this is false while any parent is inactive, even if the
        /// window's own object is active.
        /// </summary>
        public bool IsShown { get { return gameObject.activeInHierarchy; } }

        /// <summary>
        /// Subclasses that set up their UI before calling base.Show have it in place before OnShown
        /// raises WindowShown.
        /// </summary>
        public virtual void Show(object args = null) {
            gameObject.SetActive(true);
            MenuManager.PlayTransition(this, false);
            OnShown(args);
        }

        public virtual void OnShown(object args = null) {
            TriggerWindowShownEvent();
        }

        public virtual void Hide() {
            _menuManager.DisableCrossScreenPanelAnimated();
            // The object stays active for GetCloseTransitionTime seconds so the transition has
            // time to play before SetActive(false) runs.
            var tweenSeq = LeanTween.sequence();
            tweenSeq.append(() => {
                MenuManager.PlayTransition(this, true);
            });
            tweenSeq.append(GetCloseTransitionTime());
            tweenSeq.append(() => {
                gameObject.SetActive(false);
                if ( WindowHidden != null ) {
                    WindowHidden(this);
                }
            });
        }

        public virtual void Close() {
            // Non-closeable windows ignore Close, while Hide has no such check.
            if ( !Closeable ) {
                return;
            }
            // The base version always returns true. An override that returns false keeps the
            // window open for this call.
            if ( CloseSubmenuIfHasAny() ) {
                _menuManager.DisableCrossScreenPanelAnimated();
                var tweenSeq = LeanTween.sequence();
                tweenSeq.append(() => {
                    MenuManager.PlayTransition(this, true);
                });
                tweenSeq.append(GetCloseTransitionTime());
                tweenSeq.append(() => {
                    gameObject.SetActive(false);
                    TriggerWindowClosedEvent();
                });
            }
        }

        public virtual float GetShowTransitionTime() {
            return Globals.WindowOpenAnimationTime;
        }

        public virtual float GetCloseTransitionTime() {
            return Globals.WindowCloseAnimationTime;
        }

        protected void TriggerWindowClosedEvent() {
            if ( WindowClosed != null ) {
                WindowClosed(this);
            }
        }

        protected void TriggerWindowShownEvent() {
            if ( WindowShown != null ) {
                WindowShown(this);
            }
        }
        
        public delegate void WindowEvent(BaseWindow window);
        public event WindowEvent WindowShown;
        public event WindowEvent WindowClosed;
        public event WindowEvent WindowHidden;

        public virtual bool CloseSubmenuIfHasAny() {
            return true;
        }

        public string GetBackgroundFileName() {
            return _backgroundFileName;
        }
    }

} // Sniper.Menu
