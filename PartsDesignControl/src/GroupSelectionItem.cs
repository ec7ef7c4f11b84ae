/*
 * Wraps a Group for a selection; a move transforms the points of every member, gathered afresh on
 * each call.
 */
using System.Collections;
using System.Collections.Generic;

namespace PartsDesignControl
{
    /// <summary>A group in a selection; all its members move with it.</summary>
    public class GroupSelectionItem : SelectionItem
    {
        private Group mGroup;

        public GroupSelectionItem(Group g)
        {
            mGroup = g;
        }

        public override DrawingItem GetItem()
        {
            return mGroup;
        }

        public override ICollection GetTransformablePoints()
        {
            List<ITransformable> points = new List<ITransformable>();
            // A member that is itself a group's selection item runs this same method, so points
            // from nested groups are gathered too.
            foreach (SelectionItem item in mGroup.GetSelection())
                foreach (ITransformable t in item.GetTransformablePoints())
                    points.Add(t);
            return points;
        }

        public override bool IsGrouping()
        {
            return true;
        }
    }
}
