using PartsDesignControl.DrawingPath;
using PartsDesignControl.DrawingPath.Transitions;

namespace PartsDesignControl
{
    public class CubicBezierTransitionFactory
    {                

        public CubicBezierTransitionFactory()
        {
        }


        /// <summary>
        /// MakeTransition
        /// </summary>
        /// <param name="start">start position</param>
        /// <param name="end">end position</param>
        /// <param name="cp1">control point one</param>
        /// <param name="cp2">control point two</param>
        /// <returns>CubicBezierTransition</returns>
        public CubicBezierTransition MakeTransition(PointF start, PointF end, PointF cp1, PointF cp2) {
            // Each call makes new DrawingPath vertices for the ends, so two transitions never
            // share an end vertex.
            var v1 = new DrawingPath.Vertex(start.X, start.Y);
            var v2 = new DrawingPath.Vertex(end.X, end.Y);
            return new CubicBezierTransition(v1, v2, cp1, cp2);
        }

    }
}
