/*
 * Clears the selection in three steps: the colorizer, if there is one, is told which items leave
 * the selection, then the editable items are removed, then the selection is emptied.
 */
namespace PartsDesignControl.Operation
{
    /// <summary>
    /// Clears the selection: nothing stays selected or open for editing.
    /// </summary>
    public class OperationUnSelectAll : Operation
    {
        public OperationUnSelectAll()
        {
        }

        public override OperationType Execute(params object[] args)
        {
            Drawing world = GetWorld();
            // This runs before RemoveAll, while the selection still holds the items.
            GetSettings().GetColorizer()?.RemoveFromSelection(world.GetSelection());
            world.RemoveAllEditable();
            world.GetSelection().RemoveAll(true);
            return OperationType.OneTimeOperation;
        }

        public override Operation NewInstance()
        {
            return new OperationUnSelectAll();
        }

        public override string GetName()
        {
            return "UnSelect All";
        }
    }
}
