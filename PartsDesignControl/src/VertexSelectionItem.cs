/*
 * Wraps one vertex or control point as a selection entry, handing it back through both GetItem and
 * the Vertex property.
 */
namespace PartsDesignControl
{
    /// <summary>A vertex or control point in a selection.</summary>
    public class VertexSelectionItem : SelectionItem
    {
        private Vertex mVertex;

        public VertexSelectionItem(Vertex v)
        {
            mVertex = v;
        }

        public Vertex Vertex => mVertex;

        public override DrawingItem GetItem()
        {
            return mVertex;
        }

        public override bool IsVertex()
        {
            return true;
        }

        /// <summary>
        /// True only for a vertex that is not a ControlVertex and has None on at least one side.
        /// </summary>
        public override bool IsAttachable()
        {
            return !(mVertex is ControlVertex)
                && (mVertex.IngressType == VertexType.None || mVertex.EgressType == VertexType.None);
        }
    }
}
