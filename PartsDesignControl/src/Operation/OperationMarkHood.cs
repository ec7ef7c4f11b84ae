/*
 * Configures the base segment-marking operation with the CurveHood vertex type, also assigning
 * mSegmentType after the base constructor; NewInstance returns a fresh copy set up the same way.
 */
using PartsDesignControl.Command;

namespace PartsDesignControl.Operation
{
    /// <summary>
    /// Marks the selected edges as Hoods.
    /// </summary>
    public class OperationMarkHood : OperationMarkSegmentType
    {
        public OperationMarkHood()
            : base(VertexType.CurveHood)
        {
            mSegmentType = VertexType.CurveHood;
        }

        public override string GetName()
        {
            return "Mark Hood";
        }

        public override Operation NewInstance()
        {
            return new OperationMarkHood();
        }
    }
}
