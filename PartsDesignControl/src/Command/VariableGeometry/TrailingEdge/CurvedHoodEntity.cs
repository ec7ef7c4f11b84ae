using System;
using System.Collections;
using System.Drawing;

namespace PartsDesignControl.Command.VariableGeometry.TrailingEdge
{
    /// <summary>
    /// Curves the trailing edge: the part above an arc is taken away, the arc running from the
    /// top of the hood edges at both ends down to CurveDrop below it in the middle (artwork space).
    /// </summary>
    public class CurvedHoodEntity : ISubtractedEntityCreator
    {
        private float mCurveDrop;
        private float mCutLineY;

        public CurvedHoodEntity(float curveDrop, bool useRoundedCorners, float cornerRadius)
        {
            mCurveDrop = curveDrop;
            UseRoundedCorners = useRoundedCorners;
            CornerRadius = cornerRadius;
        }

        public bool UseRoundedCorners { get; }

        public float CornerRadius { get; }

        /// <summary>The region above the arc from topLeft to topRight; its control points lie 4/3 of the drop below, so the arc's middle lies the drop below.</summary>
        public Entity GetEntity(ArrayList cuveList, DrawingSettings settings, PointF topLeft, PointF topRight)
        {
            float width = topRight.X - topLeft.X;
            // The margin is at least 1, so the region reaches above the hood edges even when the
            // drop is 0 or less.
            float margin = Math.Max(1f, mCurveDrop);
            // Both control points sit at handleY, and a cubic's midpoint lies 3/4 of the way to
            // such control points. For example, a drop of 3 puts the handles 4 below and the
            // middle of the arc 3 below.
            float handleY = topLeft.Y - mCurveDrop * 4f / 3f;
            // The reported cut line is the deepest point of the arc, not its ends.
            mCutLineY = topLeft.Y - mCurveDrop;
            Entity e = new Entity(settings);
            e.AddCurve(topLeft, new PointF(topLeft.X + width / 3f, handleY), new PointF(topRight.X - width / 3f, handleY), topRight);
            // Position 1 is the arc's end at topRight. The outline then runs straight up, across,
            // and back down to topLeft.
            Vertex end = e.GetVertexAtPosition(1);
            end.EgressType = VertexType.Line;
            Vertex upRight = new Vertex(e, topRight.X, topRight.Y + margin);
            upRight.IngressType = VertexType.Line;
            upRight.EgressType = VertexType.Line;
            e.AddVertexAndPreserve(upRight);
            Vertex upLeft = new Vertex(e, topLeft.X, topLeft.Y + margin);
            upLeft.IngressType = VertexType.Line;
            upLeft.EgressType = VertexType.Line;
            e.AddVertexAndPreserve(upLeft);
            // Makes the closing edge from upLeft back to the arc's start a line as well.
            e.GetVertexAtPosition(0).IngressType = VertexType.Line;
            return e;
        }

        public float GetCutLineY()
        {
            return mCutLineY;
        }

        public bool CreatesHorizontalCutLine()
        {
            return false;
        }
    }
}
