// Working replacement for the Futile 2D framework (not Futile's own code): the singleton that sets
// the screen up from the resolution levels, runs the per-frame node updates and hands touches to
// buttons and single-touch nodes. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FutileParams
{
	public class ResolutionLevel
	{
		public float maxLength;
		public float displayScale;
		public string resourceSuffix;
	}

	public bool supportsPortrait;
	public List<ResolutionLevel> resLevels = new List<ResolutionLevel>();
	public Vector2 origin = new Vector2(0.5f, 0.5f);

	/// <summary>
	/// This stub ignores both landscape flags, and the two portrait flags only decide which screen
	/// side is the width. Futile's FutileParams keeps all four flags to set the allowed
	/// orientations.
	/// </summary>
	public FutileParams(bool supportsLandscapeLeft, bool supportsLandscapeRight, bool supportsPortrait, bool supportsPortraitUpsideDown)
	{
		this.supportsPortrait = supportsPortrait || supportsPortraitUpsideDown;
	}

	/// <summary>
	/// This stub drops resourceScale, while Futile keeps it as Futile.resourceScale for the chosen
	/// level.
	/// </summary>
	public void AddResolutionLevel(float maxLength, float displayScale, float resourceScale, string resourceSuffix)
	{
		ResolutionLevel level = new ResolutionLevel();
		level.maxLength = maxLength;
		level.displayScale = displayScale;
		level.resourceSuffix = resourceSuffix;
		resLevels.Add(level);
	}
}

/// <summary>The screen in points.</summary>
public class FScreen
{
	public float width;
	public float height;
	public float halfWidth { get { return width / 2f; } }
	public float halfHeight { get { return height / 2f; } }
}

public class FTouch
{
	public int fingerId;
	/// <summary>In screen points, origin bottom-left.</summary>
	public Vector2 position;
	public TouchPhase phase;
}

public interface FSingleTouchableInterface
{
	bool HandleSingleTouchBegan(FTouch touch);
	void HandleSingleTouchMoved(FTouch touch);
	void HandleSingleTouchEnded(FTouch touch);
	void HandleSingleTouchCanceled(FTouch touch);
	int touchPriority { get; }
}

public class Futile : MonoBehaviour
{
	public static Futile instance;
	public static FStage stage;
	public static FScreen screen;
	public static FAtlasManager atlasManager;
	public static string resourceSuffix = string.Empty;
	public static float displayScale = 1f;

	Dictionary<int, FSingleTouchableInterface> _touchOwners = new Dictionary<int, FSingleTouchableInterface>();

	/// <summary>A new instance is a fresh framework: empty stage, no atlases.</summary>
	public Futile()
	{
		instance = this;
		stage = new FStage();
		atlasManager = new FAtlasManager();
		screen = new FScreen();
	}

	/// <summary>Picks the first resolution level whose length covers the screen's longer side.</summary>
	public void Init(FutileParams futileParams)
	{
		float length = Math.Max(Screen.width, Screen.height);
		FutileParams.ResolutionLevel chosen = futileParams.resLevels[futileParams.resLevels.Count - 1];
		foreach (FutileParams.ResolutionLevel level in futileParams.resLevels)
		{
			if (level.maxLength >= length)
			{
				chosen = level;
				break;
			}
		}
		displayScale = chosen.displayScale;
		resourceSuffix = chosen.resourceSuffix;
		float longSide = Math.Max(Screen.width, Screen.height) / displayScale;
		float shortSide = Math.Min(Screen.width, Screen.height) / displayScale;
		screen.width = futileParams.supportsPortrait ? shortSide : longSide;
		screen.height = futileParams.supportsPortrait ? longSide : shortSide;
	}

	void Update()
	{
		foreach (Touch touch in Input.touches)
			DispatchTouch(touch);
		List<FNode> nodes = new List<FNode>();
		stage.CollectNodes(nodes, false);
		foreach (FNode node in nodes)
		{
			if (node.stage != null)
				node.Tick();
		}
	}

	void DispatchTouch(Touch unityTouch)
	{
		FTouch touch = new FTouch();
		touch.fingerId = unityTouch.fingerId;
		touch.position = new Vector2(unityTouch.position.x / displayScale, unityTouch.position.y / displayScale);
		touch.phase = unityTouch.phase;

		FSingleTouchableInterface owner;
		_touchOwners.TryGetValue(touch.fingerId, out owner);
		switch (touch.phase)
		{
			case TouchPhase.Began:
				_touchOwners.Remove(touch.fingerId);
				foreach (FSingleTouchableInterface touchable in Touchables())
				{
					if (touchable.HandleSingleTouchBegan(touch))
					{
						_touchOwners[touch.fingerId] = touchable;
						break;
					}
				}
				break;
			case TouchPhase.Moved:
				if (owner != null)
					owner.HandleSingleTouchMoved(touch);
				break;
			case TouchPhase.Ended:
				_touchOwners.Remove(touch.fingerId);
				if (owner != null)
					owner.HandleSingleTouchEnded(touch);
				break;
			case TouchPhase.Canceled:
				_touchOwners.Remove(touch.fingerId);
				if (owner != null)
					owner.HandleSingleTouchCanceled(touch);
				break;
		}
	}

	/// <summary>Visible enabled buttons, topmost first, then the other single-touch nodes by priority.</summary>
	static List<FSingleTouchableInterface> Touchables()
	{
		List<FNode> drawn = new List<FNode>();
		stage.CollectNodes(drawn, true);
		List<FSingleTouchableInterface> result = new List<FSingleTouchableInterface>();
		for (int i = drawn.Count - 1; i >= 0; i--)
		{
			FButton button = drawn[i] as FButton;
			if (button != null && button.isEnabled)
				result.Add(button);
		}
		result.AddRange(drawn.Where(node => !(node is FButton) && node.isSingleTouchEnabled && node is FSingleTouchableInterface)
			.Cast<FSingleTouchableInterface>().OrderByDescending(node => node.touchPriority));
		return result;
	}
}
