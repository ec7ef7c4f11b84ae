using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using PartsDesignControl.Command;

namespace PartsDesignControl
{
    /// <summary>
    /// The document: its items in z-order (lower Zorder in front), the items open for editing
    /// (editables), the selection, the undo history and the label generators.
    /// </summary>
    public class Drawing : IEnumerable<DrawingItem>, IInfluenceZone
    {
        /// <summary>
        /// Kept front to back: index 0 has the lowest Zorder and is painted last.
        /// </summary>
        private readonly List<DrawingItem> mItems = new List<DrawingItem>();
        private readonly List<DrawingItem> mEditables = new List<DrawingItem>();
        private readonly List<EntityLabelGenerator> mLabelGenerators = new List<EntityLabelGenerator>();
        private readonly DrawingSettings mSettings;
        private readonly CommandHistory mCommandStack = new CommandHistory();
        private Selection mSelection = new Selection();
        private SizeF mSize;

        public Drawing(DrawingSettings settings)
        {
            mSettings = settings;
        }

        public DrawingSettings DrawingSettings => mSettings;

        public CommandHistory CommandStack => mCommandStack;

        public PointF? RotateOperationCenter { get; set; }

        public bool RotateOperationCenterIsUserSet { get; set; }

        /// <summary>An item drawn over everything else (the rotation centre marker); not part of the document.</summary>
        public DrawingItem TopOverlay { get; set; }

        /// <summary>The Zorder of the item furthest back.</summary>
        public short BackZorder
        {
            get
            {
                SortItems();
                // An empty document reports 0.
                return mItems.Count > 0 ? mItems[mItems.Count - 1].Zorder : (short)0;
            }
        }

        public DrawingItemList DrawingItems
        {
            get
            {
                SortItems();
                return new DrawingItemList(mItems);
            }
        }

        public IList<DrawingItem> DrawingItemsList => DrawingItems;

        /// <summary>
        /// Returns a copy, so callers cannot change the editable set directly.
        /// </summary>
        public IList<DrawingItem> Editables => new List<DrawingItem>(mEditables);

        public IList<DrawingItem> EditablesList => new List<DrawingItem>(mEditables);

        public Selection GetSelection()
        {
            return mSelection;
        }

        public void SetSelection(Selection s)
        {
            mSelection = s;
        }

        public void Add(DrawingItem item)
        {
            AddDrawingItem(item);
        }

        /// <summary>Puts <paramref name="item"/> among the items by its Zorder, behind items of the same Zorder.</summary>
        public void AddDrawingItem(DrawingItem item)
        {
            // Null and already-present items are ignored.
            if (item == null || mItems.Contains(item))
                return;
            SortItems();
            int pos = mItems.Count;
            // Steps back only past higher Zorders, so the new item lands behind its equals. For
            // example, Zorders 1,2,2,5 plus a 2 gives an insert at index 3.
            while (pos > 0 && mItems[pos - 1].Zorder > item.Zorder)
                pos--;
            mItems.Insert(pos, item);
        }

        public void Remove(DrawingItem item)
        {
            RemoveDrawingItem(item);
        }

        /// <summary>Takes <paramref name="item"/> out of the document; it is no longer open for editing either.</summary>
        public void RemoveDrawingItem(DrawingItem item)
        {
            mItems.Remove(item);
            // A removed item also loses its Editable flag.
            RemoveEditable(item);
        }

        public void AddEditable(DrawingItem item)
        {
            if (item == null)
                return;
            if (!mEditables.Contains(item))
                mEditables.Add(item);
            // The flag is set even if the item was already listed.
            item.Editable = true;
        }

        public void AddEditables(params DrawingItem[] items)
        {
            foreach (DrawingItem item in items)
                AddEditable(item);
        }

        public void RemoveEditable(DrawingItem item)
        {
            if (item == null)
                return;
            mEditables.Remove(item);
            item.Editable = false;
        }

        public void RemoveAllEditable()
        {
            foreach (DrawingItem item in mEditables)
                item.Editable = false;
            mEditables.Clear();
        }

        /// <summary>Empties the document: items, editables, selection and history.</summary>
        public void ClearAll()
        {
            RemoveAllEditable();
            mSelection.RemoveAll(true);
            mItems.Clear();
            mCommandStack.Clear();
        }

        public DrawingItem BringToFront(DrawingItem item)
        {
            return MoveTo(item, 0);
        }

        public DrawingItem SendToBack(DrawingItem item)
        {
            // Count - 1 here equals the count after removal, so the item goes to the very end.
            return MoveTo(item, mItems.Count - 1);
        }

        public DrawingItem BringForwards(DrawingItem item)
        {
            SortItems();
            int pos = mItems.IndexOf(item);
            // For an item not in the document, MoveTo returns null and changes nothing.
            return MoveTo(item, Math.Max(0, pos - 1));
        }

        public DrawingItem SendBackwards(DrawingItem item)
        {
            SortItems();
            int pos = mItems.IndexOf(item);
            return MoveTo(item, Math.Min(mItems.Count - 1, pos + 1));
        }

        /// <summary>Places <paramref name="item"/> right behind <paramref name="previous"/>, or in front of all when it is null.</summary>
        public void SetZorderAfter(DrawingItem previous, DrawingItem item)
        {
            SortItems();
            // An item not in the document leaves everything unchanged. An unknown previous gives
            // IndexOf -1 + 1 = 0, so the item goes to the front.
            if (!mItems.Remove(item))
                return;
            int pos = previous == null ? 0 : mItems.IndexOf(previous) + 1;
            mItems.Insert(pos, item);
            Renumber();
        }

        /// <summary>Moves <paramref name="item"/> to place <paramref name="pos"/> (0 = front); returns the item that was in front of it.</summary>
        private DrawingItem MoveTo(DrawingItem item, int pos)
        {
            SortItems();
            int old = mItems.IndexOf(item);
            if (old < 0)
                return null;
            // The returned neighbour lets the move be reversed with SetZorderAfter; it is null
            // when the item was already frontmost.
            DrawingItem previous = old > 0 ? mItems[old - 1] : null;
            mItems.RemoveAt(old);
            mItems.Insert(Math.Max(0, Math.Min(pos, mItems.Count)), item);
            Renumber();
            return previous;
        }

        /// <summary>Gives the items consecutive Zorders in their order, from the front-most value on.</summary>
        private void Renumber()
        {
            if (mItems.Count == 0)
                return;
            // Numbering starts at the smallest existing Zorder. For example, 3,7,5 in list order
            // becomes 3,4,5.
            short z = short.MaxValue;
            foreach (DrawingItem di in mItems)
                z = Math.Min(z, di.Zorder);
            foreach (DrawingItem di in mItems)
                di.Zorder = z++;
        }

        /// <summary>Restores the z-order after items' Zorders were set directly (stable for equal values).</summary>
        private void SortItems()
        {
            for (int i = 1; i < mItems.Count; i++)
            {
                // A full sort happens only when an out-of-order pair exists. OrderBy is stable, so
                // equal Zorders keep their order.
                if (mItems[i - 1].Zorder > mItems[i].Zorder)
                {
                    List<DrawingItem> sorted = mItems.OrderBy(di => di.Zorder).ToList();
                    mItems.Clear();
                    mItems.AddRange(sorted);
                    return;
                }
            }
        }

        public void AddLabelGenerator(EntityLabelGenerator g)
        {
            mLabelGenerators.Add(g);
        }

        public void ClearLabelGenerators()
        {
            mLabelGenerators.Clear();
        }

        /// <summary>The texts of all label generators for <paramref name="e"/>, one after the other.</summary>
        public string GetLabel(Entity e)
        {
            System.Text.StringBuilder label = new System.Text.StringBuilder();
            foreach (EntityLabelGenerator g in mLabelGenerators)
                label.Append(g.getString(e, mSettings));
            return label.ToString();
        }

        public SizeF GetSize()
        {
            return mSize;
        }

        public void SetSize(float width, float height)
        {
            mSize = new SizeF(width, height);
        }

        public RectangleF GetBoundingRectangle()
        {
            return GetBoundingRectangle(false);
        }

        /// <summary>The bounds of the document's entities and groups.</summary>
        public RectangleF GetBoundingRectangle(bool ultraPrecise)
        {
            RectangleF r = RectangleF.Empty;
            // The first bounds are taken as-is rather than united with Empty, which would pull in
            // the origin.
            bool first = true;
            foreach (DrawingItem di in mItems)
            {
                SelectionItem s = di.GetSelectionItem();
                // Items that are neither entities nor groups do not count toward the bounds.
                if (!(s.IsEntity() || s.IsGrouping()))
                    continue;
                RectangleF b = di.GetBoundingRectangle(ultraPrecise);
                r = first ? b : RectangleF.Union(r, b);
                first = false;
            }
            return r;
        }

        /// <summary>The point snapped to the guide lines that pull it.</summary>
        public PointF InfluencePoint(float x, float y)
        {
            PointF p = new PointF(x, y);
            foreach (DrawingItem di in mItems)
                if (di is IInfluenceZone zone)
                    p = zone.InfluencePoint(p.X, p.Y);
            return p;
        }

        /// <summary>Draws the items back to front, then their labels, then the overlay.</summary>
        public void Draw(DrawingSettings d, Graphics g)
        {
            SortItems();
            // Painting from the back lets front items cover back ones. Labels get a second pass so
            // no shape covers a label.
            for (int i = mItems.Count - 1; i >= 0; i--)
                mItems[i].Draw(d, g, DrawMode.PhysicalOnly);
            for (int i = mItems.Count - 1; i >= 0; i--)
                mItems[i].Draw(d, g, DrawMode.LabelOnly);
            // The overlay is not in the item list, so it is drawn separately, over everything.
            TopOverlay?.Draw(d, g, DrawMode.PhysicalOnly);
        }

        public IEnumerator<DrawingItem> GetEnumerator()
        {
            return DrawingItems.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
