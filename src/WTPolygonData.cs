using UnityEngine;


public class WTPolygonData
{
    /// <summary>
    /// Goes through the setter, so triangles exist from construction.
    /// </summary>
    public WTPolygonData(Vector2[] vertices)
    {
        polygonVertices = vertices;
    }


    public Vector2[] polygonVertices
    {
        get { return polygonVertices_; }
        set
        {
            polygonVertices_ = value;
            // Each assignment re-triangulates. Editing the array in place leaves polygonTriangles
            // stale.
            polygonTriangles = FPUtils.Triangulate(polygonVertices_);
        }
    }

    // The vertices can be convex or concave but they must be defined in anticlockwise (CCW) order.
    Vector2[] polygonVertices_;

    // The triangulated version of the polygon (calculated from the polygon data). This property is set automatically.
    public int[] polygonTriangles { get; private set; }

    // Soft edge collisions - should be used only on convex polygons
    public bool shouldUseSmoothSphereCollisions;
}
