namespace PartsDesignControl.Nesting.Domain.Entities
{
    /// <summary>
    /// The rectangular sheet parts are nested on. It lies at the drawing's origin: its length
    /// along X, its width along Y.
    /// </summary>
    public class SheetDefinition
    {
        /// <summary>
        /// Name the engine reports the sheet under.
        /// </summary>
        public string SheetName { get; set; } = "Sheet";

        /// <summary>
        /// Extent along X, in drawing units.
        /// </summary>
        public double Length { get; set; }

        /// <summary>
        /// Extent along Y, in drawing units.
        /// </summary>
        public double Width { get; set; }

        /// <summary>
        /// Border kept free along every edge of the sheet.
        /// </summary>
        public double Margin { get; set; }

        /// <summary>
        /// Checks that parts can be placed on the sheet.
        /// </summary>
        /// <param name="error">Why not, when the sheet is not valid.</param>
        /// <returns>True when the sheet has a name and room inside its margins.</returns>
        public bool IsValid(out string error)
        {
            // The checks run in order and only the first failure is reported.
            error = null;
            if (string.IsNullOrEmpty(SheetName))
            {
                error = "Sheet has no name";
            }
            else if (Length <= 0 || Width <= 0)
            {
                // Rejected before the margin is checked, so the margin check always sees a
                // positive size.
                error = $"Sheet size {Length} x {Width} must be positive";
            }
            else if (Margin < 0 || 2 * Margin >= Length || 2 * Margin >= Width)
            {
                // The margin is kept on both sides: a 48 x 96 sheet needs a margin below 24, since
                // 2 * 24 = 48 leaves no width.
                error = $"Margin {Margin} leaves no room on the sheet";
            }

            // Valid exactly when no check set an error.
            return error == null;
        }
    }
}
