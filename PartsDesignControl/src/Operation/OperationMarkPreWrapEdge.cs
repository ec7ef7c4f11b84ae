/*
 * Sets up the shared segment-marking behaviour so it toggles curve segments to the pre-wrapped
 * curved edge type, and supplies its display name and a fresh copy of itself.
 */
using System.Windows.Forms;

namespace PartsDesignControl.Operation
{
    public class OperationMarkPreWrapEdge : OperationMarkSegmentType
	{
		public OperationMarkPreWrapEdge() : base(VertexType.PreWrappedCurvedEdge)
		{
			mSegmentType = VertexType.PreWrappedCurvedEdge;
		}

		#region Operation overrides
		public override string GetName()
		{
			return "Mark Pre-Wrap Edge";
		}

		public override Operation NewInstance()
		{
			return new OperationMarkPreWrapEdge();
		}
		#endregion
	}
}
