// Plain stand-in for the Unity engine's value types and small services (not Unity itself):
// Vector2, Rect, Color, Random, Time, Screen, Debug, Object, TextAsset and Resources, with only
// the members that the game and its host calls use.
using System;
using System.IO;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public override string ToString()
		{
			return string.Format("({0:0.#}, {1:0.#})", x, y);
		}
	}

	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public float xMax { get { return x + width; } }
		public float yMax { get { return y + height; } }

		public bool Contains(Vector2 point)
		{
			return point.x >= x && point.x < xMax && point.y >= y && point.y < yMax;
		}
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
		public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
		public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
		public static Color yellow { get { return new Color(1f, 0.92f, 0.016f, 1f); } }
	}

	public static class Random
	{
		static System.Random _random = new System.Random();

		/// <summary>Host-side: makes the following draws repeatable.</summary>
		public static void InitState(int seed)
		{
			_random = new System.Random(seed);
		}

		/// <summary>An int from min up to, but not including, max.</summary>
		public static int Range(int min, int max)
		{
			return max <= min ? min : _random.Next(min, max);
		}
	}

	public static class Time
	{
		public static float deltaTime = 1f / 60f;
	}

	public static class Screen
	{
		public static int width = 640;
		public static int height = 960;
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}
	}

	public class Object
	{
		public static implicit operator bool(Object obj)
		{
			return !ReferenceEquals(obj, null);
		}
	}

	public class TextAsset : Object
	{
		public string text;

		public override string ToString()
		{
			return text;
		}
	}

	/// <summary>
	/// Reads Resources/&lt;path&gt;.&lt;any extension&gt; beside the program; a missing file gives null.
	/// </summary>
	public static class Resources
	{
		public static Object Load(string path, Type systemTypeInstance)
		{
			string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			string folder = Path.GetDirectoryName(full);
			if (systemTypeInstance != typeof(TextAsset) || !Directory.Exists(folder))
				return null;
			foreach (string file in Directory.GetFiles(folder, Path.GetFileName(full) + ".*"))
			{
				TextAsset asset = new TextAsset();
				asset.text = File.ReadAllText(file);
				return asset;
			}
			return null;
		}

		public static void UnloadAsset(Object assetToUnload)
		{
		}
	}
}
