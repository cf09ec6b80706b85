// Stand-in for Unity's uGUI (UnityEngine.UI, UnityEngine.Events): components keep their values and fire
// their events; Host.Click/Type/Set/Screen are the EventSystem and the view of the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine.UI;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        readonly List<UnityAction> m_Calls = new List<UnityAction>();
        public void AddListener(UnityAction call) { m_Calls.Add(call); }
        public void Invoke() { foreach (var call in m_Calls.ToArray()) call(); }
    }
}

namespace UnityEngine
{
    public sealed class CanvasRenderer : Component { }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour { public Color color = Color.white; }
    public class Text : Graphic { public string text = ""; public int fontSize = 14; }
    public class Image : Graphic { public Sprite sprite; }
    public class RawImage : Graphic { public Texture texture; }

    public class Selectable : MonoBehaviour { public bool interactable = true; }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : Events.UnityEvent { }
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
    }

    /// <summary>
    /// A plain field here: setting it fires no event, whereas Unity's Toggle fires onValueChanged
    /// when isOn changes.
    /// </summary>
    public class Toggle : Selectable { public bool isOn; }
    /// <summary>
    /// Setting the text here fires nothing, whereas Unity's InputField fires onValueChanged when
    /// its text changes.
    /// </summary>
    public class InputField : Selectable { public string text = ""; }

    public class Slider : Selectable
    {
        public float minValue = 0, maxValue = 1;
        [SerializeField] float m_Value;
        /// <summary>
        /// The setter only clamps to minValue..maxValue here; Unity's Slider also rounds when
        /// wholeNumbers is set and fires onValueChanged, so no listener hears a value set through
        /// Host.Set.
        /// </summary>
        public float value { get { return m_Value; } set { m_Value = Mathf.Clamp(value, minValue, maxValue); } }
    }

    public class Scrollbar : Selectable
    {
        [SerializeField] float m_Value;
        /// <summary>
        /// Clamped to 0..1 with no event, whereas Unity's Scrollbar fires onValueChanged when its
        /// value changes.
        /// </summary>
        public float value { get { return m_Value; } set { m_Value = Mathf.Clamp01(value); } }
    }

    public class ScrollRect : MonoBehaviour { public RectTransform content; }
}

namespace UnityEngine
{
    public static partial class Host
    {
        // The active, enabled, interactable ones of that name (or ending in that path, "Selector_Mode/Right"),
        // in creation order; the EventSystem hits the one created last.
        static List<T> Targets<T>(string name) where T : Selectable
        {
            var found = new List<T>();
            foreach (var go in AllObjects)
                if (go && ("/" + PathOf(go.transform)).EndsWith("/" + name) && go.activeInHierarchy)
                    foreach (var c in go.GetComponents<T>())
                        if (c.enabled && c.interactable) found.Add(c);
            return found;
        }

        static T Target<T>(string name) where T : Selectable { var all = Targets<T>(name); return all.Count > 0 ? all[all.Count - 1] : null; }

        static void Miss(string what, string name) { Console.WriteLine("(no active interactable " + what + " named " + name + ")"); }

        public static void Click(string name)
        {
            Enqueue(() => { var b = Target<Button>(name) ?? Labelled(name); if (b) b.onClick.Invoke(); else Miss("Button", name); });
        }

        // The index-th (0-based, creation order) of the Buttons that share that name.
        public static void Click(string name, int index)
        {
            Enqueue(() => { var all = Targets<Button>(name); if (index >= 0 && index < all.Count) all[index].onClick.Invoke(); else Miss("Button", name + " " + index); });
        }

        // Else the button that a player reads by its label: a Text on it or below it, created last.
        static Button Labelled(string label)
        {
            Button found = null;
            foreach (var go in AllObjects)
                if (go && go.activeInHierarchy)
                    foreach (var t in go.GetComponents<Text>())
                    {
                        var b = t.enabled && t.text == label ? go.GetComponentInParent<Button>() : null;
                        if (b && b.enabled && b.interactable) found = b;
                    }
            return found;
        }

        public static void Type(string name, string text)
        {
            Enqueue(() => { var f = Target<InputField>(name); if (f) f.text = text; else Miss("InputField", name); });
        }

        public static void Set(string name, float value) { Set(name, value.ToString(CultureInfo.InvariantCulture)); }
        public static void Set(string name, bool value) { Set(name, value.ToString()); }

        public static void Set(string name, string value)
        {
            Enqueue(() =>
            {
                Slider s = Target<Slider>(name); Scrollbar b = Target<Scrollbar>(name); Toggle t = Target<Toggle>(name);
                if (s) s.value = float.Parse(value, CultureInfo.InvariantCulture);
                else if (b) b.value = float.Parse(value, CultureInfo.InvariantCulture);
                else if (t) t.isOn = value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase);
                else Miss("Slider, Scrollbar or Toggle", name);
            });
        }

        public static string Screen()
        {
            var sb = new StringBuilder();
            foreach (var go in AllObjects)
                if (go && go.activeInHierarchy)
                    foreach (var t in go.GetComponents<Text>())
                        if (t.enabled) sb.Append(PathOf(go.transform)).Append(": ").Append(t.text).Append('\n');
            foreach (var line in GUI.s_Drawn) sb.Append(line).Append('\n');
            return sb.ToString();
        }

        static string PathOf(Transform t) { return t.parent ? PathOf(t.parent) + "/" + t.name : t.name; }
    }
}
