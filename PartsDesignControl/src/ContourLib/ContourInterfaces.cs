/*
 * Contour contracts: edges with settable, reversible end vertices, a point-inside test, and the
 * kinds of result an intersection can report.
 */
using System.Drawing;
using PartsDesignControl;

namespace ContourLib
{
    public interface IEdge
    {
        Vertex GetStartVertex();
        Vertex GetEndVertex();
        void SetStartVertex(Vertex v);
        void SetEndVertex(Vertex v);
        void Reverse();
    }

    public interface IPointInTester
    {
        bool TestPoint(PointF testPoint);
    }

    /// <summary>
    /// None is zero, the value of an unset field.
    /// </summary>
    public enum IntersectionResultType
    {
        None = 0,
        MidPointMidPoint = 1,
        MidPointEndPoint = 2,
        EndPointEndPoint = 3,
        Conincident = 4,
    }
}
