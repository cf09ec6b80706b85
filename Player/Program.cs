// The Unity player's part: opens a scene (Start, the first scene, unless one is named), runs the
// frame loop at 60 frames a second and feeds it the commands read from standard input, one a line.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;

static class Program
{
	static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

	static int Main(string[] args)
	{
		Console.OutputEncoding = new System.Text.UTF8Encoding(false);
		var lines = new BlockingCollection<string>();
		// Standard input is read on its own thread so the frame loop never blocks. CompleteAdding
		// lets the loop stop once the queue is drained.
		var reader = new Thread(() =>
		{
			string line;
			while ((line = Console.In.ReadLine()) != null) lines.Add(line);
			lines.CompleteAdding();
		});
		// Marked as background so a reader still blocked in ReadLine does not keep the process
		// alive after Main returns.
		reader.IsBackground = true;
		reader.Start();

		Application.LoadLevel(args.Length > 0 ? args[0] : "Start");
		var clock = Stopwatch.StartNew();
		long frame = 0;
		int waitFrames = 0;
		string untilScene = null;
		int release = -1;
		while (!Host.HasQuit)
		{
			string line;
			// A pending tap release runs first, then any wait. A new command is read only when
			// nothing is pending, so at most one command runs per frame.
			if (release >= 0) { Host.Release(release); release = -1; }
			else if (untilScene != null) { if (Application.loadedLevelName == untilScene || waitFrames-- <= 0) { untilScene = null; waitFrames = 0; } }
			else if (waitFrames > 0) waitFrames--;
			else if (lines.TryTake(out line))
			{
				// The line splits into at most three parts, so the third part keeps its spaces, as
				// "type" and "guitext" text needs.
				string[] w = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
				if (w.Length == 0) continue;
				if (w[0] == "quit") break;
				try { Run(w, line.Trim(), ref waitFrames, ref untilScene, ref release); }
				catch (Exception e) { Console.WriteLine("? " + line + ": " + e.Message); }
			}
			else if (lines.IsCompleted) break;
			Host.Frame();
			frame++;
			// Each deadline comes from the frame count, not from the previous frame, so delays do
			// not pile up: frame 60 is due at 1000 ms. A frame that is already late gets no sleep.
			long due = frame * 1000 / 60 - clock.ElapsedMilliseconds;
			if (due > 0) Thread.Sleep((int)due);
		}
		return 0;
	}

	static void Run(string[] w, string line, ref int waitFrames, ref string untilScene, ref int release)
	{
		string rest = line.Substring(w[0].Length).Trim();
		switch (w[0])
		{
			// The current frame counts as the first. With "frames 3", this frame and two skipped
			// ones pass before the next command is read.
			case "frames": waitFrames = int.Parse(w[1]) - 1; break;
			// Waits until that scene is loaded, but for no more than 30 * 60 = 1800 frames, which
			// is 30 seconds at 60 frames a second.
			case "until": untilScene = w[1]; waitFrames = 30 * 60; break;
			case "click": // NAME [N]: the N-th (0-based) of the buttons of that name
				// The last word is taken as the index only if it parses as a number. Otherwise the
				// whole rest is the name, so names with spaces still work.
				int n, sp = rest.LastIndexOf(' ');
				if (sp > 0 && int.TryParse(rest.Substring(sp + 1), out n)) Host.Click(rest.Substring(0, sp), n); else Host.Click(rest);
				break;
			case "type": Host.Type(w[1], w.Length > 2 ? w[2] : string.Empty); break;
			case "set": Host.Set(w[1], w[2]); break;
			case "key": Host.Key((KeyCode)Enum.Parse(typeof(KeyCode), w[1])); break;
			case "mouse": Host.Mouse(float.Parse(w[1], Inv), float.Parse(w[2], Inv)); break;
			case "point":
				string[] p = rest.Split(' ');
				Host.Point(new Vector3(float.Parse(p[0], Inv), float.Parse(p[1], Inv), float.Parse(p[2], Inv)));
				break;
			case "press": Host.Press(int.Parse(w[1])); break;
			case "release": Host.Release(int.Parse(w[1])); break;
			// The press happens now. The release runs at the start of the next frame, before any
			// further command is read.
			case "tap": Host.Press(int.Parse(w[1])); release = int.Parse(w[1]); break;
			// Axis names have spaces ("Mouse X"): the value is the last word.
			case "axis": Host.Axis(rest.Substring(0, rest.LastIndexOf(' ')), float.Parse(rest.Substring(rest.LastIndexOf(' ') + 1), Inv)); break;
			case "gui": Host.Gui(rest); break;
			case "guitext": Host.GuiText(w[1], w.Length > 2 ? w[2] : string.Empty); break;
			case "send":
				GameObject go = GameObject.Find(w[1]);
				if (go == null) Console.WriteLine("? no object " + w[1]);
				else go.SendMessage(w[2]);
				break;
			case "screen": Console.Write(Host.Screen()); break;
			default: Console.WriteLine("? unknown command " + w[0]); break;
		}
	}
}
