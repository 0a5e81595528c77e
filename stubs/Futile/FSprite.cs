// Working replacement for the Futile 2D framework's sprites, buttons, labels and animated sprites
// (not Futile's own code). Art is blank: a sprite has its element's name and size only, and a
// label is measured with fixed glyph metrics, as the text renderer is not rebuilt.
using System;
using System.Collections.Generic;
using UnityEngine;

public class FSprite : FNode
{
	public FAtlasElement element { get; private set; }
	public float anchorX = 0.5f;
	public float anchorY = 0.5f;
	public Color color { get; set; }

	public FSprite(string elementName)
	{
		color = Color.white;
		SetElementByName(elementName);
	}

	public void SetElementByName(string elementName)
	{
		element = Futile.atlasManager.GetElementWithName(elementName);
	}

	/// <summary>The element's size, centred by the anchor, in local points.</summary>
	public Rect textureRect
	{
		get { return new Rect(-anchorX * element.width, -anchorY * element.height, element.width, element.height); }
	}

	public float width { get { return scaleX * element.width; } }
	public float height { get { return scaleY * element.height; } }
}

public class FButton : FContainer, FSingleTouchableInterface
{
	public FSprite sprite { get; private set; }
	public Rect hitRect;
	public bool isEnabled = true;
	public event Action<FButton> SignalRelease;

	/// <summary>
	/// This stub ignores the down and over element names and the click sound, so the sprite always
	/// shows the up element and no sound plays. Futile's FButton shows the down element while
	/// pressed and plays the click sound.
	/// </summary>
	public FButton(string upElementName, string downElementName = null, string overElementName = null, string clickSoundName = null)
	{
		sprite = new FSprite(upElementName);
		AddChild(sprite);
		hitRect = sprite.textureRect;
	}

	bool TouchIsInside(FTouch touch)
	{
		return isEnabled && isShown && stage != null && hitRect.Contains(GlobalToLocal(touch.position));
	}

	public bool HandleSingleTouchBegan(FTouch touch)
	{
		return TouchIsInside(touch);
	}

	public void HandleSingleTouchMoved(FTouch touch)
	{
	}

	public void HandleSingleTouchEnded(FTouch touch)
	{
		if (TouchIsInside(touch) && SignalRelease != null)
			SignalRelease(this);
	}

	public void HandleSingleTouchCanceled(FTouch touch)
	{
	}

	public int touchPriority { get { return 0; } }
}

public enum FLabelAlignment
{
	Center,
	Left,
	Right
}

public class FLabel : FNode
{
	public const float kGlyphWidth = 10f;
	public const float kLineHeight = 16f;

	public string text { get; set; }
	public FLabelAlignment alignment = FLabelAlignment.Center;
	public Color color { get; set; }

	public FLabel(string fontName, string text)
	{
		Futile.atlasManager.GetFontWithName(fontName);
		this.text = text;
		color = Color.white;
	}

	/// <summary>Local, unscaled; alignment Left puts x at the left end.</summary>
	public Rect textRect
	{
		get
		{
			string[] lines = text.Split('\n');
			int longest = 0;
			foreach (string line in lines)
				longest = Math.Max(longest, line.Length);
			float width = longest * kGlyphWidth;
			float height = lines.Length * kLineHeight;
			float left = alignment == FLabelAlignment.Left ? 0f : (alignment == FLabelAlignment.Right ? -width : -width / 2f);
			return new Rect(left, -height / 2f, width, height);
		}
	}
}

public class FAnimation
{
	public string name;
	public int[] frames;
	/// <summary>Milliseconds a frame.</summary>
	public int frameDuration;
	public bool looping;

	public FAnimation(string name, int[] frames, int frameDuration, bool looping)
	{
		this.name = name;
		this.frames = frames;
		this.frameDuration = frameDuration;
		this.looping = looping;
	}
}

/// <summary>Frame names are base name + animation name + frame number.</summary>
public class FAnimatedSprite : FSprite
{
	string _baseName;
	Dictionary<string, FAnimation> _animations = new Dictionary<string, FAnimation>();
	FAnimation _current;
	int _frameIndex;
	float _elapsedMs;
	bool _paused;

	public FAnimatedSprite(string baseName, string startElementName) : base(startElementName)
	{
		_baseName = baseName;
	}

	public void addAnimation(FAnimation animation)
	{
		_animations[animation.name] = animation;
	}

	public void play(string animationName, bool forceRestart = false, bool paused = false)
	{
		FAnimation animation = _animations[animationName];
		if (forceRestart || animation != _current)
		{
			_current = animation;
			_frameIndex = 0;
			_elapsedMs = 0f;
			ShowFrame();
		}
		_paused = paused;
	}

	public void pause(bool paused)
	{
		_paused = paused;
	}

	void ShowFrame()
	{
		SetElementByName(_baseName + _current.name + _current.frames[_frameIndex]);
	}

	internal override void Tick()
	{
		base.Tick();
		if (_current == null || _paused || _current.frameDuration <= 0)
			return;
		int shown = _frameIndex;
		_elapsedMs += Time.deltaTime * 1000f;
		while (_elapsedMs >= _current.frameDuration)
		{
			_elapsedMs -= _current.frameDuration;
			if (_frameIndex < _current.frames.Length - 1)
				_frameIndex++;
			else if (_current.looping)
				_frameIndex = 0;
		}
		if (_frameIndex != shown)
			ShowFrame();
	}
}
