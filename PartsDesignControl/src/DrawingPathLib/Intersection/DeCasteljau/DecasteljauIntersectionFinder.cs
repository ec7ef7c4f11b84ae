using System.Collections;
using PartsDesignControl.DrawingPathLib.Boolean;
using PartsDesignControl.MathLib;
using PartsDesignControl.DrawingPath.Transitions;

namespace PartsDesignControl.DrawingPathLib.Intersection.DeCasteljau
{
	public class DecasteljauIntersectionFinder:IntersectionFinder
	{
		public DecasteljauIntersectionFinder() : base() {}

		
		public override ArrayList GetIntersections(Edge e1, Edge e2)
		{
			bool e1IsLine = false;
			bool e2IsLine = false;
			ArrayList intersectList = new ArrayList(); 

			// if the end-points of the two edges intersect each other proceed else do nothing
			if (this.Overlaps(e1,e2)) 
			{
				// Any edge that isn't a BezierEdge counts as a straight segment from Start to End.
				if(!(e1 is BezierEdge))
				{
					e1IsLine = true;
				}
				if(!(e2 is BezierEdge))
				{
					e2IsLine = true;
				}

				if(e1IsLine && e2IsLine)
				{
					// Create two lines from the edge information and proceed
					LineD l1 = new LineD(e1.Start,e1.End,0,1);
					LineD l2 = new LineD(e2.Start,e2.End,0,1);
					l1.GetIntersections(l2, intersectList);
				}
				else
				{
					// At least one edge is a BezierEdge, so e1's own intersection routine handles
					// the pair.
					intersectList.AddRange(e1.GetIntersections(e2));
				}
			}
			// Non-overlapping edges give an empty list, not null.
			return intersectList;
		}

        public override ArrayList GetIntersections(Transition P, Transition Q)
        {
            return null;
        }
	}
}
