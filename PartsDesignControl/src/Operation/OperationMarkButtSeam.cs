/*
 * Configures the base segment-marking operation with the ButtSeam vertex type, passing it to the
 * base and also assigning mSegmentType once the base constructor has run.
 */
using PartsDesignControl.Command;

namespace PartsDesignControl.Operation
{
    /// <summary>
    /// Marks the selected edges as ButtSeams.
    /// </summary>
    public class OperationMarkButtSeam : OperationMarkSegmentType
    {
        public OperationMarkButtSeam()
            : base(VertexType.ButtSeam)
        {
            mSegmentType = VertexType.ButtSeam;
        }

        public override string GetName()
        {
            return "Mark Butt Seam";
        }

        public override Operation NewInstance()
        {
            return new OperationMarkButtSeam();
        }
    }
}
