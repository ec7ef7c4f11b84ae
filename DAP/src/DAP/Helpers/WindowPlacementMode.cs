namespace DAP.Helpers
{
    /// <summary>
    /// None is 0 and therefore the default, which leaves placement to Windows.
    /// </summary>
    public enum WindowPlacementMode
    {
        /// <summary>
        /// Let Windows position the window
        /// </summary>
        None,
        
        /// <summary>
        /// Set only the window position
        /// </summary>
        PositionOnly,
        
        /// <summary>
        /// Set both position and size of the window
        /// </summary>
        SizeAndPosition
    }
}
