using System;

namespace PartsDesignControl
{
    /// <summary>The artwork layout mode the drawing changed to.</summary>
    public class ChangedArtworkModeArgs : EventArgs
    {
        /// <summary>
        /// The mode cannot change after construction, so all handlers see one value.
        /// </summary>
        public ChangedArtworkModeArgs(PositionTransformMode mode)
        {
            Mode = mode;
        }

        public PositionTransformMode Mode { get; }
    }
}
