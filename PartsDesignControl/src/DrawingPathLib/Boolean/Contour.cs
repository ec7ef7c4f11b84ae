using System;
using System.Collections;
using System.Collections.Generic;
using PartsDesignControl.DrawingPath.Iterator;
using PartsDesignControl.DrawingPath.Transitions;
using PartsDesignControl.DrawingPathLib.Intersection;
using PartsDesignControl.DrawingPathLib.Intersection.DeCasteljau;
using PartsDesignControl.MathLib;

namespace PartsDesignControl.DrawingPathLib.Boolean
{
	/// <summary>
	/// A closed ring of edges made from a drawing path. The edges run with the inside of the contour on
	/// their right, so the Inside side of each edge bounds the contour; the sides are linked around the
	/// ring until intersections with other contours split the edges.
	/// </summary>
	public class Contour
	{
		private const double SAME_POINT = 1e-6;

		private ArrayList mEdges;
		private DrawingPathObject mParentPath;

		private class Segment
		{
			public PointD Start;
			public PointD End;
			public PointD ControlPoint1;
			public PointD ControlPoint2;
			public bool IsBezier;
			public Transition.TransitionTypeEnum TransitionType;
		}

		public Contour()
		{
			mEdges = new ArrayList();
		}

		public Contour(DrawingPathObject path)
			: this()
		{
			mParentPath = path;
			// An edge walk from an EntryEdge needs at least one edge; a path with no kept segments
			// leaves mEdges empty.
			List<Segment> segments = new List<Segment>();
			ForwardTransitionIterator iterator = path.GetForwardTransitionIterator();
			while (iterator.HasMore())
			{
				iterator.MoveNext();
				Transition t = (Transition)iterator.Data();
				Segment s = new Segment { Start = new PointD(t.From.Location), End = new PointD(t.To.Location), TransitionType = t.TransitionType };
				if (t is CubicBezierTransition cbt)
				{
					s.IsBezier = true;
					s.ControlPoint1 = new PointD(cbt.ControlPoint1);
					s.ControlPoint2 = new PointD(cbt.ControlPoint2);
				}
				// Zero-length lines are dropped. A Bezier with matching ends is kept because it
				// can still bulge.
				if (s.IsBezier || !Same(s.Start, s.End))
				{
					segments.Add(s);
				}
			}
			Build(segments);
		}

		public DrawingPathObject ParentPath
		{
			get { return mParentPath; }
			set { mParentPath = value; }
		}

		/// <summary>The edge a walk around the contour starts from.</summary>
		public Edge EntryEdge
		{
			get { return (Edge)mEdges[0]; }
		}

		/// <summary>
		/// Makes this contour a copy of a chain of edges, in the order given. The copies of the excluded path's
		/// edges bound it too: a region cut off by that path keeps the cut line in its outline.
		/// </summary>
		public void CloneFromEdgeList(ArrayList edges, DrawingPathObject excluded)
		{
			List<Segment> segments = new List<Segment>();
			// edges must hold at least one edge.
			Edge first = (Edge)edges[0];
			PointD at = first.Start;
			if (edges.Count > 1)
			{
				Edge second = (Edge)edges[1];
				// If first's start touches the second edge, the walk enters first at its end, so
				// first is taken reversed.
				at = Same(first.Start, second.Start) || Same(first.Start, second.End) ? first.End : first.Start;
			}
			foreach (Edge e in edges)
			{
				// An edge is reversed only when its end, not its start, meets the running point;
				// an edge touching neither is kept as is.
				bool forward = Same(e.Start, at) || !Same(e.End, at);
				Segment s = new Segment { Start = forward ? e.Start : e.End, End = forward ? e.End : e.Start, TransitionType = e.TransitionType };
				if (e is BezierEdge be)
				{
					s.IsBezier = true;
					// A reversed Bezier swaps its control points along with its ends.
					s.ControlPoint1 = forward ? be.ControlPoint1 : be.ControlPoint2;
					s.ControlPoint2 = forward ? be.ControlPoint2 : be.ControlPoint1;
				}
				segments.Add(s);
				at = s.End;
			}
			// Build appends, so old edges are cleared first.
			mEdges.Clear();
			Build(segments);
		}

		/// <summary>
		/// The points where the edges of this contour meet the edges of the other, one EdgeIntersection for
		/// each contour at each point, the two sharing one ContourSplitPoint.
		/// </summary>
		public ArrayList IntersectEdges(Contour other)
		{
			ArrayList result = new ArrayList();
			List<PointD> found = new List<PointD>();
			IntersectionFinder finder = new DecasteljauIntersectionFinder();
			foreach (Edge e in mEdges)
			{
				foreach (Edge f in other.mEdges)
				{
					foreach (IntersectionResult r in finder.GetIntersections(e, f))
					{
						PointD p = r.intersectionPoint;
						// Points within 1e-6 of an earlier hit are skipped. Two edges meeting at a
						// shared vertex of the other contour yield one intersection, not two.
						if (found.Exists(q => Same(p, q)))
						{
							continue;
						}
						found.Add(p);
						// The shared split point later gathers the vertex from each contour at
						// this point.
						ContourSplitPoint splitPoint = new ContourSplitPoint();
						result.Add(new EdgeIntersection(this, e, r.T, p, splitPoint));
						result.Add(new EdgeIntersection(other, f, r.U, p, splitPoint));
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Splits the edges of this contour at the intersections that lie on it and gives each intersection's
		/// split point the vertex there. Returns those vertices.
		/// </summary>
		public ArrayList SplitEdges(EdgeIntersectionArray eia)
		{
			ArrayList vertices = new ArrayList();
			// The loop works on a snapshot because Split inserts new edges into mEdges mid-loop.
			foreach (Edge edge in mEdges.ToArray())
			{
				List<EdgeIntersection> hits = new List<EdgeIntersection>();
				foreach (EdgeIntersection ei in eia.Intersections)
				{
					if (ei.Edge == edge)
					{
						hits.Add(ei);
					}
				}
				// Hits are sorted by parameter so each split happens on the remaining tail.
				hits.Sort((a, b) => a.Param.CompareTo(b.Param));
				Edge current = edge;
				double done = 0.0;
				foreach (EdgeIntersection hit in hits)
				{
					ContourVertex v;
					if (Same(hit.Point, current.Start))
					{
						v = current.StartVertex;
					}
					else if (Same(hit.Point, current.End) || hit.Param >= 1.0)
					{
						v = current.EndVertex;
					}
					else
					{
						v = new ContourVertex(hit.Point);
						// Param is on the original edge, while current covers [done, 1]. Hits at
						// 0.25 and 0.5 split at 0.25, then at (0.5 - 0.25) / 0.75 = 1/3.
						Edge rest = current.Split((hit.Param - done) / (1.0 - done), v);
						// rest, the part after v, goes right after current to keep ring order.
						mEdges.Insert(mEdges.IndexOf(current) + 1, rest);
						current = rest;
						done = hit.Param;
					}
					hit.ContourSplitPoint.AddVertex(v);
					if (!vertices.Contains(v))
					{
						vertices.Add(v);
					}
				}
			}
			// Linking is redone because inserted edges break the old Next/Previous chain.
			Link();
			return vertices;
		}

		private void Build(List<Segment> segments)
		{
			if (segments.Count == 0)
			{
				return;
			}
			// Positive area means counterclockwise. The ring is reversed, swapping each segment's
			// ends and control points, so every contour runs the same way.
			if (SignedArea(segments) > 0.0)
			{
				segments.Reverse();
				foreach (Segment s in segments)
				{
					PointD start = s.Start;
					s.Start = s.End;
					s.End = start;
					PointD cp1 = s.ControlPoint1;
					s.ControlPoint1 = s.ControlPoint2;
					s.ControlPoint2 = cp1;
				}
			}
			ContourVertex first = new ContourVertex(segments[0].Start);
			ContourVertex from = first;
			for (int i = 0; i < segments.Count; i++)
			{
				Segment s = segments[i];
				bool last = i == segments.Count - 1;
				// A closing last segment reuses the first vertex, so the ring shares one vertex
				// there.
				ContourVertex to = last && Same(s.End, first.Location) ? first : new ContourVertex(s.End);
				AddEdge(s, from, to);
				from = to;
			}
			if (from != first)
			{
				// An open outline gets a straight closing edge, with the default TransitionType.
				AddEdge(new Segment { Start = from.Location, End = first.Location }, from, first);
			}
			Link();
		}

		private void AddEdge(Segment s, ContourVertex from, ContourVertex to)
		{
			Edge e = s.IsBezier ? new BezierEdge(from, to, s.ControlPoint1, s.ControlPoint2) : new Edge(from, to);
			e.TransitionType = s.TransitionType;
			// Only the Inside side records this contour; Outside bounds nothing yet.
			e.Inside.BoundedContours.Add(this);
			mEdges.Add(e);
		}

		private void Link()
		{
			for (int i = 0; i < mEdges.Count; i++)
			{
				Edge e = (Edge)mEdges[i];
				// The index wraps so the last edge links back to the first; a single edge links to
				// itself.
				Edge next = (Edge)mEdges[(i + 1) % mEdges.Count];
				e.Inside.Next = next.Inside;
				next.Inside.Previous = e.Inside;
				// Outside links run opposite to Inside, walking the ring backwards.
				next.Outside.Next = e.Outside;
				e.Outside.Previous = next.Outside;
			}
		}

		/// <summary>The signed area (positive counterclockwise) of the outline, curves sampled.</summary>
		private static double SignedArea(List<Segment> segments)
		{
			List<PointD> points = new List<PointD>();
			foreach (Segment s in segments)
			{
				CubicBezier c = new CubicBezier(s.Start, s.End, s.ControlPoint1, s.ControlPoint2);
				// Beziers add samples at t = 0 to 7/8 and lines add only their start; each end is
				// the next segment's start.
				for (int k = 0; k < (s.IsBezier ? 8 : 1); k++)
				{
					points.Add(c.PointAt(k / 8.0));
				}
			}
			double area = 0.0;
			for (int i = 0; i < points.Count; i++)
			{
				PointD a = points[i];
				PointD b = points[(i + 1) % points.Count];
				// This is the shoelace sum. A counterclockwise unit square gives 2, halved to an
				// area of 1.
				area += a.X * b.Y - b.X * a.Y;
			}
			return area / 2.0;
		}

		private static bool Same(PointD a, PointD b)
		{
			return Math.Abs(a.X - b.X) <= SAME_POINT && Math.Abs(a.Y - b.Y) <= SAME_POINT;
		}
	}
}
