using System.Drawing;

namespace PartsDesignControl
{
    /// <summary>
    /// A vertex waiting to go into an entity after the vertex at <c>pos</c>, between <c>start</c>
    /// and <c>end</c>. When it splits a curve it carries the split's control points, which
    /// ApplyControlPointInfo puts in place and RevertControlPointInfo takes back.
    /// </summary>
    public class PendingAdd
    {
        public Vertex current;
        public int pos;
        public Vertex start;
        public Vertex end;
        public PointF location;

        /// <summary>
        /// Only the second constructor sets this. Without it, Apply only places the vertex and
        /// Revert does nothing.
        /// </summary>
        private readonly bool mSplitsCurve;
        private readonly PointF mStartEgress;
        private readonly PointF mNewIngress;
        private readonly PointF mNewEgress;
        private readonly PointF mEndIngress;
        private PointF mOldStartEgress;
        private PointF mOldEndIngress;

        public PendingAdd(Vertex current, int pos, Vertex start, Vertex end, float x, float y)
        {
            this.current = current;
            this.pos = pos;
            this.start = start;
            this.end = end;
            location = new PointF(x, y);
        }

        public PendingAdd(Vertex current, int pos, Vertex start, Vertex end, float x, float y,
            PointF startEgress, PointF newIngress, PointF newEgress, PointF endIngress)
            : this(current, pos, start, end, x, y)
        {
            mSplitsCurve = true;
            mStartEgress = startEgress;
            mNewIngress = newIngress;
            mNewEgress = newEgress;
            mEndIngress = endIngress;
        }

        /// <summary>Places the new vertex and, for a curve split, the four control points of the two halves.</summary>
        public void ApplyControlPointInfo()
        {
            current.Position = location;
            if (!mSplitsCurve)
                return;
            // The neighbours' control points are saved on every apply, so Revert restores the
            // positions from the most recent apply.
            mOldStartEgress = start.EgressControlPoint.Position;
            mOldEndIngress = end.IngressControlPoint.Position;
            // The new vertex takes the curve kind of the segment it splits: incoming from the
            // start's egress, outgoing from the end's ingress.
            current.IngressType = start.EgressType;
            current.EgressType = end.IngressType;
            start.EgressControlPoint.Position = mStartEgress;
            current.IngressControlPoint.Position = mNewIngress;
            current.EgressControlPoint.Position = mNewEgress;
            end.IngressControlPoint.Position = mEndIngress;
        }

        public void RevertControlPointInfo()
        {
            if (!mSplitsCurve)
                return;
            // Only the neighbours' control points go back; the new vertex's position and its own
            // control points stay as they are.
            start.EgressControlPoint.Position = mOldStartEgress;
            end.IngressControlPoint.Position = mOldEndIngress;
        }
    }
}
