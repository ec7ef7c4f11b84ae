namespace DAP.Services
{
    /// <summary>
    /// Direction of window splitting for split-screen mode
    /// </summary>
    public enum SplitDirection
    {
        /// <summary>Side-by-side windows (Top/Bottom panels)</summary>
        Horizontal,
        /// <summary>Top/Bottom windows (Left/Right panels)</summary>
        Vertical,
        /// <summary>Multi-panel layout with custom angles</summary>
        Angle,
        /// <summary>Free-form layout (N panels, GridSplitter-based)</summary>
        Free
    }
}
