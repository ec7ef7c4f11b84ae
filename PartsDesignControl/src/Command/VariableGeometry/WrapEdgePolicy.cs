
namespace PartsDesignControl.Command.VariableGeometry
{
    /// <summary>
    /// Central gate for wrap edge-creation entry points. Callers ask
    /// <see cref="IsHoodItem"/> whether the wrap path applies or the hood's
    /// own geometry must be preserved.
    /// </summary>
    public static class WrapEdgePolicy
    {
        /// <summary>
        /// True when the selection item identifies a "hood" — either an EntitySegment whose
        /// start vertex carries a non-wrappable egress mark, or a VertexSelectionItem whose
        /// underlying vertex carries one on its ingress or egress.
        ///
        /// The "non-wrappable mark" set is defined by <see cref="OutlineSpan.IsNonWrappableMark"/>.
        /// </summary>
        public static bool IsHoodItem(SelectionItem si)
        {
            // A segment is a hood when its start vertex carries a non-wrappable egress mark.
            if (si is EntitySegmentSelectionItem entitySeg)
            {
                EntitySegment seg = entitySeg.GetItem() as EntitySegment;
                // GetItem may return something other than an EntitySegment; that item is treated
                // as not a hood, so the wrap path applies.
                if (seg == null) return false;
                return OutlineSpan.IsNonWrappableMark(seg.StartVertex.EgressType);
            }

            // Endpoint click lands the item as a VertexSelectionItem.
            if (si is VertexSelectionItem vsi)
            {
                Vertex v = vsi.Vertex;
                if (v == null) return false;
                // A clicked vertex counts as a hood when either side is marked, but a segment is
                // judged only by its start vertex's egress.
                return OutlineSpan.IsNonWrappableMark(v.EgressType)
                    || OutlineSpan.IsNonWrappableMark(v.IngressType);
            }

            // Any other kind of selection item is never a hood.
            return false;
        }
    }
}
