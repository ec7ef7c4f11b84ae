namespace PartsDesignControl
{
    /// <summary>A coverage (the part of the vehicle a pattern piece covers), as DrawingSettings.GetCoverage looks it up by id.</summary>
    public class Coverage
    {
        /// <summary>
        /// All three values are fixed at construction.
        /// </summary>
        public Coverage(int id, string name, string abbreviation)
        {
            Id = id;
            CoverageName = name;
            CoverageAbrev = abbreviation;
        }

        public int Id { get; }

        public string CoverageName { get; }

        public string CoverageAbrev { get; }
    }
}
