using Clipper2Lib;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace PartsDesignControl.Command
{
    /// <summary>
    /// Converts selected segments to smart curves using <see cref="ConvertEntityToCurveV4Command"/>:
    /// <list type="bullet">
    ///   <item>Partial selection — each selected span is replaced in-place with fitted
    ///         Beziers whose end vertices are the original span end vertices.</item>
    ///   <item>Wholly-selected closed entity — the source is fully replaced by a fitted
    ///         Bezier contour.</item>
    /// </list>
    /// </summary>
    public class SmartCurveV2Command : AbstractEntityReplacementCommand
    {
        private const double DefaultTolerance = 0.01;

        private readonly ArrayList mSegments;
        private readonly double mTolerance;
        private Entity mNewEntity;

        public SmartCurveV2Command(ArrayList segments, Selection s, Drawing d, DrawingSettings ds)
            : this(segments, s, d, ds, DefaultTolerance) { }

        public SmartCurveV2Command(ArrayList segments, Selection s, Drawing d, DrawingSettings ds, double tolerance)
            : base(d, ds, s, false)
        {
            // A null segment list counts as empty, so ProcessEntity then returns an unchanged
            // clone.
            mSegments = segments ?? new ArrayList();
            // Tolerance is clamped to [0.0001, 0.1]: 0.5 becomes 0.1, and 0 becomes 0.0001.
            mTolerance = Math.Clamp(tolerance, 0.0001, 0.1);
        }

        public Entity GetNewEntity() => mNewEntity;
        public override string GetDescription() => "Convert To Smart Curve";

        // ─────────────────────────────────────────────────────────────────────
        // ProcessEntity — the core routing logic
        // ─────────────────────────────────────────────────────────────────────
        protected override Entity ProcessEntity(Entity existing, DrawingSettings settings)
        {
            if (mSegments.Count == 0)
            {
                mNewEntity = (Entity)existing.Clone(settings);
                return mNewEntity;
            }

            // Every segment is resolved against the entity of the first segment, not against the
            // entity passed in.
            var source = ((EntitySegmentSelectionItem)mSegments[0]).GetEntity();

            // Clone provides the working entity.
            mNewEntity = (Entity)source.Clone(settings);

            // Edge indices and spans refer to this count, taken before any fitting changes the
            // clone.
            int origCount = source.myVerticies.Count;

            // Collect the original edge indices selected by the user.
            var edgeIndices = new List<int>();
            foreach (EntitySegmentSelectionItem item in mSegments)
            {
                int edge = ConvertToCurveCommand.ResolveEdgeIndex(
                               source, item.StartVertex, item.EndVertex);
                // A segment whose edge cannot be resolved (negative index) is dropped.
                if (edge >= 0) edgeIndices.Add(edge);
            }

            if (edgeIndices.Count == 0) return mNewEntity;

            // Repeated segments count once. A closed entity with n vertices has n edges, so it
            // counts as wholly selected only when n distinct edges are selected; four vertices
            // need four different edges.
            int nUnique = edgeIndices.Distinct().Count();

            // ── CASE 1: Wholly-selected closed entity ─────────────────────────
            // Every edge is selected AND the entity is closed.
            // Full replacement via V4.
            if (source.IsEndLooped() && origCount >= 3 && nUnique >= origCount)
            {
                mNewEntity = FitWholeEntityWithV4(source);
                return mNewEntity;
            }

            // ── CASE 2 & 3: Partial / open span ──────────────────────────────
            // Re-fit each resulting span independently.
            var spans = ConvertToCurveCommand.DeriveSpansFromEdges(edgeIndices, origCount);
            if (spans.Count == 0) return mNewEntity;

            // Span indices become Vertex references up front (ToList), because each fit deletes
            // and inserts vertices and would shift the indices of later spans.
            foreach (var (startV, endV) in spans.Select(s =>
                         (mNewEntity.myVerticies[s.Item1],
                          mNewEntity.myVerticies[s.Item2])).ToList())
            {
                FitSpanWithV4(mNewEntity, startV, endV);
            }

            return mNewEntity;
        }

        // ─────────────────────────────────────────────────────────────────────
        // CASE 1 — Wholly-selected closed entity
        // ─────────────────────────────────────────────────────────────────────

        /// <summary>
        /// Fully replaces <paramref name="source"/> with a fitted Bezier entity,
        /// or a clone of the source if fitting fails.
        /// </summary>
        private Entity FitWholeEntityWithV4(Entity source)
        {
            int n = source.myVerticies.Count;
            // With fewer than three vertices there is nothing to fit, so a clone is returned.
            if (n < 3) return (Entity)source.Clone(mSettings);

            var pts = new List<PointF>(n);
            for (int i = 0; i < n; i++) pts.Add(source.myVerticies[i].Position);

            bool closed = source.IsEndLooped();
            return RunV4OnPoints(pts, closed) ?? (Entity)source.Clone(mSettings);
        }

        /// <summary>
        /// Runs the V4 curve conversion on a raw point list and returns the
        /// resulting Entity, or null on failure.
        /// </summary>
        private Entity RunV4OnPoints(IList<PointF> pts, bool closed)
        {
            if (pts.Count < 3) return null;

            // Build a temporary entity from straight line segments.
            var temp = new Entity(mSettings);
            for (int i = 0; i < pts.Count; i++)
            {
                // An open point list gets no ingress on its first vertex and no egress on its
                // last. A closed list gets line segments all round, including last to first.
                temp.myVerticies.AddAndPreserve(new Vertex(temp, pts[i].X, pts[i].Y)
                {
                    IngressType = (!closed && i == 0)              ? VertexType.None : VertexType.Line,
                    EgressType  = (!closed && i == pts.Count - 1)  ? VertexType.None : VertexType.Line
                });
            }

            // Temporary drawing so the command can find the item.
            var tempDrawing = new Drawing(mSettings) { temp };
            tempDrawing.AddEditable(temp);

            var sel = new Selection();
            sel.Add(temp.GetSelectionItem(), true);

            // The result is the first Entity in the drawing that is not the
            // temporary entity.
            var cmd = new ConvertEntityToCurveV4Command(tempDrawing, mSettings, sel);
            cmd.SetParameters(mTolerance, PreprocessMode.None, 0d);
            cmd.SetAdvancedParameters(20, 8, 4, 50);
            cmd.Execute();

            // Null when the command added no non-guide entity; the callers treat that as a failed
            // fit.
            return tempDrawing.DrawingItemsList
                .OfType<Entity>()
                .FirstOrDefault(e => e != temp && !e.GuideEntity);
        }

        // ─────────────────────────────────────────────────────────────────────
        // CASE 2 & 3 — Partial / open span
        // ─────────────────────────────────────────────────────────────────────

        /// <summary>
        /// Replaces the vertex interval [startV, endV] in <paramref name="entity"/>
        /// with a fitted Bezier sub-curve.
        /// <para>
        /// Unlike <see cref="FitWholeEntityWithV4"/> this preserves all other vertices
        /// in the entity and inserts new ones only within the selected span.
        /// </para>
        /// </summary>
        private void FitSpanWithV4(Entity entity, Vertex startV, Vertex endV)
        {
            int nVerts = entity.myVerticies.Count;
            int startIdx = entity.myVerticies.IndexOf(startV);
            int endIdx = entity.myVerticies.IndexOf(endV);

            // A vertex missing from the entity or a span from a vertex to itself leaves the entity
            // unchanged.
            if (startIdx < 0 || endIdx < 0 || startV == endV) return;

            // Gather points: startV + all intermediate originals + endV
            var pts = new List<PointF>();
            var intermediate = new List<Vertex>();

            pts.Add(startV.Position);
            // The walk wraps with modulo, so a span may cross the end of the vertex list: with 5
            // vertices, start 3 and end 1 gather 4 and then 0.
            int idx = (startIdx + 1) % nVerts;
            while (idx != endIdx)
            {
                var v = entity.myVerticies[idx];
                pts.Add(v.Position);
                intermediate.Add(v);
                idx = (idx + 1) % nVerts;
            }
            pts.Add(endV.Position);

            // Run V4 pipeline.
            var v4Entity = RunV4OnPoints(pts, false);
            // Vertices are deleted only after a fit succeeds, so a failed fit loses no vertices.
            if (v4Entity == null || v4Entity.myVerticies.Count < 2) return;

            // Remove intermediate original vertices from this entity.
            foreach (var v in intermediate)
                entity.DeleteVertexWithoutRecalculating(v);

            // Copy the V4 result into the entity:
            //   – v4 first vertex → update endpoint metadata on startV
            //   – v4 interior vertices → inserted after startV
            //   – v4 last vertex → update endpoint metadata on endV
            var v4v = v4Entity.myVerticies;
            int v4n = v4v.Count;

            // startV keeps its position and ingress and takes only the fitted outgoing side; endV
            // likewise takes only the incoming side.
            CopyEgress(startV, v4v[0]);

            // Re-read after the deletions, since removing wrapped intermediates such as index 0
            // moves startV down.
            int insertAfter = entity.myVerticies.IndexOf(startV);
            // Only the interior fitted vertices are inserted, in fitted order directly after
            // startV; the fitted ends map onto startV and endV. Control points are copied only on
            // curved sides.
            for (int i = 1; i < v4n - 1; i++)
            {
                var src = v4v[i];
                var dst = new Vertex(entity, src.Position.X, src.Position.Y)
                {
                    IngressType = src.IngressType,
                    EgressType = src.EgressType
                };
                if (src.IngressType.IsCurve)
                    dst.IngressControlPoint.Position = src.IngressControlPoint.Position;
                if (src.EgressType.IsCurve)
                    dst.EgressControlPoint.Position = src.EgressControlPoint.Position;

                entity.myVerticies.InsertAndPreserve(insertAfter + i, dst);
            }

            CopyIngress(endV, v4v[v4n - 1]);
        }

        private static void CopyEgress(Vertex dst, Vertex src)
        {
            dst.EgressType = src.EgressType;
            if (src.EgressType.IsCurve)
                dst.EgressControlPoint.Position = src.EgressControlPoint.Position;
        }

        private static void CopyIngress(Vertex dst, Vertex src)
        {
            dst.IngressType = src.IngressType;
            if (src.IngressType.IsCurve)
                dst.IngressControlPoint.Position = src.IngressControlPoint.Position;
        }
    }
}
