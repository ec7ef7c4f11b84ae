namespace DAP.Helpers
{
    /// <summary>
    /// Defines how webview content should be resized when the form is resized
    /// </summary>
    public enum WindowResizeMode
    {
        /// <summary>
        /// No resizing - content maintains its original size
        /// </summary>
        None,
        
        /// <summary>
        /// Scale content proportionally (zoom in/out)
        /// </summary>
        Zoom,
        
        /// <summary>
        /// Scale individual HTML elements to fit new dimensions
        /// </summary>
        Reflow
    }
}
