// Stand-in for the game engine's UI event system: UIBehaviour (the base of the UI components), the
// EventSystem (the first enabled one is EventSystem.current; it keeps the selected object and sends
// OnDeselect/OnSelect to the handlers on the old and new object), BaseEventData and the selection
// handler interfaces. Pointer and navigation input is not read: tests select and click directly.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }

    public interface IEventSystemHandler
    {
    }

    public interface ISelectHandler : IEventSystemHandler
    {
        void OnSelect(BaseEventData eventData);
    }

    public interface IDeselectHandler : IEventSystemHandler
    {
        void OnDeselect(BaseEventData eventData);
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> enabledSystems = new List<EventSystem>();

        GameObject selected;
        bool selecting;

        public bool sendNavigationEvents = true;

        static EventSystem()
        {
            EngineLoop.Resetting += () => enabledSystems.Clear();
        }

        public static EventSystem current
        {
            get
            {
                enabledSystems.RemoveAll(s => s.destroyed);
                return enabledSystems.Count > 0 ? enabledSystems[0] : null;
            }
        }

        public GameObject currentSelectedGameObject
        {
            get { return selected; }
        }

        protected virtual void OnEnable()
        {
            enabledSystems.Add(this);
        }

        protected virtual void OnDisable()
        {
            enabledSystems.Remove(this);
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            SetSelectedGameObject(selected, new BaseEventData(this));
        }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (selecting)
            {
                Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
                return;
            }
            selecting = true;
            try
            {
                if (selected == this.selected) return;
                GameObject old = this.selected;
                if (old != null)
                {
                    foreach (IDeselectHandler h in Handlers<IDeselectHandler>(old)) h.OnDeselect(pointer);
                }
                this.selected = selected;
                if (selected != null)
                {
                    foreach (ISelectHandler h in Handlers<ISelectHandler>(selected)) h.OnSelect(pointer);
                }
            }
            finally
            {
                selecting = false;
            }
        }

        /// <summary>The handlers on the object that would get the event: components that are not
        /// Behaviours, and Behaviours that are active and enabled.</summary>
        static List<T> Handlers<T>(GameObject go) where T : IEventSystemHandler
        {
            var found = new List<T>();
            foreach (T h in go.GetComponents<T>())
            {
                Behaviour b = h as Behaviour;
                if (b == null || b.isActiveAndEnabled) found.Add(h);
            }
            return found;
        }
    }
}
