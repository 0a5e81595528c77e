// Working replacement for Futile's helpers (not Futile's own code): the sound manager (a device
// stand-in that prints what it plays), the XML reader over System.Xml, polygon triangulation and
// the rect intersection test.
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public static class FSoundManager
{
	/// <summary>
	/// This stub ignores the volume and only prints the name, while Futile's FSoundManager plays
	/// the clip at that volume.
	/// </summary>
	public static void PlayMusic(string resourceName, float volume)
	{
		Console.WriteLine("Music: " + resourceName);
	}

	public static void StopMusic()
	{
		Console.WriteLine("Music stopped");
	}

	public static void PlaySound(string resourceName)
	{
		Console.WriteLine("Sound: " + resourceName);
	}
}

public class XMLNode
{
	public string tagName;
	public Dictionary<string, string> attributes = new Dictionary<string, string>();
	public List<XMLNode> children = new List<XMLNode>();
}

public class XMLReader
{
	/// <summary>Returns a document node whose children are the element nodes.</summary>
	public XMLNode read(string xml)
	{
		XmlDocument document = new XmlDocument();
		document.LoadXml(xml);
		XMLNode root = new XMLNode();
		root.tagName = "document";
		Add(root, document.DocumentElement);
		return root;
	}

	static void Add(XMLNode parent, XmlElement element)
	{
		XMLNode node = new XMLNode();
		node.tagName = element.Name;
		foreach (XmlAttribute attribute in element.Attributes)
			node.attributes[attribute.Name] = attribute.Value;
		foreach (XmlNode child in element.ChildNodes)
		{
			if (child is XmlElement)
				Add(node, (XmlElement)child);
		}
		parent.children.Add(node);
	}
}

public static class FPUtils
{
	/// <summary>Ear clipping; returns vertex indices, three a triangle.</summary>
	public static int[] Triangulate(Vector2[] points)
	{
		List<int> result = new List<int>();
		List<int> left = new List<int>();
		for (int i = 0; i < points.Length; i++)
			left.Add(i);
		float area = 0f;
		for (int i = 0; i < points.Length; i++)
		{
			Vector2 p = points[i];
			Vector2 q = points[(i + 1) % points.Length];
			area += p.x * q.y - q.x * p.y;
		}
		float winding = area >= 0f ? 1f : -1f;
		int guard = points.Length * points.Length;
		while (left.Count > 3 && guard-- > 0)
		{
			for (int i = 0; i < left.Count; i++)
			{
				int a = left[(i + left.Count - 1) % left.Count];
				int b = left[i];
				int c = left[(i + 1) % left.Count];
				if (Cross(points[a], points[b], points[c]) * winding <= 0f)
					continue;
				bool holdsOther = false;
				foreach (int other in left)
				{
					if (other != a && other != b && other != c && Inside(points[other], points[a], points[b], points[c], winding))
						holdsOther = true;
				}
				if (holdsOther)
					continue;
				result.AddRange(new int[] { a, b, c });
				left.RemoveAt(i);
				break;
			}
		}
		if (left.Count == 3)
			result.AddRange(left);
		return result.ToArray();
	}

	static float Cross(Vector2 a, Vector2 b, Vector2 c)
	{
		return (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x);
	}

	static bool Inside(Vector2 p, Vector2 a, Vector2 b, Vector2 c, float winding)
	{
		return Cross(a, b, p) * winding >= 0f && Cross(b, c, p) * winding >= 0f && Cross(c, a, p) * winding >= 0f;
	}
}

public static class RXRectExtensions
{
	public static bool CheckIntersect(Rect a, Rect b)
	{
		return a.x < b.xMax && b.x < a.xMax && a.y < b.yMax && b.y < a.yMax;
	}
}
