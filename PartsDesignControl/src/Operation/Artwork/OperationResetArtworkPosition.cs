/*
 * Makes every item's artwork pose equal its entity pose and leaves the drawing in Artwork layout
 * mode with the history cleared.
 */
namespace PartsDesignControl.Operation.Artwork;

using global::PartsDesignControl.Command;

public class OperationResetArtworkPosition : Operation
{
    public OperationResetArtworkPosition ()
    {
    }

    public override string GetName () => "Reset Artwork Position";

    public override Operation.OperationType Execute (params object[] args)
    {
        // If the artwork has been setup, match up vector directions first
        foreach (DrawingItem item in GetWorld ())
        {
            // Direction vectors are made valid before any position is moved or copied.
            foreach (DrawingItem edit in item.GetEditables ())
            {
                edit.EnsureValidDirectionVectors ();
            }
        }

        // The layout is None while items move back to their entity positions.
        GetSettings ().SetArtworkLayoutMode (PositionTransformMode.None);

        var c = new MoveToEntityPositionCommand (GetWorld ());
        c.Execute ();

        foreach (DrawingItem item in GetWorld ())
        {
            foreach (DrawingItem edit in item.GetEditables ())
            {
                // Position and vector are copied together, so each item's artwork pose matches its
                // entity pose exactly.
                edit.ArtworkPosition = edit.EntityPosition;
                edit.ArtworkVector = edit.EntityVector;
            }
        }

        GetSettings ().SetArtworkLayoutMode (PositionTransformMode.Artwork);

        GetHistory ().Clear ();
        return Operation.OperationType.OneTimeOperation;
    }

    public override Operation NewInstance ()
    {
        return new OperationResetArtworkPosition ();
    }
}
