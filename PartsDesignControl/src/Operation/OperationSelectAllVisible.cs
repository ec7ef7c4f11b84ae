/*
 * Clears the selection, colors and editables. It then selects every entity with DisplayInArtwork
 * set, found through GetEditables of each top-level item, making each one editable and coloring it
 * as selected.
 */
namespace PartsDesignControl.Operation
{
    /// <summary>
    /// Select all visible items
    /// </summary>
    public class OperationSelectAllVisible : Operation
    {
        #region Methods - Public
        public OperationSelectAllVisible()
        {
        }

        public override OperationType Execute(params object[] args)
        {
            Drawing world = GetWorld();
            Selection worldSelection = world.GetSelection();
            Colorizer colorizer = GetSettings().GetColorizer();

            colorizer.RemoveFromSelection(worldSelection);
            // Unlike Select All, true is passed to RemoveAll here and to Add below.
            worldSelection.RemoveAll(true);
            world.RemoveAllEditable();

            foreach (DrawingItem i in world)
            {
                foreach (DrawingItem e in i.GetEditables())
                {
                    if (e.IsEntity())
                    {
                        // Entities not shown in the artwork stay unselected, so they are left out
                        // of any later action on the selection.
                        if (((Entity)e).DisplayInArtwork)
                        {
                            world.AddEditables(new DrawingItem[]{e});
                            SelectionItem item = e.GetSelectionItem();

                            colorizer.SetColor(item, colorizer.GetSelectedEntityColor());
                            worldSelection.Add(item, true);
                        }
                    }
                }
            }
            return OperationType.OneTimeOperation;
        }

        public override Operation NewInstance()
        {
            return new OperationSelectAllVisible();
        }

        public override string GetName()
        {
            return "Select All Visible";
        }
        #endregion
    }
}
