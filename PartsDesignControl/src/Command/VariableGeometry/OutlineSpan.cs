using System;
using System.Collections.Generic;
using System.Drawing;

namespace PartsDesignControl.Command.VariableGeometry
{
    /// <summary>
    /// Represents the arc of an outline (or any closed polygon) between two SpanEndpoints
    /// along one chosen direction (forward through increasing T across segments, or reverse).
    ///
    /// Materialises to a stream of SpanStop items (a start stop, zero or more
    /// intermediates, an end stop) — see EnumerateStops below. Each stop either references an
    /// existing Vertex or carries a coordinate for a position in the middle of a segment.
    /// </summary>
    public class OutlineSpan
    {
        /// <summary>
        /// Tolerance for treating an endpoint as if it sits exactly on a vertex (T ≈ 0 or 1).
        /// </summary>
        public const float VertexTolerance = 0.0001f;

        /// <summary>The entity (closed polygon) this span lies on.</summary>
        public Entity Entity { get; }

        /// <summary>Where the span starts (segment + parametric T + position).</summary>
        public SpanEndpoint Start { get; }

        /// <summary>Where the span ends.</summary>
        public SpanEndpoint End { get; }

        /// <summary>
        /// True when the span sweeps in the direction of decreasing T (and decreasing segment
        /// index, with wrap), false when the span sweeps forward (increasing T, increasing
        /// segment index, with wrap).
        /// </summary>
        public bool ReverseDirection { get; }

        public OutlineSpan(Entity entity, SpanEndpoint start, SpanEndpoint end, bool reverseDirection = false)
        {
            Entity = entity ?? throw new ArgumentNullException(nameof(entity));
            // A span needs at least one segment, and Normalize wraps segment indices modulo the
            // vertex count.
            if (entity.VertexCount < 2)
                throw new ArgumentException("Entity must have at least two vertices.", nameof(entity));

            WrapEdgeTrace.Log("Span", () =>
                $"ctor: entity verts={entity.VertexCount} closed={entity.IsClosed()} " +
                $"start=(seg={start.SegmentIndex},T={start.T:F4},pos={start.Position}) " +
                $"end=(seg={end.SegmentIndex},T={end.T:F4},pos={end.Position}) " +
                $"reverse={reverseDirection}");

            // Endpoints are snapped before anything reads them. With 4 vertices, segment 3 at T
            // 0.99995 becomes segment 0 at T 0, and T 0.00005 becomes T 0. Position is kept as
            // given.
            Start = Normalize(start, entity.VertexCount);
            End   = Normalize(end,   entity.VertexCount);
            ReverseDirection = reverseDirection;

            // Logs only when snapping changed an endpoint.
            if (!Start.Equals(start) || !End.Equals(end))
                WrapEdgeTrace.Log("Span", () =>
                    $"ctor normalized → start=(seg={Start.SegmentIndex},T={Start.T:F4}) " +
                    $"end=(seg={End.SegmentIndex},T={End.T:F4})");
        }

        /// <summary>
        /// Snap endpoints to whole-vertex form: T near 1 → segment+1, T near 0 → T=0.
        /// </summary>
        private static SpanEndpoint Normalize(SpanEndpoint ep, int vertexCount)
        {
            if (ep.T >= 1f - VertexTolerance)
                return new SpanEndpoint((ep.SegmentIndex + 1) % vertexCount, 0f, ep.Position);
            if (ep.T <= VertexTolerance)
                return new SpanEndpoint(ep.SegmentIndex, 0f, ep.Position);
            return ep;
        }

        /// <summary>
        /// Materialise the span into a sequence of stops: the start, all existing-vertex
        /// intermediates between them (in the appropriate direction), and the end.
        ///
        /// Adjacent stops in the result describe a contiguous run of the source outline
        /// between them.
        /// </summary>
        public IEnumerable<SpanStop> EnumerateStops()
        {
            int n        = Entity.VertexCount;
            // U puts vertex i at i and a mid-segment point between two vertices; segment 2 at T
            // 0.25 gives U 2.25. After snapping, U lies in [0, n).
            float startU = Start.SegmentIndex + Start.T;
            float endU   = End.SegmentIndex + End.T;

            // Trace the inputs to the enumeration so logs can show what the materialiser saw.
            int   nLocal       = n;
            float startULocal  = startU;
            float endULocal    = endU;
            bool  reverseLocal = ReverseDirection;
            WrapEdgeTrace.Log("Span", () =>
                $"EnumerateStops: n={nLocal} startU={startULocal:F4} endU={endULocal:F4} reverse={reverseLocal}");

            // Start endpoint.
            SpanStop startStop = EndpointToStop(Start);
            SpanStop startStopCapture = startStop;
            WrapEdgeTrace.Log("Span", () => "EnumerateStops emit start: " + FormatStop(startStopCapture));
            yield return startStop;

            // Degenerate span — start and end are the same point on the outline. There is no
            // region between them to walk, and emitting the end stop would double-emit
            // (start == end). Treat as an empty span: just the start.
            if (Math.Abs(startU - endU) < VertexTolerance)
            {
                // Because the test compares U values, a full loop from a point back round to
                // itself cannot be expressed; it yields the start stop only.
                WrapEdgeTrace.Log("Span", "EnumerateStops: degenerate span (start==end) — no intermediates, no end emission");
                yield break;
            }

            // Existing-vertex intermediates between start and end, walking in the chosen direction.
            int intermediateCount = 0;
            foreach (int idx in IntermediateVertexIndices(startU, endU, n, ReverseDirection))
            {
                Vertex v = Entity.myVerticies[idx];
                SpanStop intermediate = new SpanStop(v, idx, 0f, v.Position);
                // Lambdas capture variables, not values. The copies keep the count and stop as
                // they were when logged, before intermediateCount moves on.
                int countCapture = intermediateCount;
                SpanStop stopCapture = intermediate;
                WrapEdgeTrace.Log("Span", () =>
                    $"EnumerateStops emit intermediate[{countCapture}]: {FormatStop(stopCapture)}");
                intermediateCount++;
                yield return intermediate;
            }

            // End endpoint. If End is at a vertex AND the last intermediate was that same vertex,
            // re-emitting would duplicate. Skip if redundant.
            if (End.T <= VertexTolerance)
            {
                // Only an end that sits on a vertex can coincide with an intermediate; a
                // mid-segment end is always emitted. This call walks the intermediates a second
                // time, including their log lines.
                int? lastIdx = LastIntermediateIndex(startU, endU, n, ReverseDirection);
                if (lastIdx.HasValue && lastIdx.Value == End.SegmentIndex)
                {
                    int endSegCapture = End.SegmentIndex;
                    WrapEdgeTrace.Log("Span", () =>
                        $"EnumerateStops end vertex v[{endSegCapture}] already emitted as last intermediate — skip duplicate");
                    yield break;
                }
            }

            SpanStop endStop = EndpointToStop(End);
            int finalCountCapture   = intermediateCount;
            SpanStop endStopCapture = endStop;
            WrapEdgeTrace.Log("Span", () =>
                $"EnumerateStops emit end: {FormatStop(endStopCapture)} (total stops={finalCountCapture + 2})");
            yield return endStop;
        }

        private static string FormatStop(SpanStop s)
        {
            if (s.IsExistingVertex)
                return $"vertex[{s.SegmentIndex}] pos={s.Position}";
            return $"mid-seg[{s.SegmentIndex}] T={s.T:F4} pos={s.Position}";
        }

        /// <summary>
        /// True when any segment walked by the span touches a non-wrappable mark: the segment
        /// arriving at every existing-vertex stop except the first, the segment leaving every
        /// existing-vertex stop except the last, and the segment under any mid-segment stop
        /// are checked with <see cref="IsNonWrappableMark"/>.
        ///
        /// The segment arriving at the start stop and the segment leaving the end stop lie
        /// outside the span and are ignored.
        /// </summary>
        public bool TouchesNonWrappableMark()
        {
            // The stops are listed once so the checks below can tell the first and last apart.
            List<SpanStop> stops = new List<SpanStop>(EnumerateStops());
            int last             = stops.Count - 1;
            for (int i = 0; i < stops.Count; i++)
            {
                SpanStop s = stops[i];
                if (!s.IsExistingVertex)
                {
                    // A mid-segment stop lies on the segment from vertex SegmentIndex to the next
                    // vertex, wrapping at the last one; both sides of that segment are checked.
                    Vertex segFrom = Entity.myVerticies[s.SegmentIndex];
                    Vertex segTo   = Entity.myVerticies[(s.SegmentIndex + 1) % Entity.VertexCount];
                    // A lone stop (degenerate span) covers no segment, so a mark under it does not
                    // count.
                    if (stops.Count > 1 &&
                        (IsNonWrappableMark(segFrom.EgressType) || IsNonWrappableMark(segTo.IngressType)))
                    {
                        SpanStop capStop = s;
                        WrapEdgeTrace.Log("Span", () =>
                            $"TouchesNonWrappableMark: found protected segment[{capStop.SegmentIndex}] under mid-segment stop");
                        return true;
                    }
                    continue;
                }

                // The segment arriving at a stop lies inside the span unless the stop is the
                // start; the segment leaving it lies inside unless the stop is the end.
                bool hasIngressInside = ReverseDirection ? i < last : i > 0;
                bool hasEgressInside  = ReverseDirection ? i > 0 : i < last;

                // In reverse the walk runs against vertex order, so the roles swap: a reverse span
                // starting at vertex 5 covers 4→5 (its ingress) but not 5→6 (its egress).
                if (hasIngressInside && IsNonWrappableMark(s.ExistingVertex.IngressType))
                {
                    SpanStop capStop = s;
                    WrapEdgeTrace.Log("Span", () =>
                        $"TouchesNonWrappableMark: found protected vertex[{capStop.SegmentIndex}] ingress={capStop.ExistingVertex.IngressType}");
                    return true;
                }
                if (hasEgressInside && IsNonWrappableMark(s.ExistingVertex.EgressType))
                {
                    SpanStop capStop = s;
                    WrapEdgeTrace.Log("Span", () =>
                        $"TouchesNonWrappableMark: found protected vertex[{capStop.SegmentIndex}] egress={capStop.ExistingVertex.EgressType}");
                    return true;
                }
            }
            WrapEdgeTrace.Log("Span", "TouchesNonWrappableMark: no protected segments in span");
            return false;
        }

        /// <summary>
        /// Approximate arc length of the span's polyline. Uses straight chords between stops
        /// rather than curving geometry — the shorter-arc rule only needs a relative ordering.
        /// </summary>
        public float ApproximateChordLength()
        {
            // Fewer than two stops give length 0. Mid-segment stops use the endpoint's given
            // position.
            float total      = 0f;
            bool isFirst     = true;
            PointF prev      = new PointF(0, 0);
            int hops         = 0;
            foreach (SpanStop s in EnumerateStops())
            {
                if (!isFirst)
                {
                    float dx = s.Position.X - prev.X;
                    float dy = s.Position.Y - prev.Y;
                    total += (float)Math.Sqrt(dx * dx + dy * dy);
                    hops++;
                }
                prev    = s.Position;
                isFirst = false;
            }
            int hopsCapture = hops;
            float totalCapture = total;
            WrapEdgeTrace.Log("Span", () => $"ApproximateChordLength: hops={hopsCapture} total={totalCapture:F4}");
            return total;
        }

        /// <summary>
        /// On a closed entity there are two paths between start and end (forward and
        /// reverse). Returns true when the reverse path has the shorter chord length.
        ///
        /// When both directions have the same length, or the entity is not closed,
        /// false (forward) is returned.
        /// </summary>
        public static bool ShortestArcIsReverse(Entity entity, SpanEndpoint start, SpanEndpoint end)
        {
            if (entity == null || entity.VertexCount < 2 || !entity.IsClosed())
                return false; // open entities have no alternative

            OutlineSpan forward = new OutlineSpan(entity, start, end, reverseDirection: false);
            OutlineSpan reverse = new OutlineSpan(entity, start, end, reverseDirection: true);

            float forwardLength = forward.ApproximateChordLength();
            float reverseLength = reverse.ApproximateChordLength();
            // The comparison is strict, so equal lengths keep the forward direction.
            bool reverseWins = reverseLength < forwardLength;
            WrapEdgeTrace.Log("Span", () =>
                $"ShortestArcIsReverse: forward={forwardLength:F4} reverse={reverseLength:F4} → reverse={reverseWins}");
            return reverseWins;
        }

        /// <summary>
        /// Vertex types that participate in the non-wrappable veto. Today this is just
        /// <see cref="VertexType.CurveHood"/>.
        /// </summary>
        public static bool IsNonWrappableMark(VertexType t)
        {
            return t == VertexType.CurveHood;
        }

        private SpanStop EndpointToStop(SpanEndpoint ep)
        {
            // After snapping, T is either 0 or strictly between the tolerance and 1 minus it, so
            // this test separates vertex stops from mid-segment ones.
            if (ep.T <= VertexTolerance)
                return new SpanStop(Entity.myVerticies[ep.SegmentIndex], ep.SegmentIndex, 0f, ep.Position);
            return new SpanStop(null, ep.SegmentIndex, ep.T, ep.Position);
        }

        /// <summary>
        /// Yield the integer indices of vertices strictly between startU and endU, in order
        /// from the start side to the end side. Handles the four cases:
        ///
        ///   1. Forward, no wrap (endU &gt; startU):       [⌈startU⌉ … ⌊endU⌋]
        ///   2. Forward, wrap     (endU &lt; startU):       [⌈startU⌉…n-1, then 0…⌊endU⌋]
        ///   3. Reverse, no wrap  (startU &gt; endU):       [⌊startU⌋ … ⌈endU⌉]   (descending)
        ///   4. Reverse, wrap     (startU &lt; endU):       [⌊startU⌋…0, then n-1…⌈endU⌉]
        ///
        /// Vertices at exact startU or endU (within VertexTolerance) are excluded — the start
        /// and end endpoints are emitted separately by <see cref="EnumerateStops"/>.
        /// </summary>
        private static IEnumerable<int> IntermediateVertexIndices(float startU, float endU, int n, bool reverse)
        {
            if (!reverse)
            {
                // Equal U values fall to the wrap branch, but EnumerateStops has already returned
                // for those.
                if (endU > startU + VertexTolerance)
                {
                    // No wrap, forward. First strictly-greater index after startU is
                    // ⌈startU + tol⌉. Last strictly-less index before endU is ⌊endU - tol⌋.
                    int first = (int)Math.Ceiling(startU + VertexTolerance);
                    int last  = (int)Math.Floor(endU - VertexTolerance);
                    int firstCap = first;
                    int lastCap  = last;
                    WrapEdgeTrace.Log("Span", () => $"IntermediateVertexIndices: forward no-wrap range [{firstCap},{lastCap}]");
                    // With n = 6, startU 1.5 and endU 4 give 2 and 3; vertex 4 is left to the end
                    // stop.
                    for (int i = first; i <= last; i++)
                        yield return i % n;
                }
                else
                {
                    // Wrap, forward: walk to the end of the outline, then from 0 to endU.
                    int firstA = (int)Math.Ceiling(startU + VertexTolerance);
                    int lastA  = n - 1;
                    int firstB = 0;
                    int lastB  = (int)Math.Floor(endU - VertexTolerance);
                    int firstACap = firstA, lastACap = lastA, firstBCap = firstB, lastBCap = lastB;
                    WrapEdgeTrace.Log("Span", () =>
                        $"IntermediateVertexIndices: forward wrap: [{firstACap},{lastACap}] then [{firstBCap},{lastBCap}]");
                    // With n = 6, startU 4.5 and endU 1 give 5, then 0.
                    for (int i = firstA; i <= lastA; i++) yield return i;
                    for (int i = firstB; i <= lastB; i++) yield return i;
                }
            }
            else
            {
                if (startU > endU + VertexTolerance)
                {
                    // No wrap, reverse: descend from ⌊startU⌋ to ⌈endU⌉.
                    int first = (int)Math.Floor(startU - VertexTolerance);
                    int last  = (int)Math.Ceiling(endU + VertexTolerance);
                    int firstCap = first, lastCap = last;
                    WrapEdgeTrace.Log("Span", () => $"IntermediateVertexIndices: reverse no-wrap range [{firstCap},{lastCap}] (descending)");
                    // startU 4 and endU 1.5 give 3, then 2.
                    for (int i = first; i >= last; i--)
                        yield return i;
                }
                else
                {
                    // Wrap, reverse: descend to 0, then from n-1 down to ⌈endU⌉.
                    int firstA = (int)Math.Floor(startU - VertexTolerance);
                    int lastA  = 0;
                    int firstB = n - 1;
                    int lastB  = (int)Math.Ceiling(endU + VertexTolerance);
                    int firstACap = firstA, lastACap = lastA, firstBCap = firstB, lastBCap = lastB;
                    WrapEdgeTrace.Log("Span", () =>
                        $"IntermediateVertexIndices: reverse wrap: [{firstACap},{lastACap}] then [{firstBCap},{lastBCap}] (descending)");
                    // With n = 6, startU 1.5 and endU 4 give 1, 0, then 5.
                    for (int i = firstA; i >= lastA; i--) yield return i;
                    for (int i = firstB; i >= lastB; i--) yield return i;
                }
            }
        }

        private static int? LastIntermediateIndex(float startU, float endU, int n, bool reverse)
        {
            // Walk and remember the last one rather than duplicating the iteration logic.
            int? last = null;
            foreach (int idx in IntermediateVertexIndices(startU, endU, n, reverse))
                last = idx;
            return last;
        }
    }
}
