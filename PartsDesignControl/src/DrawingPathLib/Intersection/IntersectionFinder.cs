/*
 * Abstract base for finding where two path pieces cross, for either Transition pairs or Edge
 * pairs. A quick bounding-rectangle test rules out pairs that can't meet. Subclasses supply the
 * intersection lists; Overlaps only compares boxes and computes no crossing points.
 */
using System.Collections;
using PartsDesignControl.DrawingPath.Transitions;
using PartsDesignControl.DrawingPathLib.Boolean;
using PartsDesignControl.MathLib;

namespace PartsDesignControl.DrawingPathLib.Intersection;

public abstract class IntersectionFinder
{
	 public abstract ArrayList GetIntersections(Edge e1, Edge e2);

    public abstract ArrayList GetIntersections(Transition P, Transition Q);

    public bool Overlaps(Transition P, Transition Q)
    {
        IntersectRectangle intersectRectangle = new IntersectRectangle(P.GetBoundingRect());
        IntersectRectangle intersectRectangle2 = new IntersectRectangle(Q.GetBoundingRect());
        // Testing both orders gives the same answer whichever argument comes first.
        if (intersectRectangle.Overlap(intersectRectangle2) || intersectRectangle2.Overlap(intersectRectangle))
        {
            return true;
        }
        return false;
    }

    public bool Overlaps(Edge e1, Edge e2)
    {
        IntersectRectangle intersectRectangle = new IntersectRectangle(e1.GetBoundingRectangle());
        IntersectRectangle intersectRectangle2 = new IntersectRectangle(e2.GetBoundingRectangle());
        if (intersectRectangle.Overlap(intersectRectangle2) || intersectRectangle2.Overlap(intersectRectangle))
        {
            return true;
        }
        return false;
    }
}
