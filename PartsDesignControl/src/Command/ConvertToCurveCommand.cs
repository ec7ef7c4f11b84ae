using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace PartsDesignControl.Command
{
    /// <summary>
    /// Turns each run of selected segments of an entity into one curve (Entity.ConvertToCurve),
    /// the vertices inside the run giving way. Undo gives back the segments.
    /// </summary>
    public class ConvertToCurveCommand : AbstractEntityReplacementCommand
    {
        private readonly ArrayList mSegments;

        public ConvertToCurveCommand(ArrayList segments, Selection s, Drawing world, DrawingSettings settings)
            : base(world, settings, s, false)
        {
            mSegments = segments;
        }

        public override string GetDescription()
        {
            return "Convert To Curve";
        }

        protected override Entity ProcessEntity(Entity existing, DrawingSettings settings)
        {
            List<int> edges = new List<int>();
            foreach (EntitySegmentSelectionItem item in mSegments)
                if (item.GetEntity() == existing)
                    edges.Add(ResolveEdgeIndex(existing, item.StartVertex, item.EndVertex));
            // Segments whose ends are not neighbours resolve to -1 and are dropped.
            edges.RemoveAll(e => e < 0);
            if (edges.Count == 0)
                return null;
            Entity curved = (Entity)existing.Clone(settings);
            // The span ends are held as Vertex objects, not indexes, because each ConvertToCurve
            // removes vertices and shifts indexes. IndexOf finds each end's current place.
            List<Vertex> ends = DeriveSpansFromEdges(edges, existing.VertexCount)
                .SelectMany(span => new[] { curved.myVerticies[span.Item1], curved.myVerticies[span.Item2] }).ToList();
            for (int i = 0; i < ends.Count; i += 2)
                curved.ConvertToCurve(curved.myVerticies.IndexOf(ends[i]), curved.myVerticies.IndexOf(ends[i + 1]));
            return curved;
        }

        /// <summary>The index of the edge from <paramref name="start"/> to <paramref name="end"/> (edge i leaves vertex i), or -1 when they are not neighbours.</summary>
        public static int ResolveEdgeIndex(Entity source, Vertex start, Vertex end)
        {
            int n = source.VertexCount;
            int i = source.GetVertexPhysicalPosition(start);
            int j = source.GetVertexPhysicalPosition(end);
            // With fewer than two vertices there are no edges.
            if (i < 0 || j < 0 || n < 2)
                return -1;
            // Wraps round the outline: with n = 4, vertices 3 and 0 form edge 3. Either order of
            // the two ends gives the same edge.
            if (j == (i + 1) % n)
                return i;
            if (i == (j + 1) % n)
                return j;
            return -1;
        }

        /// <summary>Contiguous runs of edges as (start vertex, end vertex) spans, wrapping round the outline.</summary>
        public static List<(int, int)> DeriveSpansFromEdges(List<int> edgeIndices, int vertexCount)
        {
            return Entity.MergeEdgesToSpans(edgeIndices, vertexCount, true);
        }
    }
}
