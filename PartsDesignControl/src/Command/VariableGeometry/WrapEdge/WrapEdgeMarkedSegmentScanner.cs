#nullable enable
using System.Collections.Generic;

namespace PartsDesignControl.Command.VariableGeometry.WrapEdge;

/// <summary>
/// Read-only scanner that returns every entity segment whose start vertex
/// carries a "marked" EgressType (one of <c>CurveWrapOutward</c>,
/// <c>CurveWrapInward</c>, <c>LineOutward</c>, <c>LineInward</c>). Matches
/// are returned as the segment's own <see cref="EntitySegmentSelectionItem"/>.
/// </summary>
public static class WrapEdgeMarkedSegmentScanner
{
    /// <summary>
    /// Scan <paramref name="drawing"/> for every <see cref="EntitySegment"/>
    /// whose start vertex carries a marked EgressType. Walks the drawing's
    /// editables (Entity and Group containers) and returns each match's
    /// <see cref="EntitySegmentSelectionItem"/>. Returns the empty list when
    /// no mark exists.
    /// </summary>
    public static List<EntitySegmentSelectionItem> FindMarkedSegments(Drawing? drawing)
    {
        var result = new List<EntitySegmentSelectionItem>();
        // A null drawing yields an empty list rather than null, so callers can iterate without
        // checking.
        if (drawing is null) return result;

        // Results follow the order of the editables list, then segment order within each entity.
        foreach (var raw in drawing.EditablesList)
        {
            switch (raw)
            {
                case Entity entity:
                    ScanEntity(entity, result);
                    break;
                case Group group:
                    // Only direct Entity children of a Group are scanned. A Group nested inside a
                    // Group is not descended into.
                    foreach (var inner in group.GetEditables())
                    {
                        if (inner is Entity innerEntity)
                            ScanEntity(innerEntity, result);
                    }
                    break;
            }
        }

        return result;
    }

    /// <summary>
    /// Same probe as <see cref="HasAnyMarkedSegment"/> but walks the
    /// drawing's items list instead of its editables.
    /// </summary>
    public static bool HasAnyMarkedSegmentInDrawing(Drawing? drawing)
    {
        if (drawing is null) return false;

        // This walk uses the same depth rule as the editables walks: top-level entities and the
        // direct children of groups.
        foreach (var raw in drawing.DrawingItemsList)
        {
            switch (raw)
            {
                case Entity entity:
                    if (EntityHasMarkedSegment(entity)) return true;
                    break;
                case Group group:
                    foreach (var inner in group.GetEditables())
                    {
                        if (inner is Entity innerEntity
                            && EntityHasMarkedSegment(innerEntity))
                            return true;
                    }
                    break;
            }
        }

        return false;
    }

    /// <summary>
    /// Same scan as <see cref="FindMarkedSegments"/> but over an explicit
    /// entity collection instead of the live drawing. Null and guide
    /// entities are skipped.
    /// </summary>
    public static List<EntitySegmentSelectionItem> FindMarkedSegmentsInEntities(
        System.Collections.Generic.IEnumerable<Entity?>? entities)
    {
        var result = new List<EntitySegmentSelectionItem>();
        if (entities is null) return result;

        // Unlike the drawing walks, this one drops guide entities before scanning.
        foreach (var entity in entities)
            if (entity is not null && !entity.GuideEntity)
                ScanEntity(entity, result);

        return result;
    }

    /// <summary>
    /// True when at least one editable item (Entity or Group container)
    /// holds a segment with a marked start-vertex egress type.
    /// Short-circuits on the first match. Uses the same
    /// <see cref="IsExtendable"/> set as the list-returning scan so the two
    /// can never diverge on what counts as a marked segment.
    /// </summary>
    public static bool HasAnyMarkedSegment(Drawing? drawing)
    {
        if (drawing is null) return false;

        foreach (var raw in drawing.EditablesList)
        {
            switch (raw)
            {
                case Entity entity:
                    if (EntityHasMarkedSegment(entity)) return true;
                    break;
                case Group group:
                    foreach (var inner in group.GetEditables())
                    {
                        if (inner is Entity innerEntity
                            && EntityHasMarkedSegment(innerEntity))
                            return true;
                    }
                    break;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns true on the first segment whose start vertex has a marked egress type. A null entity
    /// or one with fewer than two vertices gives false.
    /// </summary>
    public static bool EntityHasMarkedSegment(Entity? entity)
    {
        // A segment needs at least two vertices.
        if (entity == null || entity.VertexCount < 2) return false;

        foreach (EntitySegment seg in entity.GetSegments())
        {
            // The null-conditional chain turns a null segment or start vertex into a null type,
            // which IsExtendable rejects.
            var egress = seg?.GetStartVertex()?.EgressType;
            if (IsExtendable(egress)) return true;
        }

        return false;
    }

    private static void ScanEntity(Entity entity, List<EntitySegmentSelectionItem> result)
    {
        if (entity == null || entity.VertexCount < 2) return;

        foreach (EntitySegment seg in entity.GetSegments())
        {
            var egress = seg?.GetStartVertex()?.EgressType;
            if (!IsExtendable(egress)) continue;

            // seg is non-null here, because a null seg gives a null egress and was skipped above.
            // Segments whose selection item is not an EntitySegmentSelectionItem are left out.
            if (seg!.GetSelectionItem() is EntitySegmentSelectionItem item)
                result.Add(item);
        }
    }

    /// <summary>
    /// A null type compares unequal to every case and yields false. This one set drives both the
    /// list scans and the bool scans.
    /// </summary>
    private static bool IsExtendable(VertexType? type) =>
        type == VertexType.CurveWrapOutward
     || type == VertexType.CurveWrapInward
     || type == VertexType.LineOutward
     || type == VertexType.LineInward;
}
