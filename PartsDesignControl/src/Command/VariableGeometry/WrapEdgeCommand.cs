using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using PartsDesignControl.Command.VariableGeometry.WrapEdge;
using PartsDesignControl.Command.VariableGeometry.WrapEdge.Offset;
using SkiaSharp;

namespace PartsDesignControl.Command.VariableGeometry;
/// <summary>
/// Variable-geometry command that grafts a parametric tab onto a span of a
/// closed outline, or offsets the whole outline when the span covers the
/// entire entity. Preview geometry is built with SkiaSharp and converted to
/// GDI+ <see cref="GraphicsPath"/> for display.
///
/// Selection contract: caller selects an entity and supplies one or more
/// spans on it.
/// </summary>
public class WrapEdgeCommand : AbstractEntityReplacementCommand
{
    /// <summary>
    /// Spans to wrap. Every span in the list is planned and executed on a
    /// shared working clone inside <see cref="ProcessEntity"/>. The
    /// single-span constructor wraps its span in a list of one.
    /// </summary>
    private readonly List<OutlineSpan> mSpans;

    /// <summary>
    /// Convenience accessor — first span in the list. Used by the preview
    /// builders and by the closed-outline pre-flight check.
    /// </summary>
    private OutlineSpan mSpan => mSpans[0];

    private readonly WrapEdgeParams mParams;
    /// <summary>
    /// This list is filled by Preflight and later by the Apply and preview paths when the offset
    /// collapses.
    /// </summary>
    private readonly List<WrapEdgeSkipReason> mSkipReasons = new();
    // When non-null, the command reads the cached outline from this preview
    // session instead of rebuilding it for every preview.
    private readonly WrapEdgePreviewSession? mPreviewSession;
    // When true, the SpanEndpointOnCurveSegment pre-flight refusal is
    // skipped ("free points" mode): span endpoints may sit inside a curve
    // segment rather than on an existing vertex.
    private readonly bool mAllowCurveEndpoints;

    /// <summary>True if at least one pre-flight check refused. When true,
    /// ProcessEntity returns an unmodified clone of the entity and the
    /// preview is the same — Wrap Edge is a no-op on a refused selection.</summary>
    public IReadOnlyList<WrapEdgeSkipReason> SkipReasons => mSkipReasons.AsReadOnly();
    public bool WillModifyEntity => mSkipReasons.Count == 0;

    /// <summary>
    /// The null span throws here, before the other constructor or the base constructor runs.
    /// </summary>
    public WrapEdgeCommand(Drawing world,
                           DrawingSettings settings,
                           OutlineSpan span,
                           WrapEdgeParams p,
                           bool allowCurveEndpoints = false,
                           WrapEdgePreviewSession? previewSession = null)
        : this(world, settings, new[] { span ?? throw new ArgumentNullException(nameof(span)) },
               p, allowCurveEndpoints, previewSession)
    {
    }

    public WrapEdgeCommand(Drawing world,
                           DrawingSettings settings,
                           IEnumerable<OutlineSpan> spans,
                           WrapEdgeParams p,
                           bool allowCurveEndpoints = false,
                           WrapEdgePreviewSession? previewSession = null)
        : base(world, settings, BuildSingleEntitySelection(spans?.FirstOrDefault()?.Entity!), refreshLayers: false)
    {
        if (spans == null) throw new ArgumentNullException(nameof(spans));
        var spanList = spans.ToList();
        if (spanList.Count == 0)
            throw new ArgumentException("At least one span required.", nameof(spans));
        if (spanList.Any(s => s == null))
            throw new ArgumentException("Span list contains null.", nameof(spans));
        var entity = spanList[0].Entity;
        // The check uses reference identity: two spans on equal but distinct entity objects are
        // rejected.
        if (spanList.Any(s => !ReferenceEquals(s.Entity, entity)))
            throw new ArgumentException("All spans must reference the same entity.", nameof(spans));
        // Reversed spans are normalised so Start precedes End along the
        // entity; the order of spans in the list is preserved.
        bool needsReversal = false;
        for (int i = 0; i < spanList.Count; i++)
        {
            if (spanList[i].ReverseDirection) { needsReversal = true; break; }
        }
        if (needsReversal)
        {
            var normalised = new List<OutlineSpan>(spanList.Count);
            for (int i = 0; i < spanList.Count; i++)
            {
                var s = spanList[i];
                // A reversed span swaps Start and End and clears the flag. Spans that are not
                // reversed are kept as the same instances.
                normalised.Add(s.ReverseDirection
                    ? new OutlineSpan(s.Entity, s.End, s.Start, reverseDirection: false)
                    : s);
            }
            mSpans = normalised;
        }
        else
        {
            mSpans = spanList;
        }
        mParams = p ?? throw new ArgumentNullException(nameof(p));
        mAllowCurveEndpoints = allowCurveEndpoints;
        mPreviewSession = previewSession;

        // Entry trace — parameters and every span, logged before pre-flight.
        const string Tag = "Cmd.ctor";
        WrapEdgeTrace.Log(Tag, $"ext={p.Extension:F4} radius={p.FilletRadius:F4} " +
            $"spans={mSpans.Count} entity verts={entity.VertexCount} closed={entity.IsClosed()}");
        for (int i = 0; i < mSpans.Count; i++)
        {
            var s = mSpans[i];
            WrapEdgeTrace.Log(Tag, $"span[{i}]: start=(seg={s.Start.SegmentIndex},T={s.Start.T:F4},pos={s.Start.Position}) " +
                                   $"end=(seg={s.End.SegmentIndex},T={s.End.T:F4},pos={s.End.Position})");
        }

        // Refusals are fixed at construction. Parameters and spans are read-only afterwards, so
        // Preflight never needs re-running.
        Preflight();
    }

    public override string GetDescription() => "Wrap Edge";

    private void Preflight()
    {
        WrapEdgeTrace.Log("01 Preflight", $"entry: ext={mParams.Extension:F4} radius={mParams.FilletRadius:F4} spans={mSpans.Count}");

        mSkipReasons.Clear();

        // Closed-outline guard. Wrap Edge's algorithm assumes the outline
        // is closed.
        bool closed = mSpan.Entity.IsClosed();
        WrapEdgeTrace.Log("01 Preflight", $"check closed-outline: result={closed}");
        if (!closed)
        {
            mSkipReasons.Add(WrapEdgeSkipReason.OutlineNotClosed);
            WrapEdgeTrace.Log("01 Preflight", "REFUSE: outline is not closed");
        }

        WrapEdgeTrace.Log("01 Preflight", $"check extension-sign: ext={mParams.Extension:F4}");
        // An extension of exactly 0 is refused along with negatives.
        if (mParams.Extension <= 0f)
        {
            mSkipReasons.Add(WrapEdgeSkipReason.ZeroOrNegativeExtension);
            WrapEdgeTrace.Log("01 Preflight", $"REFUSE: extension={mParams.Extension:F4} is non-positive");
        }

        // A radius of exactly 0 passes; only a negative radius refuses.
        if (mParams.FilletRadius < 0f)
        {
            mSkipReasons.Add(WrapEdgeSkipReason.ZeroOrNegativeRoundedRadius);
            WrapEdgeTrace.Log("01 Preflight", $"REFUSE: FilletRadius={mParams.FilletRadius:F4} is negative");
        }

        // Per-span degenerate check. A span whose Start and End collapse to
        // the same stop produces no offset slab to graft; refuse before
        // attempting the graft.
        for (int i = 0; i < mSpans.Count; i++)
        {
            var span = mSpans[i];
            // Whole-entity spans are accepted directly; ApplyOffset runs
            // the stroke offset on the whole closed entity for them.
            if (IsWholeEntitySpan(span))
            {
                WrapEdgeTrace.Log("01 Preflight",
                    $"span[{i}] covers whole closed entity — accepted; ApplyOffset will run direct offset");
                continue;
            }
            // A span on a closed entity whose Start and End share one position was already taken
            // as a whole-entity span above. Only the remaining spans are counted, and fewer than
            // two stops refuses.
            int stopCount = span.EnumerateStops().Count();
            WrapEdgeTrace.Log("01 Preflight", $"check span[{i}]-stops: count={stopCount}");
            if (stopCount < 2)
            {
                // The Contains check keeps each reason listed once when several spans fail the
                // same check.
                if (!mSkipReasons.Contains(WrapEdgeSkipReason.DegenerateSpan))
                    mSkipReasons.Add(WrapEdgeSkipReason.DegenerateSpan);
                WrapEdgeTrace.Log("01 Preflight", $"REFUSE: span[{i}] is degenerate (single stop)");
            }
        }

        // A span touching a designer wrap tag can't share a vertex with the
        // new tab geometry — refuse.
        if (mSkipReasons.Count == 0)
        {
            // Each later tier runs only while no reason has been recorded. So at most one of
            // SpanTouchesWrapTag, InwardOffsetFolds and SpanEndpointOnCurveSegment is reported,
            // and only after the basic checks pass.
            for (int i = 0; i < mSpans.Count; i++)
            {
                if (mSpans[i].TouchesNonWrappableMark())
                {
                    if (!mSkipReasons.Contains(WrapEdgeSkipReason.SpanTouchesWrapTag))
                        mSkipReasons.Add(WrapEdgeSkipReason.SpanTouchesWrapTag);
                    WrapEdgeTrace.Log("01 Preflight", $"REFUSE: span[{i}] touches designer wrap tag");
                }
            }
        }

        // Inward offset would fold the outline at sharp corners — refuse.
        // Applies to every inward span.
        if (mSkipReasons.Count == 0 && mParams.Inward)
        {
            // Reached only with a positive extension and no degenerate span, because any earlier
            // refusal skips this block.
            for (int i = 0; i < mSpans.Count; i++)
            {
                if (TabAssembler.WouldInwardOffsetFold(mSpans[i].Entity, mSpans[i], mParams.Extension))
                {
                    if (!mSkipReasons.Contains(WrapEdgeSkipReason.InwardOffsetFolds))
                        mSkipReasons.Add(WrapEdgeSkipReason.InwardOffsetFolds);
                    WrapEdgeTrace.Log("01 Preflight", $"REFUSE: inward span[{i}] would fold — source min curvature radius < extension");
                }
            }
        }

        // Mid-segment endpoints. Refuse when EITHER span end falls inside a
        // curve segment rather than at an existing vertex, unless the caller
        // enabled free-point mode.
        if (mSkipReasons.Count == 0 && !mAllowCurveEndpoints)
        {
            for (int i = 0; i < mSpans.Count; i++)
            {
                if (SpanEndpointsOnCurve(mSpans[i]))
                {
                    if (!mSkipReasons.Contains(WrapEdgeSkipReason.SpanEndpointOnCurveSegment))
                        mSkipReasons.Add(WrapEdgeSkipReason.SpanEndpointOnCurveSegment);
                    WrapEdgeTrace.Log("01 Preflight", $"REFUSE: span[{i}] endpoint sits on a curve segment");
                }
            }
        }
        else if (mAllowCurveEndpoints)
        {
            WrapEdgeTrace.Log("01 Preflight", "skip SpanEndpointOnCurveSegment check — allowCurveEndpoints=true (free-point mode)");
        }

        WrapEdgeTrace.Log("01 Preflight", mSkipReasons.Count == 0
            ? "PASS"
            : $"{mSkipReasons.Count} refusal(s): {string.Join(",", mSkipReasons)}");
    }

    /// <summary>True if either span endpoint's stop is not an existing
    /// vertex and lies on a segment whose egress type is a curve.</summary>
    private bool SpanEndpointsOnCurve(OutlineSpan span)
    {
        var stops = span.EnumerateStops().ToList();
        // A span with fewer than two stops is reported as not on a curve; DegenerateSpan covers it
        // instead.
        if (stops.Count < 2) return false;
        var startStop = stops[0];
        var endStop   = stops[stops.Count - 1];
        bool startOnCurve = IsMidSegmentCurve(span, startStop);
        bool endOnCurve   = IsMidSegmentCurve(span, endStop);
        if (startOnCurve) WrapEdgeTrace.Log("01 Preflight", "start endpoint sits on a curve segment");
        if (endOnCurve)   WrapEdgeTrace.Log("01 Preflight", "end endpoint sits on a curve segment");
        return startOnCurve || endOnCurve;
    }

    private bool IsMidSegmentCurve(OutlineSpan span, SpanStop stop)
    {
        if (stop.IsExistingVertex) return false;
        // SegmentIndex selects the vertex whose egress starts the segment holding the stop.
        var seg = span.Entity.myVerticies[stop.SegmentIndex];
        // A missing egress type counts as not curved.
        return seg.EgressType != null && seg.EgressType.IsCurve;
    }

    private static Selection BuildSingleEntitySelection(Entity entity)
    {
        if (entity == null) throw new ArgumentNullException(nameof(entity));
        var s = new Selection();
        s.Add(entity.GetSelectionItem());
        return s;
    }

    protected override Entity? ProcessEntity(Entity existing, DrawingSettings settings)
    {
        WrapEdgeTrace.Log("ProcessEntity", $"entry: entity verts={existing.VertexCount} skipCount={mSkipReasons.Count}");
        // The audit runs before the refusal check, so the source is logged even for refused
        // selections.
        AuditCloseVertexPairs(existing, "SOURCE");

        if (mSkipReasons.Count > 0)
        {
            WrapEdgeTrace.Log("ProcessEntity", $"refusal ({string.Join(",", mSkipReasons)}) — returning unmodified clone");
            return (Entity)existing.Clone(settings);
        }

        var rebuilt = ApplyOffset(existing, settings);
        if (rebuilt == null)
        {
            // Offset collapse / degenerate rebuild: record the reason and
            // return the unmodified clone so Apply is a no-op rather than
            // corrupting state.
            if (!mSkipReasons.Contains(WrapEdgeSkipReason.OffsetCollapsedToDegenerate))
                mSkipReasons.Add(WrapEdgeSkipReason.OffsetCollapsedToDegenerate);
            WrapEdgeTrace.Log("ProcessEntity", "ApplyOffset returned null — surfacing OffsetCollapsedToDegenerate, returning unmodified clone");
            return (Entity)existing.Clone(settings);
        }

        // This is copied for both Apply paths. The whole-entity path returns the entity built by
        // ComputeOffsetEntity, not a clone.
        rebuilt.GuideEntity = existing.GuideEntity;
        WrapEdgeTrace.Log("ProcessEntity", $"exit: rebuilt verts={rebuilt.VertexCount} closed={rebuilt.IsClosed()} " +
                                            $"guide={rebuilt.GuideEntity}");
        AuditCloseVertexPairs(rebuilt, "REBUILT");

        return rebuilt;
    }

    // Passive diagnostic. Walks the entity's vertex ring and reports
    // segments whose endpoints lie closer than 0.15 mm, flagging pairs
    // closer than 0.02 mm as STACKED. Returns immediately when tracing is
    // disabled, so the cost outside diagnostics is one if-statement.
    private static void AuditCloseVertexPairs(Entity entity, string label)
    {
        if (!WrapEdgeTrace.IsEnabled) return;
        if (entity == null) return;
        int verts = entity.VertexCount;
        if (verts < 2) return;

        // A closed ring also checks the wrap pair last to first. With 4 closed vertices the pairs
        // are 0-1, 1-2, 2-3 and 3-0. With 4 open vertices only the first three pairs are checked.
        int stepsToCheck = entity.IsClosed() ? verts : verts - 1;
        int shippedAndStackedCount = 0;
        int stackedCount = 0;
        for (int v = 0; v < stepsToCheck; v++)
        {
            var a = entity.myVerticies[v];
            var b = entity.myVerticies[(v + 1) % verts];
            float dx = b.Position.X - a.Position.X;
            float dy = b.Position.Y - a.Position.Y;
            float dist = MathF.Sqrt(dx * dx + dy * dy);
            // Threshold 0.15 mm — any close-but-not-identical pair is
            // reported.
            if (dist >= 0.15f) continue; // normal segment, skip

            // stackedCount counts every pair under 0.15. shippedAndStackedCount counts only the
            // pairs under 0.02.
            stackedCount++;
            string stackedFlag = dist < 0.02f ? " STACKED!" : "";
            if (dist < 0.02f) shippedAndStackedCount++;
            WrapEdgeTrace.Log("DupAudit",
                $"[DEBUG-dup1] {label} v[{v}]→v[{(v + 1) % verts}] dist={dist:F4} " +
                $"a=({a.Position.X:F4},{a.Position.Y:F4}) b=({b.Position.X:F4},{b.Position.Y:F4}) " +
                $"aEgress={a.EgressType} bIngress={b.IngressType}{stackedFlag}");
        }
        WrapEdgeTrace.Log("DupAudit",
            $"[DEBUG-dup1] {label} summary: verts={verts} closePairs(<0.15)={stackedCount} " +
            $"stacked(<0.02)={shippedAndStackedCount}");
    }

    /// <summary>
    /// Apply-time entry. Builds the source outline; a whole-entity selection
    /// runs the stroke offset directly. Otherwise clones the source, plans a
    /// splice for every span on the clone, executes the plans, merges and
    /// refits the split cubics around the splices and straightens the tab
    /// handle bars. Returns null when nothing could be applied.
    /// </summary>
    private Entity? ApplyOffset(Entity source, DrawingSettings settings)
    {
        // This outline is built fresh even when a preview session exists. Here it only feeds the
        // empty check and the inward bound.
        using var outline = WrapEdgePathBuilder.BuildOutline(source);
        if (outline.IsEmpty)
        {
            WrapEdgeTrace.Log("ApplyOffset", "stage 2 (BuildOutline) produced empty path");
            return null;
        }

        // Whole-entity selection bypass: a single span covering the full
        // body runs the stroke offset directly, leaving the original entity
        // intact.
        if (IsWholeEntitySelection(source))
        {
            WrapEdgeTrace.Log("ApplyOffset", $"whole-entity offset (stroke pipeline): ext={mParams.Extension:F4} inward={mParams.Inward}");
            // Upper bound for an inward offset is half the smaller side of
            // the outline's bounding box.
            if (mParams.Inward)
            {
                SKRect innerBounds = outline.TightBounds;
                // Worked example: a 40 x 10 bounding box gives 5. An inward extension of 5 or more
                // is refused before the stroke offset runs.
                float inscribedMax = MathF.Min(innerBounds.Width, innerBounds.Height) * 0.5f;
                if (mParams.Extension >= inscribedMax)
                {
                    WrapEdgeTrace.Log("ApplyOffset", $"whole-entity inward E={mParams.Extension:F4} " +
                        $">= bbox-inscribed upper bound {inscribedMax:F4} (min(W,H)/2) — collapsed");
                    mSkipReasons.Add(WrapEdgeSkipReason.OffsetCollapsedToDegenerate);
                    return null;
                }
            }
            // The offset is computed from the source, not from a clone.
            var whole = WrapEdgeStrokeOffset.ComputeOffsetEntity(source, settings, mParams.Extension, mParams.Inward);
            if (whole == null)
            {
                WrapEdgeTrace.Log("ApplyOffset", "whole-entity stroke offset produced no entity — collapsed");
                mSkipReasons.Add(WrapEdgeSkipReason.OffsetCollapsedToDegenerate);
                return null;
            }
            WrapEdgeTrace.Log("ApplyOffset", $"whole-entity stroke offset: final vertex count={whole.VertexCount}");
            return whole;
        }
        // All splicing mutates this clone, so the source stays untouched if the method returns
        // null.
        var clone = (Entity)source.Clone(settings);

        // Multi-span dispatch: plan every span's splice first, then execute
        // the plans in span order on the shared clone.
        var livePlans = new List<WrapEdgeSpliceBuilder.SpliceJob>(mSpans.Count);
        foreach (var span in mSpans)
        {
            // Every plan is made before any job runs, so each plan is computed against the clone's
            // unspliced vertices.
            var plan = WrapEdgeSpliceBuilder.PlanSpliceForSpan(clone, span, mParams);
            if (plan.OpenChain == null || plan.OpenChain.Length == 0)
            {
                // Defensive — the planner returns a job with no open chain
                // when the tab is empty. Skip without execution.
                WrapEdgeTrace.Log("Splice",
                    $"plan: empty tab for span seg[{span.Start.SegmentIndex}->{span.End.SegmentIndex}] — skipping");
                continue;
            }
            livePlans.Add(plan);
        }
        // Every plan empty: nothing to apply.
        if (livePlans.Count == 0)
        {
            WrapEdgeTrace.Log("Splice", "no live splice jobs — Apply has no geometric effect");
            return null;
        }
        // Jobs run in span order on the one shared clone.
        foreach (var plan in livePlans)
        {
            WrapEdgeSpliceBuilder.ExecuteJob(clone, plan);
        }

        // A job that lost its anchor mid-splice leaves the clone half
        // mutated — discard it.
        if (livePlans.Exists(j => j.Aborted))
        {
            WrapEdgeTrace.Log("Splice", "one or more splice jobs aborted (anchor lost mid-splice) — discarding half-mutated clone, returning null (no-op Apply)");
            return null;
        }

        // Source vertex positions plus each job's tab corners, passed to the
        // post-splice simplifier.
        var cornerPositions = new List<PointF>(source.VertexCount + livePlans.Count * 6);
        for (int v = 0; v < source.VertexCount; v++)
        {
            cornerPositions.Add(source.myVerticies[v].Position);
        }
        foreach (var plan in livePlans)
        {
            if (plan.CornerPositions == null) continue;
            foreach (PointF corner in plan.CornerPositions)
            {
                cornerPositions.Add(corner);
            }
        }
        int strictMerges = WrapEdgeSubdivisionMerger.MergeSplitCubics(clone, cornerPositions);
        // This runs after the strict merge, on the already merged clone, with a tolerance of
        // 0.001.
        int refitFuses = WrapEdgeSubdivisionMerger.RefitG1AdjacentCubics(clone, cornerPositions, 0.001f);
        WrapEdgeTrace.Log("Splice", $"post-splice simplifier: strict-merges={strictMerges} refit-fuses={refitFuses}; " +
                                    $"final clone verts={clone.VertexCount}");

        // The set drops vertices listed by more than one plan.
        var tabVertices = new HashSet<Vertex>();
        foreach (var plan in livePlans)
        {
            foreach (var vertex in plan.TabVertices)
            {
                tabVertices.Add(vertex);
            }
        }
        // Straightening runs last, after merging and refitting have settled the clone's vertices.
        WrapEdgeSpliceBuilder.StraightenTabHandleBars(clone, tabVertices);
        return clone;
    }

    /// <summary>
    /// Returns the untouched clone for refused selections, otherwise the
    /// rebuilt clone (which already includes the new tab). If the rebuild
    /// yields nothing, the untouched clone is returned so Accept is a no-op.
    /// </summary>
    public Entity BuildPreviewClone()
    {
        WrapEdgeTrace.Log("Preview", $"entry: willModify={WillModifyEntity} skipReasons=[{string.Join(",", mSkipReasons)}]");
        if (!WillModifyEntity)
        {
            var noop = (Entity)mSpan.Entity.Clone(mSettings);
            WrapEdgeTrace.Log("Preview", $"exit (refused): returning untouched clone with {noop.VertexCount} verts");
            return noop;
        }

        // ApplyOffset handles whole-entity selections with the direct
        // offset path and returns the spliced entity otherwise.
        var rebuilt = ApplyOffset(mSpan.Entity, mSettings);
        if (rebuilt == null)
        {
            // Defensive — refusal path; same fallback as ProcessEntity.
            WrapEdgeTrace.Log("Preview", "ApplyOffset returned null — falling back to untouched clone for preview");
            return (Entity)mSpan.Entity.Clone(mSettings);
        }
        rebuilt.GuideEntity = mSpan.Entity.GuideEntity;
        WrapEdgeTrace.Log("Preview", $"exit: rebuilt verts={rebuilt.VertexCount} closed={rebuilt.IsClosed()}");
        return rebuilt;
    }

    public GraphicsPath? BuildPreviewTabPath()
    {
        WrapEdgeTrace.Log("Preview", $"entry: willModify={WillModifyEntity}");
        if (!WillModifyEntity)
        {
            WrapEdgeTrace.Log("Preview", "exit: refused — returning null");
            return null;
        }
        if (IsWholeEntitySelection(mSpan.Entity))
        {
            WrapEdgeTrace.Log("Preview", "whole-entity preview path");
            return BuildWholeEntityPreviewPath();
        }
        return BuildParametricTabPath();
    }

    /// <summary>
    /// Live preview for whole-entity selections. Drives the fill preview
    /// from the stroke offset (WrapEdgeStrokeOffset), the same engine the
    /// Apply path uses, so preview and result come from one producer.
    /// </summary>
    private GraphicsPath? BuildWholeEntityPreviewPath()
    {
        SKPath? outline;
        bool ownsOutline;
        if (mPreviewSession != null)
        {
            // Session cache — the outline is owned by the session.
            outline = mPreviewSession.GetOutline(mSpan.Entity);
            ownsOutline = false;
        }
        else
        {
            outline = WrapEdgePathBuilder.BuildOutline(mSpan.Entity);
            ownsOutline = true;
        }
        // A using on a null resource does nothing, so a session-owned outline is left for the
        // session to dispose.
        using (ownsOutline ? outline : null)
        {
        if (outline.IsEmpty)
        {
            WrapEdgeTrace.Log("Preview", "whole-entity preview: outline empty");
            return null;
        }

        // Inward becomes a negative extension. For example, Extension 2 inward gives -2.
        float signedExtension = mParams.Inward ? -mParams.Extension : mParams.Extension;
        // Force flag is set only when every vertex of the source entity has
        // a curved egress.
        bool forceUnthresh = IsAllCurves(mSpan.Entity);
        // The fill is disposed on return. The conversion below copies its points into the
        // GraphicsPath first.
        using var fill = WrapEdgeStrokeOffset.ComputeOffsetFill(outline, signedExtension, forceUnthresh);
        if (fill == null || fill.IsEmpty)
        {
            WrapEdgeTrace.Log("Preview", $"whole-entity preview (stroke pipeline): collapsed at E={mParams.Extension:F4}");
            return null;
        }

        WrapEdgeTrace.Log("Preview", $"whole-entity preview (stroke pipeline): bounds={fill.Bounds}");
        return ConvertSKPathToGraphicsPath(fill);
        } // outer using — disposes outline only when ownsOutline
    }

    private static bool IsAllCurves(Entity entity)
    {
        // An empty or single-vertex entity never sets the force flag.
        if (entity.VertexCount <= 1) return false;
        for (int i = 0; i < entity.VertexCount; i++)
        {
            if (!entity.GetVertexAtPosition(i).EgressType.IsCurve) return false;
        }
        return true;
    }

    /// <summary>
    /// Span-with-tab preview — used for explicit span selections that don't
    /// cover the whole closed entity.
    /// </summary>
    private GraphicsPath? BuildParametricTabPath()
    {
        // Only the first span is previewed as a tab here. Additional spans show up only in
        // BuildPreviewClone.
        var stops = mSpan.EnumerateStops().ToList();
        // The span path is used only to detect an empty span.
        var (spanPath, _) = WrapEdgePathBuilder.BuildSpan(mSpan.Entity, stops);
        using (spanPath)
        {
            if (spanPath.IsEmpty)
            {
                WrapEdgeTrace.Log("Preview", "fallback: span empty — returning null");
                return null;
            }

            SKPath? outlinePath;
            bool ownsOutline;
            if (mPreviewSession != null)
            {
                outlinePath = mPreviewSession.GetOutline(mSpan.Entity);
                ownsOutline = false;
            }
            else
            {
                outlinePath = WrapEdgePathBuilder.BuildOutline(mSpan.Entity);
                ownsOutline = true;
            }
            // The try/finally disposes an outline this method built on every return, including the
            // early null returns.
            try
            {
            using var tabPath = TabAssembler.AssembleAsSKPath(
                mSpan.Entity, mSpan, mParams.Extension,
                mParams.EffectiveInnerRadius, mParams.EffectiveOuterRadius,
                mParams.Inward);
            if (tabPath == null || tabPath.IsEmpty)
            {
                WrapEdgeTrace.Log("Preview", "fallback: Y-H tab empty");
                return null;
            }

            // Combine outline and tab per polarity: inward subtracts the
            // tab from the outline, outward unions it. Either branch falls
            // back to the raw tab on Op error so the ghost always paints
            // something.
            SKPathOp op = mParams.Inward ? SKPathOp.Difference : SKPathOp.Union;
            // Winding fill so the Op result keeps nonzero-winding coverage.
            using var opResult = new SKPath { FillType = SKPathFillType.Winding };
            // Op returns false on failure; an empty result is treated the same way.
            if (outlinePath.Op(tabPath, op, opResult) && !opResult.IsEmpty)
            {
                WrapEdgeTrace.Log("Preview", $"fallback: emitting outline.Op(tab, {op}) ghost bounds={opResult.Bounds}");
                return ConvertSKPathToGraphicsPath(opResult);
            }

            WrapEdgeTrace.Log("Preview", $"fallback: Op({op}) failed; using raw tab");
            return ConvertSKPathToGraphicsPath(tabPath);
            }
            finally
            {
                if (ownsOutline) outlinePath.Dispose();
            }
        }
    }

    /// <summary>
    /// Converts an <see cref="SKPath"/> to a <see cref="GraphicsPath"/> by
    /// walking the path's verbs, so cubic control points are preserved.
    ///
    /// The optional <paramref name="stopAt"/> controls when the iterator
    /// bails early. Default (null) walks the whole path. When stopAt is
    /// provided, the walk returns as soon as an emitted point's endpoint
    /// matches stopAt within <paramref name="stopTol"/>, and a Close verb
    /// ends the walk without closing the figure.
    /// </summary>
    private static GraphicsPath ConvertSKPathToGraphicsPath(
        SKPath src, PointF? stopAt = null, float stopTol = 0.001f)
    {
        var gp = new GraphicsPath();
        using var it = src.CreateRawIterator();
        // Four slots hold the most points any handled verb yields, which is a cubic.
        SKPoint[] pts = new SKPoint[4];
        var verb = it.Next(pts);
        while (verb != SKPathVerb.Done)
        {
            // These are reset for every verb, so the stop test only sees the endpoint of the verb
            // just handled.
            float lastX = 0f, lastY = 0f;
            bool emitted = true;
            switch (verb)
            {
                case SKPathVerb.Move:
                    // Each Move starts a new GDI+ figure, so separate contours are not joined by a
                    // line.
                    gp.StartFigure();
                    lastX = pts[0].X;
                    lastY = pts[0].Y;
                    break;
                case SKPathVerb.Line:
                    gp.AddLine(pts[0].X, pts[0].Y, pts[1].X, pts[1].Y);
                    lastX = pts[1].X;
                    lastY = pts[1].Y;
                    break;
                case SKPathVerb.Cubic:
                    gp.AddBezier(pts[0].X, pts[0].Y, pts[1].X, pts[1].Y,
                                 pts[2].X, pts[2].Y, pts[3].X, pts[3].Y);
                    lastX = pts[3].X;
                    lastY = pts[3].Y;
                    break;
                case SKPathVerb.Quad:
                    // Quadratic verbs are elevated to cubics.
                    var cubic = CubicBezierExtensions.QuadToCubic(
                        new System.Numerics.Vector2(pts[0].X, pts[0].Y),
                        new System.Numerics.Vector2(pts[1].X, pts[1].Y),
                        new System.Numerics.Vector2(pts[2].X, pts[2].Y));
                    gp.AddBezier(cubic.p0.X, cubic.p0.Y,
                                 cubic.p1.X, cubic.p1.Y,
                                 cubic.p2.X, cubic.p2.Y,
                                 cubic.p3.X, cubic.p3.Y);
                    // A quadratic's endpoint is its third point.
                    lastX = pts[2].X;
                    lastY = pts[2].Y;
                    break;
                case SKPathVerb.Close:
                    // Stop-at path: do NOT close the figure.
                    if (stopAt == null)
                        gp.CloseFigure();
                    return gp;
                default:
                    // Any other verb adds nothing and never triggers the stop test.
                    emitted = false;
                    break;
            }
            // The tolerance is applied per axis, so the match region is a square of half-width
            // stopTol around stopAt.
            if (emitted && stopAt != null &&
                Math.Abs(lastX - stopAt.Value.X) < stopTol &&
                Math.Abs(lastY - stopAt.Value.Y) < stopTol)
            {
                return gp;
            }
            verb = it.Next(pts);
        }
        return gp;
    }

    /// <summary>
    /// True when the command has exactly one span, it references
    /// <paramref name="source"/>, and it covers the full closed entity.
    /// Selects the direct-offset Apply path.
    /// </summary>
    private bool IsWholeEntitySelection(Entity source)
    {
        if (mSpans == null) return false;
        // With more than one span this is always false, even when one of them covers the whole
        // entity, so those spans go through the splice path.
        if (mSpans.Count != 1) return false;
        var s = mSpans[0];
        if (!ReferenceEquals(s.Entity, source)) return false;
        return IsWholeEntitySpan(s);
    }

    /// <summary>
    /// True when the entity is closed, the span's Start has T≈0 and End sits
    /// at the same position index as Start. This is the signature of a
    /// whole-entity span.
    /// </summary>
    internal static bool IsWholeEntitySpan(OutlineSpan? span)
    {
        // A null span or a span without an entity is never whole-entity.
        if (span?.Entity == null) return false;
        if (!span.Entity.IsClosed()) return false;
        // Start must sit on a vertex within 0.0001.
        if (span.Start.T >= 0.0001f) return false;
        // End must be at the same position Start is at.
        float startIdx = span.Start.SegmentIndex + span.Start.T;
        float endIdx = span.End.SegmentIndex + span.End.T;
        return Math.Abs(startIdx - endIdx) < 0.0001f;
    }
}
/// <summary>
/// Why the Wrap Edge command refused to apply its changes. Reasons are
/// classified in <see cref="WrapEdgeCommand"/>'s pre-flight and when the
/// offset collapses.
/// </summary>
public enum WrapEdgeSkipReason
{
    /// <summary>The selected outline is not closed.</summary>
    OutlineNotClosed,
    /// <summary>The extension parameter is zero or negative.</summary>
    ZeroOrNegativeExtension,
    /// <summary>The fillet radius parameter is negative.</summary>
    ZeroOrNegativeRoundedRadius,
    /// <summary>The selected span has only one stop (Start == End).</summary>
    DegenerateSpan,
    /// <summary>The selected span touches an existing designer wrap tag,
    /// which can't share a vertex with new tab geometry.</summary>
    SpanTouchesWrapTag,
    /// <summary>The offset collapsed and produced no usable entity.</summary>
    OffsetCollapsedToDegenerate,
    /// <summary>Inward offset would fold the outline at a sharp corner —
    /// refuse rather than emit garbage.</summary>
    InwardOffsetFolds,
    /// <summary>One end of the span lies inside a curve segment rather than
    /// at an existing vertex, and free-point mode is off.</summary>
    SpanEndpointOnCurveSegment,
}
