/*
 * Copies the clipboard once at construction, so each Execute adds those same copies again rather
 * than new ones. Execute records the current selection, clears it together with its colours, and
 * selects the pasted items; Unexecute clears that selection, removes the copies and restores the
 * recorded selection in the selected colour.
 */
using System.Collections.Generic;

namespace PartsDesignControl.Command
{
    /// <summary>Adds copies of the clipboard's items to the drawing and selects them; undo takes them out.</summary>
    public class PasteCommand : ICommand
    {
        private DrawingSettings mSettings;
        private Drawing mWorld;
        private Selection mPasted;
        private List<SelectionItem> mPreviousSelection;

        public PasteCommand(DrawingSettings settings, Drawing world, Selection clipboard)
        {
            mSettings = settings;
            mWorld = world;
            mPasted = clipboard.CopyAll(settings);
        }

        public void Execute()
        {
            Colorizer colorizer = mSettings?.GetColorizer();
            Selection selection = mWorld.GetSelection();
            // Recorded on every Execute, so a redo restores the selection current at that moment;
            // Unexecute relies on Execute having run first, because this list is null until then.
            mPreviousSelection = new List<SelectionItem>(selection);
            colorizer?.RemoveFromSelection(selection);
            selection.RemoveAll(false);
            foreach (SelectionItem item in mPasted)
            {
                mWorld.Add(item.GetItem());
                selection.Add(item, false);
                colorizer?.SetColor(item, colorizer.GetSelectedEntityColor());
            }
            selection.FireSelectionChangedAddManual();
        }

        public void Unexecute()
        {
            Colorizer colorizer = mSettings?.GetColorizer();
            Selection selection = mWorld.GetSelection();
            colorizer?.RemoveFromSelection(selection);
            selection.RemoveAll(false);
            foreach (SelectionItem item in mPasted)
                mWorld.Remove(item.GetItem());
            foreach (SelectionItem item in mPreviousSelection)
            {
                selection.Add(item, false);
                colorizer?.SetColor(item, colorizer.GetSelectedEntityColor());
            }
            selection.FireSelectionChangedRemoveManual();
        }

        public string GetDescription()
        {
            return "Paste";
        }
    }
}
