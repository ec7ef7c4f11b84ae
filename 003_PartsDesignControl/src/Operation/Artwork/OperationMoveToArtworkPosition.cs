namespace PartsDesignControl.Operation.Artwork;

public class OperationMoveToArtworkPosition : Operation
{
    public OperationMoveToArtworkPosition ()
    {
    }

    public override Operation.OperationType Execute (params object?[] args)
    {
        GetSettings ().SetCurrentTool ("New Pointer");

        PartsDesignControl.Command.ICommand c = new PartsDesignControl.Command.MoveToArtworkPositionCommand (GetWorld ());
        c.Execute ();
        GetHistory ().Clear ();
        ZoomHelper.ZoomExtents(GetWorld (), GetSettings ());

        return Operation.OperationType.OneTimeOperation;
    }

    public override string GetName () => "Move To Artwork Position";

    public override Operation NewInstance () => new OperationMoveToArtworkPosition ();
}
