/*
 * Bundles selection items into one drawing item held in the group's own Selection, filled from the
 * given selection's items. Drawing, hit tests, outline and polygon tests and the bounding box go
 * to each member through its own DrawingItem methods, so inner groups handle their own members.
 * GetEditables gathers each member's editables, and Clone copies entity and group members, giving
 * the entity copies no unique id.
 */
using System.Collections.Generic;
using System.Drawing;

namespace PartsDesignControl
{
    /// <summary>
    /// Items that are selected, moved and drawn as one. The members are held by the group
    /// (not by the drawing); a group may hold groups.
    /// </summary>
    public class Group : DrawingItem
    {
        private Selection mSelection;
        private GroupSelectionItem mSelectionItem;

        public Group(Selection s)
        {
            // A new Selection is filled instead of keeping s, so later changes to s don't reach
            // the group.
            mSelection = new Selection();
            foreach (SelectionItem item in s)
                mSelection.Add(item, false);
            mSelectionItem = new GroupSelectionItem(this);
        }

        public Selection GetSelection()
        {
            return mSelection;
        }

        public void Add(SelectionItem item)
        {
            mSelection.Add(item, false);
        }

        public void Remove(SelectionItem item)
        {
            mSelection.Remove(item, false);
        }

        /// <summary>True when <paramref name="item"/> is a member of this group or of a group inside it.</summary>
        public bool Contains(DrawingItem item)
        {
            foreach (SelectionItem member in mSelection)
            {
                DrawingItem di = member.GetItem();
                // Returns at the first match, searching inner groups depth first.
                if (di == item || (di is Group g && g.Contains(item)))
                    return true;
            }
            return false;
        }

        public void RegnerateTransformableList()
        {
            mSelection.RegenerateTransformableList();
        }

        public override SelectionItem GetSelectionItem()
        {
            return mSelectionItem;
        }

        /// <summary>The members, with the members of inner groups in place of those groups.</summary>
        public override List<DrawingItem> GetEditables()
        {
            List<DrawingItem> items = new List<DrawingItem>();
            foreach (SelectionItem member in mSelection)
                items.AddRange(member.GetItem().GetEditables());
            return items;
        }

        /// <summary>A copy of the group holding copies of its members.</summary>
        public object Clone(DrawingSettings settings)
        {
            Selection copies = new Selection();
            foreach (SelectionItem member in mSelection)
            {
                DrawingItem di = member.GetItem();
                // Members that are neither entities nor groups are not carried into the copy.
                if (di is Entity e)
                {
                    Entity copy = (Entity)e.Clone(settings);
                    // Entity.Clone keeps the UniqueId, so it is cleared here and the copy does not
                    // share the original's identity.
                    copy.UniqueId = null;
                    copies.Add(copy.GetSelectionItem(), false);
                }
                else if (di is Group g)
                {
                    copies.Add(((Group)g.Clone(settings)).GetSelectionItem(), false);
                }
            }
            // The constructor copies these items into a fresh Selection of its own; the clone then
            // takes this group's Zorder.
            Group clone = new Group(copies);
            clone.Zorder = Zorder;
            return clone;
        }

        public override void Draw(DrawingSettings d, Graphics g, DrawMode m)
        {
            List<DrawingItem> members = new List<DrawingItem>();
            foreach (SelectionItem member in mSelection)
                members.Add(member.GetItem());
            // Sorted by descending Zorder, so the highest Zorder is drawn first and the lowest
            // last, on top of the others.
            members.Sort((a, b) => b.Zorder.CompareTo(a.Zorder));
            foreach (DrawingItem di in members)
                di.Draw(d, g, m);
        }

        public override RectangleF GetBoundingRectangle(bool ultraPrecise)
        {
            return mSelection.GetBoundingRectangle(ultraPrecise);
        }

        /// <summary>A point on any member hits the group.</summary>
        public override SelectionItem HitTest(float x, float y)
        {
            // The group's own selection item is returned rather than the member's, so a click on
            // any member selects the whole group.
            foreach (SelectionItem member in mSelection)
                if (member.GetItem().HitTest(x, y) != null)
                    return mSelectionItem;
            return null;
        }

        public override bool HitTestOutLine(float x, float y)
        {
            foreach (SelectionItem member in mSelection)
                if (member.GetItem().HitTestOutLine(x, y))
                    return true;
            return false;
        }

        public override bool IsInPolygon(PointF p)
        {
            foreach (SelectionItem member in mSelection)
                if (member.GetItem().IsInPolygon(p))
                    return true;
            return false;
        }

        public override void EnsureValidDirectionVectors()
        {
            // Nested members are reached through GetEditables rather than by recursion in this
            // method.
            foreach (DrawingItem di in GetEditables())
                di.EnsureValidDirectionVectors();
        }
    }
}
