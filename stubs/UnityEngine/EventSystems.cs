// Stands in for UnityEngine.EventSystems: handler interfaces, event data, ExecuteEvents and the
// EventSystem that keeps the selected object (a host sends pointer/drag events through ExecuteEvents).
using System;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface IUpdateSelectedHandler : IEventSystemHandler { void OnUpdateSelected(BaseEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class BaseEventData
    {
        /// <summary>
        /// The event system argument is ignored in this stub; Unity's BaseEventData keeps a
        /// reference to the event system it was made for.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left, Right, Middle }
        public Vector2 position, pressPosition, delta;
        public InputButton button;
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T>(T handler, BaseEventData eventData);

        public static readonly EventFunction<IPointerClickHandler> pointerClickHandler = (h, d) => h.OnPointerClick((PointerEventData)d);
        public static readonly EventFunction<ISubmitHandler> submitHandler = (h, d) => h.OnSubmit(d);
        public static readonly EventFunction<ISelectHandler> selectHandler = (h, d) => h.OnSelect(d);
        public static readonly EventFunction<IDeselectHandler> deselectHandler = (h, d) => h.OnDeselect(d);
        public static readonly EventFunction<IUpdateSelectedHandler> updateSelectedHandler = (h, d) => h.OnUpdateSelected(d);
        public static readonly EventFunction<IBeginDragHandler> beginDragHandler = (h, d) => h.OnBeginDrag((PointerEventData)d);
        public static readonly EventFunction<IDragHandler> dragHandler = (h, d) => h.OnDrag((PointerEventData)d);
        public static readonly EventFunction<IEndDragHandler> endDragHandler = (h, d) => h.OnEndDrag((PointerEventData)d);

        // Calls functor on each active and enabled component of target implementing T; a throwing
        // handler is logged and the rest still run, as in Unity.
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null || !target.activeInHierarchy) return false;
            bool handled = false;
            foreach (T handler in target.GetComponents<T>())
            {
                if (handler is Behaviour b && !b.isActiveAndEnabled) continue;
                try { functor(handler, eventData); }
                catch (Exception e) { Engine.Report(e); }
                handled = true;
            }
            return handled;
        }
    }

    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }
        GameObject selected;
        public bool sendNavigationEvents = true;
        public bool alreadySelecting { get; private set; }
        public GameObject currentSelectedGameObject { get { return selected; } }

        /// <summary>
        /// In this stub, enabling sets current directly and disabling clears it even when another
        /// EventSystem stays enabled; Unity keeps a list of enabled systems, and current gives the
        /// first of them.
        /// </summary>
        void OnEnable() { current = this; }
        void OnDisable() { if (current == this) current = null; }

        public void SetSelectedGameObject(GameObject selected)
        {
            BaseEventData pointer = new BaseEventData(this);
            if (alreadySelecting) { Debug.LogError("Attempting to select " + selected + " while already selecting an object."); return; }
            if (selected == this.selected) return;
            alreadySelecting = true;
            ExecuteEvents.Execute(this.selected, pointer, ExecuteEvents.deselectHandler);
            this.selected = selected;
            ExecuteEvents.Execute(selected, pointer, ExecuteEvents.selectHandler);
            alreadySelecting = false;
        }

        /// <summary>
        /// In this stub, Update sends updateSelected to the selected object itself each frame and
        /// ticks no input modules; in Unity, EventSystem.Update drives its input module, and that
        /// module sends the updateSelected event.
        /// </summary>
        void Update()
        {
            if (current == this && selected != null)
                ExecuteEvents.Execute(selected, new BaseEventData(this), ExecuteEvents.updateSelectedHandler);
        }
    }
}
