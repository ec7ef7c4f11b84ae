namespace PartsDesignControl
{
    /// <summary>Finds the group an entity belongs to.</summary>
    public static class GroupHelper
    {
        /// <summary>The group (at any depth) that holds <paramref name="e"/> directly, or null when it stands alone.</summary>
        public static Group GetGroupContainingEntity(Drawing d, Entity e)
        {
            if (d == null || e == null)
                return null;
            // The search starts only at groups standing in the drawing. An entity that is in no
            // group gives null.
            foreach (DrawingItem di in d)
            {
                if (di is Group g)
                {
                    Group found = FindIn(g, e);
                    if (found != null)
                        return found;
                }
            }
            return null;
        }

        private static Group FindIn(Group g, Entity e)
        {
            foreach (SelectionItem member in g.GetSelection())
            {
                DrawingItem di = member.GetItem();
                // The direct match is checked before descending, so the group returned holds e
                // itself rather than through an inner group.
                if (di == e)
                    return g;
                if (di is Group inner)
                {
                    Group found = FindIn(inner, e);
                    if (found != null)
                        return found;
                }
            }
            return null;
        }
    }
}
