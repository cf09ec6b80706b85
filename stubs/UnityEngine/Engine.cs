// A stand-in for Unity's Application, Input, Time, Debug, Screen, Cursor and WWW, fed by Host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;

namespace UnityEngine
{
	public static class Application
	{
		public static string loadedLevelName { get; internal set; } = string.Empty;
		public static int targetFrameRate { get; set; } = -1;
		public static string dataPath
		{
			get { return Path.Combine(Host.PlayerFolder, "Dorratec_Data"); }
		}
		public static void LoadLevel(string name) { Host.QueueLoad(name, false); }
		public static void LoadLevelAdditive(string name) { Host.QueueLoad(name, true); }
		public static void Quit() { Host.QuitRequested = true; }
		// A browser is a host program: the URL is printed for the player's user.
		public static void OpenURL(string url) { Console.WriteLine("OpenURL " + url); }
	}

	public enum KeyCode { None = 0, Return = 13, Escape = 27, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha8 = 56, A = 97, D = 100, I = 105, S = 115, W = 119 }

	public static class Input
	{
		internal static readonly List<KeyCode> s_PendingKeys = new List<KeyCode>();
		internal static readonly List<int> s_PendingPress = new List<int>(), s_PendingRelease = new List<int>();
		internal static readonly Dictionary<string, float> s_PendingAxes = new Dictionary<string, float>();
		static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>(), s_Down = new HashSet<KeyCode>();
		static readonly HashSet<int> s_Buttons = new HashSet<int>(), s_ButtonsDown = new HashSet<int>(), s_ButtonsUp = new HashSet<int>();
		static Dictionary<string, float> s_Axes = new Dictionary<string, float>();

		// A key given by the host is down in the next frame and released in the one after.
		internal static void BeginFrame()
		{
			foreach (KeyCode k in s_Down) s_Held.Remove(k);
			s_Down.Clear();
			foreach (KeyCode k in s_PendingKeys) { s_Held.Add(k); s_Down.Add(k); }
			s_PendingKeys.Clear();
			s_ButtonsDown.Clear();
			s_ButtonsUp.Clear();
			foreach (int b in s_PendingPress) if (s_Buttons.Add(b)) s_ButtonsDown.Add(b);
			foreach (int b in s_PendingRelease) if (s_Buttons.Remove(b)) s_ButtonsUp.Add(b);
			s_PendingPress.Clear();
			s_PendingRelease.Clear();
			s_Axes = new Dictionary<string, float>(s_PendingAxes);
			s_PendingAxes.Clear();
		}
		internal static void Reset()
		{
			foreach (var set in new[] { s_Held, s_Down }) set.Clear();
			foreach (var set in new[] { s_Buttons, s_ButtonsDown, s_ButtonsUp }) set.Clear();
			s_PendingKeys.Clear();
			s_PendingPress.Clear();
			s_PendingRelease.Clear();
			s_PendingAxes.Clear();
			s_Axes.Clear();
			mousePosition = Vector3.zero;
		}

		public static Vector3 mousePosition { get; internal set; }
		public static bool anyKey { get { return s_Held.Count > 0 || s_Buttons.Count > 0; } }
		public static bool GetKey(KeyCode key) { return s_Held.Contains(key); }
		public static bool GetKey(string name) { return s_Held.Any(k => k.ToString().ToLowerInvariant() == name); }
		public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
		public static bool GetMouseButton(int button) { return s_Buttons.Contains(button); }
		public static bool GetMouseButtonDown(int button) { return s_ButtonsDown.Contains(button); }
		public static bool GetMouseButtonUp(int button) { return s_ButtonsUp.Contains(button); }
		public static float GetAxis(string axisName)
		{
			float v;
			return s_Axes.TryGetValue(axisName, out v) ? v : 0f;
		}
	}

	public static class Time
	{
		public static float deltaTime { get { return 1f / 60f; } }
		public static float time { get; internal set; }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("WARNING: " + message); }
		public static void LogError(object message) { Console.WriteLine("ERROR: " + message); }
		// Lines are drawn in the editor's scene view only; a player draws nothing.
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
	}

	public static class Screen
	{
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
		public static bool showCursor { get; set; } = true;
	}

	public enum CursorMode { Auto, ForceSoftware }

	public static class Cursor
	{
		public static Texture2D texture { get; private set; }
		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { Cursor.texture = texture; }
	}

	public class AsyncOperation
	{
		public bool isDone { get; internal set; }
	}

	/// <summary>An HTTP GET on a background thread.</summary>
	public class WWW
	{
		volatile bool m_Done;
		string m_Error;
		byte[] m_Bytes;

		public WWW(string url)
		{
			this.url = url;
			var thread = new Thread(() =>
			{
				try
				{
					using (WebResponse response = WebRequest.Create(url).GetResponse())
					using (var ms = new MemoryStream())
					{
						response.GetResponseStream().CopyTo(ms);
						m_Bytes = ms.ToArray();
					}
				}
				catch (Exception e)
				{
					m_Error = e.Message;
				}
				m_Done = true;
			});
			thread.IsBackground = true;
			thread.Start();
		}
		public string url { get; private set; }
		public bool isDone { get { return m_Done; } }
		public string error { get { return m_Done ? m_Error : null; } }
		public string text { get { return m_Done && m_Bytes != null ? System.Text.Encoding.UTF8.GetString(m_Bytes) : string.Empty; } }
		public void Dispose() { m_Bytes = null; }
	}
}

namespace UnityEngine.SceneManagement
{
	// Scripts import this namespace and call nothing of it.
	public static class SceneManager
	{
	}
}

namespace UnityScript.Lang
{
	/// <summary>A stand-in for UnityScript's dynamic Array, with the members the effect spawners call.</summary>
	public class Array : System.Collections.ArrayList
	{
		public Array(System.Collections.IEnumerable items)
		{
			foreach (object o in items) Add(o);
		}
		// Setting the length drops items past it or pads with nulls.
		public int length
		{
			get { return Count; }
			set
			{
				if (value < Count) RemoveRange(value, Count - value);
				while (Count < value) Add(null);
			}
		}
		// A typed array; a null item becomes the type's default value.
		public System.Array ToBuiltin(System.Type type)
		{
			System.Array result = System.Array.CreateInstance(type, Count);
			for (int i = 0; i < Count; i++)
				if (this[i] != null) result.SetValue(this[i], i);
			return result;
		}
	}
}
