/*
 * Straight segment between two path vertices. It is drawn as a single line and bounded by the box
 * spanning its two endpoints.
 */
using System;
using System.Drawing;

namespace PartsDesignControl.DrawingPath.Transitions;

public class LineTransition:Transition
{
	public LineTransition(Vertex from, Vertex to)
        : base(from, to)
    {
    }

    public override void Draw(Graphics g, float lineWidth)
    {
        using (Pen pen = new Pen(Color.Fuchsia, 0.01f))
        {
            g.DrawLine(pen, this.mFrom.Location, this.mTo.Location);
        }
    }

    public override RectangleF GetBoundingRect()
    {
        float minX = Math.Min(this.From.X, this.To.X);
        float maxX = Math.Max(this.From.X, this.To.X);
        float minY = Math.Min(this.From.Y, this.To.Y);
        float maxY = Math.Max(this.From.Y, this.To.Y);
        return new RectangleF(new PointF(minX, minY), new SizeF(maxX - minX, maxY - minY));
    }

    /// <summary>
    /// A line's shape depends only on its endpoints, so there are no control points to swap and
    /// nothing changes.
    /// </summary>
    public override void Reverse()
    {
        //ignore
    }
}
