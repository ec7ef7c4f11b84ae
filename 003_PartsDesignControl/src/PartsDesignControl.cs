namespace PartsDesignControl
{
    /// <summary>
    /// The drawing control. Here only the scale between world units (inches) and screen pixels
    /// that the drawing items use; the control itself joins this class with its own issue.
    /// </summary>
    public partial class PartsDesignControl
    {
        /// <summary>Screen pixels per world unit at zoom 1.</summary>
        public const float ScreenToWorldFactor = 96f;

        /// <summary>World units per screen pixel at zoom 1.</summary>
        public const float WorldToScreenFactor = 1f / ScreenToWorldFactor;
    }
}
