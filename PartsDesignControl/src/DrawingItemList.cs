using System.Collections.Generic;

namespace PartsDesignControl
{
    /// <summary>The items of a drawing in z-order, as Drawing.DrawingItems hands them out.</summary>
    public class DrawingItemList : List<DrawingItem>
    {
        public DrawingItemList(IEnumerable<DrawingItem> items)
            : base(items)
        {
        }

        /// <summary>The UniqueIds of the entities that guide entities were made from.</summary>
        public HashSet<int> GetExistingGuideSourceIds()
        {
            // Only guide entities with a recorded source id contribute.
            HashSet<int> ids = new HashSet<int>();
            foreach (DrawingItem di in this)
                if (di is Entity e && e.GuideEntity && e.GuideSourceUniqueId.HasValue)
                    ids.Add(e.GuideSourceUniqueId.Value);
            return ids;
        }

        /// <summary>
        /// True when every entity in question already has a guide: the selected entities (and
        /// members of selected groups) of <paramref name="d"/>, or all its entities when nothing is selected.
        /// </summary>
        public bool DoesGuideExists(Drawing d)
        {
            HashSet<int> ids = GetExistingGuideSourceIds();
            // No guides at all means none can match.
            if (ids.Count == 0)
                return false;
            List<DrawingItem> sources = new List<DrawingItem>();
            foreach (SelectionItem item in d.GetSelection())
                sources.AddRange(item.GetItem().GetEditables());
            if (sources.Count == 0)
                foreach (DrawingItem di in this)
                    sources.AddRange(di.GetEditables());
            bool any = false;
            foreach (DrawingItem di in sources)
            {
                // Guides themselves need no guide, and non-entities are ignored.
                if (!(di is Entity e) || e.GuideEntity)
                    continue;
                any = true;
                if (!e.UniqueId.HasValue || !ids.Contains(e.UniqueId.Value))
                    return false;
            }
            // False when there was no non-guide entity to check, such as an empty drawing.
            return any;
        }
    }
}
