// Stand-in for UnityEngine.EventSystems: the pointer handler interfaces, PointerEventData, and
// EventSystem.current, whose IsPointerOverGameObject is true in a frame whose pointer (the mouse,
// or a touch by its fingerId) went to a UI object (the host marks it).
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class BaseEventData { }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position { get; set; }
    }

    public class EventSystem
    {
        internal readonly System.Collections.Generic.HashSet<int> mPointersOverUi = new System.Collections.Generic.HashSet<int>();

        public static EventSystem current { get; } = new EventSystem();

        /// <summary>The mouse pointer, as in Unity.</summary>
        public bool IsPointerOverGameObject() => IsPointerOverGameObject(-1);

        public bool IsPointerOverGameObject(int pointerId) => mPointersOverUi.Contains(pointerId);

        /// <summary>The host marks a frame whose pointer (the mouse, -1, or a touch's fingerId) went to a UI object.</summary>
        public void HostPointerOverUi(int pointerId = -1) => mPointersOverUi.Add(pointerId);
    }
}
