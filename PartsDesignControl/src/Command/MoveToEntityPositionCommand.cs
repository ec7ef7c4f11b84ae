namespace PartsDesignControl.Command
{
    /// <summary>
    /// Moves every entity's outline from its artwork placement back to its entity placement; the
    /// placements themselves stay. Undo moves it to the artwork placement again.
    /// </summary>
    public class MoveToEntityPositionCommand : MoveToArtworkPositionCommand
    {
        /// <summary>
        /// Everything is inherited; the false argument is the only difference from the base
        /// command.
        /// </summary>
        public MoveToEntityPositionCommand(Drawing world) : base(world, false)
        {
        }
    }
}
