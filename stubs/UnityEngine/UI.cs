// Stand-in for Unity's engine (UnityEngine.UI, UnityEngine.Events, TMPro): the UI components the game calls,
// holding their values; the event system's presses come from Engine.Click.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke()
        {
            foreach (UnityAction a in listeners.ToList()) a();
        }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : EventSystems.UIBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;

        /// <summary>An estimate: half the font size for each narrow character, the full size for each wide (CJK) one.</summary>
        public float preferredWidth
        {
            get
            {
                string longest = (text ?? "").Split('\n').OrderByDescending(l => l.Length).FirstOrDefault() ?? "";
                return longest.Sum(c => c > 0x2E80 ? fontSize : fontSize * 0.5f);
            }
        }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Button : EventSystems.UIBehaviour
    {
        public class ButtonClickedEvent : Events.UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        public bool interactable = true;
    }

    public class InputField : EventSystems.UIBehaviour
    {
        public string text = "";
    }

    /// <summary>Scrolls its content up and down: a finger dragged over the view moves it, within the extent of the
    /// content's active children; normalizedPosition 1 shows their top, 0 their bottom.</summary>
    public class ScrollRect : EventSystems.UIBehaviour
    {
        public RectTransform content;
        private static ScrollRect dragged;

        public Vector2 normalizedPosition
        {
            set { if (content == null) return; Range(out float top, out float bottom); MoveTo(bottom + (top - bottom) * value.y); }
        }

        /// <summary>The content's y that shows its children's top (top) and bottom (bottom) in the view.</summary>
        private void Range(out float top, out float bottom)
        {
            float h = ((RectTransform)transform).rect.height, high = float.MinValue, low = float.MaxValue;
            foreach (Transform child in content)
            {
                if (!child.gameObject.activeSelf) continue;
                float half = child is RectTransform r ? r.rect.height / 2 : 0;
                high = Math.Max(high, child.localPosition.y + half);
                low = Math.Min(low, child.localPosition.y - half);
            }
            top = high == float.MinValue ? content.localPosition.y : h / 2 - high;
            bottom = high - low > h ? -h / 2 - low : top;
        }

        private void MoveTo(float y)
        {
            Range(out float top, out float bottom);
            Vector3 p = content.localPosition;
            content.localPosition = new Vector3(p.x, Math.Max(top, Math.Min(bottom, y)), p.z);
        }

        /// <summary>The event system's drag: the view under a finger's first touch follows it.</summary>
        internal static void FollowTouch()
        {
            if (Input.touchCount != 1 || Camera.main == null) { dragged = null; return; }
            Touch t = Input.GetTouch(0);
            if (t.phase == TouchPhase.Began)
            {
                Vector3 p = Camera.main.ScreenToWorldPoint(t.position);
                dragged = Engine.SceneObjects().Where(g => g.activeInHierarchy).Select(g => g.GetComponent<ScrollRect>())
                    .LastOrDefault(r => r != null && r.enabled && r.content != null && r.Contains(p));
            }
            else if (t.phase == TouchPhase.Moved && dragged != null && dragged.isActiveAndEnabled)
            {
                float world = Camera.main.ScreenToWorldPoint(t.deltaPosition).y - Camera.main.ScreenToWorldPoint(Vector3.zero).y;
                dragged.MoveTo(dragged.content.localPosition.y + world / dragged.content.parent.lossyScale.y);
            }
        }

        private bool Contains(Vector3 world)
        {
            Rect r = ((RectTransform)transform).rect;
            Vector3 c = transform.position, s = transform.lossyScale;
            return Math.Abs(world.x - c.x) <= r.width * Math.Abs(s.x) / 2 && Math.Abs(world.y - c.y) <= r.height * Math.Abs(s.y) / 2;
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text = "";
        public void SetText(string sourceText) { text = sourceText; }
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>The base of the UI components.</summary>
    public abstract class UIBehaviour : MonoBehaviour { }
}
