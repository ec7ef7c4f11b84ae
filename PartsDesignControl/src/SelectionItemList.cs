using System.Collections.Generic;

namespace PartsDesignControl
{
    /// <summary>The selection items a hit test found, in the order found.</summary>
    public class SelectionItemList : List<SelectionItem>
    {
        public SelectionItem[] SelectionItemArray()
        {
            // A copy, so later changes to the list do not affect the returned array.
            return ToArray();
        }
    }
}
