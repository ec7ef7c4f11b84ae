namespace PartsDesignControl
{
    /// <summary>The handle of a single-point item (a control handle); the item itself moves.</summary>
    public class SinglePointSelectionItem : SelectionItem
    {
        /// <summary>
        /// Set only in the constructor, so the handle always stands for the same item.
        /// </summary>
        private SinglePointDrawingItem mItem;

        public SinglePointSelectionItem(SinglePointDrawingItem item)
        {
            mItem = item;
        }

        public override DrawingItem GetItem()
        {
            return mItem;
        }
    }
}
