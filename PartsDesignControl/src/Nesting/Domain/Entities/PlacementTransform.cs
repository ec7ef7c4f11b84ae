namespace PartsDesignControl.Nesting.Domain.Entities
{
    /// <summary>
    /// The move of a placement: a rotation by <see cref="Angle"/> degrees about the origin, then a
    /// translation by (<see cref="XMatrix"/>, <see cref="YMatrix"/>).
    /// </summary>
    public class PlacementTransform
    {
        /// <summary>
        /// Added after the rotation: with Angle 0 a point moves by exactly (XMatrix, YMatrix).
        /// </summary>
        public double XMatrix { get; set; }

        public double YMatrix { get; set; }

        /// <summary>
        /// Degrees, applied about the origin before the translation.
        /// </summary>
        public double Angle { get; set; }
    }
}
