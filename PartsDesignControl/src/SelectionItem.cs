using System.Collections;
using System.Drawing;

namespace PartsDesignControl
{
    /// <summary>
    /// A handle on a DrawingItem as a selection holds it: what kind of item it is and which
    /// points move when the selection is transformed.
    /// </summary>
    public abstract class SelectionItem
    {
        public abstract DrawingItem GetItem();

        /// <summary>The ITransformable points that move with this item.</summary>
        public virtual ICollection GetTransformablePoints()
        {
            // Non-transformable items give no points, so they stay in place when the selection
            // moves.
            return GetItem() is ITransformable t ? new ITransformable[] { t } : new ITransformable[0];
        }

        public virtual RectangleF GetBoundingRectangle(bool ultraPrecise)
        {
            return GetItem().GetBoundingRectangle(ultraPrecise);
        }

        public RectangleF GetBoundingRectangle()
        {
            return GetBoundingRectangle(false);
        }

        /// <summary>
        /// All kind checks are false unless overridden. Selection casts any IsGrouping item's
        /// DrawingItem to Group, so that override must wrap a Group.
        /// </summary>
        public virtual bool IsEntity()
        {
            return false;
        }

        public virtual bool IsVertex()
        {
            return false;
        }

        public virtual bool IsSegment()
        {
            return false;
        }

        public virtual bool IsGrouping()
        {
            return false;
        }

        /// <summary>True for an open end of an outline, which can be joined to another.</summary>
        public virtual bool IsAttachable()
        {
            return false;
        }

        /// <summary>True for items that are not part of the pattern (rulers, previews, markers).</summary>
        public virtual bool IsNonDrawingElement()
        {
            return false;
        }
    }
}
