namespace PartsDesignControl.Operation.VertexOps;

using global::PartsDesignControl.Command.VariableGeometry;
using global::PartsDesignControl.Operation.Positioning;
using System;
using System.Collections.Generic;

/// <summary>
/// Wrap-edge pointer operation. Hood items are refused selection, both when
/// the tool is entered and during later selection gestures.
/// </summary>
public class OperationWrapEdge : OperationPointer
{
    public OperationWrapEdge () : base ()
    {
    }

    private const string TracePrefix = "[WrapEdge][Op]";
    private bool mWasEditMode;
    private bool mWasDisplayingVertices;

    public Action<System.Drawing.PointF> OnLeftClick { get; set; }
    public Action<System.Drawing.PointF> OnRightClick { get; set; }

    public Action<System.Drawing.PointF> OnMouseMove { get; set; }

    /// <summary>Raised with the number of hood items refused selection and
    /// the gesture that attempted to select them.</summary>
    public event Action<int, global::PartsDesignControl.Operation.Positioning.OperationPointer.SelectionGesture>? SelectionRejected;

    /// <summary>Number of hood items stripped from the selection when the
    /// tool was entered.</summary>
    public int LastEntryStripCount { get; private set; }

    /// <summary>Resets <see cref = "LastEntryStripCount" /> once the
    /// outcome has been reported.</summary>
    public void ConsumeLastEntryStripCount () => LastEntryStripCount = 0;

    /// <summary>Hood selection items are excluded from any selection.</summary>
    protected override bool ShouldExcludeFromSelection (SelectionItem si)
        => WrapEdgePolicy.IsHoodItem (si);

    /// <summary>
    /// Zero or negative counts raise nothing, so subscribers only hear about actual refusals.
    /// </summary>
    protected override void OnSelectionExclusions (int count, global::PartsDesignControl.Operation.Positioning.OperationPointer.SelectionGesture gesture)
    {
        if (count <= 0) return;
        SelectionRejected?.Invoke (count, gesture);
    }

    /// <summary>Test hook: exposes the entry-time selection strip.</summary>
    internal static int StripHoodItemsFromSelectionForTest (Drawing world, DrawingSettings s)
        => StripHoodItemsFromSelection (world, s);

    /// <summary>Test hook: raises the rejection event directly.</summary>
    internal void RaiseSelectionRejectedForTest (int count, global::PartsDesignControl.Operation.Positioning.OperationPointer.SelectionGesture gesture)
    {
        // This has the same zero guard, but it invokes the event directly and bypasses any
        // override of OnSelectionExclusions.
        if (count <= 0) return;
        SelectionRejected?.Invoke (count, gesture);
    }

    /// <summary>
    /// Removes hood items from the current selection, clears their
    /// colorization and returns how many were removed.
    /// </summary>
    private static int StripHoodItemsFromSelection (Drawing world, DrawingSettings s)
    {
        // A missing drawing or selection strips nothing and reports 0. A missing colorizer still
        // lets items be removed, only without clearing their color.
        Selection? selection = world?.GetSelection ();
        if (selection == null) return 0;
        Colorizer? colorizer = s?.GetColorizer ();

        var strippedCount = 0;
        // Hood items are gathered first and removed in a second pass, so the selection is not
        // changed while it is being enumerated.
        var strippedHoods = new List<SelectionItem> ();
        foreach (SelectionItem si in selection)
        {
            if (WrapEdgePolicy.IsHoodItem (si))
            {
                strippedHoods.Add (si);
            }
        }

        foreach (var si in strippedHoods)
        {
            selection.Remove (si, false);
            colorizer?.RemoveColor (si);
            strippedCount++;
        }

        if (strippedCount > 0)
        {
            // Removing items this way raises no selection change, so notify once
            // for the whole batch.
            selection.FireSelectionChangedRemoveManual ();
        }

        return strippedCount;
    }

    public override Operation.OperationType Execute (params object[] args)
    {
        return Operation.OperationType.PersistentOperation;
    }

    public override void OnInitialize (MouseDragInfo? m, DrawingSettings s, Drawing world)
    {
        // Remember the entry state of both modes so they can be restored on exit.
        mWasEditMode = s.IsDrawingMode (DrawingModes.EditMode);
        mWasDisplayingVertices = s.IsDrawingMode (DrawingModes.DisplayVerticies);

        // Both modes are set together whenever either was off. OnDeinitialize turns off only the
        // ones recorded as off here, so a mode that was already on stays on.
        if (!mWasEditMode || !mWasDisplayingVertices)
        {
            s.SetDrawingModes (DrawingModes.EditMode, DrawingModes.DisplayVerticies);
        }

        base.OnInitialize (m, s, world);

        // Overwritten on every entry, with 0 when nothing was stripped. It is stored before the
        // event is raised, so SelectionRejected handlers can already read it.
        LastEntryStripCount = StripHoodItemsFromSelection (world, s);
        if (LastEntryStripCount > 0)
        {
            OnSelectionExclusions (LastEntryStripCount, global::PartsDesignControl.Operation.Positioning.OperationPointer.SelectionGesture.ToolEntry);
        }
    }

    public override void OnDeinitialize ()
    {
        try
        {
            base.OnDeinitialize ();
        }
        catch (Exception)
        {
            // Ignored so that the drawing modes below are still restored.
        }

        DrawingSettings? s = GetSettings ();
        // Without settings, the modes forced on at entry are left on.
        if (s == null) return;

        // Restore each mode that was off when the tool was entered.
        if (!mWasEditMode && !mWasDisplayingVertices)
        {
            s.UnSetDrawingModes (DrawingModes.EditMode, DrawingModes.DisplayVerticies);
        }
        else
        {
            if (!mWasEditMode) s.UnSetDrawingMode (DrawingModes.EditMode);
            if (!mWasDisplayingVertices) s.UnSetDrawingMode (DrawingModes.DisplayVerticies);
        }
    }

    public override bool DefaultDisplayControlPoints () => false;

    public override Operation NewInstance () => new OperationWrapEdge ();

    public override string GetName () => "Wrap Edge";

    protected override bool IsToggleSelectionMode () => true;

    protected override bool AllowEntityDrag () => false;

    public override bool NotifyOfStatusChange => false;
}
