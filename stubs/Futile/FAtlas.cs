// Working replacement for the Futile 2D framework's atlases (not Futile's own code). An atlas is
// read from Resources/<path>.txt, one frame a line: "name width height" in points; art is blank.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class FAtlasElement
{
	public string name;
	public float width;
	public float height;
}

public class FAtlas
{
	public string name;
	public List<FAtlasElement> elements = new List<FAtlasElement>();
}

public class FAtlasManager
{
	List<FAtlas> _atlases = new List<FAtlas>();
	Dictionary<string, FAtlasElement> _elementsByName = new Dictionary<string, FAtlasElement>();
	List<string> _fontNames = new List<string>();

	public void LoadAtlas(string atlasPath)
	{
		if (GetAtlasWithName(atlasPath) != null)
			return;
		TextAsset list = Resources.Load(atlasPath, typeof(TextAsset)) as TextAsset;
		if (list == null)
			throw new Exception("Couldn't load the atlas: " + atlasPath);
		FAtlas atlas = new FAtlas();
		atlas.name = atlasPath;
		foreach (string line in list.text.Split('\n'))
		{
			string[] parts = line.Trim().Split(' ');
			if (parts.Length != 3)
				continue;
			FAtlasElement element = new FAtlasElement();
			element.name = parts[0];
			element.width = float.Parse(parts[1], CultureInfo.InvariantCulture);
			element.height = float.Parse(parts[2], CultureInfo.InvariantCulture);
			atlas.elements.Add(element);
			_elementsByName[element.name] = element;
		}
		_atlases.Add(atlas);
	}

	public FAtlas GetAtlasWithName(string name)
	{
		return _atlases.Find(atlas => atlas.name == name);
	}

	public FAtlasElement GetElementWithName(string elementName)
	{
		FAtlasElement element;
		if (!_elementsByName.TryGetValue(elementName, out element))
			throw new Exception("Couldn't find element named '" + elementName + "'");
		return element;
	}

	/// <summary>The font's element must be in a loaded atlas; the glyph config is not read.</summary>
	public void LoadFont(string name, string elementName, string configPath, float offsetX, float offsetY)
	{
		GetElementWithName(elementName);
		_fontNames.Add(name);
	}

	public string GetFontWithName(string fontName)
	{
		if (!_fontNames.Contains(fontName))
			throw new Exception("Couldn't find font named '" + fontName + "'");
		return fontName;
	}
}
