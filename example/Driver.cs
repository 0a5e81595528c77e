using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays Unity's part for one run of the game: starts it, runs 1/60 s frames, feeds touches
/// (in screen points, origin bottom-left) and the back key, and lists what is on the stage.
/// </summary>
public class Driver
{
	public Driver()
	{
		Host.Boot(typeof(Futile), typeof(Go), typeof(Main));
	}

	public bool hasQuit { get { return Host.hasQuit; } }

	public void Wait(float seconds)
	{
		int frames = (int)Math.Round(seconds * 60f);
		for (int i = 0; i < frames && !Host.hasQuit; i++)
			Host.Frame();
	}

	void TouchFrame(float x, float y, TouchPhase phase)
	{
		Touch touch = new Touch();
		touch.position = new Vector2(x * Futile.displayScale, y * Futile.displayScale);
		touch.phase = phase;
		Input.FeedTouch(touch);
		Host.Frame();
	}

	public void Tap(float x, float y)
	{
		TouchFrame(x, y, TouchPhase.Began);
		TouchFrame(x, y, TouchPhase.Ended);
	}

	public void Swipe(float x1, float y1, float x2, float y2)
	{
		TouchFrame(x1, y1, TouchPhase.Began);
		TouchFrame(x2, y2, TouchPhase.Moved);
		TouchFrame(x2, y2, TouchPhase.Ended);
	}

	public void Back()
	{
		Input.FeedKeyUp(KeyCode.Escape);
		Host.Frame();
	}

	public void Pause()
	{
		Host.Pause();
	}

	/// <summary>Each visible node on the stage in draw order: kind, name or text, position.</summary>
	public List<string> Look()
	{
		List<string> lines = new List<string>();
		Describe(Futile.stage, lines);
		return lines;
	}

	static void Describe(FNode node, List<string> lines)
	{
		if (!node.isVisible || node.alpha <= 0f)
			return;
		Vector2 at = node.LocalToGlobal(new Vector2(0f, 0f));
		string where = string.Format(" {0:0.#} {1:0.#}", at.x, at.y);
		if (node is FButton)
			lines.Add("button " + ((FButton)node).sprite.element.name + where);
		else if (node is FAnimatedSprite)
			lines.Add("animation " + ((FSprite)node).element.name + where);
		else if (node is FSprite)
			lines.Add("sprite " + ((FSprite)node).element.name + where);
		else if (node is FLabel)
			lines.Add("label \"" + ((FLabel)node).text.Replace("\n", "\\n") + "\"" + where);
		else if (node is WTPolygonSprite)
			lines.Add("polygon" + where);
		FContainer container = node as FContainer;
		if (container == null)
			return;
		foreach (FNode child in container.DrawOrder())
		{
			if (!(node is FButton) || child != ((FButton)node).sprite)
				Describe(child, lines);
		}
	}
}
