// Stand-in for Unity's IMGUI (GUI, GUILayout, GUIStyle, GUISkin, Event): OnGUI draws nothing but records the
// labels, buttons and text fields it draws; Host.Gui/GuiText are the mouse and keyboard on them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum EventType { KeyDown = 4, Repaint = 7 }

    public class Event
    {
        public EventType type = EventType.Repaint;
        public KeyCode keyCode;
        public static Event current { get; internal set; } = new Event();
    }

    public sealed class GUILayoutOption { }

    public class GUIStyle
    {
        public string name = "";
        public static implicit operator GUIStyle(string str) { return new GUIStyle { name = str }; }
    }

    public sealed class GUISkin : Object { }

    public static class GUI
    {
        public static Color color = Color.white;
        public static int depth;
        public static GUISkin skin;
        internal static string s_NextName, s_Focus = "";
        internal static readonly List<string> s_Drawn = new List<string>(), s_Clicks = new List<string>(), s_PendingClicks = new List<string>();
        internal static readonly List<KeyValuePair<string, string>> s_Typed = new List<KeyValuePair<string, string>>(), s_PendingTyped = new List<KeyValuePair<string, string>>();

        public static void Label(Rect position, string text) { s_Drawn.Add("[gui] " + text); }
        public static void DrawTexture(Rect position, Texture image) { }

        public static bool Button(Rect position, string text)
        {
            s_Drawn.Add("[button] " + text);
            return s_Clicks.Remove(text);
        }

        public static string TextField(Rect position, string text) { return TextField(position, text, -1); }

        public static string TextField(Rect position, string text, int maxLength)
        {
            string name = s_NextName; s_NextName = null;
            int i = s_Typed.FindIndex(p => p.Key == name || p.Key == text);
            if (i >= 0)
            {
                text = s_Typed[i].Value; s_Typed.RemoveAt(i); s_Focus = name ?? "";
                if (maxLength >= 0 && text.Length > maxLength) text = text.Substring(0, maxLength);
            }
            s_Drawn.Add("[field" + (name == null ? "" : " " + name) + "] " + text);
            return text;
        }

        public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount, GUIStyle style) { return Grid(selected, texts); }

        internal static int Grid(int selected, string[] texts)
        {
            for (int i = 0; i < texts.Length; i++) if (s_Clicks.Remove(texts[i])) { selected = i; break; }
            for (int i = 0; i < texts.Length; i++) s_Drawn.Add((i == selected ? "[grid*] " : "[grid] ") + texts[i]);
            return selected;
        }

        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal, bool alwaysShowVertical) { return scrollPosition; }
        public static void EndScrollView() { }
        public static void SetNextControlName(string name) { s_NextName = name; }
        public static void FocusControl(string name) { s_Focus = name; }
        public static string GetNameOfFocusedControl() { return s_Focus; }
    }

    public static class GUILayout
    {
        public static int SelectionGrid(int selected, string[] texts, int xCount, GUIStyle style, params GUILayoutOption[] options) { return GUI.Grid(selected, texts); }
    }

    public static partial class Host
    {
        static readonly KeyCode[] s_KeyCodes = (KeyCode[])Enum.GetValues(typeof(KeyCode));

        /// <summary>GUI.Button (or a SelectionGrid entry) with this caption answers true once in the next frame.</summary>
        public static void Gui(string label) { GUI.s_PendingClicks.Add(label); }

        /// <summary>The next frame's TextField named key (SetNextControlName), or now showing key, returns text.</summary>
        public static void GuiText(string key, string text) { GUI.s_PendingTyped.Add(new KeyValuePair<string, string>(key, text)); }

        static partial void BeginGuiFrame()
        {
            GUI.s_Drawn.Clear();
            GUI.s_Clicks.AddRange(GUI.s_PendingClicks); GUI.s_PendingClicks.Clear();
            GUI.s_Typed.AddRange(GUI.s_PendingTyped); GUI.s_PendingTyped.Clear();
            var ev = new Event();
            foreach (var k in s_KeyCodes) if (Input.GetKeyDown(k)) { ev.type = EventType.KeyDown; ev.keyCode = k; break; }
            Event.current = ev;
        }

        static partial void EndGuiFrame()
        {
            foreach (var label in GUI.s_Clicks) Console.WriteLine("(no GUI button or grid entry \"" + label + "\" was drawn)");
            foreach (var p in GUI.s_Typed) Console.WriteLine("(no GUI text field \"" + p.Key + "\" was drawn)");
            GUI.s_Clicks.Clear(); GUI.s_Typed.Clear(); GUI.s_NextName = null;
        }

        static partial void ResetUi()
        {
            GUI.color = Color.white; GUI.depth = 0; GUI.skin = null; GUI.s_NextName = null; GUI.s_Focus = "";
            GUI.s_Drawn.Clear(); GUI.s_Clicks.Clear(); GUI.s_PendingClicks.Clear(); GUI.s_Typed.Clear(); GUI.s_PendingTyped.Clear();
            Event.current = new Event();
        }
    }
}
