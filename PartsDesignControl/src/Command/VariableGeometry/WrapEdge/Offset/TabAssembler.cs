/*
 * Builds the closed outline of a tab that stands off a span of a source outline by a distance E,
 * with optional rounded inner and outer corners at both ends, and can return it as a SkiaSharp
 * path. Radii are first shrunk to fit the span, the extension and nearby corners. The outward side
 * is then taken from the sign of the outline's shoelace area, and inward tabs whose endpoint zones
 * would fold are refused with an empty result. Next it finds, by bisection, where along the source
 * the wall top may start, and offsets each source slice by E. Finally it chains corner transitions
 * around that wall top and closes by walking the source span backwards, so the outline returns to
 * its start.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Numerics;
using System.Text;
using burningmime.curves;
using SkiaSharp;

namespace PartsDesignControl.Command.VariableGeometry.WrapEdge.Offset;

/// <summary>
/// Stateless; every helper re-reads the source segments through AllSegments, so segment indices
/// only stay consistent while the Entity's segment order does not change between calls.
/// </summary>
public static class TabAssembler
{
    /// <summary>
    /// Result of Assemble. Cubics runs in this order: outward corner transitions, wall top, return
    /// transitions, then the reversed source closure. An empty Cubics array with Converged false is
    /// the refusal result for a folding inward tab.
    /// </summary>
    public readonly struct TabOutline
    {
        public CubicBezier[] Cubics { get; init; }
        /// <summary>
        /// Largest perpendicular error reported by the converged offset slices only; fold-fit,
        /// micro-segment and fallback slices add nothing to it.
        /// </summary>
        public float MaxWallTopError { get; init; }
        public bool Converged { get; init; }
        /// <summary>
        /// First source segment whose wall-top offset did not converge, or -1 when every offset
        /// slice converged or none was attempted.
        /// </summary>
        public int FailingSegmentIndex { get; init; }
        /// <summary>
        /// Number of cubics before the source closure begins, i.e. the tab's own outline without
        /// the return path along the source.
        /// </summary>
        public int OutwardCubicCount { get; init; }
        /// <summary>Corner apex positions for solid marker dots. Populated at corner transition junctions.</summary>
        public PointF[] CornerPositions { get; init; }
    }

    /// <summary>
    /// Interior samples used by the least-squares fold fit, at curve parameters k+1 over 8 (0.125
    /// to 0.875); the end parameters are left out because the fitted cubic's end points are fixed.
    /// </summary>
    private const int FOLD_FIT_SAMPLE_COUNT = 7;

    /// <summary>
    /// Single-radius form: the same fillet radius is used for the inner and the outer corners.
    /// </summary>
    public static TabOutline Assemble(Entity source, OutlineSpan span, float extension, float filletRadius,
                                       bool inward, float tolerance)
    {
        return Assemble(source, span, extension, filletRadius, filletRadius, inward, tolerance);
    }

    public static TabOutline Assemble(Entity source, OutlineSpan span, float extension, float rInner, float rOuter,
                                       bool inward, float tolerance)
    {
        float E = extension;

        // Negative radii are treated as zero, which later makes that corner sharp.
        float rI = MathF.Max(0f, rInner);
        float rO = MathF.Max(0f, rOuter);

        // At each end the inner fillet and the outer fillet both eat into the source, so their sum
        // is the arc budget each end consumes.
        float d = rI + rO;

        float spanArc = SourceSpanArcLength(source, span);

        // The radii sum must stay below 98% of the extension so the wall still rises between the
        // two fillets. Example: E=1, rI=0.3, rO=0.8 gives d=1.1 against a limit of 0.98, so both
        // radii are scaled by about 0.891, to about 0.267 and 0.713.
        float kTipMax = E * 0.98f;
        // Both ends consume d of arc, so each may take at most 49% of the span, which leaves a
        // positive stretch of wall top between them.
        float kCrestMax = spanArc * 0.49f;

        // Arc from each endpoint, walking into the span, to the next junction where the tangent
        // turns by more than about 30 degrees; float.MaxValue means no such corner sits at the
        // first junction.
        float arcLimitStart = SafeArcUntilSharpCorner(source, span.Start.SegmentIndex, span.Start.T, +1);
        float arcLimitEnd = SafeArcUntilSharpCorner(source, span.End.SegmentIndex, span.End.T, -1);
        float kApexMax = MathF.Min(arcLimitStart, arcLimitEnd) * 0.98f;

        // Arc over which the source direction turns by no more than 2·asin(rO/E), capped near 60
        // degrees, walking into the span from each end.
        float arcLimitOutStart = SafeArcByCurvatureRotation(source, span.Start.SegmentIndex, span.Start.T, +1, rO, E);
        float arcLimitOutEnd = SafeArcByCurvatureRotation(source, span.End.SegmentIndex, span.End.T, -1, rO, E);
        float kApexOuterMax = MathF.Min(arcLimitOutStart, arcLimitOutEnd) * 0.98f;

        // The tightest of the four limits bounds d; the 0.98 factors keep the radii strictly
        // inside each limit.
        float maxRadius = MathF.Min(MathF.Min(kTipMax, kCrestMax), MathF.Min(kApexMax, kApexOuterMax));

        // Scaling both radii by one factor keeps their ratio. The d > 0 test avoids dividing by
        // zero when both radii are zero.
        if (d > maxRadius && d > 0f)
        {
            float scale = maxRadius / d;
            rI *= scale;
            rO *= scale;
        }

        // Radii under 0.001 are handled as sharp corners. These flags are computed again after the
        // outer-radius bisection, which may shrink the radii.
        bool sharpInsetCorner = rI < 0.001f;
        bool sharpOutsetCorner = rO < 0.001f;

        // signedSide is ±1 and multiplies the left-hand normal of the source, so the normals built
        // below point toward the side the tab grows on.
        float signedSide = ComputeOutwardSignedSide(source, span, inward);

        // Only inward tabs are refused, and only for folds near the span ends. The empty result
        // makes AssembleAsSKPath return an empty path.
        if (inward && DetectsOffsetFoldInSpan(source, span, E, signedSide, restrictToEndpointZones: true))
        {
            return new TabOutline
            {
                Cubics = Array.Empty<CubicBezier>(),
                Converged = false,
                FailingSegmentIndex = -1,
                OutwardCubicCount = 0,
                CornerPositions = Array.Empty<PointF>()
            };
        }

        // The end frame uses the wrapped lookup, so an end lying at the very start of a segment
        // takes the tangent arriving from the previous segment rather than the one leaving.
        var (T_va, N_va) = GetCurveFrameAtSpanEndpoint(source, span.Start, signedSide);
        var (T_vb, N_vb) = GetWrappedSegmentFrameAtSpanEnd(source, span.End, signedSide);

        // V_a and V_b are the source points where the tab attaches, at the span's start and end.
        Vector2 V_a = new Vector2(span.Start.Position.X, span.Start.Position.Y);
        Vector2 V_b = new Vector2(span.End.Position.X, span.End.Position.Y);

        // First guess for the wall-top start and end: trim rI + rO of arc from each end of the
        // span.
        float p = rI + rO;
        float q = rI + rO;
        var inset = InsetSpanByArc(source, span, p, q);

        // The outer-corner search only runs when the outer corner is rounded; otherwise the
        // arc-trimmed inset above is used as it is.
        if (rO >= 0.001f)
        {
            // During bisection the inner radius follows the outer one by this ratio, so the
            // corners keep their proportions; it is zero when the inner corner is sharp.
            float ratioRi = rI > 0 ? (rI / rO) : 0f;
            float testRo = rO;
            float outerLo = 0f;

            int bestOuterSSeg = inset.Start.SegmentIndex;
            float bestOuterST = inset.Start.T;
            int bestOuterESeg = inset.End.SegmentIndex;
            float bestOuterET = inset.End.T;

            // Tests one outer radius. It trims the span by the scaled radii and refines each end
            // so the outer fillet fits against the endpoint tangent. It then builds the
            // rising-side end of each outer corner, rO below the wall top and rO back along the
            // endpoint tangent (the same formula as outerLeftWallTop). The test succeeds when that
            // point lies higher along the endpoint normal than the top of the inner fillet, which
            // sits at height effRi, by more than 0.001 at both ends. The refined positions are
            // returned through the out parameters whether or not the test passes.
            bool TryOuter(float testRo, out int sSeg, out float sT, out int eSeg, out float eT)
            {
                float effRi = testRo * ratioRi;
                var testInset = InsetSpanByArc(source, span, effRi + testRo, effRi + testRo);

                var (startSeg, startT) = RefineInsetByInscribedCircle(
                    source, testInset.Start.SegmentIndex, testInset.Start.T,
                    V_a, T_va, +1,
                    effRi, testRo, E, signedSide);

                var (endSeg, endT) = RefineInsetByInscribedCircle(
                    source, testInset.End.SegmentIndex, testInset.End.T,
                    V_b, T_vb, -1,
                    effRi, testRo, E, signedSide);

                Vector2 QStart = ToVec(InterpolateSegment(source, startSeg, startT));
                Vector2 QEnd = ToVec(InterpolateSegment(source, endSeg, endT));

                var (_, nStart) = GetCurveFrameAtTOnSegment(source, startSeg, startT, signedSide);
                var (_, nEnd) = GetCurveFrameAtTOnSegment(source, endSeg, endT, signedSide);

                Vector2 wallStart = QStart + (E - testRo) * nStart;
                Vector2 wallEnd = QEnd + (E - testRo) * nEnd;

                Vector2 slopedStart = wallStart - testRo * T_va;
                Vector2 slopedEnd = wallEnd + testRo * T_vb;

                float innerDotStart = Vector2.Dot(slopedStart - V_a - effRi * T_va, N_va);
                float innerDotEnd = Vector2.Dot(slopedEnd - V_b + effRi * T_vb, N_vb);

                sSeg = startSeg;
                sT = startT;
                eSeg = endSeg;
                eT = endT;

                return innerDotStart >= effRi + 0.001f && innerDotEnd >= effRi + 0.001f;
            }

            // The full radius is tried first. If it passes, its refined positions are kept and the
            // radii stay unchanged.
            if (TryOuter(testRo, out int fullSSeg, out float fullST, out int fullESeg, out float fullET))
            {
                bestOuterSSeg = fullSSeg;
                bestOuterST = fullST;
                bestOuterESeg = fullESeg;
                bestOuterET = fullET;
            }
            else
            {
                // Bisection between outerLo, the largest radius known to pass (it starts at 0),
                // and testRo, the smallest known to fail. Example: rO=0.8 fails; mid 0.4 passes so
                // outerLo=0.4; mid 0.6 fails so testRo=0.6; and so on, for at most 24 steps or
                // until the bracket is narrower than 1e-4.
                for (int bisectStep = 0; bisectStep < 24; bisectStep++)
                {
                    float mid = 0.5f * (outerLo + testRo);
                    // Radii under 0.001 would count as sharp anyway, so they are treated as
                    // failures without running the test.
                    if (mid < 0.001f)
                    {
                        testRo = mid;
                        continue;
                    }
                    if (TryOuter(mid, out int midSSeg, out float midST, out int midESeg, out float midET))
                    {
                        outerLo = mid;
                        bestOuterSSeg = midSSeg;
                        bestOuterST = midST;
                        bestOuterESeg = midESeg;
                        bestOuterET = midET;
                    }
                    else
                    {
                        testRo = mid;
                    }
                    if (testRo - outerLo < 0.0001f) break;
                }

                // When no usable radius passes, both corners become sharp, including an inner
                // corner that was rounded, and the wall top starts at the span endpoints
                // themselves.
                if (outerLo < 0.001f)
                {
                    rI = 0f;
                    rO = 0f;
                    inset = span;
                }
                else
                {
                    // The inner radius shrinks with the outer one at the same ratio.
                    rI = outerLo * ratioRi;
                    rO = outerLo;
                }
            }

            // The inset is rebuilt from the refined positions of the best passing radius. When the
            // radius was zeroed above it stays equal to the full span.
            if (rO >= 0.001f)
            {
                inset = new OutlineSpan(source,
                    new SpanEndpoint(bestOuterSSeg, bestOuterST,
                        InterpolateSegment(source, bestOuterSSeg, bestOuterST)),
                    new SpanEndpoint(bestOuterESeg, bestOuterET,
                        InterpolateSegment(source, bestOuterESeg, bestOuterET)),
                    false);
            }
        }

        // The bisection may have changed the radii, so the sharp-corner flags are computed again.
        sharpInsetCorner = rI < 0.001f;
        sharpOutsetCorner = rO < 0.001f;

        // End of each inner quarter fillet: rI along the endpoint tangent and rI along the normal
        // from the source point. At the end the step goes back along T_vb.
        Vector2 innerStart = V_a + rI * T_va + rI * N_va;
        Vector2 innerEnd = V_b - rI * T_vb + rI * N_vb;

        var (insetSStart, insetTStart) = (inset.Start.SegmentIndex, inset.Start.T);

        // The names Q_start and Q_end receive the tangent half of each frame. They serve below as
        // the directions in which the outer transitions meet and leave the wall top.
        var (Q_start, n_at_insetSStart) = GetCurveFrameAtTOnSegment(source, insetSStart, insetTStart, signedSide);
        var (Q_end, n_at_insetSEnd) = GetWrappedSegmentFrameAtSpanEnd(source, inset.End, signedSide);

        // ----- Compute kink points: where wall meets slope at OUTSIDE CORNERS -----
        Vector2 kinkStart = ToVec(inset.Start.Position) + E * n_at_insetSStart;
        // kinkStart and kinkEnd are the true offset points, at distance E, of the inset endpoints;
        // the wall top runs between them.
        Vector2 kinkEnd = ToVec(inset.End.Position) + E * n_at_insetSEnd;

        // ----- Left outside wall-top endpoint: toward left-wall offset -----
        Vector2 outerLeftWallTop;
        // With a rounded outer corner this point sits rO below the wall top and rO back along
        // T_va, where the straight rise ends. With a sharp outer corner (rO is 0 here) it sits
        // straight above the end of the inner fillet at height E.
        if (rO >= 0.001f)
        {
            outerLeftWallTop = ToVec(inset.Start.Position) + (E - rO) * n_at_insetSStart - rO * T_va;
        }
        else
        {
            outerLeftWallTop = V_a + rI * T_va + (E - rO) * N_va;
        }

        // ----- Right outside wall-top endpoint: toward right-wall offset -----
        Vector2 outerRightWallTop;
        // Mirror of the left point: rO below the wall top and rO forward along T_vb when rounded,
        // otherwise straight above the end of the inner fillet.
        if (rO >= 0.001f)
        {
            outerRightWallTop = ToVec(inset.End.Position) + (E - rO) * n_at_insetSEnd + rO * T_vb;
        }
        else
        {
            outerRightWallTop = V_b - rI * T_vb + (E - rO) * N_vb;
        }

        // An offset on this side folds where the signed curvature times this sign exceeds 1/E,
        // i.e. where the source's radius of curvature is smaller than the extension.
        int wallDangerSign = (int)signedSide;
        var wallTopCubics = new List<CubicBezier>();
        // Per-source-segment cubic counts
        var segmentCubicCounts = new List<int>();
        // Running max perpendicular error across all segments
        float runningMaxErr = 0f;
        var allConverged = true;
        int failingSegIdx = -1;

        // Get all source segments
        var allSegments = AllSegments(source);

        // Determine source segment range from inset span
        int sStart = inset.Start.SegmentIndex % allSegments.Count;
        int sEnd = inset.End.SegmentIndex % allSegments.Count;
        if (sStart < 0) sStart += allSegments.Count;
        if (sEnd < 0) sEnd += allSegments.Count;

        // Build list of segments to iterate, with sub-segment clipping for first and last
        var iterSegments = new List<(int SegIdx, float TStart, float TEnd)>();
        // Example with 4 segments, sStart=sEnd=2, start T 0.7 and end T 0.3: the slices are
        // (2,0.7,1), (3,0,1), (0,0,1), (1,0,1) and (2,0,0.3).
        if (sStart == sEnd && inset.Start.T > inset.End.T)
        {
            // Wrapping: inset span starts and ends on the same segment and runs around the whole outline
            iterSegments.Add((sStart, inset.Start.T, 1f));
            int seg = (sStart + 1) % allSegments.Count;
            while (seg != sStart)
            {
                iterSegments.Add((seg, 0f, 1f));
                seg = (seg + 1) % allSegments.Count;
            }
            iterSegments.Add((sEnd, 0f, inset.End.T));
        }
        else
        {
            // Standard: iterate forward from SStart to SEnd with subclipping
            int seg = sStart;
            // Bounds the walk to total+1 slices. Example with 4 segments, sStart=3 and sEnd=1: the
            // slices are 3 from its start T, 0 in full, and 1 up to its end T.
            int safeCounter = allSegments.Count + 1;
            while (safeCounter-- > 0)
            {
                bool isFirst = seg == sStart;
                bool isLast = seg == sEnd;
                float tS = isFirst ? inset.Start.T : 0f;
                float tE = isLast ? inset.End.T : 1f;
                iterSegments.Add((seg, tS, tE));
                if (isLast)
                    break;
                seg = (seg + 1) % allSegments.Count;
            }
        }

        // Wall-top offset per source slice
        foreach (var (segIdx, tA, tB) in iterSegments)
        {
            var segCubic = SourceSpanOffsetter.EntitySegmentToCubic(allSegments[segIdx]);
            // An empty slice is skipped, for example an end that lies at t=0 of its segment.
            if (tB <= tA)
                continue;

            // The exact offset endpoints of this slice. They anchor the fold fit and the fallback
            // cubic, and they are what the seam check compares.
            var (tanA, normA) = GetCurveFrameAtTOnSegment(source, segIdx, tA, signedSide);
            var (tanB, normB) = GetCurveFrameAtTOnSegment(source, segIdx, tB, signedSide);
            Vector2 offA = ToVec(InterpolateSegment(source, segIdx, tA)) + E * normA;
            Vector2 offB = ToVec(InterpolateSegment(source, segIdx, tB)) + E * normB;

            bool folding = false;
            // Fold check over 12 evenly spaced parameters of the slice. Points where the
            // derivative vanishes are skipped because curvature is undefined there.
            float invE = 1f / E;
            for (int k = 0; k <= 11; k++)
            {
                float tt = tA + (tB - tA) * k / 11f;
                var deriv = segCubic.EvalDerivative(tt);
                if (!(deriv.Length() < 1e-9f) && segCubic.SignedCurvatureAt(tt) * wallDangerSign > invE)
                {
                    folding = true;
                    break;
                }
            }

            float srcChord = (ToVec(InterpolateSegment(source, segIdx, tB)) - ToVec(InterpolateSegment(source, segIdx, tA))).Length();
            // Slices whose source chord is under 0.15 units are fitted with a single cubic instead
            // of being handed to the offsetter.
            bool microSegment = srcChord < 0.15f;

            CubicBezier[] sliceCubics;
            if (folding || microSegment)
            {
                // One cubic whose ends are fixed at the true offset endpoints and whose inner
                // controls are fitted by least squares to the sampled true offset.
                sliceCubics = new[] { FitFoldCubicToTrueOffset(offA, offB, tanA, tanB, source, segIdx, tA, tB, signedSide, E) };
            }
            else
            {
                var offset = YangHuangOffset.OffsetPartial(segCubic, tA, tB, signedSide, E, tolerance, 6);
                // Only a converged, non-empty offset is accepted, and only it updates the running
                // error. Otherwise the first failing segment is recorded and a plain cubic spans
                // the offset endpoints.
                if (offset.Converged && offset.Cubics.Length != 0)
                {
                    sliceCubics = offset.Cubics;
                    if (offset.MaxPerpendicularError > runningMaxErr)
                        runningMaxErr = offset.MaxPerpendicularError;
                }
                else
                {
                    allConverged = false;
                    if (failingSegIdx < 0)
                        failingSegIdx = segIdx;
                    sliceCubics = new[] { SmoothTransitionCubic(offA, offB, tanA, tanB) };
                }
            }

            // Seam between the previous slice and this one
            if (wallTopCubics.Count > 0)
            {
                // Slices meet at source junctions. Where the source tangent breaks, the two
                // offsets' end points differ by roughly E times the angle of the break.
                var prev = wallTopCubics[wallTopCubics.Count - 1];
                Vector2 chainEnd = prev.p3;
                Vector2 nextStart = sliceCubics[0].p0;
                float gapSq = (chainEnd - nextStart).LengthSquared();
                // Gaps up to 1e-6 units (squared 1e-12) count as already joined.
                if (gapSq > 1e-12f)
                {
                    Vector2 endTan = SeamEndTangent(prev);
                    Vector2 startTan = SeamStartTangent(sliceCubics[0]);
                    bool sameDirection = Vector2.Dot(endTan, startTan) > 0f;
                    // A weld needs a gap no larger than 0.005 units (squared 2.5e-5) and tangents
                    // that do not oppose. Example: a 0.004 gap with agreeing tangents is welded; a
                    // 0.01 gap, or tangents pointing apart, gets a straight bevel bridge.
                    bool weld = gapSq <= 2.5e-5f && sameDirection;
                    // Trace only: reports the tangent break in degrees and the gap times 1000,
                    // labelled mil, together with the chosen action.
                    if (WrapEdgeTrace.IsEnabled)
                    {
                        float endLen = endTan.Length();
                        float startLen = startTan.Length();
                        float cosBreak = endLen > 1e-9f && startLen > 1e-9f
                            ? Math.Clamp(Vector2.Dot(endTan, startTan) / (endLen * startLen), -1f, 1f)
                            : 1f;
                        float breakDeg = MathF.Acos(cosBreak) * 180f / MathF.PI;
                        float gapMil = MathF.Sqrt(gapSq) * 1000f;
                        string action = weld ? "WELD (near-G1 seam → one vertex)"
                            : sameDirection ? "BEVEL (corner: gap>band)"
                            : "BEVEL (fold cusp: tangents oppose)";
                        WrapEdgeTrace.Log("WE:TabAssembler",
                            $"  seam@seg[{segIdx}] tA={tA:F3}: sourceTangentBreak={breakDeg:F3}° " +
                            $"gap={gapMil:F3}mil (E·Δθ) chainEnd=({chainEnd.X:F4},{chainEnd.Y:F4}) " +
                            $"nextStart=({nextStart.X:F4},{nextStart.Y:F4}) → {action}");
                    }
                    if (weld)
                    {
                        var first = sliceCubics[0];
                        Vector2 shift = chainEnd - first.p0;
                        // The start and first control point move by the same shift, so the slice's
                        // starting tangent keeps its direction and length while its start snaps
                        // onto the chain.
                        sliceCubics[0] = new CubicBezier(chainEnd, first.p1 + shift, first.p2, first.p3);
                    }
                    else
                    {
                        // A straight bridge from the chain end to the next slice's start keeps the
                        // outline connected across a corner or fold cusp.
                        wallTopCubics.Add(CubicBezierExtensions.FromLine(chainEnd, nextStart));
                    }
                }
            }

            int countBefore = wallTopCubics.Count;
            wallTopCubics.AddRange(sliceCubics);
            segmentCubicCounts.Add(wallTopCubics.Count - countBefore);

            if (WrapEdgeTrace.IsEnabled)
            {
                var chords = new StringBuilder();
                for (int j = 0; j < sliceCubics.Length; j++)
                {
                    if (j > 0)
                        chords.Append(' ');
                    chords.Append((sliceCubics[j].p3 - sliceCubics[j].p0).Length().ToString("F4"));
                }
                string microTag = srcChord < 0.15f && sliceCubics.Length > 1 ? " MICROSEG-SUBDIVIDED!"
                    : srcChord < 0.15f ? " MICROSEG" : "";
                WrapEdgeTrace.Log("DupAudit",
                    $"[DEBUG-dup2] wallTop slice seg[{segIdx}] t[{tA:F3},{tB:F3}] " +
                    $"srcChord={srcChord:F4} folding={folding} → {sliceCubics.Length} cubic(s) " +
                    $"chords=[{chords}]{microTag}");
            }
        }

        // Slices existed yet produced no cubics, so the wall top counts as not converged.
        if (iterSegments.Count > 0 && wallTopCubics.Count == 0)
            allConverged = false;

        // Bundles the wall top; only its Cubics are read again below.
        var wallTop = new SourceSpanOffsetter.WallTopResult
        {
            Cubics = wallTopCubics.ToArray(),
            SegmentCubicCounts = segmentCubicCounts.ToArray(),
            MaxPerpendicularError = runningMaxErr,
            Converged = allConverged,
            FailingSegmentIndex = failingSegIdx
        };

        // Build result cubics
        var cubics = new List<CubicBezier>(wallTop.Cubics.Length + 8);

        // Outward transition from the source vertex to the wall-top start.
        Vector2 startKink = sharpInsetCorner ? V_a : innerStart;
        // Outward chain: an optional inner quarter fillet from V_a, a transition rising along
        // N_va, then an optional outer corner onto the wall top at kinkStart. With a sharp outer
        // corner the rise runs straight to kinkStart and arrives along the offset normal there.
        Vector2 endKink = sharpOutsetCorner ? kinkStart : outerLeftWallTop;
        if (!sharpInsetCorner)
        {
            // Quarter fillet from V_a, leaving along T_va and arriving at innerStart along N_va.
            cubics.Add(KappaCubic(V_a, innerStart, T_va, N_va, rI));
        }
        Vector2 startKinkDir = sharpOutsetCorner ? n_at_insetSStart : N_va;
        cubics.Add(SmoothTransitionCubic(startKink, endKink, N_va, startKinkDir));
        if (!sharpOutsetCorner)
        {
            // Outer corner from the end of the rise to the wall-top start, leaving along N_va and
            // arriving along the source tangent at the inset start.
            cubics.Add(SmoothTransitionCubic(outerLeftWallTop, kinkStart, N_va, Q_start));
        }

        // Wall-top fit
        cubics.AddRange(wallTop.Cubics);

        // Transition from wall-top end back to the source vertex.
        Vector2 endKink2 = sharpOutsetCorner ? kinkEnd : outerRightWallTop;
        // Return chain, the mirror of the outward one: from the wall-top end down along -N_vb to
        // V_b, or to innerEnd and then through the inner fillet to V_b.
        Vector2 startKink2 = sharpInsetCorner ? V_b : innerEnd;
        if (!sharpOutsetCorner)
        {
            // Outer corner leaving the wall top along the source tangent at the inset end and
            // turning down to -N_vb.
            cubics.Add(SmoothTransitionCubic(kinkEnd, outerRightWallTop, Q_end, -N_vb));
        }
        Vector2 endKinkDir = sharpOutsetCorner ? -n_at_insetSEnd : -N_vb;
        cubics.Add(SmoothTransitionCubic(endKink2, startKink2, endKinkDir, -N_vb));
        if (!sharpInsetCorner)
        {
            // Inner fillet leaving innerEnd downward and arriving at V_b along T_vb, where the
            // source closure begins.
            cubics.Add(KappaCubic(innerEnd, V_b, -N_vb, T_vb, rI));
        }

        // Counted before the closure is appended; the closure then runs from V_b back to V_a along
        // the source.
        int outwardCubicCount = cubics.Count;

        // Source closure
        EmitReverseSourceClose(cubics, source, span);

        // ----- DEBUG: diagnostic logging -----
        WrapEdgeTrace.Log("WE:TabAssembler",
            $"Assemble: E={E:F4} Ri={rI:F4} Ro={rO:F4} signedSide={signedSide} " +
            $"sharpIn={sharpInsetCorner} sharpOut={sharpOutsetCorner} " +
            $"N_va=({N_va.X:F4},{N_va.Y:F4}) " +
            $"N_at_tlOut=({n_at_insetSStart.X:F4},{n_at_insetSStart.Y:F4}) " +
            $"N_at_trOut=({n_at_insetSEnd.X:F4},{n_at_insetSEnd.Y:F4}) " +
            $"N_vb=({N_vb.X:F4},{N_vb.Y:F4})");
        WrapEdgeTrace.Log("WE:TabAssembler",
            $"  V_a=({V_a.X:F4},{V_a.Y:F4}) V_b=({V_b.X:F4},{V_b.Y:F4})");
        WrapEdgeTrace.Log("WE:TabAssembler",
            $"  leftWallTopOut=({outerLeftWallTop.X:F4},{outerLeftWallTop.Y:F4}) " +
            $"tlOut=({kinkStart.X:F4},{kinkStart.Y:F4}) " +
            $"trOut=({kinkEnd.X:F4},{kinkEnd.Y:F4}) " +
            $"rightWallTopOut=({outerRightWallTop.X:F4},{outerRightWallTop.Y:F4})");
        WrapEdgeTrace.Log("WE:TabAssembler",
            $"  wallTop: {wallTopCubics.Count} cubics converged={allConverged} " +
            $"maxErr={runningMaxErr:F5}");

        // Curvature sign analysis of the first inset source segment
        var segs = AllSegments(source);
        // Diagnostic only: samples the curvature of the first inset segment at 11 parameters and
        // logs whether the strongest curvature on the danger side has a radius below E. Nothing
        // below reads this WOULD_REFUSE value.
        var srcC = SourceSpanOffsetter.EntitySegmentToCubic(segs[inset.Start.SegmentIndex]);
        {
            var curvStr = new StringBuilder();
            curvStr.Append($"  source seg[{inset.Start.SegmentIndex}] κ-signed: ");
            float worst = 0f;
            int worstK = 0;
            for (int k = 0; k <= 10; k++)
            {
                float tt = k / 10f;
                float raw = srcC.SignedCurvatureAt(tt);
                curvStr.Append($"{tt:F1}={raw:+0.0;-0.0;0.0} ");
                if (MathF.Abs(raw) > MathF.Abs(worst)) { worst = raw; worstK = k; }
            }
            WrapEdgeTrace.Log("WE:TabAssembler", curvStr.ToString());
            // Log the WOULD_REFUSE decision
            int dangerSign = (int)signedSide;
            bool inDanger = (worst * dangerSign) > 0f;
            float Rworst = MathF.Abs(worst) > 1e-9f ? 1f / MathF.Abs(worst) : float.PositiveInfinity;
            WrapEdgeTrace.Log("WE:TabAssembler",
                $"  curvature analysis: signedSide={signedSide:+0;-0;0} dangerSign={dangerSign:+0;-0;0} " +
                $"worst κ_signed={worst:F3} @ t={worstK*0.1f:F1} " +
                $"|R_worst|={Rworst:F4} vs E={E:F4} " +
                $"inDangerDirection={inDanger} " +
                $"WOULD_REFUSE={inDanger && Rworst < E}");
        }

        // Final cubic dump
        for (int i = 0; i < cubics.Count; i++)
        {
            // The dump flags any join where a cubic starts more than 0.001 units from the previous
            // cubic's end.
            var c = cubics[i];
            // Detect gap between consecutive cubics
            string gapStr = "";
            if (i > 0)
            {
                var prevEnd = cubics[i - 1].p3;
                var gap = c.p0 - prevEnd;
                float gapDist = gap.Length();
                if (gapDist > 0.001f)
                    gapStr = $" GAP={gapDist:F4}!";
            }
            WrapEdgeTrace.Log("WE:TabAssembler",
                $"  cubic[{i}] p0=({c.p0.X:F4},{c.p0.Y:F4}) p1=({c.p1.X:F4},{c.p1.Y:F4}) " +
                $"p2=({c.p2.X:F4},{c.p2.Y:F4}) p3=({c.p3.X:F4},{c.p3.Y:F4}) chord={(c.p3-c.p0).Length():F4}{gapStr}");
        }

        // Build corner positions for solid marker dots at corner transitions
        var cornerList = new List<PointF>(6);
        // Markers follow the outline's traversal order. Their count is 6 when both corners are
        // rounded, 4 when exactly one kind is sharp, and 2 (just the wall-top ends) when both are
        // sharp.
        if (!sharpInsetCorner)
            cornerList.Add(new PointF(innerStart.X, innerStart.Y));
        if (!sharpOutsetCorner)
        {
            cornerList.Add(new PointF(outerLeftWallTop.X, outerLeftWallTop.Y));
            cornerList.Add(new PointF(kinkStart.X, kinkStart.Y));
            cornerList.Add(new PointF(kinkEnd.X, kinkEnd.Y));
            cornerList.Add(new PointF(outerRightWallTop.X, outerRightWallTop.Y));
        }
        else
        {
            cornerList.Add(new PointF(kinkStart.X, kinkStart.Y));
            cornerList.Add(new PointF(kinkEnd.X, kinkEnd.Y));
        }
        if (!sharpInsetCorner)
            cornerList.Add(new PointF(innerEnd.X, innerEnd.Y));

        // Converged and FailingSegmentIndex describe the wall top only; the corner transitions and
        // the closure have no failure state.
        return new TabOutline
        {
            Cubics = cubics.ToArray(),
            MaxWallTopError = runningMaxErr,
            Converged = allConverged,
            FailingSegmentIndex = failingSegIdx,
            OutwardCubicCount = outwardCubicCount,
            CornerPositions = cornerList.ToArray()
        };
    }

    // ------------------------------------------------------------------
    // SKPath assembly (with boolean union to produce the unified outline)
    // ------------------------------------------------------------------

    public static SKPath AssembleAsSKPath(Entity source, OutlineSpan span, float extension, float filletRadius,
                                           bool inward, float tolerance)
    {
        // Single-radius form of the path builder; the same fillet radius is used for both corners.
        return AssembleAsSKPath(source, span, extension, filletRadius, filletRadius, inward, tolerance);
    }

    public static SKPath AssembleAsSKPath(Entity source, OutlineSpan span, float extension, float rInner, float rOuter,
                                           bool inward, float tolerance = 0.001f)
    {
        // A refused tab yields an empty path. Either way the caller receives a new SKPath and owns
        // its disposal.
        var result = Assemble(source, span, extension, rInner, rOuter, inward, tolerance);
        var main = new SKPath { FillType = SKPathFillType.Winding };
        if (result.Cubics.Length == 0)
            return main;

        // Cubics that did not converge are still drawn; the only effect is the trace message.
        if (!result.Converged)
        {
            WrapEdgeTrace.Log("WE:TabAssembler",
                $"AssembleAsSKPath: Converged=false (failing seg={result.FailingSegmentIndex}, " +
                $"maxErr={result.MaxWallTopError:F5}) — emitting best-effort cubics " +
                $"({result.Cubics.Length} cubics) anyway.");
        }

        // Each CubicTo continues from the current point, so every cubic's own p0 is dropped. The
        // path relies on the chain being connected, which the seam handling and the closure's
        // snapped ends provide.
        var c0 = result.Cubics[0];
        main.MoveTo(c0.p0.X, c0.p0.Y);
        foreach (var c in result.Cubics)
        {
            main.CubicTo(c.p1.X, c.p1.Y,
                         c.p2.X, c.p2.Y,
                         c.p3.X, c.p3.Y);
        }
        main.Close();

        var union = new SKPath { FillType = SKPathFillType.Winding };
        // Uniting the path with itself under Winding fill turns self-overlaps, such as those left
        // by folds or bevels, into one outline. If Op fails or the result is empty, the un-united
        // path is returned and the spare path is disposed.
        if (main.Op(main, SKPathOp.Union, union) && !union.IsEmpty)
        {
            main.Dispose();
            return union;
        }

        union.Dispose();
        return main;
    }

    // ------------------------------------------------------------------
    // Internal state: frames, offset spans
    // ------------------------------------------------------------------

    private static float ComputeOutwardSignedSide(Entity source, OutlineSpan span, bool inward)
    {
        // Shoelace sum over the vertices: twice the signed area. Example: the square
        // (0,0),(1,0),(1,1),(0,1) sums to 2, which is positive, so outward is -1 and inward is +1.
        // With fewer than 3 vertices outward defaults to +1.
        float area = 0f;
        int n = source.myVerticies.Count;
        if (n < 3)
            return inward ? -1f : 1f;
        for (int vi = 0; vi < n; vi++)
        {
            var a = source.myVerticies[vi].Position;
            var b = source.myVerticies[(vi + 1) % n].Position;
            area += a.X * b.Y - b.X * a.Y;
        }

        float outwardSign = area > 0f ? -1f : 1f;
        return inward ? -outwardSign : outwardSign;
    }

    private static (Vector2 tangent, Vector2 normal) GetCurveFrameAtSpanEndpoint(
        Entity source, SpanEndpoint sp, float signedSide)
    {
        return GetCurveFrameAtTOnSegment(source, sp.SegmentIndex, sp.T, signedSide);
    }

    /// <summary>
    /// An end with T at or below 1e-4 lies at the start of its segment. The previous segment's
    /// frame at t=1 gives the tangent arriving at that point. Example: an end at (3, 0) uses
    /// segment 2 at t=1, and segment 0 wraps to the last segment.
    /// </summary>
    private static (Vector2 tangent, Vector2 normal) GetWrappedSegmentFrameAtSpanEnd(
        Entity source, SpanEndpoint end, float signedSide)
    {
        if (end.T > 1e-4f)
            return GetCurveFrameAtTOnSegment(source, end.SegmentIndex, end.T, signedSide);

        int totalSegs = AllSegments(source).Count;
        if (totalSegs == 0)
            return GetCurveFrameAtTOnSegment(source, end.SegmentIndex, end.T, signedSide);

        int prevSeg = ((end.SegmentIndex - 1) % totalSegs + totalSegs) % totalSegs;
        return GetCurveFrameAtTOnSegment(source, prevSeg, 1f, signedSide);
    }

    /// <summary>
    /// t is kept within 1e-4 of the ends so the derivative is taken just inside the segment. The
    /// normal is signedSide times the tangent turned left. Unlike InterpolateSegment the index is
    /// not wrapped: out-of-range indices, an empty outline and zero derivatives all get the fixed
    /// frame of tangent +x and normal (0, signedSide).
    /// </summary>
    private static (Vector2 tangent, Vector2 normal) GetCurveFrameAtTOnSegment(
        Entity source, int segIdx, float t, float signedSide)
    {
        var segments = AllSegments(source);
        int totalSegs = segments.Count;
        if (totalSegs == 0 || segIdx < 0 || segIdx >= totalSegs)
            return (new Vector2(1f, 0f), new Vector2(0f, signedSide));

        var c = SourceSpanOffsetter.EntitySegmentToCubic(segments[segIdx]);
        t = MathF.Max(1e-4f, MathF.Min(1f - 1e-4f, t));
        var teRaw = c.EvalDerivative(t);
        float lenRaw = teRaw.Length();
        if (lenRaw < 1e-9f)
            return (new Vector2(1f, 0f), new Vector2(0f, signedSide));

        var te = teRaw / lenRaw;
        // Counterclockwise rotate: (-te.Y, te.X)
        var no = signedSide * new Vector2(-te.Y, te.X);
        return (te, no);
    }

    /// <summary>
    /// Wraps any segment index onto the outline and clamps t to [0,1]; an outline with no segments
    /// gives the origin.
    /// </summary>
    private static PointF InterpolateSegment(Entity source, int segIdx, float t)
    {
        var segments = AllSegments(source);
        if (segments.Count == 0)
            return new PointF(0f, 0f);

        int idx = ((segIdx % segments.Count) + segments.Count) % segments.Count;
        var c = SourceSpanOffsetter.EntitySegmentToCubic(segments[idx]);
        var p = c.Eval(MathF.Max(0f, MathF.Min(1f, t)));
        return new PointF(p.X, p.Y);
    }

    /// <summary>
    /// Refines an inset corner's source position.
    /// Finds the source position P with outward normal N such that
    ///   dot[P + (E - Ro)·N - V_pick, T_pick] = side·(Ri + Ro).
    /// Walks along the source from the initial position and bisects once the residual changes sign.
    /// </summary>
    private static (int seg, float t) RefineInsetByInscribedCircle(
        Entity source, int initialSegIdx, float initialT,
        Vector2 V_pick, Vector2 T_pick, int side,
        float Ri, float Ro, float E, float signedSide)
    {
        // With no outer radius or no extension there is no circle to fit, so the start position is
        // returned as it is.
        if (Ro < 1e-6f || E < 1e-6f)
            return (initialSegIdx, initialT);

        var segments = AllSegments(source);
        int total = segments.Count;
        if (total == 0)
            return (initialSegIdx, initialT);

        // side is +1 at the span start, which puts the point Ri+Ro ahead of V_a along T_va, and -1
        // at the end, which puts it Ri+Ro behind V_b along T_vb.
        float target = side * (Ri + Ro);

        // residual(segIdx, t) = dot[P(s) + (E - Ro)·N(s) - V_pick, T_pick] - target
        // where P(s) = source position at (segIdx, t), N(s) = outward normal at (segIdx, t)
        float Eval(int segI, float tt)
        {
            var P = ToVec(InterpolateSegment(source, segI, tt));
            var (_, n) = GetCurveFrameAtTOnSegment(source, segI, tt, signedSide);
            var D = P + (E - Ro) * n - V_pick;
            return Vector2.Dot(D, T_pick) - target;
        }

        float fInit = Eval(initialSegIdx, initialT);
        if (MathF.Abs(fInit) < 1e-6f)
            return (initialSegIdx, initialT);

        // Choose the walk direction from the sign of the initial residual
        int dir = fInit < 0f ? +1 : -1;

        // A negative residual walks forward along the source, a positive one backward, in steps of
        // 10% of Ro with a floor of 1e-4. The 200-step cap limits the search to about 20·Ro of
        // arc; without a sign change the start position is returned.
        float arcStep = MathF.Max(Ro * 0.1f, 1e-4f);

        // Simple linear walk with bracket detection + bisection refinement
        int baseSeg = ((initialSegIdx % total) + total) % total;
        float curT = initialT;

        // Walk to find sign change
        float prevF = fInit;
        int prevSeg = baseSeg;
        float prevT = curT;

        for (int i = 0; i < 200; i++)
        {
            var (nextSeg, nextT) = AdvanceByArcAcrossSegments(source, baseSeg, curT, dir * arcStep);
            // No movement means the arc walk could not advance, so the search stops.
            if (nextSeg == baseSeg && MathF.Abs(nextT - curT) < 1e-8f)
                break; // clamped at boundary

            float curF = Eval(nextSeg, nextT);
            // A sign change brackets the root. Within one segment, 30 bisections on t refine it. A
            // bracket that crosses a segment junction returns the far point unrefined.
            if (prevF * curF <= 0f)
            {
                // Bracket [prev, cur]; bisection-refine
                if (nextSeg == prevSeg)
                {
                    float a = MathF.Min(prevT, nextT);
                    float b = MathF.Max(prevT, nextT);
                    // fa holds the residual at the lower bracket end a, whichever of the two
                    // points that was.
                    float fa = a == prevT ? prevF : curF;
                    for (int j = 0; j < 30; j++)
                    {
                        float mid = 0.5f * (a + b);
                        float fm = Eval(nextSeg, mid);
                        if (MathF.Abs(fm) < 1e-7f) return (nextSeg, mid);
                        if (fa * fm <= 0f) b = mid;
                        else { a = mid; fa = fm; }
                    }
                    return (nextSeg, 0.5f * (a + b));
                }
                return (nextSeg, nextT);
            }

            prevSeg = nextSeg;
            prevT = nextT;
            prevF = curF;
            baseSeg = nextSeg;
            curT = nextT;
        }

        // No sign change in bounded walk; return initial (best-effort)
        return (initialSegIdx, initialT);
    }

    /// <summary>
    /// Quick check for an inward offset fold in the endpoint zones of the span.
    /// </summary>
    public static bool WouldInwardOffsetFold(Entity source, OutlineSpan span, float extension)
    {
        // Runs the same endpoint-zone fold check that makes Assemble refuse an inward tab, so true
        // means Assemble would return an empty outline; an extension of zero or less never folds.
        if (extension <= 0f) return false;
        float signedSide = ComputeOutwardSignedSide(source, span, inward: true);
        return DetectsOffsetFoldInSpan(source, span, extension, signedSide, restrictToEndpointZones: true);
    }

    /// <summary>
    /// Fold detection across the ENTIRE span, without restricting to endpoint zones.
    /// Any source location along the span that would fold from a tab of size E
    /// (κ_signed·danger > 1/E) counts as a fold.
    /// </summary>
    public static bool HasOffsetFoldAnywhereInSpan(Entity source, OutlineSpan span, float extension, bool inward)
    {
        // Same curvature test as the refusal check, but every part of the span counts, not only
        // the segments holding the endpoints.
        if (extension <= 0f) return false;
        float signedSide = ComputeOutwardSignedSide(source, span, inward);
        return DetectsOffsetFoldInSpan(source, span, extension, signedSide, restrictToEndpointZones: false);
    }

    private static bool DetectsOffsetFoldInSpan(Entity source, OutlineSpan span, float E, float signedSide,
                                                  bool restrictToEndpointZones = true)
    {
        // dangerSign picks the curvature sign that folds on the offset side; with a zero side
        // nothing can fold.
        if (E <= 1e-6f) return false;
        float invE = 1f / E;
        int dangerSign = System.Math.Sign(signedSide);
        if (dangerSign == 0) return false;

        var segments = AllSegments(source);
        int total = segments.Count;
        if (total == 0) return false;

        int startSeg = ((span.Start.SegmentIndex % total) + total) % total;
        int endSeg = ((span.End.SegmentIndex % total) + total) % total;

        // Per-segment diagnostic logging when tracing is enabled.
        bool trace = WrapEdgeTrace.IsEnabled;
        bool hadTrigger = false;
        int worstTriggerSeg = -1;
        float worstTriggerT = 0f;
        float worstTriggerSignedCurv = 0f;
        float worstTriggerSpeed = 0f;

        int curSeg = startSeg;
        int guard2 = total + 1;
        // A span that starts and ends on one segment with start T after end T runs around the
        // whole outline.
        bool wrapping = startSeg == endSeg && span.Start.T > span.End.T;
        while (guard2-- > 0)
        {
            // guard2 equals total only during the first pass, so atStart marks just the first
            // visit. In the wrapping case atEnd is held off on that first visit, so the walk goes
            // around and checks the end part when it returns.
            bool atStart = curSeg == startSeg && guard2 == total;
            bool atEnd = curSeg == endSeg && !(wrapping && atStart);

            // Gate: endpoint-zone crossings ALWAYS checked; mid-span crossings
            // only checked when restrictToEndpointZones is false (HasOffsetFold path).
            bool inZone = !restrictToEndpointZones || atStart || atEnd;

            // Endpoint segments are sampled only over their in-span part; the segments between are
            // sampled in full.
            float tStart = atStart ? span.Start.T : 0f;
            float tEnd = atEnd ? span.End.T : 1f;
            // An empty range on a middle segment is skipped; an empty range on the end segment
            // stops the walk.
            if (tEnd <= tStart && !atEnd)
            {
                curSeg = (curSeg + 1) % total;
                continue;
            }
            if (tEnd <= tStart) break;

            var c = SourceSpanOffsetter.EntitySegmentToCubic(segments[curSeg]);
            float segMaxDanger = float.NegativeInfinity;
            float segMaxDangerT = 0f;
            float segMaxDangerSpeed = 0f;
            float segMaxDangerSignedCurv = 0f;

            const int ZONE_SAMPLES = 24;
            // 25 samples per segment range, including both ends.
            for (int k = 0; k <= ZONE_SAMPLES; k++)
            {
                float tt = tStart + (tEnd - tStart) * k / (float)ZONE_SAMPLES;
                var te = c.EvalDerivative(tt);
                float speed = te.Length();
                if (speed < 1e-9f) continue;
                float signedCurv = c.SignedCurvatureAt(tt);
                float dangerScore = signedCurv * dangerSign;
                if (dangerScore > segMaxDanger)
                {
                    segMaxDanger = dangerScore;
                    segMaxDangerT = tt;
                    segMaxDangerSpeed = speed;
                    segMaxDangerSignedCurv = signedCurv;
                }

                // REFUSE when κ·danger > 1/E AND in an endpoint zone (or
                // mid-span when restrictToEndpointZones == false).
                if (!hadTrigger && inZone && dangerScore > invE)
                {
                    // The first sample past 1/E in a checked zone decides the result. Without
                    // tracing the method returns at once; with tracing it keeps scanning to log
                    // every segment, but the answer stays true.
                    hadTrigger = true;
                    worstTriggerSeg = curSeg;
                    worstTriggerT = tt;
                    worstTriggerSignedCurv = signedCurv;
                    worstTriggerSpeed = speed;
                    if (!trace) return true;
                }
            }
            if (trace && segMaxDanger > float.NegativeInfinity)
            {
                float R = MathF.Abs(segMaxDangerSignedCurv) > 1e-9f ? (1f / MathF.Abs(segMaxDangerSignedCurv)) : float.PositiveInfinity;
                float chordLen = (c.p3 - c.p0).Length();
                float bPrime0 = c.EvalDerivative(0f).Length();
                float bPrime1 = c.EvalDerivative(1f).Length();
                string zoneLabel = inZone ? "endpoint" : "mid-span";
                bool zoneWouldTrigger = segMaxDanger > invE;
                string zoneSuffix = inZone || !zoneWouldTrigger ? string.Empty
                    : "  (mid-span fold, allowed)";
                WrapEdgeTrace.Log("WE:Fold",
                    $"seg[{curSeg}] zone={zoneLabel} maxκ·danger={segMaxDanger:F3} @ t={segMaxDangerT:F3} " +
                    $"|R|={R:F4} speed={segMaxDangerSpeed:E2} κ_signed={segMaxDangerSignedCurv:F3} " +
                    $"chord={chordLen:F4} |B'(0)|={bPrime0:E2} |B'(1)|={bPrime1:E2}{zoneSuffix}");
            }
            // The end segment has been handled; otherwise the walk moves to the next segment,
            // bounded by guard2 to total+1 visits.
            if (atEnd) break;
            curSeg = (curSeg + 1) % total;
        }

        if (trace)
        {
            if (hadTrigger)
            {
                float R = MathF.Abs(worstTriggerSignedCurv) > 1e-9f ? (1f / MathF.Abs(worstTriggerSignedCurv)) : float.PositiveInfinity;
                WrapEdgeTrace.Log("WE:Fold",
                    $"REFUSE trigger: seg[{worstTriggerSeg}] t={worstTriggerT:F3} " +
                    $"κ_signed={worstTriggerSignedCurv:F3} |R|={R:F4} " +
                    $"speed={worstTriggerSpeed:E2} threshold=1/E={invE:F3} (E={E:F4}) " +
                    $"[endpoint-zone — tab structure would be malformed]");
            }
            else
            {
                WrapEdgeTrace.Log("WE:Fold",
                    $"PASS: no endpoint-zone sample exceeds 1/E={invE:F3} (E={E:F4}) " +
                    $"on segs [{startSeg}..{endSeg}]");
            }
        }
        return hadTrigger;
    }

    /// <summary>
    /// Moves the start forward and the end backward along the outline by the given arcs. Nothing
    /// checks whether the two moved points pass each other.
    /// </summary>
    private static OutlineSpan InsetSpanByArc(Entity source, OutlineSpan original, float arcAtStart, float arcAtEnd)
    {
        var (newStartSeg, newStartT) = AdvanceByArcAcrossSegments(source, original.Start.SegmentIndex, original.Start.T, arcAtStart);
        var (newEndSeg, newEndT) = AdvanceByArcAcrossSegments(source, original.End.SegmentIndex, original.End.T, -arcAtEnd);
        var startPos = InterpolateSegment(source, newStartSeg, newStartT);
        var endPos = InterpolateSegment(source, newEndSeg, newEndT);
        return new OutlineSpan(source,
            new SpanEndpoint(newStartSeg, newStartT, startPos),
            new SpanEndpoint(newEndSeg, newEndT, endPos),
            false);
    }

    /// <summary>
    /// Crosses at most total+1 segments. Example with unit-length segments: starting at segment 0,
    /// t=0.5 with arc 1.2 uses about 0.5 on segment 0 and lands about 0.7 into segment 1. If the
    /// arc is not used up, the end of the last segment visited is returned.
    /// </summary>
    private static (int seg, float t) AdvanceByArcAcrossSegments(Entity source, int startSeg, float startT, float arcDelta)
    {
        var segments = AllSegments(source);
        if (segments.Count == 0) return (startSeg, startT);
        int total = segments.Count;
        int dir = arcDelta >= 0 ? +1 : -1;
        float absArc = MathF.Abs(arcDelta);
        int curSeg = ((startSeg % total) + total) % total;
        float curT = startT;
        for (int iter = 0; iter < total + 1; iter++)
        {
            var c = SourceSpanOffsetter.EntitySegmentToCubic(segments[curSeg]);
            float tNew = AdvanceTByArcSingleSegment(c, curT, dir, absArc, out float consumedArc);
            // A 1e-7 slack absorbs rounding so an arc used up exactly does not spill into the next
            // segment.
            if (consumedArc >= absArc - 1e-7f)
                return (curSeg, tNew);
            absArc -= consumedArc;
            if (dir > 0)
            {
                curSeg = (curSeg + 1) % total;
                curT = 0f;
            }
            else
            {
                curSeg = ((curSeg - 1) + total) % total;
                curT = 1f;
            }
        }
        return (curSeg, dir > 0 ? 1f : 0f);
    }

    /// <summary>
    /// Walks 32 equal parameter steps from startT toward the segment end in the given direction,
    /// adding chord lengths. The step where the total passes the target is interpolated linearly in
    /// t. Example: startT 0.5 moving forward tries 0.5 + i/32·0.5. If the segment runs out first,
    /// consumedArc reports the arc actually used and the segment end is returned.
    /// </summary>
    private static float AdvanceTByArcSingleSegment(CubicBezier cubic, float startT, int dir, float absArc, out float consumedArc)
    {
        const int N = 32;
        var startPt = cubic.Eval(startT);
        float tPrev = startT;
        Vector2 pPrev = startPt;
        float accumulatedArc = 0f;
        for (int i = 1; i <= N; i++)
        {
            float fraction = i / (float)N;
            float tCandidate = startT + dir * fraction * (dir > 0 ? (1f - startT) : startT);
            if (tCandidate < 0f) tCandidate = 0f;
            if (tCandidate > 1f) tCandidate = 1f;
            var ptCandidate = cubic.Eval(tCandidate);
            float dArc = (ptCandidate - pPrev).Length();
            accumulatedArc += dArc;
            if (accumulatedArc >= absArc)
            {
                float overshoot = accumulatedArc - absArc;
                float localChord = (ptCandidate - pPrev).Length();
                if (localChord < 1e-9f)
                {
                    consumedArc = absArc;
                    return tCandidate;
                }
                // frac is the share of the last chord still needed. An overshoot of a quarter of
                // that chord gives 0.75 of the way from tPrev to tCandidate.
                float frac = 1f - (overshoot / localChord);
                consumedArc = absArc;
                return tPrev + frac * (tCandidate - tPrev);
            }
            pPrev = ptCandidate;
            tPrev = tCandidate;
        }
        // The whole remaining segment is shorter than the requested arc; the caller subtracts
        // consumedArc and moves on.
        consumedArc = accumulatedArc;
        return dir > 0 ? 1f : 0f;
    }

    // ------------------------------------------------------------------
    // Corner geometry primitives
    // ------------------------------------------------------------------

    private static CubicBezier KappaCubic(Vector2 p0, Vector2 p3, Vector2 t0, Vector2 t3, float R)
    {
        // 0.5522848 is the well-known control-length factor for approximating a quarter circle
        // with a cubic. The result is a radius-R quarter arc when t0 and t3 are perpendicular unit
        // vectors with the right spacing between p0 and p3.
        var p1 = p0 + 0.5522848f * R * t0;
        var p2 = p3 - 0.5522848f * R * t3;
        return new CubicBezier(p0, p1, p2, p3);
    }

    /// <summary>
    /// Keeps a and b fixed and solves for p1 and p2 by least squares against the true offset. The 7
    /// samples are spread evenly in the slice's source parameter, not by arc length. T_a and T_b
    /// are used only by the fallback when the system is singular.
    /// </summary>
    private static CubicBezier FitFoldCubicToTrueOffset(
        Vector2 a, Vector2 b, Vector2 T_a, Vector2 T_b,
        Entity source, int segIdx, float tA, float tB, float signedSide, float E)
    {
        Span<float> b1a = stackalloc float[FOLD_FIT_SAMPLE_COUNT];
        Span<float> b2a = stackalloc float[FOLD_FIT_SAMPLE_COUNT];
        Span<float> residualX = stackalloc float[FOLD_FIT_SAMPLE_COUNT];
        Span<float> residualY = stackalloc float[FOLD_FIT_SAMPLE_COUNT];

        for (int k = 0; k < FOLD_FIT_SAMPLE_COUNT; k++)
        {
            float t = (k + 1f) / (FOLD_FIT_SAMPLE_COUNT + 1f);
            float oneMinusT = 1f - t;
            float b0 = oneMinusT * oneMinusT * oneMinusT;
            float b1 = 3f * oneMinusT * oneMinusT * t;
            float b2 = 3f * oneMinusT * t * t;
            float b3 = t * t * t;
            b1a[k] = b1;
            b2a[k] = b2;

            float tOnSegment = tA + (tB - tA) * t;
            var (_, n) = GetCurveFrameAtTOnSegment(source, segIdx, tOnSegment, signedSide);
            var pt = ToVec(InterpolateSegment(source, segIdx, tOnSegment));
            var trueOffset = pt + E * n;

            // Subtracting the fixed end points' Bernstein terms leaves the part that p1 and p2
            // must account for at each sample.
            residualX[k] = trueOffset.X - b0 * a.X - b3 * b.X;
            residualY[k] = trueOffset.Y - b0 * a.Y - b3 * b.Y;
        }

        float s11 = 0f, s12 = 0f, s22 = 0f;
        float sr1x = 0f, sr2x = 0f;
        float sr1y = 0f, sr2y = 0f;
        for (int k = 0; k < FOLD_FIT_SAMPLE_COUNT; k++)
        {
            float r1 = b1a[k], r2 = b2a[k];
            s11 += r1 * r1;
            s12 += r1 * r2;
            s22 += r2 * r2;
            sr1x += r1 * residualX[k];
            sr2x += r2 * residualX[k];
            sr1y += r1 * residualY[k];
            sr2y += r2 * residualY[k];
        }

        // Cramer's rule on the 2x2 normal equations; x and y share the same matrix and are solved
        // separately.
        float det = s11 * s22 - s12 * s12;
        if (MathF.Abs(det) < 1e-12f)
        {
            return SmoothTransitionCubic(a, b, T_a, T_b);
        }

        float invDet = 1f / det;
        float p1X = (s22 * sr1x - s12 * sr2x) * invDet;
        float p2X = (s11 * sr2x - s12 * sr1x) * invDet;
        float p1Y = (s22 * sr1y - s12 * sr2y) * invDet;
        float p2Y = (s11 * sr2y - s12 * sr1y) * invDet;

        return new CubicBezier(a, new Vector2(p1X, p1Y), new Vector2(p2X, p2Y), b);
    }

    /// <summary>
    /// Handles at one third of the chord along the given directions. With unit tangents pointing
    /// along the chord this gives a straight, evenly parameterised line. A zero chord returns a
    /// cubic collapsed onto its point.
    /// </summary>
    private static CubicBezier SmoothTransitionCubic(Vector2 a, Vector2 b, Vector2 tStart, Vector2 tEnd)
    {
        // Always emit a real cubic with non-degenerate controls.
        float chord = (b - a).Length();
        if (chord < 1e-9f)
            return new CubicBezier(a, a, b, b);

        float ctrl = chord / 3f;
        var c1 = a + ctrl * tStart;
        var c2 = b - ctrl * tEnd;
        return new CubicBezier(a, c1, c2, b);
    }

    /// <summary>
    /// Tangent at the END of a seam cubic (direction an offset curve leaves from).
    /// Uses the last control vector (p3 - p2) when it is well-defined, otherwise
    /// falls back to chord direction.
    /// </summary>
    private static Vector2 SeamEndTangent(CubicBezier c)
    {
        var v = c.p3 - c.p2;
        return v.LengthSquared() > 1e-20f ? v : c.p3 - c.p0;
    }

    /// <summary>
    /// Tangent at the START of a seam cubic (direction the offset curve enters at).
    /// Uses the first control vector (p1 - p0) when well-defined.
    /// </summary>
    private static Vector2 SeamStartTangent(CubicBezier c)
    {
        var v = c.p1 - c.p0;
        return v.LengthSquared() > 1e-20f ? v : c.p3 - c.p0;
    }

    /// <summary>
    /// Appends the source span traversed from its end back to its start, one reversed sub-cubic per
    /// touched segment, so the tab outline returns to where it began.
    /// </summary>
    private static void EmitReverseSourceClose(List<CubicBezier> output, Entity source, OutlineSpan span)
    {
        var allSegments = AllSegments(source);
        int total = allSegments.Count;
        if (total == 0) return;

        int startSeg = span.Start.SegmentIndex;
        int endSeg = span.End.SegmentIndex;

        var seq = new List<(int Seg, float TStart, float TEnd)>();

        // Wrapping case, walked backwards. Example with 4 segments, start and end on segment 2,
        // start T 0.7 and end T 0.3: (2,0,0.3), then 1, 0 and 3 in full, then (2,0.7,1).
        if (startSeg == endSeg && span.Start.T > span.End.T)
        {
            seq.Add((endSeg, 0f, span.End.T));
            int seg = (endSeg - 1 + total) % total;
            while (seg != startSeg)
            {
                seq.Add((seg, 0f, 1f));
                seg = (seg - 1 + total) % total;
            }
            seq.Add((startSeg, span.Start.T, 1f));
        }
        else
        {
            int seg = endSeg;
            int safeCounter = total + 1;
            bool isFirstIter = true;
            while (safeCounter-- > 0)
            {
                bool isFirst = isFirstIter;
                bool isLast = seg == startSeg;
                isFirstIter = false;
                float tS = isFirst ? span.End.T : 1f;
                float tE = isLast ? span.Start.T : 0f;
                // Each entry stores the lower parameter first. The loop below names the lower tB
                // and the higher tA.
                seq.Add((seg, tE, tS));
                if (isLast)
                    break;
                seg = (seg - 1 + total) % total;
            }
        }

        int firstAppended = output.Count;
        foreach (var (segIdx, tB, tA) in seq)
        {
            // Empty pieces are skipped, for example when the span ends at t=0 of its segment.
            if (tA <= tB) continue;

            var c = SourceSpanOffsetter.EntitySegmentToCubic(allSegments[segIdx]);
            float endT = tA;
            // Keeps the part after tB, then maps tA into that part's own parameter. Example:
            // tB=0.2 and tA=0.6 give endT=(0.6-0.2)/0.8=0.5.
            if (tB > 0f)
            {
                var (_, afterB) = c.SubdivideAtT(tB);
                c = afterB;
                endT = (tA - tB) / (1f - tB);
            }
            if (endT < 1f)
            {
                var (beforeE, _) = c.SubdivideAtT(endT);
                c = beforeE;
            }
            // Reversing the control points traverses the same piece backwards.
            c = new CubicBezier(c.p3, c.p2, c.p1, c.p0);
            output.Add(c);
        }
        int lastAppended = output.Count - 1;

        // The first and last closure points are pinned to the exact span end and start positions.
        // The closure then begins where the return chain ends at V_b and finishes at V_a, where
        // the outline began.
        if (firstAppended <= lastAppended)
        {
            var firstPt = new Vector2(span.End.Position.X, span.End.Position.Y);
            var lastPt = new Vector2(span.Start.Position.X, span.Start.Position.Y);
            var cf = output[firstAppended];
            output[firstAppended] = new CubicBezier(firstPt, cf.p1, cf.p2, cf.p3);
            var cl = output[lastAppended];
            output[lastAppended] = new CubicBezier(cl.p0, cl.p1, cl.p2, lastPt);
        }
    }

    /// <summary>
    /// Builds a fresh list on every call, and nearly every helper calls it again.
    /// </summary>
    private static List<EntitySegment> AllSegments(Entity e)
    {
        var listSeg = new List<EntitySegment>();
        foreach (var s in e.GetSegments())
            listSeg.Add(s);
        return listSeg;
    }

    /// <summary>
    /// Polyline estimate from 32 chords over [tStart, tEnd]; it never exceeds the true arc length.
    /// The index wraps, and an empty or reversed range gives 0.
    /// </summary>
    private static float SourceArcOnSegmentRange(Entity source, int segIdx, float tStart, float tEnd)
    {
        if (tEnd <= tStart) return 0f;
        var segments = AllSegments(source);
        int total = segments.Count;
        if (total == 0) return 0f;
        int idx = ((segIdx % total) + total) % total;
        var c = SourceSpanOffsetter.EntitySegmentToCubic(segments[idx]);
        const int STEPS = 32;
        float total2 = 0f;
        var prev = c.Eval(tStart);
        for (int i = 1; i <= STEPS; i++)
        {
            float tt = tStart + (tEnd - tStart) * i / (float)STEPS;
            var cur = c.Eval(tt);
            total2 += (cur - prev).Length();
            prev = cur;
        }
        return total2;
    }

    /// <summary>
    /// Measures the arc from the point to the end of its segment in the walk direction, then
    /// compares the unit tangents on both sides of that junction. A turn under about 30 degrees
    /// (cosine at least 0.866) returns float.MaxValue, meaning no limit; otherwise the arc to the
    /// corner is returned. Only this first junction is examined. Example: the midpoint of a 2-long
    /// straight segment meeting the next at 90 degrees gives about 1.
    /// </summary>
    private static float SafeArcUntilSharpCorner(Entity source, int segIdx, float t, int dir)
    {
        var segments = AllSegments(source);
        int total = segments.Count;
        if (total == 0)
            return float.MaxValue;

        // A point already at the segment end in the walk direction is moved onto the neighbouring
        // segment, so the arc measured is not zero.
        int seg = ((segIdx % total) + total) % total;
        // Snap to the neighbouring segment if at the very end of the current one
        if (dir > 0 && t >= 1f - 1e-6f) { seg = (seg + 1) % total; t = 0f; }
        else if (dir < 0 && t <= 1e-6f) { seg = (seg - 1 + total) % total; t = 1f; }

        var c = SourceSpanOffsetter.EntitySegmentToCubic(segments[seg]);

        float arcUntilCorner;
        if (dir > 0)
        {
            arcUntilCorner = SourceArcOnSegmentRange(source, seg, t, 1f);
            seg = (seg + 1) % total;
            t = 0f;
        }
        else
        {
            arcUntilCorner = SourceArcOnSegmentRange(source, seg, 0f, t);
            seg = (seg - 1 + total) % total;
            t = 1f;
        }

        // Tangent at the corner end of the current segment
        float tChord = dir > 0 ? 1f : 0f;
        var ttCandRaw = c.EvalDerivative(tChord);
        float lenCand = ttCandRaw.Length();
        if (lenCand < 1e-9f)
            return float.MaxValue;
        var ttCand = ttCandRaw / lenCand;
        // Walking backward, both tangents are negated, so their dot product matches a forward
        // comparison.
        if (dir < 0)
            ttCand = -ttCand;

        // Tangent of the adjacent segment at the shared vertex
        var opp = SourceSpanOffsetter.EntitySegmentToCubic(segments[seg]);
        var ttOppRaw = opp.EvalDerivative(t);
        float lenOpp = ttOppRaw.Length();
        if (lenOpp < 1e-9f)
            return float.MaxValue;
        var ttOpp = ttOppRaw / lenOpp;
        if (dir < 0)
            ttOpp = -ttOpp;

        // Smooth junction (dot product near 1) — no sharp corner
        const float cos30 = 0.866f;
        if (ttCand.X * ttOpp.X + ttCand.Y * ttOpp.Y >= cos30)
            return float.MaxValue;

        return arcUntilCorner;
    }

    private static float SafeArcByCurvatureRotation(Entity source, int segIdx, float t, int dir, float R, float E)
    {
        // Example: R/E=0.25 allows 2·asin(0.25), about 29 degrees (cosine near 0.875). R/E=0.5
        // reaches the cap of 1.047 rad (60 degrees, cosine 0.5), which also holds for any larger
        // ratio.
        float ratio = E > 1e-9f ? MathF.Min(1f, R / E) : 1f;
        // Allowed direction rotation: 2·asin(R/E), capped at about 60°.
        float thresholdCos = MathF.Cos(MathF.Min(1.047f, 2f * MathF.Asin(ratio)));

        var segments = AllSegments(source);
        int total = segments.Count;
        if (total == 0)
            return float.MaxValue;

        int seg = ((segIdx % total) + total) % total;
        if (dir > 0 && t >= 1f - 1e-6f) { seg = (seg + 1) % total; t = 0f; }
        else if (dir < 0 && t <= 1e-6f) { seg = (seg - 1 + total) % total; t = 1f; }

        // Direction at the entry point
        var c = SourceSpanOffsetter.EntitySegmentToCubic(segments[seg]);
        var teStart = c.EvalDerivative(t);
        float lenStart = teStart.Length();
        if (lenStart < 1e-9f)
            return float.MaxValue;
        // Despite its name, nStart is the unit tangent at the entry point, oriented along the
        // walk; later directions are compared against it.
        var nStart = (dir > 0 ? teStart : -teStart) / lenStart;

        float safeArc = 0f;
        int curSeg = seg;
        int guard = total + 1;
        float curT = t;
        while (guard-- > 0)
        {
            var cc = SourceSpanOffsetter.EntitySegmentToCubic(segments[curSeg]);
            float remaining = dir > 0 ? (1f - curT) : curT;
            // 64 samples per segment. The arc covered so far is returned at the first sample whose
            // direction has turned past the threshold.
            const int STEPS = 64;
            float dt = remaining / STEPS;
            if (dt <= 0f) break;

            float tStart = dir > 0 ? curT : 0f;
            float tEnd = dir > 0 ? 1f : curT;
            var prevPt = cc.Eval(tStart);
            int sub;
            for (sub = 1; sub <= STEPS; sub++)
            {
                float tt = dir > 0 ? tStart + dt * sub : tEnd - dt * sub;
                var pt = cc.Eval(tt);
                safeArc += (pt - prevPt).Length();
                prevPt = pt;
                var te = cc.EvalDerivative(tt);
                float len = te.Length();
                if (len < 1e-9f) continue;
                var n = (dir > 0 ? te : -te) / len;
                float dot = nStart.X * n.X + nStart.Y * n.Y;
                if (dot < thresholdCos)
                    return safeArc;
            }

            // Advance to next segment
            int nextSeg = dir > 0 ? (curSeg + 1) % total : (curSeg - 1 + total) % total;
            // The junction to the next segment is checked too, so a tangent break between segments
            // ends the safe arc there.
            var nextC = SourceSpanOffsetter.EntitySegmentToCubic(segments[nextSeg]);
            float entryT = dir > 0 ? 0f : 1f;
            var nextTe = nextC.EvalDerivative(entryT);
            float nextLen = nextTe.Length();
            if (nextLen > 1e-9f)
            {
                var nextN = (dir > 0 ? nextTe : -nextTe) / nextLen;
                float dot = nStart.X * nextN.X + nStart.Y * nextN.Y;
                if (dot < thresholdCos)
                    return safeArc;
            }
            curSeg = nextSeg;
            curT = entryT;
            // Returning to the entry segment without exceeding the threshold means no limit, so
            // float.MaxValue is returned.
            if (curSeg == seg) break; // completed full loop
        }

        return float.MaxValue;
    }

    /// <summary>
    /// Sums arc lengths from the span start to its end. When start and end share a segment with
    /// start T at or after end T, the first piece runs to t=1 and the walk goes around to finish on
    /// the return visit.
    /// </summary>
    private static float SourceSpanArcLength(Entity source, OutlineSpan span)
    {
        var segments = AllSegments(source);
        if (segments.Count == 0) return 0f;
        int total = segments.Count;
        int sStart = ((span.Start.SegmentIndex % total) + total) % total;
        int sEnd = ((span.End.SegmentIndex % total) + total) % total;

        float arc = 0f;
        int curSeg = sStart;
        int guard = total + 1;
        while (guard-- > 0)
        {
            bool atStart = curSeg == sStart && arc == 0f;
            bool atEnd = curSeg == sEnd;
            float tStart = atStart ? span.Start.T : 0f;
            float tEnd = atEnd ? span.End.T : 1f;
            if (atStart && atEnd && tEnd <= tStart)
            {
                tEnd = 1f;
                atEnd = false;
            }
            var c = SourceSpanOffsetter.EntitySegmentToCubic(segments[curSeg]);
            arc += CubicArcLengthBetween(c, tStart, tEnd);
            if (atEnd) break;
            curSeg = (curSeg + 1) % total;
        }
        return arc;
    }

    /// <summary>
    /// Polyline arc length from 32 equal parameter steps between tA and tB; it never exceeds the
    /// true length.
    /// </summary>
    private static float CubicArcLengthBetween(CubicBezier c, float tA, float tB)
    {
        const int N = 32;
        var prev = c.Eval(tA);
        float total = 0f;
        for (int i = 1; i <= N; i++)
        {
            float t = tA + (tB - tA) * (i / (float)N);
            var cur = c.Eval(t);
            total += (cur - prev).Length();
            prev = cur;
        }
        return total;
    }

    private static Vector2 ToVec(PointF p) => new Vector2(p.X, p.Y);
}
