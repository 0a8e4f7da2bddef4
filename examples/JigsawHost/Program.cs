// The engine host's part: sets the paths, registers the levels, loads one and feeds it input
// from standard input, one command a line, running one frame after each.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

namespace JigsawHost
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			var level = 0;
			string saves = null;
			for (var i = 0; i < args.Length; i++)
			{
				if (args[i] == "--level") level = int.Parse(args[++i]);
				else saves = args[i];
			}
			Application.persistentDataPath = saves ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".jigsaw");
			Directory.CreateDirectory(Application.persistentDataPath);
			Application.streamingAssetsPath = FindStreamingAssets();
			Levels.Register();
			Engine.LoadLevel(level);

			string line;
			while (!Engine.QuitRequested && (line = Console.ReadLine()) != null && line.Trim() != "quit")
			{
				if (line.Trim().Length > 0) Run(line);
				Engine.Frame();
			}
			PlayerPrefs.Save();
			return 0;
		}

		/// <summary>The repository's StreamingAssets, found above the program's folder.</summary>
		public static string FindStreamingAssets()
		{
			for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
			{
				var candidate = Path.Combine(dir.FullName, "StreamingAssets");
				if (File.Exists(Path.Combine(candidate, "pictures.txt"))) return candidate;
			}
			throw new DirectoryNotFoundException("StreamingAssets not found above " + AppContext.BaseDirectory);
		}

		public static void Run(string command)
		{
			var words = command.Trim().Split(' ');
			var rest = command.Trim().Substring(words[0].Length).Trim();
			switch (words[0])
			{
				case "frames":
					Engine.Frames(int.Parse(words[1]));
					break;
				case "click":
					Click(rest);
					break;
				case "slide":
					var at = rest.LastIndexOf(' ');
					Slide(rest.Substring(0, at), float.Parse(rest.Substring(at + 1), CultureInfo.InvariantCulture));
					break;
				case "down":
				case "move":
					Input.mousePosition = new Vector3(Number(words[1]), Number(words[2]), 0);
					if (words[0] == "down") Input.SetMouseButton(0, true);
					break;
				case "up":
					Input.SetMouseButton(0, false);
					break;
				case "show":
					Console.Write(Show());
					break;
				default:
					Console.WriteLine("Unknown command: " + command);
					break;
			}
		}

		static float Number(string text)
		{
			return float.Parse(text, CultureInfo.InvariantCulture);
		}

		/// <summary>The first active object of a name, or with "NAME #N" the N-th, in the order the level made them.</summary>
		static GameObject Named(string name)
		{
			var wanted = name;
			int index;
			var mark = name.LastIndexOf(" #", StringComparison.Ordinal);
			if (mark >= 0 && int.TryParse(name.Substring(mark + 2), out index)) wanted = name.Substring(0, mark);
			else index = 1;
			var found = UnityEngine.Object.FindObjectsOfType<GameObject>().Where(o => o.name == wanted).Skip(index - 1).FirstOrDefault();
			if (found == null) Console.WriteLine("No active object named " + name);
			return found;
		}

		/// <summary>A toggle flips, a button runs its onClick, a collider gets the mouse down and up over it.</summary>
		public static void Click(string name)
		{
			var target = Named(name);
			if (target == null) return;
			var toggle = target.GetComponent<UIToggle>();
			var button = target.GetComponent<UIButton>();
			if (toggle != null) toggle.value = !toggle.value;
			else if (button != null) EventDelegate.Execute(button.onClick);
			else if (target.collider != null)
			{
				Input.mousePosition = Camera.main.WorldToScreenPoint(target.collider.bounds.center);
				Input.SetMouseButton(0, true);
				Engine.Frame();
				Input.SetMouseButton(0, false);
			}
		}

		public static void Slide(string name, float value)
		{
			var target = Named(name);
			if (target == null) return;
			var slider = target.GetComponent<UISlider>();
			slider.isChanging = true;
			slider.value = value;
			Engine.Frame();
			slider.isChanging = false;
		}

		/// <summary>What the screen would show: each active label and text mesh, and each panel shown.</summary>
		public static string Show()
		{
			var text = new System.Text.StringBuilder();
			foreach (var label in UnityEngine.Object.FindObjectsOfType<UILabel>())
				if (label.enabled) text.AppendLine(label.name + ": " + label.text);
			foreach (var mesh in UnityEngine.Object.FindObjectsOfType<TextMesh>())
				text.AppendLine(mesh.name + ": " + mesh.text);
			foreach (var panel in UnityEngine.Object.FindObjectsOfType<TweenPosition>())
				if (panel.tweenFactor > 0) text.AppendLine("[" + panel.name + " shown]");
			return text.ToString();
		}
	}
}
