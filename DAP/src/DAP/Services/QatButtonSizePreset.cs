namespace DAP.Services
{
    /// <summary>
    /// Size presets for Quick Access Toolbar buttons
    /// </summary>
    public enum QatButtonSizePreset
    {
        /// <summary>
        /// Small buttons (36x26) - Compact
        /// </summary>
        Small = 0,

        /// <summary>
        /// Medium buttons (42x30) - Default
        /// </summary>
        Medium = 1,

        /// <summary>
        /// Large buttons (48x34) - Touch-friendly
        /// </summary>
        Large = 2,

        /// <summary>
        /// Extra large buttons (54x38) - Very visible
        /// </summary>
        ExtraLarge = 3,

        /// <summary>
        /// Extra extra large buttons (64x44) - Presentation mode
        /// </summary>
        ExtraExtraLarge = 4
    }
}
