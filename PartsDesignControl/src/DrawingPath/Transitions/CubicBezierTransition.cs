/*
 * Cubic Bezier segment between two path vertices, shaped by two control points. It draws itself,
 * supplies a bounding box for overlap tests and can be reversed.
 */
using System;
using System.Drawing;

namespace PartsDesignControl.DrawingPath.Transitions;

public class CubicBezierTransition:Transition
{
	 protected PointF mControlPoint1;
    protected PointF mControlPoint2;

    public CubicBezierTransition(Vertex from, Vertex to, PointF cp1, PointF cp2)
        : base(from, to)
    {
        this.mControlPoint1 = cp1;
        this.mControlPoint2 = cp2;
    }

    public override void Draw(Graphics g, float lineWidth)
    {
        using (Pen pen = new Pen(Color.Fuchsia, 0.01f))
        {
            g.DrawBezier(pen, this.mFrom.Location, this.mControlPoint1, this.mControlPoint2, this.mTo.Location);
        }
    }

    public PointF ControlPoint1
    {
        get
        {
            return this.mControlPoint1;
        }
        set
        {
            this.mControlPoint1 = value;
        }
    }

    public PointF ControlPoint2
    {
        get
        {
            return this.mControlPoint2;
        }
        set
        {
            this.mControlPoint2 = value;
        }
    }

    /// <summary>
    /// The curve lies inside the convex hull of its four points, so the box over both ends and both
    /// control points contains it, though this box can be larger than the curve itself. Example:
    /// From (0,0), To (4,0), cp1 (1,3) and cp2 (3,-1) give x 0..4 and y -1..3, a rect at (0,-1)
    /// sized 4 by 4.
    /// </summary>
    public override RectangleF GetBoundingRect()
    {
        float minX = Math.Min(this.From.X, this.To.X);
        minX = Math.Min(minX, this.mControlPoint1.X);
        minX = Math.Min(minX, this.mControlPoint2.X);
        float maxX = Math.Max(this.From.X, this.To.X);
        maxX = Math.Max(maxX, this.mControlPoint1.X);
        maxX = Math.Max(maxX, this.mControlPoint2.X);
        float minY = Math.Min(this.From.Y, this.To.Y);
        minY = Math.Min(minY, this.mControlPoint1.Y);
        minY = Math.Min(minY, this.mControlPoint2.Y);
        float maxY = Math.Max(this.From.Y, this.To.Y);
        maxY = Math.Max(maxY, this.mControlPoint1.Y);
        maxY = Math.Max(maxY, this.mControlPoint2.Y);
        return new RectangleF(minX, minY, maxX - minX, maxY - minY);
    }

    /// <summary>
    /// Traced the other way, the curve meets cp2 first, so the two control points swap; From and To
    /// stay as they are.
    /// </summary>
    public override void Reverse()
    {
        PointF pointF = this.mControlPoint2;
        this.mControlPoint2 = this.mControlPoint1;
        this.mControlPoint1 = pointF;
    }
}
