using System;
using PartsDesignControl.Nesting.Domain.Enums;

namespace PartsDesignControl.Nesting.Domain.Entities
{
    /// <summary>
    /// A part of the drawing to nest and how many of it.
    /// </summary>
    public class PartQuantity
    {
        /// <summary>
        /// Identity of the part within the run.
        /// </summary>
        public Guid PartId { get; } = Guid.NewGuid();

        /// <summary>
        /// Name the engine knows the part by: a number (see <see cref="GroupCluster.IsClusterChild"/>).
        /// </summary>
        public string PartName { get; set; }

        /// <summary>
        /// The drawing's entity the part is.
        /// </summary>
        public Entity Entity { get; set; }

        /// <summary>
        /// How many to place.
        /// </summary>
        public int Quantity { get; set; } = 1;

        /// <summary>
        /// How the engine fits the part; the strategy chooses it.
        /// </summary>
        public NestingFitType FitType { get; set; } = NestingFitType.QuickestFit;

        /// <summary>
        /// Whether the outline fills its bounding rectangle.
        /// </summary>
        public bool IsRectangular { get; set; }
    }
}
