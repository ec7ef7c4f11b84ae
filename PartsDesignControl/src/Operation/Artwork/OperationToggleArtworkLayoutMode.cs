/*
 * Flips the drawing between entity and artwork layouts, moving every item and toggling
 * hidden-entity display to match. It then optionally clears the history and zooms to fit the
 * result.
 */
namespace PartsDesignControl.Operation.Artwork;

using global::PartsDesignControl.Command;

public class OperationToggleArtworkLayoutMode : Operation
{
    public OperationToggleArtworkLayoutMode ()
    {
    }

    public override string GetName () => "Toggle Artwork Layout";

    public override Operation NewInstance () => new OperationToggleArtworkLayoutMode ();

    public override Operation.OperationType Execute (params object[] args)
    {
        // An optional bool argument controls history clearing; with no arguments the history is
        // cleared.
        bool clearHistory = true;
        if (args.Length != 0)
        {
            clearHistory = (bool)args [0];
        }
        // The mode is read before anything changes, because both branches overwrite it.
        PositionTransformMode mode = GetSettings ().GetArtworkLayoutMode ();

        // If the artwork has been setup, match up vector directions first
        foreach (DrawingItem item in GetWorld ())
        {
            foreach (DrawingItem edit in item.GetEditables ())
            {
                edit.EnsureValidDirectionVectors ();
            }
        }

        // Entity or Both goes to artwork with hidden entities hidden; any other mode goes to
        // entity with hidden entities shown. Each branch sets None while its command runs.
        if (mode == PositionTransformMode.Entity || mode == PositionTransformMode.Both)
        {
            GetSettings ().SetArtworkLayoutMode (PositionTransformMode.None);

            GetSettings ().UnSetDrawingMode (DrawingModes.DisplayHiddenEntities);
            var c = new MoveToArtworkPositionCommand (GetWorld ());
            c.Execute ();

            GetSettings ().SetArtworkLayoutMode (PositionTransformMode.Artwork);
        }
        else
        {
            GetSettings ().SetArtworkLayoutMode (PositionTransformMode.None);

            GetSettings ().SetDrawingMode (DrawingModes.DisplayHiddenEntities);
            var c = new MoveToEntityPositionCommand (GetWorld ());
            c.Execute ();

            GetSettings ().SetArtworkLayoutMode (PositionTransformMode.Entity);
        }

        if (clearHistory)
        {
            GetHistory ().Clear ();
        }

        ZoomHelper.ZoomExtents(GetWorld (), GetSettings ());

        return Operation.OperationType.OneTimeOperation;
    }
}
