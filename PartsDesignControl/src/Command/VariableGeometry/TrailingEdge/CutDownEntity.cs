using System;
using System.Collections;
using System.Drawing;

namespace PartsDesignControl.Command.VariableGeometry.TrailingEdge
{
    /// <summary>
    /// Cuts the trailing edge down straight: the part above a horizontal line CutSize below the
    /// top of the hood edges (in artwork space) is taken away.
    /// </summary>
    public class CutDownEntity : ISubtractedEntityCreator
    {
        private float mCutSize;
        private float mCutLineY;

        public CutDownEntity(float cutSize, bool useRoundedCorners, float cornerRadius)
        {
            mCutSize = cutSize;
            UseRoundedCorners = useRoundedCorners;
            CornerRadius = cornerRadius;
        }

        public bool UseRoundedCorners { get; }

        public float CornerRadius { get; }

        /// <summary>A rectangle over the hood edges (from topLeft to topRight), reaching CutSize below them.</summary>
        public Entity GetEntity(ArrayList cuveList, DrawingSettings settings, PointF topLeft, PointF topRight)
        {
            // The margin is at least 1, so the rectangle overhangs both ends and the top even for
            // a cut size of 0 or less.
            float margin = Math.Max(1f, mCutSize);
            mCutLineY = topLeft.Y - mCutSize;
            Entity e = new Entity(settings);
            // The bottom edge lies on the cut line and is widened by the margin past both ends, so
            // the ends of the hood edges are removed as well.
            e.AddVertex(new Vertex(e, topLeft.X - margin, mCutLineY));
            e.AddVertex(new Vertex(e, topRight.X + margin, mCutLineY));
            e.AddVertex(new Vertex(e, topRight.X + margin, topRight.Y + margin));
            e.AddVertex(new Vertex(e, topLeft.X - margin, topLeft.Y + margin));
            // Closes the four vertices into a rectangle.
            e.Loop();
            return e;
        }

        public float GetCutLineY()
        {
            return mCutLineY;
        }

        public bool CreatesHorizontalCutLine()
        {
            return true;
        }
    }
}
