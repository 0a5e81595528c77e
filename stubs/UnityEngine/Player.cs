// Plain stand-in for the Unity engine's player: MonoBehaviour and the player loop, PlayerPrefs,
// Application and Input. The Host class is the host side that the example and the tests drive.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Object
	{
	}

	public enum RuntimePlatform
	{
		Android
	}

	public enum KeyCode
	{
		Escape
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Ended,
		Canceled
	}

	public struct Touch
	{
		public int fingerId;
		/// <summary>In screen pixels, origin bottom-left.</summary>
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Application
	{
		public static RuntimePlatform platform = RuntimePlatform.Android;

		public static void OpenURL(string url)
		{
			Console.WriteLine("Opening URL: " + url);
		}

		public static void Quit()
		{
			Host.hasQuit = true;
		}
	}

	/// <summary>The keys and touches that the host feeds for the current frame.</summary>
	public static class Input
	{
		internal static List<KeyCode> keysUp = new List<KeyCode>();
		static List<Touch> _touches = new List<Touch>();

		public static Touch[] touches { get { return _touches.ToArray(); } }

		public static bool GetKeyUp(KeyCode key)
		{
			return keysUp.Contains(key);
		}

		public static void FeedKeyUp(KeyCode key)
		{
			keysUp.Add(key);
		}

		public static void FeedTouch(Touch touch)
		{
			_touches.Add(touch);
		}

		internal static void Clear()
		{
			keysUp.Clear();
			_touches.Clear();
		}
	}

	/// <summary>Keeps its keys in a file, so progress survives a restart.</summary>
	public static class PlayerPrefs
	{
		public static string filePath = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
		static Dictionary<string, int> _values;

		static Dictionary<string, int> Values
		{
			get
			{
				if (_values == null)
				{
					_values = new Dictionary<string, int>();
					if (File.Exists(filePath))
					{
						foreach (string line in File.ReadAllLines(filePath))
						{
							int split = line.LastIndexOf('=');
							if (split > 0)
								_values[line.Substring(0, split)] = int.Parse(line.Substring(split + 1));
						}
					}
				}
				return _values;
			}
		}

		/// <summary>Host-side: forgets what is in memory, so the file is read again.</summary>
		public static void Reload()
		{
			_values = null;
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			int value;
			return Values.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Values[key] = value;
		}

		public static bool HasKey(string key)
		{
			return Values.ContainsKey(key);
		}

		public static void Save()
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, int> pair in Values)
				lines.Add(pair.Key + "=" + pair.Value);
			File.WriteAllLines(filePath, lines);
		}
	}

	/// <summary>
	/// Host side of the player loop: creates the behaviours, calls OnEnable and Start, then every
	/// frame Update and OnGUI on each, as Unity does, by name and whatever their access.
	/// </summary>
	public static class Host
	{
		public static bool hasQuit;
		static List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();

		/// <summary>Starts a fresh run: the old behaviours are disabled and dropped first.</summary>
		public static void Boot(params Type[] behaviourTypes)
		{
			foreach (MonoBehaviour behaviour in _behaviours)
				Call(behaviour, "OnDisable");
			_behaviours.Clear();
			hasQuit = false;
			Input.Clear();
			PlayerPrefs.Reload();
			foreach (Type type in behaviourTypes)
				_behaviours.Add((MonoBehaviour)Activator.CreateInstance(type));
			foreach (MonoBehaviour behaviour in _behaviours)
				Call(behaviour, "OnEnable");
			foreach (MonoBehaviour behaviour in _behaviours)
				Call(behaviour, "Start");
		}

		public static void Frame()
		{
			foreach (MonoBehaviour behaviour in _behaviours.ToArray())
				Call(behaviour, "Update");
			foreach (MonoBehaviour behaviour in _behaviours.ToArray())
				Call(behaviour, "OnGUI");
			Input.Clear();
		}

		public static void Pause()
		{
			foreach (MonoBehaviour behaviour in _behaviours.ToArray())
				Call(behaviour, "OnApplicationPause", true);
		}

		static void Call(MonoBehaviour behaviour, string name, params object[] args)
		{
			MethodInfo method = behaviour.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (method != null && method.GetParameters().Length == args.Length)
			{
				try
				{
					method.Invoke(behaviour, args);
				}
				catch (TargetInvocationException e)
				{
					System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				}
			}
		}
	}
}
