// Stand-in for the Unity engine's UI (Text, Image, Button, CanvasGroup, RectTransform), its event
// system (a raycast reports the active UI objects whose screen rectangle holds the point) and
// UnityEvent (the persistent calls that a button's onClick holds). Nothing is drawn.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>A UI object's rectangle on the screen, in pixels from the bottom left: its centre and size.</summary>
    public class RectTransform : Component
    {
        public Vector2 anchoredPosition { get; set; }
        public Vector2 sizeDelta { get; set; }

        internal bool holds(Vector2 point)
        {
            return System.Math.Abs(point.x - anchoredPosition.x) <= sizeDelta.x / 2 && System.Math.Abs(point.y - anchoredPosition.y) <= sizeDelta.y / 2;
        }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;
    }
}

namespace UnityEngine.Events
{
    /// <summary>Persistent calls: a target object and the name of its method, copied with the object.</summary>
    public class UnityEvent
    {
        readonly List<Object> targets = new List<Object>();
        readonly List<string> methods = new List<string>();

        public void addPersistentListener(Object target, string method)
        {
            targets.Add(target);
            methods.Add(method);
        }

        public void Invoke()
        {
            for (int i = 0; i < targets.Count; i++) Engine.send((Component)targets[i], methods[i]);
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text { get; set; } = "";
    }

    public class Image : Behaviour
    {
        public Sprite sprite { get; set; }
    }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current
        {
            get { return Engine.components.OfType<EventSystem>().FirstOrDefault(Engine.isLive); }
        }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (var rect in Engine.components.OfType<RectTransform>())
                if (rect.gameObject.scene != null && rect.gameObject.activeInHierarchy && rect.holds(eventData.position))
                    raycastResults.Add(new RaycastResult { gameObject = rect.gameObject });
        }
    }

    public class PointerEventData
    {
        public Vector2 position { get; set; }

        public PointerEventData(EventSystem eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public int sortingLayer;
        public int sortingOrder;
    }
}
