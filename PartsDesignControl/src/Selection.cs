/*
 * Keeps the selected items of a drawing in the order they were added, with no duplicates. It
 * raises SelectionChanged for each single add or remove unless the caller passes false, and after
 * such a batch the caller raises one of the manual events instead. Moving, rotating or any other
 * matrix change goes through Transform, which works on a cached list of distinct points built
 * lazily from the items. Every method that changes the item list drops that cache, so the next
 * transform rebuilds it. The bounding box, centre and hit test all come from the union of the
 * items' own rectangles.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace PartsDesignControl
{
    /// <summary>
    /// An ordered set of selection items. Transforming a selection moves every point its items
    /// carry once; cloning keeps the same items, CopyAll copies the items themselves.
    /// </summary>
    public class Selection : IEnumerable<SelectionItem>
    {
        /// <summary>
        /// Insertion order matters: GetFirstSelectionItem returns the earliest added item still
        /// present.
        /// </summary>
        private readonly List<SelectionItem> mItems = new List<SelectionItem>();
        /// <summary>
        /// Cache of the points Transform moves; null means stale, and Transform rebuilds it on its
        /// next call.
        /// </summary>
        private List<ITransformable> mTransformables;

        public event SelectionChangedEvent SelectionChanged;

        public Selection()
        {
        }

        public void Add(SelectionItem item)
        {
            Add(item, true);
        }

        /// <summary>
        /// Null or already present items are ignored without an event, so adding the same item
        /// twice raises at most one notification.
        /// </summary>
        public void Add(SelectionItem item, bool fire)
        {
            if (item == null || mItems.Contains(item))
                return;
            mItems.Add(item);
            // Drops the cached points so the new item's points are moved by the next transform.
            mTransformables = null;
            if (fire)
                SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(item, true));
        }

        public void Remove(SelectionItem item)
        {
            Remove(item, true);
        }

        /// <summary>
        /// An item not in the selection leaves everything untouched and raises nothing.
        /// </summary>
        public void Remove(SelectionItem item, bool fire)
        {
            if (!mItems.Remove(item))
                return;
            mTransformables = null;
            if (fire)
                SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(item, false));
        }

        /// <summary>
        /// Clearing an empty selection raises nothing; otherwise a single event with no item stands
        /// for all the removals.
        /// </summary>
        public void RemoveAll(bool fire = true)
        {
            if (mItems.Count == 0)
                return;
            mItems.Clear();
            mTransformables = null;
            if (fire)
                SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(null, false));
        }

        public bool Contains(SelectionItem item)
        {
            return mItems.Contains(item);
        }

        public SelectionItem GetFirstSelectionItem()
        {
            return mItems.Count > 0 ? mItems[0] : null;
        }

        /// <summary>
        /// Returns a copy, so callers may add or remove items while walking it without disturbing
        /// the enumeration.
        /// </summary>
        public IEnumerable<SelectionItem> GetSnapshot()
        {
            return mItems.ToArray();
        }

        /// <summary>The drawing items behind the selection items.</summary>
        public IEnumerable<DrawingItem> GetEditables()
        {
            List<DrawingItem> items = new List<DrawingItem>();
            foreach (SelectionItem item in mItems)
                items.Add(item.GetItem());
            return items;
        }

        /// <summary>The selected segments (EntitySegmentSelectionItem).</summary>
        public ArrayList GetSegments()
        {
            ArrayList segments = new ArrayList();
            foreach (SelectionItem item in mItems)
                if (item.IsSegment())
                    segments.Add(item);
            return segments;
        }

        /// <summary>
        /// Raise this after a batch of Add(item, false) calls; the null item tells handlers that
        /// several items may have changed.
        /// </summary>
        public void FireSelectionChangedAddManual()
        {
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(null, true));
        }

        public void FireSelectionChangedRemoveManual()
        {
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(null, false));
        }

        /// <summary>A new selection holding the same items.</summary>
        public Selection Clone()
        {
            // The clone starts with no SelectionChanged subscribers and an empty point cache.
            Selection s = new Selection();
            s.mItems.AddRange(mItems);
            return s;
        }

        /// <summary>A new selection holding copies of the selected entities and groups.</summary>
        public Selection CopyAll(DrawingSettings settings)
        {
            // Only entities and groups are copied; other selected items such as vertices or
            // segments have no counterpart in the result, and items are added without events.
            Selection s = new Selection();
            foreach (SelectionItem item in mItems)
            {
                DrawingItem di = item.GetItem();
                if (di is Entity e)
                {
                    Entity copy = (Entity)e.Clone(settings);
                    // The copy gets no UniqueId rather than sharing the original's.
                    copy.UniqueId = null;
                    s.Add(copy.GetSelectionItem(), false);
                }
                else if (di is Group g)
                {
                    s.Add(((Group)g.Clone(settings)).GetSelectionItem(), false);
                }
            }
            return s;
        }

        /// <summary>Replaces every group in the selection by its members, down to the last level.</summary>
        public void Flatten()
        {
            List<SelectionItem> flat = new List<SelectionItem>();
            foreach (SelectionItem item in mItems)
                AddFlattened(flat, item);
            // Items are rebuilt in flattened order, and a leaf reached through two groups, or also
            // selected directly, is kept once. No event is raised.
            mItems.Clear();
            foreach (SelectionItem item in flat)
                if (!mItems.Contains(item))
                    mItems.Add(item);
            mTransformables = null;
        }

        private static void AddFlattened(List<SelectionItem> flat, SelectionItem item)
        {
            // Recurses through nested groups, so only non-group items ever reach the list.
            if (item.IsGrouping())
            {
                foreach (SelectionItem member in ((Group)item.GetItem()).GetSelection())
                    AddFlattened(flat, member);
            }
            else
            {
                flat.Add(item);
            }
        }

        public void AddToDrawing(Drawing d)
        {
            foreach (SelectionItem item in mItems)
                d.Add(item.GetItem());
        }

        public void RemoveFromDrawing(Drawing d)
        {
            foreach (SelectionItem item in mItems)
                d.Remove(item.GetItem());
        }

        public RectangleF GetBoundingRectangle()
        {
            return GetBoundingRectangle(false);
        }

        public RectangleF GetBoundingRectangle(bool ultraPrecise)
        {
            // An empty selection returns RectangleF.Empty, so its centre is (0,0).
            RectangleF r = RectangleF.Empty;
            bool first = true;
            foreach (SelectionItem item in mItems)
            {
                RectangleF b = item.GetBoundingRectangle(ultraPrecise);
                // The first rectangle is taken as is rather than united with Empty, because a
                // union with Empty would stretch the box out to the origin.
                r = first ? b : RectangleF.Union(r, b);
                first = false;
            }
            return r;
        }

        public PointF GetCenterPoint()
        {
            RectangleF r = GetBoundingRectangle();
            return new PointF(r.Left + r.Width / 2, r.Top + r.Height / 2);
        }

        public PointF CenterPoint => GetCenterPoint();

        /// <summary>
        /// Tests the combined bounding box only, so a point in a gap between items still counts as
        /// inside.
        /// </summary>
        public bool IsInSelection(float x, float y)
        {
            return GetBoundingRectangle().Contains(x, y);
        }

        /// <summary>Collects the distinct points the items carry; a vertex of a selected entity moves with the entity.</summary>
        public void RegenerateTransformableList()
        {
            // Duplicates are dropped, so a point shared by two items is moved once rather than
            // twice.
            List<ITransformable> list = new List<ITransformable>();
            HashSet<ITransformable> seen = new HashSet<ITransformable>();
            foreach (SelectionItem item in mItems)
                foreach (ITransformable t in item.GetTransformablePoints())
                    if (seen.Add(t))
                        list.Add(t);
            // A vertex whose parent entity is itself in the list is removed; otherwise the matrix
            // would be applied to that vertex twice.
            list.RemoveAll(t => t is Vertex v && v.GetParentEntity() != null && seen.Contains(v.GetParentEntity()));
            mTransformables = list;
        }

        /// <summary>Applies <paramref name="m"/> to every point of the selection; a mirroring matrix is a flip.</summary>
        public void Transform(Matrix m)
        {
            if (mTransformables == null)
                RegenerateTransformableList();
            float[] e = m.Elements;
            // The sign of the determinant of the linear part decides the type. Scaling by (-1, 1)
            // gives -1 and counts as a flip, while a rotation or a plain translation gives +1 and
            // counts as standard.
            TransformType t = e[0] * e[3] - e[1] * e[2] < 0 ? TransformType.FlipTransform : TransformType.StandardTransform;
            foreach (ITransformable item in mTransformables)
                item.Transform(m, t);
        }

        public void Translate(float dx, float dy)
        {
            // The matrix is disposed after use; Transform applies it at once and does not keep it.
            using (Matrix m = new Matrix())
            {
                m.Translate(dx, dy);
                Transform(m);
            }
        }

        public void RotateAt(PointF center, float angle)
        {
            using (Matrix m = new Matrix())
            {
                // Rotates by angle degrees about center, as Matrix.RotateAt does; the cached
                // points are reused if the selection has not changed.
                m.RotateAt(angle, center);
                Transform(m);
            }
        }

        public IEnumerator<SelectionItem> GetEnumerator()
        {
            return mItems.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return mItems.GetEnumerator();
        }
    }
}
