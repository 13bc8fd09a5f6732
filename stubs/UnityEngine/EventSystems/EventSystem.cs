// Stands in for the Unity engine (UnityEngine.EventSystems): EventSystem, BaseEventData, PointerEventData and the pointer/drag handler interfaces.
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    /// <summary>The scene's event system; the last one enabled is current (null when none is alive).</summary>
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        protected override void OnEnable()
        {
            base.OnEnable();
            current = this;
        }

        protected override void OnDisable()
        {
            if (current == this) current = null;
            base.OnDisable();
        }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        /// <summary>Screen position of the pointer, in pixels.</summary>
        public Vector2 position { get; set; }

        /// <summary>Pointer movement since the last event, in pixels.</summary>
        public Vector2 delta { get; set; }

        public InputButton button { get; set; }
    }
}
