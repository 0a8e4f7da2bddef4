// Stand-in for the game engine's runtime services (not the engine itself): application paths and
// level loads, saved preferences, input set by the host, time, logging and file-only downloads.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public static string persistentDataPath = "";
		public static string streamingAssetsPath = "";

		/// <summary>The level is built at the end of the frame.</summary>
		public static void LoadLevel(int index) { Engine.pendingLevel = index; }

		public static void Quit()
		{
			PlayerPrefs.Save();
			Engine.QuitRequested = true;
		}
	}

	/// <summary>Kept as "key=value" lines in a file under persistentDataPath.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, int> values;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		static Dictionary<string, int> Values
		{
			get
			{
				if (values != null) return values;
				values = new Dictionary<string, int>();
				if (File.Exists(FilePath))
					foreach (var line in File.ReadAllLines(FilePath))
					{
						var at = line.LastIndexOf('=');
						if (at > 0) values[line.Substring(0, at)] = int.Parse(line.Substring(at + 1));
					}
				return values;
			}
		}

		internal static void Unload() { values = null; }

		public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out var value) ? value : defaultValue; }
		public static void SetInt(string key, int value) { Values[key] = value; }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteAll() { Values.Clear(); }

		public static void Save()
		{
			var lines = new List<string>();
			foreach (var pair in Values) lines.Add(pair.Key + "=" + pair.Value);
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllLines(FilePath, lines);
		}
	}

	public struct Touch
	{
		public Vector2 position;
	}

	/// <summary>Set by the host or a test; read by the scripts.</summary>
	public static class Input
	{
		static bool[] buttons = new bool[3];
		static Dictionary<string, float> axes = new Dictionary<string, float>();

		public static Vector3 mousePosition;
		public static Touch[] touches = new Touch[0];

		internal static void Reset()
		{
			buttons = new bool[3];
			axes.Clear();
			mousePosition = Vector3.zero;
			touches = new Touch[0];
		}

		public static bool GetMouseButton(int button) { return buttons[button]; }
		public static void SetMouseButton(int button, bool down) { buttons[button] = down; }
		/// <summary>
		/// An axis that was never set reads as 0; the engine throws for an axis that is not set up.
		/// </summary>
		public static float GetAxis(string name) { return axes.TryGetValue(name, out var value) ? value : 0; }
		/// <summary>
		/// Gives the same value as GetAxis, with none of the smoothing the engine may apply to
		/// GetAxis.
		/// </summary>
		public static float GetAxisRaw(string name) { return GetAxis(name); }
		public static void SetAxis(string name, float value) { axes[name] = value; }
	}

	public static class Time
	{
		public static float deltaTime = 1f / 60f;
		public static float time;
		public static int frameCount;
		static readonly DateTime started = DateTime.Now;

		public static float realtimeSinceStartup { get { return (float)(DateTime.Now - started).TotalSeconds; } }

		internal static void Reset()
		{
			time = 0;
			frameCount = 0;
		}

		/// <summary>
		/// Time moves by the fixed deltaTime each frame rather than by the measured frame time as
		/// in the engine.
		/// </summary>
		internal static void Advance()
		{
			frameCount++;
			time += deltaTime;
		}
	}

	public static class Screen
	{
		public static int width = 1024;
		public static int height = 768;
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }

		public static void LogError(object message)
		{
			Console.WriteLine("Error: " + message);
			Engine.Errors.Add(Convert.ToString(message));
		}

		/// <summary>
		/// Draws nothing, unlike the engine, which shows the line in the scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0) { }
	}

	public class YieldInstruction { }

	public class Coroutine : YieldInstruction
	{
		internal bool finished;
	}

	public class WaitForSeconds : YieldInstruction
	{
		internal float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class WaitForEndOfFrame : YieldInstruction { }

	/// <summary>Reads a file:// address or a plain path at once; any other address fails, as there is no network.</summary>
	public class WWW : YieldInstruction
	{
		public readonly byte[] bytes;
		public readonly string error;
		public readonly string url;

		public WWW(string url)
		{
			this.url = url;
			var path = url.StartsWith("file://") ? url.Substring(7) : url;
			try
			{
				if (path.Contains("://")) throw new IOException("no network: " + url);
				bytes = File.ReadAllBytes(path);
			}
			catch (Exception e)
			{
				error = e.Message;
				bytes = new byte[0];
			}
		}

		public Texture2D texture
		{
			get
			{
				var result = new Texture2D(8, 8);
				result.LoadImage(bytes);
				return result;
			}
		}

		public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType)
		{
			return error == null ? new AudioClip { name = Path.GetFileNameWithoutExtension(url) } : null;
		}
	}
}
