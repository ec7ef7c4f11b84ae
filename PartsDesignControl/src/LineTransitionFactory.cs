/*
 * Builds a LineTransition between two points, wrapping each point in a new Vertex so the
 * transition's endpoints are fresh objects.
 */
using PartsDesignControl.DrawingPath;
using PartsDesignControl.DrawingPath.Transitions;

namespace PartsDesignControl
{
    public class LineTransitionFactory
    {

        public LineTransitionFactory()
        {
        }


        /// <summary>
        /// MakeTransition
        /// </summary>
        /// <param name="start">start position</param>
        /// <param name="end">end position</param>
        /// <returns>LineTransition</returns>
        public LineTransition MakeTransition(PointF start, PointF end)
        {
            // These vertices are linked into a chain later; for example, AppendTransition sets
            // To.Incoming and the From vertex.
            var v1 = new DrawingPath.Vertex(start.X, start.Y);
            var v2 = new DrawingPath.Vertex(end.X, end.Y);
            return new LineTransition(v1, v2);
        }
    }
}
