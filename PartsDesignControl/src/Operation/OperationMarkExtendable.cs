/*
 * Configures the base segment-marking operation so the parameterless form, which NewInstance also
 * uses, marks edges as CurveWrapOutward.
 */
namespace PartsDesignControl.Operation
{
    /// <summary>
    /// Marks the selected edges as Extendables.
    /// </summary>
    public class OperationMarkExtendable : OperationMarkSegmentType
    {
        public OperationMarkExtendable()
            : base(VertexType.CurveWrapOutward)
        {
        }

        /// <summary>
        /// Whatever v holds, this overload configures CurveWrapInward.
        /// </summary>
        public OperationMarkExtendable(VertexType v)
            : base(VertexType.CurveWrapInward)
        {
        }

        public override string GetName()
        {
            return "Mark Extendable";
        }

        public override Operation NewInstance()
        {
            return new OperationMarkExtendable();
        }
    }
}
