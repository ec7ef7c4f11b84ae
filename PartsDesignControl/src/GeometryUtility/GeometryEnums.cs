/*
 * Polygon winding, polygon convexity and vertex type enums; each puts an unknown or error value at
 * zero.
 */
namespace GeometryUtility
{
    public enum PolygonDirection
    {
        Unknown = 0,
        Clockwise = 1,
        Count_Clockwise = 2,
    }

    public enum PolygonType
    {
        Unknown = 0,
        Convex = 1,
        Concave = 2,
    }

    public enum VertexType
    {
        ErrorPoint = 0,
        ConvexPoint = 1,
        ConcavePoint = 2,
    }
}
