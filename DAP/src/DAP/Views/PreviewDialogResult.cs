namespace DAP.Views
{
    /// <summary>
    /// Result of the preview dialog
    /// </summary>
    public enum PreviewDialogResult
    {
        /// <summary>
        /// User wants to continue processing (either manually opened and closed or skipped)
        /// </summary>
        Continue,
        
        /// <summary>
        /// User wants to skip this pattern and continue processing
        /// </summary>
        Skip,

        /// <summary>
        /// User wants to cancel the processing entirely
        /// </summary>
        Cancelled
    }
}
