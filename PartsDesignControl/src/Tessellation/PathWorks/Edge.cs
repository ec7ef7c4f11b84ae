/*
 * Contract for a path edge that stores only its end point, so callers supply the start point to
 * draw it, intersect it or split it into segments.
 */
using System.Collections;
using System.Drawing;

namespace PartsDesignControl.Tessellation.PathWorks
{
public interface Edge
{
	PointF Draw(Graphics g, Pen p, PointF StartPoint, bool d);
	PointF EndPoint{get;set;}
	EdgeIntersection Intersect(PointF myStart, Edge e, PointF edgeStart);
	ICollection GetSegments(PointF start);
}
}
