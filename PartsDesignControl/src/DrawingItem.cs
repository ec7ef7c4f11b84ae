using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace PartsDesignControl
{
    /// <summary>
    /// Base of everything a Drawing holds: entities, groups, rulers, vertices, segments and previews.
    /// Lower Zorder values lie in front.
    /// </summary>
    public abstract class DrawingItem
    {
        private SelectionItem mBaseSelectionItem;

        /// <summary>
        /// Stored as a short, so z-orders range from -32768 to 32767.
        /// </summary>
        public short Zorder { get; set; }

        /// <summary>
        /// Null means no id; guide lookups treat such an entity as having no guide.
        /// </summary>
        public int? UniqueId { get; set; }

        /// <summary>True while the item is in its drawing's editables (the items open for editing).</summary>
        public bool Editable { get; set; }

        public PointF EntityPosition { get; set; }
        public PointF EntityVector { get; set; }
        public PointF ArtworkPosition { get; set; }
        public PointF ArtworkVector { get; set; }

        public void setZorder(short z)
        {
            Zorder = z;
        }

        public virtual void Draw(DrawingSettings d, Graphics g, DrawMode m)
        {
            if (m != DrawMode.LabelOnly)
                Draw(d, g);
        }

        /// <summary>Draws the item's shape; an item without a shape of its own leaves it to Draw(d, g, m).</summary>
        public virtual void Draw(DrawingSettings d, Graphics g)
        {
        }

        public abstract RectangleF GetBoundingRectangle(bool ultraPrecise);

        public virtual RectangleF GetBoundingRectangle()
        {
            return GetBoundingRectangle(false);
        }

        public virtual SelectionItem GetSelectionItem()
        {
            // Created lazily and cached, so every call returns the same selection item.
            if (mBaseSelectionItem == null)
                mBaseSelectionItem = new NonFunctionalSelectionItem(this);
            return mBaseSelectionItem;
        }

        public virtual SelectionItem HitTest(float x, float y)
        {
            return GetBoundingRectangle(false).Contains(x, y) ? GetSelectionItem() : null;
        }

        public virtual SelectionItemList HitTest(RectangleF rect)
        {
            SelectionItemList hits = new SelectionItemList();
            // The item must lie wholly inside the rectangle; touching it is not enough.
            if (rect.Contains(GetBoundingRectangle(false)))
                hits.Add(GetSelectionItem());
            return hits;
        }

        /// <summary>
        /// Without an outline of its own, an item's outline is its bounding box.
        /// </summary>
        public virtual bool HitTestOutLine(float x, float y)
        {
            return HitTest(x, y) != null;
        }

        public virtual bool HitTestOutLine(RectangleF r)
        {
            return r.Contains(GetBoundingRectangle(false));
        }

        public virtual bool IsInPolygon(PointF p)
        {
            return GetBoundingRectangle(false).Contains(p);
        }

        public virtual bool IsEntity()
        {
            return false;
        }

        /// <summary>The items that are edited when this item is: the item itself, or a group's members.</summary>
        public virtual List<DrawingItem> GetEditables()
        {
            return new List<DrawingItem> { this };
        }

        /// <summary>Vertices to add where a line crosses the item (PendingAdd list); only entities are cut.</summary>
        public virtual IList GetEntityBisection(PointF Q1, PointF Q2, bool openEntity)
        {
            return new ArrayList();
        }

        public virtual IEnumerable<PointF> GetPoints()
        {
            RectangleF r = GetBoundingRectangle(false);
            // Corners run top-left, top-right, bottom-right, bottom-left.
            return new[] { new PointF(r.Left, r.Top), new PointF(r.Right, r.Top), new PointF(r.Right, r.Bottom), new PointF(r.Left, r.Bottom) };
        }

        /// <summary>Puts the entity frame at the centre of the item, its vector half an inch above.</summary>
        public virtual void SetEntityPosition()
        {
            // For a rectangle at (0,0) sized 2 by 4: position (1,2), vector (1,2.5).
            RectangleF r = GetBoundingRectangle(false);
            EntityPosition = new PointF(r.Left + r.Width / 2.0f, r.Top + r.Height / 2.0f);
            EntityVector = new PointF(EntityPosition.X, EntityPosition.Y + 0.5f);
        }

        public virtual void ResetArtworkPositions()
        {
            ArtworkPosition = EntityPosition;
            ArtworkVector = EntityVector;
        }

        /// <summary>A frame whose vector has no length gets one pointing the way of the other frame, else upwards.</summary>
        public virtual void EnsureValidDirectionVectors()
        {
            bool entityValid = EntityVector != EntityPosition;
            bool artworkValid = ArtworkVector != ArtworkPosition;
            // The entity frame is fixed first so that, when both are invalid, the artwork frame
            // copies its new upward direction.
            if (!entityValid)
                EntityVector = artworkValid
                    ? new PointF(EntityPosition.X + ArtworkVector.X - ArtworkPosition.X, EntityPosition.Y + ArtworkVector.Y - ArtworkPosition.Y)
                    : new PointF(EntityPosition.X, EntityPosition.Y + 0.5f);
            if (!artworkValid)
                ArtworkVector = new PointF(ArtworkPosition.X + EntityVector.X - EntityPosition.X, ArtworkPosition.Y + EntityVector.Y - EntityPosition.Y);
        }
    }
}
