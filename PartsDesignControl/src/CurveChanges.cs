using System.Collections.Generic;

namespace PartsDesignControl
{
    /// <summary>What Entity.ConvertToCurve changed: the two ends of the new curve and the vertices it removed.</summary>
    public class CurveChanges
    {
        private readonly List<Vertex> mRemovedVerticies = new List<Vertex>();

        public CurveChanges(Vertex startVertex, Vertex endVertex)
        {
            StartVertex = startVertex;
            EndVertex = endVertex;
        }

        public Vertex StartVertex { get; }

        public Vertex EndVertex { get; }

        /// <summary>
        /// This is the live list, not a copy, so callers' changes show in the record.
        /// </summary>
        public List<Vertex> RemovedVerticies => mRemovedVerticies;

        public void AddRemovedVertex(Vertex v)
        {
            mRemovedVerticies.Add(v);
        }
    }
}
