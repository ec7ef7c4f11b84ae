/*
 * Execute and Unexecute act on the same item reference each time, so a redo re-adds the very
 * object that undo removed.
 */
namespace PartsDesignControl.Command
{
    /// <summary>Adds an item to the drawing; undo takes it out again.</summary>
    public class AddDrawingItemToDrawingCommand : ICommand
    {
        private Drawing mWorld;
        private DrawingItem mItem;

        public AddDrawingItemToDrawingCommand(Drawing world, DrawingItem item)
        {
            mWorld = world;
            mItem = item;
        }

        public void Execute()
        {
            mWorld.Add(mItem);
        }

        public void Unexecute()
        {
            mWorld.Remove(mItem);
        }

        public string GetDescription()
        {
            return "Add Drawing Item";
        }
    }
}
