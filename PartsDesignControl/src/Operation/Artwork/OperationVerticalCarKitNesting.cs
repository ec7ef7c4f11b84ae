/*
 * Stacks two car kits vertically and slides the smaller one toward the larger until their outlines
 * first intersect, then backs it off slightly. The small kit comes from XPL bytes in args[0]; the
 * large kit comes from args[1] or, when that is absent, from what is already in the world. Both
 * kits are kept as cloned selections so they survive the selection being cleared between steps.
 * All positioning is done in artwork layout after a round trip through entity positions.
 */
namespace PartsDesignControl.Operation.Artwork;

using global::PartsDesignControl.Operation;
using global::PartsDesignControl.Operation.DrawingPathOperations;
using global::PartsDesignControl.Command;
using global::PartsDesignControl.DrawingPathLib.Boolean;
using System.Collections;
using System.Diagnostics;
using System.Drawing;

public class OperationVerticalCarKitNesting : Operation
{
    public OperationVerticalCarKitNesting ()
    {
    }

    public override Operation NewInstance ()
    {
        OperationVerticalCarKitNesting op = new OperationVerticalCarKitNesting ();
        return op;
    }

    public override string GetName () => "Nest Car Kits";

    /// <summary>
    /// Loads XPL bytes into the world and leaves the selection holding the kit's visible, ungrouped
    /// entities; invisible ones are deleted from the world.
    /// </summary>
    private void LoadKit (byte[] buffer)
    {
        OperationReadXPLArray loadKitSmall = new OperationReadXPLArray ();
        loadKitSmall.Initialize (GetMouse (), GetWorld ());
        loadKitSmall.Execute (buffer, true);

        // The entities are collected before ungrouping so they can be re-selected once the groups
        // are gone.
        ArrayList lefts = new ArrayList ();
        foreach (SelectionItem item in GetWorld().GetSelection ())
        {
            DrawingItem t = item.GetItem ();
            foreach (DrawingItem edit in t.GetEditables ())
            {
                if (edit.IsEntity ())
                {
                    lefts.Add (edit);
                }
            }
        }

        OperationUnGroup unGroupOp = new OperationUnGroup ();
        unGroupOp.Initialize (GetMouse (), GetWorld ());
        unGroupOp.Execute ();

        foreach (DrawingItem de in lefts)
        {
            GetWorld().GetSelection().Add (de.GetSelectionItem (), true);
        }

        // Remove the invisible entities before beginning
        var invisibles = new ArrayList ();

        // Deselected invisible items are gathered into the list and then removed from the world
        // outright.
        var deselectInvisible = new OperationDeselectInvisible ();
        deselectInvisible.Initialize (GetMouse (), GetWorld ());
        deselectInvisible.Execute (invisibles);

        foreach (DrawingItem item in invisibles)
        {
            GetWorld ().Remove (item);
        }
    }

    /// <summary>
    /// Removes selection colouring before emptying the selection and the editable set.
    /// </summary>
    private void ClearSelection ()
    {
        GetWorld().DrawingSettings.GetColorizer ()?.RemoveFromSelection (GetWorld().GetSelection ());

        GetWorld().RemoveAllEditable();
        GetWorld().GetSelection().RemoveAll (true);
    }

    public override Operation.OperationType Execute (params object[] args)
    {
        byte[] bufferSmall = null;
        byte[] bufferLarge = null;

        // The small-kit bytes are required; a second argument is used as the large kit only when
        // exactly two are passed.
        if (args.Length == 0)
        {
            throw new InvalidOperationParametersException ();
        }

        // Starts from an empty selection with the items at their entity positions.
        ClearSelection ();
        GetWorld().DrawingSettings.SetArtworkLayoutMode (PositionTransformMode.None);
        OperationMoveToEntityPosition op2 = new OperationMoveToEntityPosition ();
        op2.Initialize (GetMouse (), GetWorld ());
        op2.Execute ();

        GetWorld().DrawingSettings.SetArtworkLayoutMode (PositionTransformMode.Entity);

        if (args.Length >= 1)
        {
            bufferSmall = (byte[])args [0];
        }

        if (args.Length == 2)
        {
            bufferLarge = (byte[])args [1];
        }

        var selectionLarge = (Selection)null;
        var selectionSmall = (Selection)null;

        RectangleF rectSmaller;
        RectangleF rectLarger;

        if (bufferLarge != null)
        {
            this.LoadKit (bufferLarge);

            selectionLarge = GetWorld().GetSelection().Clone();
            ClearSelection ();
        }
        else
        {
            /*grab all of the entities from the file */
            OperationSelectAll selectAllOp = new OperationSelectAll ();
            selectAllOp.Initialize (GetMouse (), GetWorld ());
            selectAllOp.Execute ();

            // Invisible items in the existing drawing are deleted through a separate selection, so
            // only the visible ones stay selected.
            ArrayList removeAll = new ArrayList ();
            OperationDeselectInvisible deselectInvisible = new OperationDeselectInvisible ();
            deselectInvisible.Initialize (GetMouse (), GetWorld ());
            deselectInvisible.Execute (removeAll);
            Selection selection = new Selection ();

            foreach (DrawingItem dead in removeAll)
            {
                selection.Add (dead.GetSelectionItem(), true);
            }

            DeleteSelectionCommand deleteAllOp = new DeleteSelectionCommand (GetWorld (), GetWorld().DrawingSettings, selection);
            deleteAllOp.Execute ();

            // Cloned before clearing, so the kit's membership outlives the shared selection.
            selectionLarge = GetWorld().GetSelection().Clone();
            ClearSelection ();
        }

        LoadKit (bufferSmall);

        selectionSmall = GetWorld().GetSelection().Clone();

        // Get rid of the group objects in the kit we are about to close.
        ClearSelection ();

        rectSmaller = selectionSmall.GetBoundingRectangle (true);
        rectLarger = selectionLarge.GetBoundingRectangle (true);

        // The nesting geometry below works on artwork positions.
        GetWorld().DrawingSettings.SetArtworkLayoutMode (PositionTransformMode.None);
        OperationMoveToArtworkPosition artworkOp = new OperationMoveToArtworkPosition ();
        artworkOp.Initialize (GetMouse (), GetWorld ());
        artworkOp.Execute ();

        GetWorld().DrawingSettings.SetArtworkLayoutMode (PositionTransformMode.Artwork);

        // Start positioning the kit to its default state.
        rectSmaller = selectionSmall.GetBoundingRectangle (false);
        rectLarger = selectionLarge.GetBoundingRectangle (false);

        // Moves the small kit so that its (Left, Bottom) corner sits at the origin.
        MoveCommand m1 = new MoveCommand (
            selectionSmall, 
            new PointF (rectSmaller.Left, rectSmaller.Bottom), 
            new PointF (0, 0));
        m1.Execute ();

        rectSmaller = selectionSmall.GetBoundingRectangle (false);

        // Half the width difference centres the kits horizontally: widths 60 and 40 give x = 10,
        // so the large kit spans -10 to 50 around the small kit's 0 to 40.
        var x = (rectLarger.Width - rectSmaller.Width) / 2;

        // The large kit's Bottom value is placed at the small kit's Top value, so their vertical
        // spans only touch at the start.
        MoveCommand m2 = new MoveCommand(
            selectionLarge,
            new PointF(rectLarger.Left, rectLarger.Bottom),
            new PointF(-x, rectSmaller.Top));
        m2.Execute ();

        rectLarger = selectionLarge.GetBoundingRectangle (false);

        var world = GetWorld().GetBoundingRectangle ();

        // One converter is initialised once and reused for every pass.
        OperationConvertToDrawingPath pathOp = new OperationConvertToDrawingPath ();
        pathOp.Initialize (GetMouse (), GetWorld ());

        PolygonMergeResult splits = new PolygonMergeResult();

        var NoMovements = 0;
        do
        {
            // Each pass rebuilds the paths from current entity positions, because the small kit
            // moved in the previous pass.
            var comparison = new PolygonComparison ();

            var drawings = new ArrayList ();
            // Step 1: Build a list of drawings for all of the entities
            foreach (SelectionItem item in selectionSmall)
            {
                DrawingItem t = item.GetItem ();
                foreach (DrawingItem edit in t.GetEditables ())
                {
                    if (edit.IsEntity ())
                    {
                        var path = pathOp.ConvertToPath ((Entity)edit);
                        // The tag marks which kit each path belongs to.
                        path.Tag = (object)selectionSmall;
                        drawings.Add (path);
                    }
                }
            }

            foreach (SelectionItem item in selectionLarge)
            {
                var t = item.GetItem();
                foreach (DrawingItem edit in t.GetEditables())
                {
                    if (edit.IsEntity())
                    {
                        var path = pathOp.ConvertToPath((Entity)edit);
                        path.Tag = selectionLarge;
                        drawings.Add (path);
                    }
                }
            }

            // Step 2: Process the paths for intersections
            splits = comparison.ProcessPaths(drawings);


            // Decreases the small kit's Y by 0.25 with X unchanged; this also runs on the pass
            // that finds an intersection.
            MoveCommand m3 = new MoveCommand(
                selectionSmall,
                new PointF(rectSmaller.Left, rectSmaller.Bottom),
                new PointF(rectSmaller.Location.X, rectSmaller.Bottom - 0.25f));
            m3.Execute ();
            rectSmaller = selectionSmall.GetBoundingRectangle (true);

            // Allows at most 64 passes, so the kit travels at most 16 units; the loop stops early
            // once intersections appear.
            NoMovements++;
        }
        while (NoMovements < 64 && splits.Intersections.Count == 0);

        // Backs off 0.5 units, or two steps: an intersection found on pass 5, after 1.25 units of
        // travel, leaves a net 0.75.
        MoveCommand m4 = new MoveCommand(
            selectionSmall,
            new PointF(rectSmaller.Left, rectSmaller.Bottom),
            new PointF(rectSmaller.Left, rectSmaller.Bottom + 0.5f));
        m4.Execute ();

        rectSmaller = selectionSmall.GetBoundingRectangle (true);

        return Operation.OperationType.OneTimeOperation;
    }
}
