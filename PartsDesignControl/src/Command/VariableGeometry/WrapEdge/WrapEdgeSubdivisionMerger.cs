#nullable enable

using System;
using System.Collections.Generic;
using System.Drawing;
using PartsDesignControl.Command.VariableGeometry.WrapEdge.Offset;

namespace PartsDesignControl.Command.VariableGeometry.WrapEdge;

// A stroked offset can come back as several consecutive cubics where one
// cubic was meant: each split joint is a vertex where two curves meet with
// G1 tangent continuity. This pass walks every such vertex, checks that the
// two neighbouring cubics are a de Casteljau split of one parent cubic, and
// if so fuses them back into that parent by inverting the split and
// removing the joint vertex.

internal static class WrapEdgeSubdivisionMerger
{
    // Tolerances. A residual that exceeds either gate keeps the entity
    // intact rather than risk altering it.
    //
    // Sin of the allowed angle between tangents (≈ 0.0573°).
    private const float G1_SIN_TOLERANCE = 0.001f;
    /// <summary>
    /// Arms shorter than this have no usable direction. The same floor gates the G1 test and the
    /// restore step.
    /// </summary>
    private const float TANGENT_MIN_MAGNITUDE = 1e-6f;

    // Refit (pass 2) sampling: samples taken on each original cubic for the
    // least-squares fit.
    private const int REFIT_SAMPLES_PER_CUBIC = 8;

    /// <summary>
    /// Fuse G1-continuous split cubics in <paramref name="entity"/> back into
    /// single cubics. Runs in place. Returns the number of merges performed.
    /// Safe to call on entities that already have no split joints — every
    /// candidate is verified against the reconstructed parent cubic before
    /// being committed, and rejected if the error tolerance is exceeded.
    /// Vertices at <paramref name="preservedPositions"/> are never merged away.
    /// </summary>
    public static int MergeSplitCubics(Entity entity, IReadOnlyCollection<PointF>? preservedPositions)
    {
        // A merge needs a prev, a joint and a next vertex, so fewer than three vertices never
        // merge.
        if (entity == null || entity.VertexCount < 3) return 0;

        int totalMerges = 0;
        int safetyCounter = 0;
        // Each successful merge deletes one vertex, so the loop can run at
        // most VertexCount times per entity. The extra guard is defensive.
        int maxPasses = Math.Max(8, entity.VertexCount);
        // maxPasses is fixed from the starting count. Passes stop early once one finds nothing to
        // merge.
        while (safetyCounter++ < maxPasses)
        {
            int mergesThisPass = MergeOnce(entity, preservedPositions);
            if (mergesThisPass == 0) break;
            totalMerges += mergesThisPass;
        }

        // VertexCount + totalMerges recovers the count before merging, since each merge removes
        // exactly one vertex.
        if (totalMerges > 0)
            WrapEdgeTrace.Log("07.5 Merger",
                $"merged {totalMerges} Skia-introduced split joint(s) " +
                $"in {safetyCounter} pass(es); rebuilt verts {entity.VertexCount + totalMerges} → {entity.VertexCount}");
        else
            WrapEdgeTrace.Log("07.5 Merger",
                "no merge candidates — rebuilt entity is verb-clean");

        return totalMerges;
    }

    private static int MergeOnce(Entity entity, IReadOnlyCollection<PointF>? preservedPositions)
    {
        int merges = 0;
        int probe = 0;

        int n = entity.VertexCount;
        bool closed = entity.IsClosed();
        // Open entities skip the first and last vertex, which lack a neighbour on one side. Closed
        // entities probe every vertex and wrap.
        int start = closed ? 0 : 1;

        // VertexCount changes after each successful merge. The probe offset
        // wraps around for closed entities so we still examine every
        // originally-existing junction as the vertex list shrinks.
        int totalProbes = 0;
        while (totalProbes < n)
        {
            // n is re-read on each iteration because merges shrink the list. Every iteration also
            // advances totalProbes, so the loop ends.
            n = entity.VertexCount;
            if (n < 3) break;

            int idx = closed ? (probe % n) : (probe + start);
            if (!closed && idx >= n - 1) break;

            if (TryMergeAt(entity, idx, preservedPositions))
            {
                merges++;
                totalProbes++;
                // After a merge the next vertex slides into this index, so we
                // intentionally do NOT advance `probe` — otherwise pairs of
                // adjacent split joints would cascade-skip.
            }
            else
            {
                probe++;
                totalProbes++;
            }
        }

        return merges;
    }

    private static bool TryMergeAt(Entity entity, int idx, IReadOnlyCollection<PointF>? preservedPositions)
    {
        int n = entity.VertexCount;
        if (n < 3) return false;

        // Neighbours wrap modulo n. On open entities idx stays in 1..n-2, so the wrap never fires
        // there.
        int prevIdx = (idx - 1 + n) % n;
        int nextIdx = (idx + 1) % n;

        Vertex prev = entity.myVerticies[prevIdx];
        Vertex v = entity.myVerticies[idx];
        Vertex next = entity.myVerticies[nextIdx];

        // Need both sides to be curves so each side has a control point we can
        // rebalance. `!= true` also rejects a missing vertex or vertex type.
        if (prev?.EgressType?.IsCurve != true ||
            v?.IngressType?.IsCurve != true ||
            v?.EgressType?.IsCurve != true ||
            next?.IngressType?.IsCurve != true)
        {
            // Expose the actual vertex types so a rejected candidate can be
            // diagnosed from the trace.
            if (prev != null && v != null && next != null)
                DbgLogClosePairReject("strict", idx, prev.Position, v.Position, next.Position,
                    $"side not curve (prevEgress={prev.EgressType} vIngress={v.IngressType} " +
                    $"vEgress={v.EgressType} nextIngress={next.IngressType})");
            return false;
        }

        if (prev.EgressControlPoint == null ||
            v.IngressControlPoint == null) return false;
        if (v.EgressControlPoint == null ||
            next.IngressControlPoint == null) return false;

        // Refuse to merge across a preserved anchor: its controls may be
        // collinear by intent, which looks exactly like a split joint.
        if (IsPreservedPosition(v.Position, preservedPositions))
        {
            DbgLogClosePairReject("strict", idx, prev.Position, v.Position, next.Position, "vertex is a PRESERVED anchor");
            return false;
        }

        // P0..P3 are the would-be parent's points and Q0/Q1 are the joint's own arms. The left
        // cubic is (P0, P1, Q0, V) and the right cubic is (V, Q1, P2, P3).
        var P0 = prev.Position;
        var P1 = prev.EgressControlPoint.Position;
        var Q0 = v.IngressControlPoint.Position;
        var V  = v.Position;
        var Q1 = v.EgressControlPoint.Position;
        var P2 = next.IngressControlPoint.Position;
        var P3 = next.Position;

        // The merge only makes sense if the two control arms at V are
        // collinear within the G1 tolerance and point the same way. If
        // either condition fails, this position is a natural break (corner,
        // cusp) and we must NOT merge.
        var ingressDir = new PointF(V.X - Q0.X, V.Y - Q0.Y);
        var egressDir  = new PointF(Q1.X - V.X, Q1.Y - V.Y);
        float inMag = Mag(ingressDir);
        float outMag = Mag(egressDir);
        if (inMag < TANGENT_MIN_MAGNITUDE || outMag < TANGENT_MIN_MAGNITUDE) return false;

        // cross = |in|·|out|·sin θ. The relative gate bounds sin θ by 0.001. The absolute gate
        // bounds the shorter arm's sideways offset by 0.00025 and is the looser gate when the
        // shorter arm is under 0.25. Example: for arms 0.1 and 0.2, the relative gate allows 2e-5
        // and the absolute gate allows 5e-5.
        float cross = MathF.Abs(ingressDir.X * egressDir.Y - ingressDir.Y * egressDir.X);
        bool g1Relative = cross <= G1_SIN_TOLERANCE * inMag * outMag;
        bool g1Absolute = cross <= 0.00025f * Math.Max(inMag, outMag);
        if (!g1Relative && !g1Absolute) {
            DbgLogClosePairReject("strict", idx, P0, V, P3,
                $"G1 fail: tangent break={DbgAngleDeg(ingressDir, egressDir):F3}° > {0.0573f:F3}° tolerance");
            return false;
        }
        // Collinear arms pointing opposite ways pass the cross test, so the dot product is what
        // separates a cusp from a smooth joint.
        if (ingressDir.X * egressDir.X + ingressDir.Y * egressDir.Y <= 0) {
            DbgLogClosePairReject("strict", idx, P0, V, P3, "tangents oppose (cusp)");
            return false;
        }

        // A de Casteljau split at t leaves the ingress and egress arms at the
        // joint in the ratio t : (1 − t), so the arm lengths give the split
        // parameter. Extreme t ratios amplify float noise in the inverse
        // formula, so restrict the merger to the well-conditioned middle.
        float joinT = inMag / (inMag + outMag);
        // Example: arms of length 1 and 3 give t = 0.25.
        const float MIN_T = 0.02f;
        const float MAX_T = 0.98f;
        if (joinT < MIN_T || joinT > MAX_T) {
            DbgLogClosePairReject("strict", idx, P0, V, P3,
                $"t={joinT:F4} outside [{MIN_T:F2}, {MAX_T:F2}]");
            return false;
        }
        float u = 1f - joinT;

        // Invert the split: the left half's first control is
        // lerp(P0, M1, t) and the right half's last control is
        // lerp(M2, P3, t), which gives the parent's interior controls.
        var M1 = new PointF((P1.X - u * P0.X) / joinT, (P1.Y - u * P0.Y) / joinT);
        var M2 = new PointF((P2.X - joinT * P3.X) / u, (P2.Y - joinT * P3.Y) / u);
        // Non-finite controls reject the candidate before anything is written.
        if (!IsFinitePoint(M1) || !IsFinitePoint(M2))
        {
            WrapEdgeTrace.Log("07.5 Merger",
                $"reject merge at idx={idx} pos={V}: inverse formula produced non-finite M1={M1} M2={M2}");
            return false;
        }

        // The reconstructed parent must pass through the joint at t.
        float verifyErr = Distance(CubicBezierExtensions.Eval(P0, M1, M2, P3, joinT), V);
        if (verifyErr > 0.1f)
        {
            WrapEdgeTrace.Log("07.5 Merger",
                $"reject merge at idx={idx} pos={V}: verification err={verifyErr:G4} > {0.1f:G4} " +
                $"(G1 joint but cubics aren't splits of one parent — preserving)");
            return false;
        }

        float minSide = Math.Min(joinT, u);
        // minSide is at most 0.5, so this gate needs verifyErr ≤ 0.00025 even at t = 0.5, and ≤
        // 0.00005 at t = 0.1. It is always tighter than the 0.1 check above.
        float amplification = verifyErr / minSide;
        if (amplification > 0.0005f)
        {
            WrapEdgeTrace.Log("07.5 Merger",
                $"reject merge at idx={idx} pos={V}: inverse-formula would push M by {amplification:G4} > {0.0005f:G4} " +
                $"(t={joinT:F4} verifyErr={verifyErr:G4} — extreme t amplifies float noise)");
            return false;
        }

        // Commit the parent's controls on prev's egress and next's ingress
        // and remove the joint vertex.
        prev.EgressControlPoint.Position = M1;
        next.IngressControlPoint.Position = M2;
        entity.myVerticies.RemoveAt(idx);

        // The outer arms just moved, which can bend prev and next away from G1 with their other
        // neighbours. Each is realigned while the moved arm keeps its new length.
        RestoreG1AtMergeEndpoint(prev, ModifiedSide.Egress, preservedPositions);
        RestoreG1AtMergeEndpoint(next, ModifiedSide.Ingress, preservedPositions);

        WrapEdgeTrace.Log("07.5 Merger",
            $"merged at idx={idx} pos={V} t={joinT:F4} verifyErr={verifyErr:G4}");
        return true;
    }

    // ── Helpers for diag-audit reject traces ────────────────────────────
    private static void DbgLogClosePairReject(string pass, int idx, PointF P0, PointF V, PointF P3, string reason)
    {
        // Returns before any distance work when tracing is off.
        if (!WrapEdgeTrace.IsEnabled) return;
        // Only trace close pairs: at least one neighbour within 0.15 units
        // of the joint.
        float dPrev = Distance(P0, V);
        float dNext = Distance(V, P3);
        if (dPrev >= 0.15f && dNext >= 0.15f) return;
        WrapEdgeTrace.Log("DupAudit",
            $"[DEBUG-dup4] {pass} reject at idx={idx} pos=({V.X:F4},{V.Y:F4}) " +
            $"dPrev={dPrev:F4} dNext={dNext:F4}: {reason}");
    }

    private static float DbgAngleDeg(PointF a, PointF b)
    {
        float am = Mag(a), bm = Mag(b);
        if (am < 1e-12f || bm < 1e-12f) return 0f;
        // The clamp keeps Acos defined when rounding pushes the cosine slightly past ±1.
        return (float)(Math.Acos(Math.Clamp((a.X * b.X + a.Y * b.Y) / (am * bm), -1f, 1f)) * 180.0 / Math.PI);
    }
    private static bool IsPreservedPosition(PointF p, IReadOnlyCollection<PointF>? preserved)
    {
        if (preserved == null || preserved.Count == 0) return false;
        // Tight tolerance that still allows a tiny float slop.
        const float POS_TOL = G1_SIN_TOLERANCE;
        foreach (PointF q in preserved)
        {
            if (Math.Abs(q.X - p.X) <= POS_TOL && Math.Abs(q.Y - p.Y) <= POS_TOL)
                return true;
        }
        return false;
    }

    private static float Mag(PointF v) =>
        (float)Math.Sqrt(v.X * v.X + v.Y * v.Y);
    private enum ModifiedSide { Ingress, Egress }

    private static float Distance(PointF a, PointF b)
    {
        float dx = a.X - b.X;
        float dy = a.Y - b.Y;
        return (float)Math.Sqrt(dx * dx + dy * dy);
    }

    /// <summary>
    /// After a merge has moved one control of <paramref name="v"/>, re-align
    /// the modified control with the opposite one so the vertex stays G1,
    /// keeping the modified arm's length. Preserved positions, non-curve
    /// sides, already aligned controls and sharp turns are left untouched.
    /// </summary>
    private static void RestoreG1AtMergeEndpoint(Vertex v, ModifiedSide modifiedSide, IReadOnlyCollection<PointF>? preserved)
    {
        if (v == null) return;

        if (IsPreservedPosition(v.Position, preserved)) return;

        if (!v.IngressType.IsCurve || !v.EgressType.IsCurve)
            return;
        if (v.IngressControlPoint == null
            || v.EgressControlPoint  == null)
            return;

        var v0 = v.Position;
        var c_in  = v.IngressControlPoint.Position;
        var c_out = v.EgressControlPoint.Position;
        if (!IsFinitePoint(v0) || !IsFinitePoint(c_in) || !IsFinitePoint(c_out))
            return;

        var dirIn  = new PointF(v0.X - c_in.X,  v0.Y - c_in.Y);
        var dirOut = new PointF(c_out.X - v0.X, c_out.Y - v0.Y);

        float inMag  = Mag(dirIn);
        float outMag = Mag(dirOut);
        // Written as !(x >= tol) so that NaN lengths are rejected as well.
        if (!(inMag  >= TANGENT_MIN_MAGNITUDE) ||
            !(outMag >= TANGENT_MIN_MAGNITUDE))
            return;

        float inDirX  = dirIn.X  / inMag;
        float inDirY  = dirIn.Y  / inMag;
        float outDirX = dirOut.X / outMag;
        float outDirY = dirOut.Y / outMag;

        float dot = inDirX * outDirX + inDirY * outDirY;
        // 0.99999994f is the largest float below 1, so only a dot of 0.99999994 or more counts as
        // aligned. A NaN dot also returns here.
        if (!(dot < 0.99999994f))
            return; // already aligned

        // A dot below 0 is a turn of more than 90°, which is kept as a corner.
        if (!(dot >= 0f))
            return; // sharp turn — leave as a corner

        switch (modifiedSide)
        {
            case ModifiedSide.Egress:
                {
                    // The egress arm is swung onto the incoming direction and keeps its own
                    // length, outMag. The untouched ingress fixes the tangent.
                    var cp = new PointF(v0.X + inDirX * outMag,
                                        v0.Y + inDirY * outMag);
                    if (!IsFinitePoint(cp)) return;

                    v.EgressControlPoint.Position = cp;
                }
                break;

            case ModifiedSide.Ingress:
                {
                    // The ingress arm is swung onto the outgoing direction and keeps its own
                    // length, inMag.
                    var cp = new PointF(v0.X - outDirX * inMag,
                                        v0.Y - outDirY * inMag);
                    if (!IsFinitePoint(cp))
                        return;

                    v.IngressControlPoint.Position = cp;
                }
                break;
        }
    }

    private static bool IsFinitePoint(PointF p) =>
        !float.IsNaN(p.X) && !float.IsInfinity(p.X) &&
        !float.IsNaN(p.Y) && !float.IsInfinity(p.Y);
    // ── Phase 2: G1-adjacent fit-merge ──────────────────────────────────────
    //
    // The strict pass above only fuses exact splits. The refit pass
    // tolerates approximation error: for any G1-tangent adjacent pair it
    // samples both cubics and solves the standard 2D least-squares fit for
    // one cubic with endpoints frozen at the pair's outer vertices:
    //
    //   minimise  Σᵢ ||B(u_i) − Bfit(u_i)||²
    //
    // The fit is accepted only if every sample and the joint itself stay
    // within the deviation limit.

    /// <summary>
    /// Run the G1-fit merge pass over <paramref name="entity"/> in place.
    /// Returns the number of pairs collapsed. Safe to call on any entity;
    /// every candidate is verified against <paramref name="maxDeviation"/>
    /// and skipped if exceeded (no partial writes on the entity).
    /// </summary>
    public static int RefitG1AdjacentCubics(Entity entity,
                                            IReadOnlyCollection<PointF>? preservedPositions,
                                            float maxDeviation = 0.005f)
    {
        // maxDeviation is in drawing units and applies to every sample and to the joint.
        if (entity == null || entity.VertexCount < 3) return 0;

        int totalMerges = 0;
        int safetyCounter = 0;
        int maxPasses = Math.Max(8, entity.VertexCount);
        while (safetyCounter++ < maxPasses)
        {
            int merges = RefitOnce(entity, preservedPositions, maxDeviation);
            if (merges == 0) break;
            totalMerges += merges;
        }

        if (totalMerges > 0)
            WrapEdgeTrace.Log("07.5 Merger",
                $"fused {totalMerges} G1-adjacent cubic pair(s) via sample-based fit " +
                $"(maxDev={maxDeviation:G4}) in {safetyCounter} pass(es); " +
                $"verts {entity.VertexCount + totalMerges} → {entity.VertexCount}");

        return totalMerges;
    }

    private static int RefitOnce(Entity entity, IReadOnlyCollection<PointF>? preserved, float maxDeviation)
    {
        int merges = 0;
        int n = entity.VertexCount;
        bool closed = entity.IsClosed();
        int start = closed ? 0 : 1;

        int totalProbes = 0;
        int probe = 0;
        while (totalProbes < n)
        {
            n = entity.VertexCount;
            if (n < 3) break;
            // Probing works as in MergeOnce: open ends are skipped and the probe is held after a
            // merge.
            int idx = closed ? (probe % n) : (probe + start);
            if (!closed && idx >= n - 1) break;

            if (TryRefitAt(entity, idx, preserved, maxDeviation))
            {
                merges++;
                totalProbes++;
                // After a merge the next vertex slides into this index, so
                // we deliberately do NOT advance the probe.
            }
            else
            {
                probe++;
                totalProbes++;
            }
        }
        return merges;
    }

    private static bool TryRefitAt(Entity entity, int idx, IReadOnlyCollection<PointF>? preserved, float maxDeviation)
    {
        int n = entity.VertexCount;
        if (n < 3) return false;

        int prevIdx = (idx - 1 + n) % n;
        int nextIdx = (idx + 1) % n;

        Vertex prev = entity.myVerticies[prevIdx];
        Vertex v    = entity.myVerticies[idx];
        Vertex next = entity.myVerticies[nextIdx];

        // A preserved joint is rejected before any geometry is read.
        if (IsPreservedPosition(v.Position, preserved))
        {
            DbgLogClosePairReject("refit", idx, prev.Position, v.Position, next.Position, "vertex is a PRESERVED anchor");
            return false;
        }

        if (!prev.EgressType.IsCurve || !v.IngressType.IsCurve ||
            !v.EgressType.IsCurve || !next.IngressType.IsCurve)
        {
            DbgLogClosePairReject("refit", idx, prev.Position, v.Position, next.Position,
                $"side not curve (prevEgress={prev.EgressType} currIngress={v.IngressType} " +
                $"currEgress={v.EgressType} nextIngress={next.IngressType})");
            return false;
        }

        if (prev.EgressControlPoint == null || v.IngressControlPoint == null)
            return false;
        if (v.EgressControlPoint == null || next.IngressControlPoint == null)
            return false;

        var P0 = prev.Position;
        var P1 = prev.EgressControlPoint.Position;
        var Q0 = v.IngressControlPoint.Position;
        var V  = v.Position;
        var Q1 = v.EgressControlPoint.Position;
        var P2 = next.IngressControlPoint.Position;
        var P3 = next.Position;

        // G1 tangent gate — same math as the strict pass.
        var ingressDir = new PointF(V.X - Q0.X, V.Y - Q0.Y);
        var egressDir  = new PointF(Q1.X - V.X, Q1.Y - V.Y);
        float inMag  = Mag(ingressDir);
        float outMag = Mag(egressDir);
        if (inMag < TANGENT_MIN_MAGNITUDE || outMag < TANGENT_MIN_MAGNITUDE) return false;

        float cross = MathF.Abs(ingressDir.X * egressDir.Y - ingressDir.Y * egressDir.X);
        bool g1Relative = cross <= G1_SIN_TOLERANCE * inMag * outMag;
        bool g1Absolute = cross <= 0.00025f * Math.Max(inMag, outMag);
        if (!g1Relative && !g1Absolute) {
            DbgLogClosePairReject("refit", idx, P0, V, P3,
                $"G1 fail: tangent break={DbgAngleDeg(ingressDir, egressDir):F3}° > {0.0573f:F3}° tolerance");
            return false;
        }
        if (ingressDir.X * egressDir.X + ingressDir.Y * egressDir.Y <= 0) {
            DbgLogClosePairReject("refit", idx, P0, V, P3, "tangents oppose (cusp)");
            return false;
        }

        // The refit's operating range is narrower at the ends than the
        // strict pass's, since very short sides give the fit too little to
        // anchor on.
        float joinT = inMag / (inMag + outMag);
        const float MIN_T = 0.05f;
        const float MAX_T = 0.95f;
        if (joinT < MIN_T || joinT > MAX_T)
        {
            DbgLogClosePairReject("refit", idx, P0, V, P3,
                $"t={joinT:F4} outside [{MIN_T:F2}, {MAX_T:F2}]");
            return false;
        }
        float u = 1f - joinT;

        // 8 interior samples per side = 16 paired targets. Each side is
        // sampled uniformly in its own 0..1 domain; the left cubic maps to
        // [0, t] and the right to [t, 1] of the merged cubic's parameter.
        int sampleCount = REFIT_SAMPLES_PER_CUBIC * 2;
        var targets    = new PointF[sampleCount];
        var paramU     = new float[sampleCount];
        for (int i = 0; i < REFIT_SAMPLES_PER_CUBIC; i++)
        {
            // pu runs from 1/9 to 8/9, leaving out the end points, which are frozen (P0, P3) or
            // checked separately (V). Example with t = 0.4: a left pu of 1/9 maps to 0.044 and a
            // right pu of 1/9 maps to 0.467.
            float pu   = (i + 1f) / (REFIT_SAMPLES_PER_CUBIC + 1f);
            targets[i] = CubicBezierExtensions.Eval(P0, P1, Q0, V, pu);
            paramU[i]  = pu * joinT;
            targets[REFIT_SAMPLES_PER_CUBIC + i] = CubicBezierExtensions.Eval(V,  Q1, P2, P3, pu);
            paramU[REFIT_SAMPLES_PER_CUBIC + i] = joinT + pu * u;
        }

        // 2D least-squares solve for M1, M2 with P0 + P3 frozen.
        if (!LeastSquaresFitInteriorControlPoints(
                P0, P3, paramU, targets,
                out var M1, out var M2))
        {
            // A near-singular system returns false with placeholder controls, which are discarded
            // here.
            return false;
        }
        if (!IsFinitePoint(M1) || !IsFinitePoint(M2))
        {
            WrapEdgeTrace.Log("07.5 Merger",
                $"reject refit at idx={idx} pos={v.Position}: solver produced non-finite M1={M1} M2={M2}");
            return false;
        }

        // Acceptance gate: every sample must sit within maxDeviation of its
        // target, evaluated at the same parameters the solver fit against.
        for (int ii = 0; ii < sampleCount; ii++)
        {
            // Each sample is checked at the solver's own parameter, so this measures fit error
            // rather than distance to the nearest curve point.
            var cmp = CubicBezierExtensions.Eval(P0, M1, M2, P3, paramU[ii]);
            float err = Distance(targets[ii], cmp);
            if (err > maxDeviation)
            {
                DbgLogClosePairReject("refit", idx, P0, V, P3,
                    $"fit deviation={err:G4} > {maxDeviation:G4} at sample u={paramU[ii]:F3}");
                return false;
            }
        }
        // Anchor check: the merged cubic at t must land on V within
        // maxDeviation, since V is the pair's join.
        var verifyAtJoin = CubicBezierExtensions.Eval(P0, M1, M2, P3, joinT);
        float joinErr = Distance(V, verifyAtJoin);
        if (joinErr > maxDeviation)
        {
            DbgLogClosePairReject("refit", idx, P0, V, P3,
                $"fit misses join V by {joinErr:G4} > {maxDeviation:G4} (t={joinT:F4})");
            return false;
        }

        // Commit.
        prev.EgressControlPoint.Position   = M1;
        next.IngressControlPoint.Position  = M2;
        entity.myVerticies.RemoveAt(idx);

        RestoreG1AtMergeEndpoint(prev, ModifiedSide.Egress, preserved);
        RestoreG1AtMergeEndpoint(next, ModifiedSide.Ingress, preserved);

        WrapEdgeTrace.Log("07.5 Merger",
            $"refit at idx={idx} pos={v.Position} t={joinT:F4} maxDev<={maxDeviation:G4}");
        return true;
    }

    private static bool LeastSquaresFitInteriorControlPoints(
        System.Drawing.PointF P0, System.Drawing.PointF P3,
        float[] paramU, System.Drawing.PointF[] samples,
        out System.Drawing.PointF M1, out System.Drawing.PointF M2)
    {
        // These are the normal equations for B(u) = c0w·P0 + aM1·M1 + bM2·M2 + c3w·P3, with r the
        // sample minus the frozen end terms. aa, bb and cc form the shared 2×2 matrix. dx/ex are
        // the right-hand sides for x and ey/fy are those for y.
        double aa = 0, bb = 0, cc = 0;
        double dx = 0, ex = 0, ey = 0, fy = 0;
        for (int i = 0; i < paramU.Length; i++)
        {
            double u = paramU[i];
            double omu  = 1.0 - u;
            double aM1  = 3.0 * omu * omu * u;
            double bM2  = 3.0 * omu * u   * u;
            double c0w  = omu * omu * omu;
            double c3w  = u   * u   * u;

            double rx = samples[i].X - c0w * P0.X - c3w * P3.X;
            double ry = samples[i].Y - c0w * P0.Y - c3w * P3.Y;

            aa += aM1 * aM1;
            bb += aM1 * bM2;
            cc += bM2 * bM2;
            dx += aM1 * rx;
            ex += bM2 * rx;
            ey += aM1 * ry;
            fy += bM2 * ry;
        }

        // A det near zero means the two basis columns are nearly parallel over the samples. M1 =
        // P0 and M2 = P3 are only placeholders, and false is returned.
        double det = aa * cc - bb * bb;
        if (Math.Abs(det) < 1e-12)
        {
            M1 = P0;
            M2 = P3;
            return false;
        }

        // Cramer's rule on [[aa, bb], [bb, cc]], solved separately for x and y with the same
        // inverse.
        double inv = 1.0 / det;
        double m1x = inv * ( cc * dx - bb * ex);
        double m1y = inv * ( cc * ey - bb * fy);
        double m2x = inv * (-bb * dx + aa * ex);
        double m2y = inv * (-bb * ey + aa * fy);

        M1 = new PointF((float)m1x, (float)m1y);
        M2 = new PointF((float)m2x, (float)m2y);
        return true;
    }
}
