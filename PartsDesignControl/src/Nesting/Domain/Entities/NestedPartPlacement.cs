using System;

namespace PartsDesignControl.Nesting.Domain.Entities
{
    /// <summary>
    /// Where the engine put one part or cluster. The part's drawing coordinates are rotated by
    /// <see cref="Angle"/> about the origin and then moved by (<see cref="XMatrix"/>, <see cref="YMatrix"/>).
    /// </summary>
    public class NestedPartPlacement
    {
        /// <summary>
        /// The part placed; empty for a cluster.
        /// </summary>
        public Guid PartId { get; set; }

        /// <summary>
        /// Name of the part or cluster placed.
        /// </summary>
        public string PartName { get; set; }

        /// <summary>
        /// Lower left corner of the part's extent on the sheet.
        /// </summary>
        public double X { get; set; }

        public double Y { get; set; }

        /// <summary>
        /// Added after the rotation by Angle: with Angle 0 a point (1, 2) lands at (1 + XMatrix, 2
        /// + YMatrix).
        /// </summary>
        public double XMatrix { get; set; }

        public double YMatrix { get; set; }

        /// <summary>
        /// Rotation in degrees.
        /// </summary>
        public double Angle { get; set; }

        /// <summary>
        /// True when the engine reports a nonzero mirror flag.
        /// </summary>
        public bool IsMirrored { get; set; }
    }
}
