using System.Collections.Generic;

namespace PartsDesignControl.Nesting.Domain.Entities
{
    /// <summary>
    /// What one nesting run is asked to do: the parts and clusters to place, the sheet they go on
    /// and the parameters of the run.
    /// </summary>
    public class NestingJob
    {
        /// <summary>
        /// Single parts, each nested on its own.
        /// </summary>
        public List<PartQuantity> Parts { get; } = new List<PartQuantity>();

        /// <summary>
        /// Groups of the drawing, each nested as one unit.
        /// </summary>
        public List<GroupCluster> Clusters { get; } = new List<GroupCluster>();

        /// <summary>
        /// The sheet the parts are placed on.
        /// </summary>
        public SheetDefinition Sheet { get; set; }

        /// <summary>
        /// Parameters used when the strategy was not configured with its own.
        /// </summary>
        public NestingConfiguration Configuration { get; set; }
    }
}
