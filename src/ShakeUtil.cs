using UnityEngine;

public static class ShakeUtil
{
	/// <summary>
	/// Moves the node to a new random offset of up to amount every twentieth of a second for
	/// duration seconds, then puts it back where it was.
	/// </summary>
	public static void Go(FNode node, float duration, float amount)
	{
		float step = 0.05f;
		TweenChain chain = new TweenChain();
		for (float time = step; time < duration; time += step)
		{
			float offsetX = Random.Range(-100, 101) / 100f * amount;
			float offsetY = Random.Range(-100, 101) / 100f * amount;
			chain.append(new Tween(node, step, new TweenConfig()
				.floatProp("x", node.x + offsetX)
				.floatProp("y", node.y + offsetY)));
		}
		chain.append(new Tween(node, step, new TweenConfig()
			.floatProp("x", node.x)
			.floatProp("y", node.y)));
		chain.play();
	}
}
