/*
 * Base class for screens: a container with no-op lifecycle hooks, plus a helper that switches a
 * button's touch response.
 */
using UnityEngine;

public class Page : FContainer
{
	public Page()
	{

	}

	public virtual void Start()
	{

	}

	public virtual void OnEnter()
	{

	}

	public virtual void Enabled(bool enabled)
	{

	}

	protected void EnableButton(FButton button, bool enabled)
	{
		if (button != null)
		{
			if (enabled && !button.isEnabled)
			{
				button.hitRect = button.sprite.textureRect;
				button.isEnabled = true;
			}
			else if (!enabled && button.isEnabled)
			{
				// A zero-size hit rect stops touches from landing; enabling restores the sprite's
				// texture rect.
				button.hitRect = new Rect(0.0f, 0.0f, 0.0f, 0.0f);
				button.isEnabled = false;
			}
		}
	}

	public virtual void Pause()
	{
		
	}
}
