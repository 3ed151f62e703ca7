// Stand-in for Unity's UnityEngine.EventSystems (EventSystem, event data, handler interfaces, EventTrigger); headless: no input module, RaycastAll asks the GraphicRaycasters.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }
        public GameObject currentSelectedGameObject { get; private set; }

        void OnEnable() { if (current == null) current = this; }
        void OnDisable() { if (current == this) current = null; }

        public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, new BaseEventData(this)); }
        /// <summary>
        /// Unlike Unity, the new object is already current when the deselect handlers run, and
        /// handlers on disabled components are called too.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (selected == currentSelectedGameObject) return;
            var previous = currentSelectedGameObject;
            currentSelectedGameObject = selected;
            if (previous != null) foreach (var h in previous.GetComponents<IDeselectHandler>()) h.OnDeselect(pointer);
            if (selected != null) foreach (var h in selected.GetComponents<ISelectHandler>()) h.OnSelect(pointer);
        }

        /// <summary>
        /// Results stay in the order the raycasters are found and are not sorted, whereas Unity
        /// sorts them front to back.
        /// </summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (var raycaster in FindObjectsOfType<GraphicRaycaster>())
                if (raycaster.isActiveAndEnabled) raycaster.Raycast(eventData, raycastResults);
        }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    // The scene's calls for the events that the EventSystem sends to its object (a pointer-down).
    public class EventTrigger : MonoBehaviour, IPointerDownHandler
    {
        [Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers { get; set; } = new List<Entry>();

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            foreach (Entry entry in triggers) if (entry.eventID == EventTriggerType.PointerDown) entry.callback.Invoke(eventData);
        }
    }

    public enum EventTriggerType { PointerDown = 2 }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
}
