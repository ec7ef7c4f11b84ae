/*
 * Works out, once at construction, how far each selected item must move along one axis so that the
 * gaps between their bounding boxes become equal, and keeps those offsets. Execute applies the
 * offsets and Unexecute applies their negatives, so doing and then undoing puts every item back
 * where it was. Each item moves through its own one-item Selection, and the drawing-changed event
 * then fires once.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;

namespace PartsDesignControl.Command
{
    /// <summary>
    /// Spaces the selected items evenly across the width (or height) they take up: the outer
    /// two stay, the gaps between neighbours become equal.
    /// </summary>
    public class DistributeCommand : ICommand
    {
        public enum DistributeType
        {
            DistributeHorizontal,
            DistributeVertical
        }

        private Drawing mWorld;
        private DrawingSettings mSettings;
        private List<(SelectionItem Item, PointF Delta)> mMoves;

        public DistributeCommand(Drawing world, DrawingSettings settings, Selection s, DistributeType t)
        {
            mWorld = world;
            mSettings = settings;
            mMoves = new List<(SelectionItem, PointF)>();
            bool horizontal = t == DistributeType.DistributeHorizontal;
            // Sorting by the leading edge fixes the order the items keep; the last entry is the
            // item with the largest left (or top) edge, which need not be the one reaching
            // furthest.
            List<SelectionItem> items = s.OrderBy(i => horizontal ? i.GetBoundingRectangle(true).Left : i.GetBoundingRectangle(true).Top).ToList();
            // With fewer than three items there is no inner gap to change; mMoves stays empty, so
            // Execute and Unexecute only fire the change event.
            if (items.Count < 3)
                return;
            RectangleF first = items[0].GetBoundingRectangle(true);
            RectangleF last = items[items.Count - 1].GetBoundingRectangle(true);
            float span = horizontal ? last.Right - first.Left : last.Bottom - first.Top;
            float sizes = items.Sum(i => horizontal ? i.GetBoundingRectangle(true).Width : i.GetBoundingRectangle(true).Height);
            // Example: three items 10 wide, the first at left 0 and the last at left 90 (right
            // 100): span 100, sizes 30, gap 35, so the lefts become 0, 45 and 90. The gap goes
            // negative when the sizes add up to more than the span.
            float gap = (span - sizes) / (items.Count - 1);
            float pos = horizontal ? first.Left : first.Top;
            foreach (SelectionItem item in items)
            {
                RectangleF r = item.GetBoundingRectangle(true);
                // The first item's delta is zero, and pos arrives at the last item's own leading
                // edge, so only the inner items really move, apart from float rounding.
                float delta = pos - (horizontal ? r.Left : r.Top);
                mMoves.Add((item, horizontal ? new PointF(delta, 0) : new PointF(0, delta)));
                pos += (horizontal ? r.Width : r.Height) + gap;
            }
        }

        public void Execute()
        {
            Move(1);
        }

        public void Unexecute()
        {
            Move(-1);
        }

        public string GetDescription()
        {
            return "Distribute Selection";
        }

        /// <summary>
        /// A sign of 1 applies the stored offsets and -1 reverses them; the offsets are fixed at
        /// construction, so Unexecute expects the items to be where Execute left them.
        /// </summary>
        private void Move(float sign)
        {
            foreach (var (item, delta) in mMoves)
            {
                Selection one = new Selection();
                one.Add(item, false);
                one.Translate(sign * delta.X, sign * delta.Y);
            }
            mSettings?.FireDrawingChanged();
        }
    }
}
