/*
 * Switches the tool to "New Pointer", runs a MoveToEntityPosition command on the drawing, empties
 * the undo history, then zooms to the drawing's extents; it reports itself as a one-time
 * operation.
 */
namespace PartsDesignControl.Operation.Artwork;

public class OperationMoveToEntityPosition : Operation
{
    public OperationMoveToEntityPosition ()
    {
    }

    public override Operation.OperationType Execute (params object?[] args)
    {
        GetSettings ().SetCurrentTool ("New Pointer");

        global::PartsDesignControl.Command.ICommand c = new global::PartsDesignControl.Command.MoveToEntityPositionCommand (GetWorld ());
        c.Execute ();
        // Clearing after the command means neither the move nor any earlier step can be undone.
        GetHistory ().Clear ();
        ZoomHelper.ZoomExtents(GetWorld (), GetSettings ());

        return Operation.OperationType.OneTimeOperation;
    }

    public override string GetName () => "Move To Entity Position";

    public override Operation NewInstance () => new OperationMoveToEntityPosition ();
}
