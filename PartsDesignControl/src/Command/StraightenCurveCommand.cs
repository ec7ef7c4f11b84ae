/*
 * Reads the world selection in two ways at construction: AffectedEntities decides which entities
 * the base class hands to ProcessEntity, and the loop records, for each entity, the start vertex
 * positions of its selected segments. ProcessEntity straightens only those starts when the entity
 * has such a record, and every curved segment otherwise. It returns null when nothing changed.
 */
using System.Collections.Generic;

namespace PartsDesignControl.Command
{
    /// <summary>
    /// Turns the selected curved segments into lines without adding vertices (all curves of a
    /// selected entity or group). Undo gives the curves back.
    /// </summary>
    public class StraightenCurveCommand : AbstractEntityReplacementCommand
    {
        private readonly Dictionary<Entity, HashSet<int>> mSegments = new Dictionary<Entity, HashSet<int>>();
        private bool mHasChanges;

        public StraightenCurveCommand(Drawing world, DrawingSettings settings)
            : base(world, settings, AffectedEntities(world))
        {
            foreach (SelectionItem item in world.GetSelection())
            {
                if (item.IsSegment())
                {
                    EntitySegmentSelectionItem seg = (EntitySegmentSelectionItem)item;
                    Entity e = seg.GetEntity();
                    // Several selected segments of one entity share one set, and a start position
                    // selected twice is stored once.
                    if (!mSegments.TryGetValue(e, out HashSet<int> starts))
                        mSegments[e] = starts = new HashSet<int>();
                    starts.Add(seg.GetStartVertexPosition());
                }
            }
        }

        /// <summary>True when Execute turned at least one curve into a line.</summary>
        public bool HasChanges => mHasChanges;

        public override string GetDescription()
        {
            return "Straighten Segments";
        }

        protected override Entity ProcessEntity(Entity existing, DrawingSettings settings)
        {
            mSegments.TryGetValue(existing, out HashSet<int> starts);
            Entity straight = (Entity)existing.Clone(settings);
            bool changed = false;
            int count = straight.VertexCount;
            for (int i = 0; i < count; i++)
            {
                Vertex v = straight.GetVertexAtPosition(i);
                // A null set means the entity was chosen whole, as an entity or a group, so every
                // curve in it qualifies.
                if ((starts != null && !starts.Contains(i)) || !v.EgressType.IsCurve)
                    continue;
                // The modulo wraps the last vertex to vertex 0; with 5 vertices, i = 4 pairs with
                // 0, so the segment leaving the last vertex links back to the first.
                Vertex next = straight.GetVertexAtPosition((i + 1) % count);
                // Both ends are set, since a segment's kind is held on its start's egress and on
                // its end's ingress.
                v.EgressType = VertexType.Line;
                next.IngressType = VertexType.Line;
                changed = true;
            }
            // HasChanges turns true only below this check, so it stays false when every entity
            // returned null.
            if (!changed)
                return null;
            mHasChanges = true;
            return straight;
        }

        /// <summary>The entities behind the selected segments, entities and groups.</summary>
        private static Selection AffectedEntities(Drawing world)
        {
            Selection s = new Selection();
            foreach (SelectionItem item in world.GetSelection())
            {
                if (item.IsSegment())
                    s.Add(((EntitySegmentSelectionItem)item).GetEntity().GetSelectionItem(), false);
                else if (item.IsEntity() || item.IsGrouping())
                    s.Add(item, false);
            }
            return s;
        }
    }
}
