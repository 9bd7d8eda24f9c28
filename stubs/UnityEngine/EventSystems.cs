// Stand-in for UnityEngine.EventSystems: pointer and drag events, their handler interfaces and EventTrigger.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class BaseEventData
    {
        public GameObject selectedObject { get; set; }
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        /// <summary>
        /// This is always null in this stub; in Unity it is the camera of the raycast that entered
        /// the object, which is null only for a screen-space overlay canvas.
        /// </summary>
        public Camera enterEventCamera => null;
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick, Drag, Drop, Scroll, UpdateSelected, Select, Deselect, Move, InitializePotentialDrag, BeginDrag, EndDrag, Submit, Cancel }

    /// <summary>
    /// Only click, down, up, begin drag, drag and end drag reach Execute, so entries with any other
    /// EventTriggerType never fire here; Unity's EventTrigger handles every type in the enum.
    /// </summary>
    public class EventTrigger : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }
        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        void Execute(EventTriggerType id, BaseEventData data)
        {
            foreach (var e in triggers.ToArray())
                if (e.eventID == id) e.callback?.Invoke(data);
        }

        public void OnPointerClick(PointerEventData d) => Execute(EventTriggerType.PointerClick, d);
        public void OnPointerDown(PointerEventData d) => Execute(EventTriggerType.PointerDown, d);
        public void OnPointerUp(PointerEventData d) => Execute(EventTriggerType.PointerUp, d);
        public void OnBeginDrag(PointerEventData d) => Execute(EventTriggerType.BeginDrag, d);
        public void OnDrag(PointerEventData d) => Execute(EventTriggerType.Drag, d);
        public void OnEndDrag(PointerEventData d) => Execute(EventTriggerType.EndDrag, d);
    }

    /// <summary>Finds the handler of an event on a node or its parents, as Unity's input module does.</summary>
    public static class ExecuteEvents
    {
        public static GameObject GetEventHandler<T>(GameObject go) where T : IEventSystemHandler
        {
            for (Transform t = go.transform; t != null; t = t.parent)
                foreach (var c in t.gameObject.GetComponents<T>())
                    if (c is Behaviour b && b.isActiveAndEnabled) return t.gameObject;
            return null;
        }

        /// <summary>Calls the event on every enabled handler of that node; exceptions go to stderr.</summary>
        public static bool Execute<T>(GameObject target, Action<T> call) where T : IEventSystemHandler
        {
            if (target == null) return false;
            bool any = false;
            foreach (var c in target.GetComponents<T>())
            {
                if (c is Behaviour b && !b.isActiveAndEnabled) continue;
                any = true;
                try { call(c); } catch (Exception e) { Engine.Report(e); }
            }
            return any;
        }
    }
}

namespace UnityEngine
{
    public class Camera : Behaviour { }
}
