/*
 * Cuts a snapshot of the current selection. Execute removes each item from the drawing and puts
 * copies of them all in the clipboard buffer, and Unexecute adds the items back but leaves the
 * clipboard contents as they are.
 */
namespace PartsDesignControl.Command
{
    public class CutSelectionCommand : ICommand
    {
        private Drawing mWorld;
        private DrawingSettings mSettings;
        private Selection mOrigSelection;

        public CutSelectionCommand(Drawing world, DrawingSettings settings)
        {
            mWorld = world;
            mSettings = settings;
            // The snapshot is taken here, so selection changes made before Execute do not change
            // what gets cut.
            mOrigSelection = world.GetSelection().Clone();
        }

        public void Execute()
        {
            foreach (SelectionItem item in mOrigSelection)
            {
                mWorld.Remove(item.GetItem());
            }

            mSettings.SetClipboardBuffer(mOrigSelection.CopyAll(mSettings));
        }

        public void Unexecute()
        {
            foreach (SelectionItem item in mOrigSelection)
            {
                mWorld.Add(item.GetItem());
            }
        }

        public string GetDescription()
        {
            return "Cut Selection";
        }
    }

}
