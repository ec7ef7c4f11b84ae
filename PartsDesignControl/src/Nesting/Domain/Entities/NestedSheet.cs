using System.Collections.Generic;

namespace PartsDesignControl.Nesting.Domain.Entities
{
    /// <summary>
    /// One sheet laid out by the engine.
    /// </summary>
    public class NestedSheet
    {
        public string SheetName { get; set; }

        /// <summary>
        /// One entry for each placed instance of each part type or cluster.
        /// </summary>
        public List<NestedPartPlacement> Placements { get; } = new List<NestedPartPlacement>();

        /// <summary>
        /// Parts and clusters placed on the sheet.
        /// </summary>
        public int PartsNested { get; set; }
    }
}
