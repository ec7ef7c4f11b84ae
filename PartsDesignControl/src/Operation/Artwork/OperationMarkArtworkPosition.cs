/*
 * Runs the command that marks artwork positions for the drawing, then adds that already-executed
 * command to the history.
 */
namespace PartsDesignControl.Operation.Artwork;

public class OperationMarkArtworkPosition : Operation
{
    public OperationMarkArtworkPosition () : base ()
    {
    }

    public override Operation.OperationType Execute (params object?[] args)
    {
        var c = new global::PartsDesignControl.Command.CommandMarkArtworkPosition (GetWorld ());
        c.Execute ();
        GetHistory ().Add (c);

        return Operation.OperationType.OneTimeOperation;
    }

    public override Operation NewInstance () => new OperationMarkArtworkPosition ();

    public override string GetName () => "Mark Artwork Position";
}
