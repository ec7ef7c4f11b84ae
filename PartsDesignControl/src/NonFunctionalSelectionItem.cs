namespace PartsDesignControl
{
    /// <summary>The handle of an item that is not part of the pattern (previews, rulers, markers).</summary>
    public class NonFunctionalSelectionItem : SelectionItem
    {
        private DrawingItem mItem;

        public NonFunctionalSelectionItem(DrawingItem item)
        {
            mItem = item;
        }

        public override DrawingItem GetItem()
        {
            return mItem;
        }

        /// <summary>
        /// Always true, whatever the item: this handle never stands for a pattern element.
        /// </summary>
        public override bool IsNonDrawingElement()
        {
            return true;
        }
    }
}
