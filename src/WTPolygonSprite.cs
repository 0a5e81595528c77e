using UnityEngine;

/// <summary>
/// A node that shows a filled polygon, given by its WTPolygonData, in one colour and alpha.
/// </summary>
public class WTPolygonSprite : FNode
{
	public WTPolygonData polygonData;

	public Color color { get; set; }

	public WTPolygonSprite(WTPolygonData polygonData)
	{
		this.polygonData = polygonData;
		color = Color.white;
	}
}
