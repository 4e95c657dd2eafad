// Stand-in for the Unity engine's UnityEngine.EventSystems: EventSystem (selection), pointer event data and
// pointer handler interfaces; the host's pointer clicks and gaze enter/exit go through EventSystem.Click/Enter/Exit.
using System;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }

        public GameObject currentSelectedGameObject { get; private set; }

        public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }

        protected void OnEnable() { current = this; }

        protected void OnDisable()
        {
            if (current == this) current = null;
        }

        /// <summary>Host function: a pointer click on target, which becomes the current EventSystem's selection.</summary>
        public static void Click(GameObject target)
        {
            if (current != null) current.SetSelectedGameObject(target);
            Send<IPointerClickHandler>(target, (h, e) => h.OnPointerClick(e));
        }

        /// <summary>Host function: the pointer (gaze) enters target.</summary>
        public static void Enter(GameObject target) { Send<IPointerEnterHandler>(target, (h, e) => h.OnPointerEnter(e)); }

        /// <summary>Host function: the pointer (gaze) leaves target.</summary>
        public static void Exit(GameObject target) { Send<IPointerExitHandler>(target, (h, e) => h.OnPointerExit(e)); }

        /// <summary>As Unity's ExecuteEvents: active and enabled handlers of target only; an exception is logged.
        /// With no active EventSystem no pointer event arrives.</summary>
        private static void Send<T>(GameObject target, Action<T, PointerEventData> call) where T : IEventSystemHandler
        {
            if (current == null) return;
            PointerEventData eventData = new PointerEventData(current);
            foreach (Component c in target.GetComponents<Component>())
            {
                Behaviour b = c as Behaviour;
                if (!(c is T) || !target.activeInHierarchy || (b != null && !b.enabled)) continue;
                try { call((T)(object)c, eventData); }
                catch (Exception e) { Debug.LogError(e.ToString()); }
            }
        }
    }
}
