using System;

namespace PartsDesignControl
{
    /// <summary>An item added to or removed from a selection; no item when several changed at once.</summary>
    public class SelectionChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Item is null when several items changed at once or the event was fired by hand. Added is
        /// false for removals.
        /// </summary>
        public SelectionChangedEventArgs(SelectionItem item, bool added)
        {
            Item = item;
            Added = added;
        }

        public SelectionItem Item { get; }

        public bool Added { get; }
    }
}
