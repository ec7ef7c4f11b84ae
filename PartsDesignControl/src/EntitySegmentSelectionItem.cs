/*
 * Wraps an EntitySegment for a selection, handing back the segment as its item and its start and
 * end vertices as the points a move transforms.
 */
using System.Collections;

namespace PartsDesignControl
{
    /// <summary>A segment of an entity in a selection; its two end vertices move with it.</summary>
    public class EntitySegmentSelectionItem : SelectionItem
    {
        private EntitySegment mSegment;

        public EntitySegmentSelectionItem(EntitySegment s)
        {
            mSegment = s;
        }

        public Vertex StartVertex => mSegment.StartVertex;

        public Vertex EndVertex => mSegment.EndVertex;

        public override DrawingItem GetItem()
        {
            return mSegment;
        }

        public Entity GetEntity()
        {
            return mSegment.GetEntity();
        }

        public int GetStartVertexPosition()
        {
            return mSegment.GetStartVertexPosition();
        }

        public override ICollection GetTransformablePoints()
        {
            // A move transforms these two vertices rather than the segment, and the segment reads
            // their new positions the next time it is used.
            return new ITransformable[] { mSegment.StartVertex, mSegment.EndVertex };
        }

        public override bool IsSegment()
        {
            return true;
        }
    }
}
