using System;
using System.Drawing;
using PartsDesignControl.MathLib;

namespace PartsDesignControl.Plotter
{
    /// <summary>
    /// Turns an outline into straight lines only, for plotters that cut lines: each curve becomes the
    /// polyline that follows it within the flatness of <see cref="CubicBezier.SegmentizeF"/>.
    /// </summary>
    public class EntitySegmentizer
    {
        public EntitySegmentizer() { }

        /// <summary>A new entity (not in any drawing) with the outline of <paramref name="e"/> in plain line segments.</summary>
        public Entity SegmentizeEntity(Entity e, DrawingSettings settings)
        {
            // The copy keeps the source's Zorder, but it belongs to no drawing.
            Entity lines = new Entity(settings, e.Zorder);
            foreach (EntitySegment segment in e.GetSegments())
            {
                Vertex start = segment.GetStartVertex();
                Vertex end = segment.GetEndVertex();
                // Only the first segment adds its start point; each later segment begins where the
                // previous one ended.
                if (lines.VertexCount == 0)
                {
                    lines.AddVertex(new Vertex(lines, start.Position));
                }
                // Whether a segment is a curve is decided by the start's egress type alone. The
                // end's ingress point serves as the second control point.
                if (start.EgressType.IsCurve)
                {
                    CubicBezier curve = new CubicBezier(new PointD(start.Position), new PointD(end.Position),
                        new PointD(start.EgressControlPointPosition), new PointD(end.IngressControlPointPosition));
                    foreach (PointF p in curve.SegmentizeF())
                    {
                        lines.AddVertex(new Vertex(lines, p));
                    }
                }
                lines.AddVertex(new Vertex(lines, end.Position));
            }
            // The copy is closed only when the source outline is closed.
            if (e.IsClosed())
            {
                lines.Loop();
            }
            return lines;
        }
    }
}
