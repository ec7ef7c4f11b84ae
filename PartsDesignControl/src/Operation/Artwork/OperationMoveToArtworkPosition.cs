/*
 * Moves drawing items to their artwork positions, discards the history and zooms to fit the
 * result.
 */
namespace PartsDesignControl.Operation.Artwork;

public class OperationMoveToArtworkPosition : Operation
{
    public OperationMoveToArtworkPosition ()
    {
    }

    public override Operation.OperationType Execute (params object?[] args)
    {
        // Switches to the "New Pointer" tool before the items move.
        GetSettings ().SetCurrentTool ("New Pointer");

        global::PartsDesignControl.Command.ICommand c = new global::PartsDesignControl.Command.MoveToArtworkPositionCommand (GetWorld ());
        c.Execute ();
        // The executed command is not added to the history; the existing entries are cleared
        // instead.
        GetHistory ().Clear ();
        ZoomHelper.ZoomExtents(GetWorld (), GetSettings ());

        return Operation.OperationType.OneTimeOperation;
    }

    public override string GetName () => "Move To Artwork Position";

    public override Operation NewInstance () => new OperationMoveToArtworkPosition ();
}
