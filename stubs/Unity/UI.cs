// Stand-in for Unity: UnityEngine.UI (Text, Image, Button, GridLayoutGroup), UnityEngine.Events and UnityEngine.EventSystems.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }
        public virtual void Invoke() { listeners.ToList().ForEach(l => l()); }
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text = string.Empty;
        public Color color = new Color(0.2f, 0.2f, 0.2f);
        public int fontSize = 14;
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite;
    }

    public class GridLayoutGroup : MonoBehaviour
    {
        public int constraintCount;
        public Vector2 cellSize;
    }

    public class Button : MonoBehaviour
    {
        public bool interactable = true;
        /// The listener set in the prefab: a method name, or name:intArg.
        public string persistentCall;
        ButtonClickedEvent clicked;

        public ButtonClickedEvent onClick { get { return clicked ?? (clicked = new ButtonClickedEvent(this)); } }

        public class ButtonClickedEvent : UnityEvent
        {
            readonly Button button;

            public ButtonClickedEvent(Button button) { this.button = button; }

            /// Runs the added listeners, then the prefab's: the named public method of a component on the button or its nearest parent that has one.
            public override void Invoke()
            {
                // Unity runs the persistent (prefab) calls before listeners added at run time.
                // This stub runs them after, and it finds the target by walking up the parents
                // rather than using a fixed object.
                base.Invoke();
                if (string.IsNullOrEmpty(button.persistentCall))
                {
                    return;
                }
                var parts = button.persistentCall.Split(':');
                var args = parts.Length > 1 ? new object[] { int.Parse(parts[1]) } : new object[0];
                for (var t = button.transform; t != null; t = t.parent)
                {
                    foreach (var c in t.gameObject.components.ToList())
                    {
                        var method = c.GetType().GetMethods().FirstOrDefault(m => m.Name == parts[0] && m.GetParameters().Length == args.Length);
                        if (method != null)
                        {
                            method.Invoke(c, args);
                            return;
                        }
                    }
                }
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; private set; }

        void Awake()
        {
            current = this;
        }

        /// Every active object with a RectTransform whose rect, anchoredPosition ± sizeDelta / 2, holds the point.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            // Hits come back in registration order and include inactive objects, whereas Unity
            // sorts results from front to back and skips inactive graphics.
            foreach (var g in EngineHost.Objects)
            {
                if (g.transform is RectTransform r
                    && System.Math.Abs(eventData.position.x - r.anchoredPosition.x) <= r.sizeDelta.x / 2
                    && System.Math.Abs(eventData.position.y - r.anchoredPosition.y) <= r.sizeDelta.y / 2)
                {
                    raycastResults.Add(new RaycastResult { gameObject = g });
                }
            }
        }
    }

    public class PointerEventData
    {
        public Vector2 position;

        public PointerEventData(EventSystem eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }
}
