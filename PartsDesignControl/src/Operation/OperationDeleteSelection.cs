/*
 * Deletes the selection as one undoable step. In Artwork layout mode nothing is deleted or
 * recorded, and OneTimeOperation is still returned.
 */
using PartsDesignControl;
using PartsDesignControl.Command;

namespace PartsDesignControl.Operation
{
    public class OperationDeleteSelection : Operation
    {
        override public Operation NewInstance()
        {
            return new OperationDeleteSelection();
        }

        override public string GetName()
        {
            return "Delete Selection";
        }

        override public OperationType Execute(params object[] args)
        {
            DrawingSettings settings = GetSettings();
            Drawing world = GetWorld();
            if (settings.GetArtworkLayoutMode() != PositionTransformMode.Artwork)
            {
                NestedCommandCommand nestedCommand = new NestedCommandCommand("Delete Selection");
                // The nested command is passed to DeleteSelectionCommand and, after that command
                // has run, also receives it; only the nested command goes into the history.
                ICommand c = new DeleteSelectionCommand(world, settings, world.GetSelection(), nestedCommand);
                c.Execute();
                nestedCommand.AddCommand(c);
                GetHistory().Add(nestedCommand);
            }
            return OperationType.OneTimeOperation;
        }
    }

}
