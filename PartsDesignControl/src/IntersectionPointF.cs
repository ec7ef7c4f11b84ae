using System.Drawing;

namespace PartsDesignControl
{
    /// <summary>
    /// The outcome of intersecting two segments: whether they cross, and where.
    /// </summary>
    public class IntersectionPointF
    {
        private bool mExists;
        private PointF mPointF;

        /// <summary>No intersection.</summary>
        public IntersectionPointF()
        {
        }

        /// <summary>
        /// Only this constructor sets Exists; without an intersection PointF stays at (0,0) and
        /// must not be used.
        /// </summary>
        public IntersectionPointF(PointF point)
        {
            mExists = true;
            mPointF = point;
        }

        public bool Exists
        {
            get { return mExists; }
        }

        public PointF PointF
        {
            get { return mPointF; }
        }
    }
}
