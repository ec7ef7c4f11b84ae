/*
 * Holds optional changes to a vertex, which Apply writes in; a null point or a null type leaves
 * that field as it is.
 */
using System.Drawing;

namespace PartsDesignControl
{
    /// <summary>Changes to make to a vertex (Entity.UpdateVertex); what is left null stays as it is.</summary>
    public class VertexSettings
    {
        public PointF? Position { get; set; }

        /// <summary>
        /// VertexType is a class, so null means leave this side alone, while VertexType.None sets
        /// it to no segment.
        /// </summary>
        public VertexType IngressType { get; set; }

        public VertexType EgressType { get; set; }

        public PointF? IngressControlPoint { get; set; }

        public PointF? EgressControlPoint { get; set; }

        public void Apply(Vertex v)
        {
            if (Position.HasValue)
                v.Position = Position.Value;
            if (IngressType != null)
                v.IngressType = IngressType;
            if (EgressType != null)
                v.EgressType = EgressType;
            // Moves the vertex's existing control point, which must not be null when a value is
            // given.
            if (IngressControlPoint.HasValue)
                v.IngressControlPoint.Position = IngressControlPoint.Value;
            if (EgressControlPoint.HasValue)
                v.EgressControlPoint.Position = EgressControlPoint.Value;
        }
    }
}
