// Stand-in for Unity's engine (UnityEngine.UI, UnityEngine.Events, TMPro): the UI components the game calls,
// holding their values; the event system's presses come from Engine.Click.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.Remove(call);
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

    public class ScrollRect : EventSystems.UIBehaviour
    {
        public Vector2 normalizedPosition = new Vector2(0, 1);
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
