// Stands in for the Unity engine (UnityEngine.EventSystems): UIBehaviour, the base of every UI component.
namespace UnityEngine.EventSystems
{
    /// <summary>A MonoBehaviour whose life-cycle messages are protected virtual, so UI subclasses can override them.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        /// <summary>True when the component is enabled and its GameObject active in the hierarchy.</summary>
        public virtual bool IsActive()
        {
            return enabled && gameObject.activeInHierarchy;
        }
    }
}
