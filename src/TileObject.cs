/*
 * Gives map objects a bounding rect centered on their position and sized by their first child
 * sprite, or 1×1 otherwise.
 */
using UnityEngine;

public class TileObject : FContainer {
	public Rect GetBoundRect() {
		FSprite sprite = GetChildAt(0) as FSprite;
		if (sprite != null) {
			return new Rect(x - sprite.textureRect.width / 2f, y - sprite.textureRect.height / 2f,
				sprite.textureRect.width, sprite.textureRect.height);
		}
		
		return new Rect(x, y, 1f, 1f);
	}
};
