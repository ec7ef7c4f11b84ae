using System;

namespace PartsDesignControl.Nesting.Domain.Entities
{
    /// <summary>
    /// The engine placed a part or cluster.
    /// </summary>
    public class PartNestedEventArgs : EventArgs
    {
        /// <summary>
        /// The name NestLib gave with its part-placed progress report.
        /// </summary>
        public string PartName { get; set; }
    }
}
