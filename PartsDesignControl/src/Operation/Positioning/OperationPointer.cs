/*
 * Handles pointer mouse gestures in two modes chosen by the edit-mode drawing flag: in edit mode
 * it hit-tests vertices and segments to select, toggle or drag them with snapping and possible
 * vertex attachment; otherwise it selects, box-selects and drags whole entities and groupings kept
 * in the editables list. MouseDown records hit state in fields, MouseMove latches the drag and
 * builds or updates a MoveCommand, and MouseUp resolves click versus drag, records finished moves
 * in history and then resets every per-gesture field. Colorizer colors are changed alongside each
 * selection add or remove. Virtual hooks let subclasses change toggle behavior, exclusion, drag
 * permission and exclusion reporting.
 */
using PartsDesignControl.Command;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace PartsDesignControl.Operation.Positioning
{
    /// <summary>
    /// Selector operation. In edit mode it selects and drags vertices and segments,
    /// otherwise it selects and drags whole entities.
    /// Ctrl+click toggles individual items allowing manual re-structuring.
    /// </summary>
    public class OperationPointer : OperationSelectionEntity
    {
        //What we last clicked on
        private SelectionItem lastClicked = null;

        //Whether the mouse has moved since mouse down
        private bool isDrag = false;

        //The current move command
        private MoveCommand mCmd = null;

        //Whether the drag point is selected
        private bool isSelected = false;

        //Offset between clicked position and the vertex when clicking single
        private PointF snapOffset = PointF.Empty;

        //Whether we clicked within the current bounds of the selected items
        private bool mClickedInEntity = false;

        //Whether entity that was clicked is currently selected
        private bool mClickedItemSelected = false;

        //Clone of selection prior to any adjustment
        private Selection prevSelection = null;

        //Whether we are moving a control point
        private bool isControlPoint = false;

        //Currently selected control point
        private SelectionItem CurrentControlPoint = null;

        //Set in MouseDown: clicked on a segment that was already in the world selection
        bool mSegmentWasPreSelected = false;

        //For not pre-selected segments: the pending hit (click-or-drag ambiguity)
        SelectionItem mPendingSegmentHit = null;

        //For not pre-selected vertices: the pending hit (click-or-drag ambiguity)
        SelectionItem mPendingVertexHit = null;

        //Result of selection gesture categorization
        public enum SelectionGesture { Click, BoxSelect, ToolEntry }

        /// <summary>
        /// Selects the rectangle display type for the base selection entity, the shape shown while
        /// box-selecting.
        /// </summary>
        public OperationPointer() : base(OperationSelectionEntity.SelectionEntityDisplayTypes.Rectangle)
        {
        }

        /// <summary>
        /// Returns a new pointer whose per-gesture fields start at their defaults.
        /// </summary>
        public override Operation NewInstance()
        {
            return new OperationPointer();
        }

        /// <summary>
        /// Override to enable toggle-selection mode: plain clicks add items to
        /// the selection instead of replacing it.
        /// </summary>
        protected virtual bool IsToggleSelectionMode()
        {
            // Default false: a plain click or box select without modifiers first clears the world
            // selection.
            return false;
        }

        /// <summary>
        /// Override to exclude specific items from entering the selection.
        /// Excluded items are skipped and reported through OnSelectionExclusions.
        /// </summary>
        protected virtual bool ShouldExcludeFromSelection(SelectionItem si)
        {
            // Default false, so every hit item is eligible; when true, click paths report a count
            // of 1 and box selection reports the total rejected.
            return false;
        }

        /// <summary>
        /// Override to allow/deny dragging of entities while using this operation.
        /// </summary>
        protected virtual bool AllowEntityDrag()
        {
            // Default true. When false, vertex-mode drags always draw a box selection and
            // entity-mode drags never build a MoveCommand.
            return true;
        }

        /// <summary>
        /// Called after a selection gesture finishes. In click mode <paramref name="count"/> is 0 or 1.
        /// Override to cancel the underlying tool when selection exclusion fires.
        /// </summary>
        protected virtual void OnSelectionExclusions(int count, SelectionGesture gesture)
        {
            // no-op by default
        }

        public override String GetName()
        {
            return "New Pointer";
        }

        public override bool DefaultDisplayControlPoints()
        {
            // Control points are shown only in edit mode; with no world the null-conditional chain
            // yields false.
            return GetWorld()?.DrawingSettings.IsDrawingMode(DrawingModes.EditMode) ?? false;
        }

        public override bool WipeSelection()
        {
            // Edit mode always answers true; otherwise the base class decides.
            return (GetWorld().DrawingSettings.IsDrawingMode(DrawingModes.EditMode) || base.WipeSelection());
        }

        private bool IsCtrlPressed()
        {
            // Control.ModifierKeys is read at call time, so the result reflects keys held when
            // each handler runs, not when the mouse went down.
            return (Control.ModifierKeys & Keys.Control) == Keys.Control;
        }

        private bool IsShiftPressed()
        {
            return (Control.ModifierKeys & Keys.Shift) == Keys.Shift;
        }

        public override void OnInitialize(MouseDragInfo m, DrawingSettings s, Drawing w)
        {
            //First check what mode we are in
            if (s.IsDrawingMode(DrawingModes.EditMode))
            {
                // Edit mode strips entities and groupings from the selection, leaving vertices and
                // segments; entity mode rebuilds the selection from the editables list.
                InitializeVertexPointer(m, s, w);
            }
            else
            {
                InitializeEntityPointer(s, w);
            }

            // Base initialization runs after the mode-specific selection setup.
            base.OnInitialize(m, s, w);
        }

        public override void OnDeinitialize()
        {
            // Outside edit mode the selected color is removed from every editable's item on exit;
            // in edit mode colors are left as they are.
            if (!GetWorld().DrawingSettings.IsDrawingMode(DrawingModes.EditMode))
            {
                foreach (DrawingItem i in GetWorld().Editables)
                {
                    GetSettings().GetColorizer().RemoveColor(i.GetSelectionItem());
                }
            }
            base.OnDeinitialize();
        }

        private void InitializeEntityPointer(DrawingSettings s, Drawing w)
        {
            // Rebuilds the world selection so it holds exactly the editables' selection items,
            // each in the selected color; adds pass false and a single change event fires at the
            // end.
            Colorizer c = s.GetColorizer();
            Selection sli = GetWorld().GetSelection();

            //Remove current selections, default color for vertex selection
            c.RemoveFromSelection(sli);
            sli.RemoveAll(true);

            //Colorize the world appropriately
            Color selColor = c.GetSelectedEntityColor();
            foreach (DrawingItem i in w.Editables)
            {
                SelectionItem ed = i.GetSelectionItem();
                c.SetColor(ed, selColor);
                sli.Add(ed, false);
            }
            sli.FireSelectionChangedAddManual();
        }

        private void InitializeVertexPointer(MouseDragInfo m, DrawingSettings s, Drawing w)
        {
            // MouseUp always clears mCmd, so a command is still pending here only when edit mode
            // is entered mid-gesture; it is recorded rather than dropped.
            if (mCmd != null)
            {
                GetHistory().Add(mCmd);
            }

            Selection sli = w.GetSelection();

            Colorizer c = s.GetColorizer();

            //Remove all editables from selection
            List<SelectionItem> toRemove = new List<SelectionItem>();
            // Entity and grouping items are collected first and removed in a second pass, so the
            // selection is not modified while it is being enumerated.
            foreach (SelectionItem ed in sli)
            {
                if (ed.IsEntity() || ed.IsGrouping())
                {
                    toRemove.Add(ed);
                }
            }

            foreach (SelectionItem ed in toRemove)
            {
                sli.Remove(ed, true);
                c.RemoveColor(ed);
            }
        }

        public override void MouseDown(DrawingSettings settings, Drawing m)
        {
            MouseDragInfo mouse = GetMouse();
            // Only the left button starts a gesture; other buttons leave the state fields
            // untouched.
            if (mouse.Button != MouseButtons.Left) return;

            // Hit state captured at press time; entity mode reads it in MouseMove to decide on
            // moving and in MouseUp to choose between click and drag.
            mClickedInEntity = mouse.ClickedInsideEntity;
            mClickedItemSelected = mouse.ClickedItemIsSelected;

            if (settings.IsDrawingMode(DrawingModes.EditMode))
            {
                MouseDown_VertexMode(m);
                return;
            }

            MouseDown_EntityMode(settings, m);
        }

        public override void MouseMove(DrawingSettings settings, Drawing m)
        {
            // Moves without the left button held do nothing, so hovering never starts a drag.
            if (GetMouse().Button != MouseButtons.Left) return;

            if (settings.IsDrawingMode(DrawingModes.EditMode))
            {
                MouseMove_VertexMode(settings, m);
                return;
            }

            MouseMove_EntityMode(settings, m);
        }

        public override void MouseUp(DrawingSettings settings, Drawing m)
        {
            // Mode-specific handling applies only to the left button, but the reset below runs for
            // every button.
            if (GetMouse().Button == MouseButtons.Left)
            {
                if (settings.IsDrawingMode(DrawingModes.EditMode))
                {
                    MouseUp_VertexMode(settings, m);
                }
                else
                {
                    MouseUp_EntityMode(settings, m);
                }
            }

            // Per-gesture state is cleared so the next press starts fresh; a completed MoveCommand
            // has already been added to history by this point.
            isDrag = false;
            SetDisplaySelectionEntity(false);
            mCmd = null;
            mClickedItemSelected = false;
            mClickedInEntity = false;
            mSegmentWasPreSelected = false;
            mPendingSegmentHit = null;
            mPendingVertexHit = null;
            isControlPoint = false;
            CurrentControlPoint = null;
            lastClicked = null;
            prevSelection = null;
            isSelected = false;
            snapOffset = PointF.Empty;
        }

        #region Vertex Mode - Click to Select Entity Mouse Handling

        //Process the mouse down event (Vertex Mode)
        private void MouseDown_VertexMode(Drawing m)
        {
            MouseDragInfo mouse = GetMouse();
            // isSelected decides in MouseMove whether a drag moves items (true) or draws a
            // selection box (false).
            isSelected = false;
            isDrag = false;
            float x = mouse.CurrentPoint.X;
            float y = mouse.CurrentPoint.Y;
            Selection sli = m.GetSelection();
            Selection world = GetWorld().GetSelection();
            Colorizer colorizer = GetSettings().GetColorizer();
            // Snapshot of the selection before this press; HandleVertexClick uses it to toggle off
            // previously selected vertices, and control-point drags use it to restore
            // highlighting.
            prevSelection = sli.Clone();

            // Only a non-empty selection can contain the click point.
            bool clickedInSelectionBounds = sli.Count() > 0 && sli.IsInSelection(x, y);
            SelectionItem item = null;
            // Every sub-editable is hit-tested and the hit with the lowest GetHitPriority value
            // wins; ties keep the first one found because the comparison is strict.
            int bestPriority = int.MaxValue;
            foreach (DrawingItem i in m.EditablesList)
            {
                foreach (DrawingItem c in i.GetEditables())
                {
                    SelectionItem si = c.HitTest(x, y);
                    if (si != null)
                    {
                        int priority = GetHitPriority(si);
                        if (priority < bestPriority)
                        {
                            bestPriority = priority;
                            item = si;
                        }
                    }
                }
            }

            if (item != null)
            {
                // Remembered for CalculateSnapOffset when the press lands on a vertex.
                lastClicked = item;
                if (item.IsVertex())
                {
                    ProcessVertexClick(item, sli, world, colorizer, clickedInSelectionBounds);
                }
                else if (item.IsSegment())
                {
                    // Segment hits never drag as a single control point.
                    isControlPoint = false;
                    CurrentControlPoint = null;
                    // Whether the segment was selected before this press; HandleSegmentClick reads
                    // it at MouseUp.
                    mSegmentWasPreSelected = sli.Contains(item);
                    if (IsCtrlPressed() && mSegmentWasPreSelected)
                    {
                        //Ctrl+click on already-selected segment -> remove on MouseUp
                        isSelected = false;
                    }
                    else if (mSegmentWasPreSelected)
                    {
                        //Click on already-selected segment -> allow dragging the selection
                        isSelected = true;
                    }
                    else
                    {
                        //Not pre-selected -> defer add / click ambiguity to MouseUp
                        mPendingSegmentHit = item;
                        isSelected = false;
                    }
                }
            }
            else
            {
                // Pressing on empty space without modifiers or toggle mode clears the world
                // selection at once, so a following drag box-selects from an empty selection.
                if (!IsCtrlPressed() && !IsShiftPressed() && !IsToggleSelectionMode())
                {
                    colorizer.RemoveFromSelection(world);
                    world.RemoveAll(false);
                }
            }

            // A change event fires on every left-button press in edit mode, whether or not
            // anything changed.
            world.FireSelectionChangedAddManual();
        }

        /// <summary>
        /// Lower values win: a vertex with an ingress or egress control point scores 1, a segment
        /// 2, a vertex with neither 3, anything else 4. A press over a segment and its plain
        /// endpoint therefore picks the segment (2 beats 3).
        /// </summary>
        private int GetHitPriority(SelectionItem item)
        {
            if (item.IsVertex())
            {
                VertexSelectionItem v = item as VertexSelectionItem;
                // If the cast fails, both null-conditional comparisons compare null with null and
                // the item scores 3.
                return (v?.Vertex.EgressControlPoint == null && v?.Vertex.IngressControlPoint == null) ? 3 : 1;
            }

            return item.IsSegment() ? 2 : 4;
        }

        private void ProcessVertexClick(SelectionItem item, Selection selection, Selection worldSelection, Colorizer colorizer, bool clickedInSelectionBounds)
        {
            Vertex vertex = ((VertexSelectionItem)item).Vertex;
            // isAnchor here means the vertex has neither an ingress nor an egress control point.
            bool isAnchor = vertex.EgressControlPoint == null && vertex.IngressControlPoint == null;

            // Such a vertex inside the selection bounds that is a control point of a selected
            // segment's endpoint becomes the dragged point without changing the selection.
            if (isAnchor && clickedInSelectionBounds && BelongsToSelectedSegment(vertex, selection))
            {
                isSelected = true;
                isControlPoint = true;
                CurrentControlPoint = item;
                return;
            }

            // Otherwise only an isAnchor vertex is tracked as CurrentControlPoint for single-point
            // dragging.
            isControlPoint = isAnchor;
            CurrentControlPoint = isAnchor ? item : null;

            // Ctrl defers the toggle to HandleVertexClick at MouseUp and leaves isSelected false,
            // so a drag draws a box instead of moving.
            if (IsCtrlPressed())
            {
                isSelected = false;
                return;
            }

            isSelected = true;

            // Pressing an already selected vertex without Shift keeps the whole selection so a
            // drag moves all of it; Shift or a new vertex changes the selection.
            if (IsShiftPressed() || !worldSelection.Contains(item))
            {
                // Shift and toggle mode add to the selection; otherwise it is replaced. The clear
                // happens before the exclusion check, so in replace mode an excluded vertex still
                // leaves the selection empty.
                if (!IsShiftPressed() && !IsToggleSelectionMode())
                {
                    colorizer.RemoveFromSelection(worldSelection);
                    worldSelection.RemoveAll(false);
                }

                if (ShouldExcludeFromSelection(item))
                {
                    OnSelectionExclusions(1, SelectionGesture.Click);
                    isSelected = false;
                    return;
                }

                worldSelection.Add(item, false);
                colorizer.SetColor(item, colorizer.GetSelectedEntityColor());
            }
        }

        /// <summary>
        /// Returns true when the vertex is the ingress or egress control point of the start or end
        /// vertex of any selected segment; false for a selection holding no segments.
        /// </summary>
        private bool BelongsToSelectedSegment(Vertex vertex, Selection selection)
        {
            foreach (SelectionItem si in selection)
            {
                if (si is EntitySegmentSelectionItem seg)
                {
                    if (seg.StartVertex.EgressControlPoint == vertex ||
                        seg.StartVertex.IngressControlPoint == vertex ||
                        seg.EndVertex.EgressControlPoint == vertex ||
                        seg.EndVertex.IngressControlPoint == vertex)
                        return true;
                }
            }
            return false;
        }

        //Process the mouse Move event (Vertex Mode)
        private void MouseMove_VertexMode(DrawingSettings settings, Drawing m)
        {
            MouseDragInfo mouse = GetMouse();

            if (!isDrag)
            {
                // isDrag latches: once IsDrag reports movement it stays true until MouseUp resets
                // it.
                isDrag = mouse.IsDrag();
            }

            //Algorithm for moving a single control point (always moving singlular selection item)
            Selection selection = m.GetSelection();
            // While dragging a control point the selection is cut down to that single item on
            // every move, so a MoveCommand created now moves only that point.
            if (isControlPoint && CurrentControlPoint != null)
            {
                selection.RemoveAll(false);
                selection.Add(CurrentControlPoint, true);
            }

            //Draw the selection rectangle while dragging
            if (isDrag)
            {
                // A drag that began off a selected item, or with dragging disabled, shows the
                // selection rectangle instead.
                if (!isSelected || !AllowEntityDrag())
                {
                    SetDisplaySelectionEntity(true);
                }
            }

            //Initialize movement
            if (isDrag && mCmd == null && isSelected && AllowEntityDrag())
            {
                // The move starts once per gesture, at the first drag move; the snap offset is
                // measured from this point, not from the press point.
                PointF worldMouse = mouse.CurrentPoint;
                snapOffset = CalculateSnapOffset(selection, worldMouse);

                mCmd = new MoveCommand(selection, worldMouse);
            }

            //Process entity move (vertex drag): snap, then update
            if (isDrag && mCmd != null)
            {
                // Each move snaps the dragged point first and then updates the command with the
                // snapped position.
                PointF snapped = ApplySnapping(settings, mouse.CurrentPoint);
                mCmd.UpdatePosition(snapped);
            }

            //Re-apply prevSelection highlighting while dragging a control point
            //so the full entity stays visible alongside the segment's endpoints
            if (isControlPoint)
            {
                //Add the rest of the previous selection back
                selection.RemoveAll(false);
                // Because the selection was emptied, the pre-press snapshot is re-added and
                // recolored so the whole earlier selection stays highlighted; the next move
                // reduces it to the control point again.
                Selection worldSelection = GetWorld().GetSelection();
                Colorizer colorizer = GetSettings().GetColorizer();
                foreach (SelectionItem si in prevSelection)
                {
                    worldSelection.Add(si, false);
                    colorizer.SetColor(si, colorizer.GetSelectedEntityColor());
                }
                worldSelection.FireSelectionChangedAddManual();
            }
        }

        /// <summary>
        /// Calculate offset between clicked position and vertex to preserve on snap
        /// </summary>
        private PointF CalculateSnapOffset(Selection selection, PointF mousePosition)
        {
            //if we're tracking a specific vertex, use that.
            if (lastClicked != null && lastClicked.IsVertex())
            {
                // A clicked vertex takes precedence: the offset is vertex minus mouse, e.g. vertex
                // (10, 5) and mouse (10.3, 4.8) give (-0.3, 0.2).
                PointF vPt = ((VertexSelectionItem)lastClicked).Vertex.Position;
                return new PointF(vPt.X - mousePosition.X, vPt.Y - mousePosition.Y);
            }

            // Without a clicked vertex, a lone selected vertex is used the same way.
            if (selection.Count() == 1)
            {
                if (selection.GetFirstSelectionItem() is VertexSelectionItem vi)
                {
                    return new PointF(vi.Vertex.Position.X - mousePosition.X, vi.Vertex.Position.Y - mousePosition.Y);
                }
            }

            //If a vertex was not clicked but the mouse was dragging within the bounds of the selection,
            //then offset should be from the centerpoint of the collective selection
            if (selection.Count() >= 1)
            {
                // Otherwise the offset targets the center of the single item's bounds or of the
                // whole selection's bounds.
                RectangleF bounds = (selection.Count() == 1) ? selection.GetFirstSelectionItem().GetBoundingRectangle() : selection.GetBoundingRectangle();
                float cx = bounds.Left + (bounds.Width / 2.0f);
                float cy = bounds.Top + (bounds.Height / 2.0f);
                return new PointF(cx - mousePosition.X, cy - mousePosition.Y);
            }

            // An empty selection gives a zero offset, so snapping acts on the mouse point itself.
            return PointF.Empty;
        }

        /// <summary>
        /// Apply snap to guideline or grid, accounting for offset between mouse and vertex
        /// </summary>
        private PointF ApplySnapping(DrawingSettings settings, PointF mousePos)
        {
            //client point of the vertex being dragged
            PointF vertexPos = new PointF(mousePos.X + snapOffset.X, mousePos.Y + snapOffset.Y);

            // Guideline snapping wins over grid snapping when both modes are on. Example: mouse
            // (10.4, 4.9) and offset (-0.3, 0.2) put the vertex at (10.1, 5.1); if the grid snaps
            // that to (10, 5), the method returns (10.3, 4.8), keeping the mouse-to-vertex offset.
            PointF snappedVertexPos;
            if (settings.IsDrawingMode(DrawingModes.SnapToGuidelines))
            {
                snappedVertexPos = settings.GetDrawing().InfluencePoint(vertexPos.X, vertexPos.Y);
            }
            else if (settings.IsDrawingMode(DrawingModes.SnapToGrid))
            {
                snappedVertexPos = settings.GetGrid().GridSnap(vertexPos);
            }
            else
            {
                // With no snapping mode the raw mouse position is returned and the offset plays no
                // part.
                return mousePos;
            }

            //translate snapped vertex back to mouse coords for MoveCommand
            return new PointF(snappedVertexPos.X - snapOffset.X,
                              snappedVertexPos.Y - snapOffset.Y);
        }

        //Process the mouse up event (Vertex Mode)
        private void MouseUp_VertexMode(DrawingSettings settings, Drawing m)
        {
            SetDisplaySelectionEntity(false);
            Selection selection = m.GetSelection();
            MouseDragInfo mouse = GetMouse();
            Colorizer colorizer = settings.GetColorizer();
            // All sub-editables are flattened and hit-tested at the release point; only non-null
            // hits are kept.
            DrawingItem[] editables = m.EditablesList.SelectMany(x => x.GetEditables()).ToArray();
            SelectionItem[] items = editables.Select(x => x.HitTest(mouse.CurrentPoint.X, mouse.CurrentPoint.Y)).Where(x => x != null).ToArray();

            // && binds tighter than ||: this is a click if the mouse never dragged, or if a
            // pending hit exists and dragging is allowed. A drag begun on an unselected segment
            // therefore still resolves as a click.
            if (!isDrag || (mPendingSegmentHit != null || mPendingVertexHit != null) && AllowEntityDrag())
            {
                HandleClickSelection(items, selection, colorizer, settings, m);
            }
            else
            {
                HandleDragSelection(items, editables, selection, colorizer, settings);
            }

            //Handle control point to anchor snap-to-attach
            if (isSelected && AllowEntityDrag())
            {
                // Attachment is tried after both the click and drag paths whenever the press
                // allowed moving; TryAttachVertices itself demands exactly one selected vertex.
                TryAttachVertices(selection, editables, settings, m);
            }
        }

        private void HandleClickSelection(SelectionItem[] items, Selection selection, Colorizer colorizer, DrawingSettings settings, Drawing m)
        {
            //First segment or vertex under the mouse, falling back to the pending hit
            SelectionItem hit = null;
            // Unlike MouseDown, the release hit is the first segment or vertex in editable order,
            // not the highest-priority one.
            foreach (SelectionItem si in items)
            {
                if (si.IsSegment() || si.IsVertex())
                {
                    hit = si;
                    break;
                }
            }

            // If the release point hits no segment or vertex, the press-time pending hit is used
            // instead.
            if (hit == null && mPendingSegmentHit != null)
            {
                hit = mPendingSegmentHit;
            }
            if (hit == null && mPendingVertexHit != null)
            {
                hit = mPendingVertexHit;
            }
            if (hit == null)
            {
                // Clicking nothing clears the selection unless toggle mode keeps it.
                if (!IsToggleSelectionMode())
                {
                    RemoveSelection(settings, m);
                }
                return;
            }

            //Segment click: add or remove the segment (shared vertices handled in sync step)
            if (hit.IsSegment())
            {
                HandleSegmentClick(hit, selection, colorizer);
                return;
            }

            //Vertex-only click: handle toggle and individual selection
            HandleVertexClick(hit, selection, colorizer);
        }

        /// <summary>
        /// Only the segment state recorded at mouse down matters: one already selected is removed,
        /// one pending is added; if neither was recorded, nothing changes.
        /// </summary>
        private void HandleSegmentClick(SelectionItem si, Selection selection, Colorizer colorizer)
        {
            // A plain or Ctrl click removes the pre-selected segment while Shift leaves it; the
            // sync then deselects endpoints no longer shared by two selected segments.
            if (mSegmentWasPreSelected)
            {
                //Segment was already in the selection before mouse-down:
                //remove it unless Shift is held.
                if (IsShiftPressed()) return;
                RemoveSegmentWithVertices(si, selection, colorizer);
                SyncSharedVertices(selection, colorizer, colorizer.GetSelectedEntityColor());
                selection.FireSelectionChangedRemoveManual();
            }
            else if (mPendingSegmentHit != null)
            {
                // This branch adds the segment hit at mouse down, which may differ from si; an
                // excluded one is reported and leaves the selection as it was.
                if (ShouldExcludeFromSelection(mPendingSegmentHit))
                {
                    OnSelectionExclusions(1, SelectionGesture.Click);
                    return;
                }

                Selection world = GetWorld().GetSelection();
                Color color = colorizer.GetSelectedEntityColor();
                // Without Ctrl, Shift or toggle mode the new segment replaces the existing
                // selection.
                if (!IsCtrlPressed() && !IsShiftPressed() && !IsToggleSelectionMode())
                {
                    colorizer.RemoveFromSelection(world);
                    world.RemoveAll(false);
                }
                AddSegmentWithVertices(mPendingSegmentHit, world, colorizer, color);
                // With autoDeselect on, endpoints shared by two selected segments are added and
                // unshared ones removed.
                SyncSharedVertices(world, colorizer, color);
                world.FireSelectionChangedAddManual();
            }
        }

        private void HandleVertexClick(SelectionItem si, Selection selection, Colorizer colorizer)
        {
            // Items that are not a VertexSelectionItem are ignored.
            Vertex v = (si as VertexSelectionItem)?.Vertex;
            if (v == null) return;

            //Modifier-based selection
            if (IsCtrlPressed())
            {
                // Ctrl toggles the vertex in or out of the selection.
                if (selection.Contains(si))
                {
                    selection.Remove(si, false);
                    colorizer?.RemoveColor(si);
                }
                else
                {
                    if (ShouldExcludeFromSelection(si))
                    {
                        OnSelectionExclusions(1, SelectionGesture.Click);
                        return;
                    }
                    selection.Add(si, false);
                    colorizer?.SetColor(si, colorizer.GetSelectedEntityColor());
                }
            }
            else if (!IsShiftPressed() && prevSelection != null && prevSelection.IsInSelection(v.Position.X, v.Position.Y))
            {
                // A plain click on a vertex inside the pre-press snapshot, as IsInSelection judges
                // it, deselects it. Otherwise a vertex added at press time by ProcessVertexClick
                // already has its position selected, so the next branch leaves it alone.
                selection.Remove(si, false);
                colorizer?.RemoveColor(si);
            }
            else if (!IsVertexPositionInSelection(v.Position, selection))
            {
                // Added only when no selected vertex lies within 0.01 of its position on both
                // axes, so coincident vertices are not selected twice.
                if (ShouldExcludeFromSelection(si))
                {
                    OnSelectionExclusions(1, SelectionGesture.Click);
                    return;
                }
                selection.Add(si, false);
                colorizer?.SetColor(si, colorizer.GetSelectedEntityColor());
            }
        }

        private bool IsVertexPositionInSelection(PointF pos, Selection selection)
        {
            //Check if vertex position is already in selection (regardless of other vertex properties)
            foreach (object item in selection)
            {
                // Entries may be raw Vertex objects or VertexSelectionItem wrappers; anything else
                // is skipped. Example: a selected vertex at (5.004, 2) matches position (5, 2).
                Vertex v = item as Vertex ?? (item as VertexSelectionItem)?.Vertex;
                if (v != null)
                {
                    if (Math.Abs(v.Position.X - pos.X) < 0.01f &&
                        Math.Abs(v.Position.Y - pos.Y) < 0.01f)
                        return true;
                }
            }
            return false;
        }

        private void HandleDragSelection(SelectionItem[] items, DrawingItem[] editables, Selection selection, Colorizer colorizer, DrawingSettings settings)
        {
            //If it was a drag over the current selection, complete the move
            if (isSelected && AllowEntityDrag())
            {
                // A drag that began on a selected item, with moving allowed, completes the move;
                // any other drag is a box selection.
                FinalizeDragMove(items, selection, colorizer, settings);
                return;
            }

            //Process box-style selection for drag mode
            ProcessBoxSelection(editables, selection, colorizer);
        }

        private void ProcessBoxSelection(DrawingItem[] editables, Selection selection, Colorizer colorizer)
        {
            // Rectangle traced by the base selection entity during the drag.
            RectangleF mSelect = GetSelectionRectangle();
            Color color = colorizer.GetSelectedEntityColor();
            bool shift = IsShiftPressed();
            bool ctrl = IsCtrlPressed();

            int added = 0;
            int removed = 0;
            int rejected = 0;
            // Without Shift, Ctrl or toggle mode the box replaces the selection.
            if (!shift && !ctrl && !IsToggleSelectionMode())
            {
                colorizer.RemoveFromSelection(selection);
                selection.RemoveAll(false);
            }

            foreach (DrawingItem editable in editables)
            {
                foreach (SelectionItem item in editable.HitTest(mSelect).SelectionItemArray())
                {
                    // Only vertices and segments take part; other hits are skipped.
                    if (!item.IsVertex() && !item.IsSegment())
                        continue;

                    // Local flag, separate from the isSelected field.
                    bool isSelected = selection.Contains(item);

                    //Ctrl: remove already selected item
                    if (!shift && ctrl && isSelected)
                    {
                        // Ctrl alone removes selected items; with Shift held too, already selected
                        // items stay and new ones are added.
                        selection.Remove(item, false);
                        colorizer.RemoveColor(item);
                        removed++;
                    }
                    //Otherwise: add item that is not yet selected
                    else if (!isSelected)
                    {
                        // Excluded items are counted and reported once after the loop.
                        if (ShouldExcludeFromSelection(item))
                        {
                            rejected++;
                            continue;
                        }
                        // A boxed segment brings both endpoint vertices into the selection, unlike
                        // the click path, which relies on SyncSharedVertices.
                        if (item.IsSegment())
                        {
                            AddSegmentWithVertices(item, selection, colorizer, color);
                            added++;
                            EntitySegment es = (EntitySegment)((EntitySegmentSelectionItem)item).GetItem();
                            SelectionItem startSi = es.StartVertex.GetSelectionItem();
                            SelectionItem endSi = es.EndVertex.GetSelectionItem();
                            if (!selection.Contains(startSi))
                            {
                                selection.Add(startSi, false);
                                colorizer.SetColor(startSi, color);
                            }
                            if (!selection.Contains(endSi))
                            {
                                selection.Add(endSi, false);
                                colorizer.SetColor(endSi, color);
                            }
                        }
                        else
                        {
                            selection.Add(item, false);
                            colorizer.SetColor(item, color);
                            added++;
                        }
                    }
                }

            }

            //Sync shared vertices after all segments are processed
            if (added > 0)
            {
                // Endpoints are already present, so syncing without autoDeselect only adds shared
                // vertices and removes nothing; Ctrl removals trigger no sync.
                SyncSharedVertices(selection, colorizer, color, false);
            }

            // Each event fires at most once per box. Example: five hits with two excluded fire one
            // add event and OnSelectionExclusions(2, BoxSelect).
            if (added > 0)
                selection.FireSelectionChangedAddManual();
            if (removed > 0)
                selection.FireSelectionChangedRemoveManual();
            if (rejected > 0)
                OnSelectionExclusions(rejected, SelectionGesture.BoxSelect);
        }

        /// <summary>
        /// Adds only the segment item and colors it; endpoint vertices come from callers or
        /// SyncSharedVertices.
        /// </summary>
        private void AddSegmentWithVertices(SelectionItem si, Selection selection, Colorizer colorizer, Color color)
        {
            //Add the segment itself (vertex sync handles shared endpoints)
            selection.Add(si, false);
            colorizer.SetColor(si, color);
        }

        /// <summary>
        /// Removes only the segment item and its color; endpoint vertices are left to
        /// SyncSharedVertices.
        /// </summary>
        private void RemoveSegmentWithVertices(SelectionItem si, Selection selection, Colorizer colorizer)
        {
            //Remove just the segment. Vertices are managed by SyncSharedVertices.
            selection.Remove(si, false);
            colorizer.RemoveColor(si);
        }

        /// <summary>
        /// Shared vertices present in 2+ selected segments are added to the selection;
        /// other vertices are removed only when <paramref name="autoDeselect"/> is set.
        ///   true  (default): manage both add and remove. Used by the click paths.
        ///   false: only add missing shared vertices. Used after box selection.
        /// </summary>
        private void SyncSharedVertices(Selection selection, Colorizer colorizer, Color color, bool autoDeselect = true)
        {
            //Count how many selected segments reference each vertex
            var vertexSegCount = new Dictionary<Vertex, int>();
            // TryGetValue leaves the count at 0 for a vertex not yet seen. Example: selected
            // segments v1–v2 and v2–v3 give v2 a count of 2 and v1, v3 a count of 1.
            foreach (SelectionItem si in selection)
            {
                if (si is EntitySegmentSelectionItem seg)
                {
                    EntitySegment es = (EntitySegment)seg.GetItem();
                    vertexSegCount.TryGetValue(es.StartVertex, out int cs);
                    vertexSegCount[es.StartVertex] = cs + 1;

                    vertexSegCount.TryGetValue(es.EndVertex, out int ce);
                    vertexSegCount[es.EndVertex] = ce + 1;
                }
            }

            //Make sure vertices are added or deselected as necessary
            foreach (KeyValuePair<Vertex, int> kv in vertexSegCount)
            {
                // Vertices on no selected segment are absent from the dictionary and never touched
                // here.
                SelectionItem vv = kv.Key.GetSelectionItem();

                // In the example, v2 is added if not yet selected; v1 and v3 are removed only when
                // autoDeselect is true.
                if (kv.Value >= 2 && !selection.Contains(vv))
                {
                    selection.Add(vv, false);
                    colorizer.SetColor(vv, color);
                }
                else if (kv.Value < 2 && autoDeselect && selection.Contains(vv))
                {
                    selection.Remove(vv, false);
                    colorizer.RemoveColor(vv);
                }
            }
        }

        private void FinalizeDragMove(SelectionItem[] items, Selection selection, Colorizer colorizer, DrawingSettings settings)
        {
            //When moving a control point, deselect any anchors included in the drag
            foreach (SelectionItem i in items)
            {
                // Vertices under the release point that have no egress control point leave the
                // selection; the ingress control point is not checked.
                if (i is VertexSelectionItem vi && vi.Vertex.EgressControlPoint == null)
                {
                    selection.Remove(i, false);
                    colorizer.RemoveColor(i);
                }
            }

            //Complete any move operation with snapping
            if (mCmd != null)
            {
                // The final update uses a freshly snapped point before the command goes to
                // history.
                PointF snapped = ApplySnapping(settings, GetMouse().CurrentPoint);
                mCmd.UpdatePosition(snapped);
                GetHistory().Add(mCmd);
            }

            // The add event fires even when no command existed.
            selection.FireSelectionChangedAddManual();
        }

        private void TryAttachVertices(Selection selection, DrawingItem[] editables, DrawingSettings settings, Drawing m)
        {
            // Attachment is considered only with exactly one selected item, an attachable vertex
            // whose entity allows structural change.
            if (selection.Count() != 1) return;

            SelectionItem src = selection.GetFirstSelectionItem();
            if (!src.IsVertex() || !src.IsAttachable()) return;

            VertexSelectionItem srcVert = (VertexSelectionItem)src;
            Vertex srcVertex = srcVert.Vertex;
            Entity srcParent = srcVertex.GetParentEntity();
            if (!srcParent.IsEntityStrucutureModifyable()) return;

            // The first attachable vertex found near it, in editable order, is the target.
            VertexSelectionItem destVert = FindNearbyAttachableVertex(srcVert, editables);
            if (destVert == null) return;

            Entity destParent = destVert.Vertex.GetParentEntity();
            ICommand cmd = CreateAttachCommand(srcParent, srcVertex, destParent, destVert.Vertex, settings);
            // A null command (same entity, not closing a loop) does nothing; otherwise the command
            // is executed here and then added to history.
            if (cmd != null)
            {
                cmd.Execute();
                GetHistory().Add(cmd);
            }
        }

        private VertexSelectionItem FindNearbyAttachableVertex(VertexSelectionItem src, DrawingItem[] editables)
        {
            // Inflate(0.2f, 0.2f) grows the vertex bounds by 0.2 on each side, so width and height
            // each grow by 0.4.
            RectangleF srcBounds = src.GetBoundingRectangle();
            srcBounds.Inflate(0.2f, 0.2f);
            foreach (DrawingItem d in editables)
            {
                SelectionItemList items = d.HitTest(srcBounds);
                if (items.Count == 0) continue;
                foreach (SelectionItem item in items)
                {
                    // The source is skipped by reference; the target's entity must also allow
                    // structural change.
                    if (item.IsAttachable() && item.IsVertex() && item != src)
                    {
                        VertexSelectionItem destVert = (VertexSelectionItem)item;
                        if (destVert.Vertex.GetParentEntity().IsEntityStrucutureModifyable())
                            return destVert;
                    }
                }
            }
            return null;
        }

        private ICommand CreateAttachCommand(Entity srcParent, Vertex srcVertex, Entity destParent, Vertex destVertex, DrawingSettings settings)
        {
            // Two vertices of one entity attach only to close a loop: the entity needs more than
            // two vertices and the points must be within 0.25/zoom on both axes, e.g. 0.125 at
            // zoom 2; otherwise null is returned.
            if (srcParent == destParent)
            {
                float curZoom = settings.GetZoom();
                float hitEpsilon = 0.25f / curZoom;
                bool closingLoop = destParent.VertexCount > 2 &&
                    Math.Abs(destVertex.Position.X - srcVertex.Position.X) < hitEpsilon &&
                    Math.Abs(destVertex.Position.Y - srcVertex.Position.Y) < hitEpsilon;
                return closingLoop ? new SelfAttachEntityCommand(GetWorld(), GetSettings(), srcParent, false) : null;
            }
            // Vertices on different entities always produce an AttachEntityCommand from source to
            // destination.
            return new AttachEntityCommand(GetWorld(), GetSettings(), srcParent, srcVertex, destParent, destVertex);
        }

        #endregion

        #region Entity Mode - Click to Select Entity Mouse Handling

        //Process the mouse down event (Editable selection mode)
        private void MouseDown_EntityMode(DrawingSettings settings, Drawing m)
        {
            // Entity mode resets only isDrag here; the hit flags were already captured in
            // MouseDown.
            isDrag = false;
        }

        //Process the mouse move event (Editable selection mode) (only needed for moving editables
        //or drawing selection rectangle)
        private void MouseMove_EntityMode(DrawingSettings settings, Drawing m)
        {
            if (!isDrag)
            {
                isDrag = GetMouse().IsDrag();
            }

            // Moving needs editables, an active drag, a press inside an already selected entity
            // and dragging allowed; the command is created once with the press point as origin and
            // updated to the current point on every move.
            if (m.Editables.Count > 0 && isDrag && mClickedInEntity && mClickedItemSelected && AllowEntityDrag())
            {
                SetDisplaySelectionEntity(false);
                if (mCmd == null)
                {
                    mCmd = new MoveCommand(m.GetSelection(), GetMouse().StartPoint);
                }
                mCmd.UpdatePosition(GetMouse().CurrentPoint);
            }
            else
            {
                // Any other drag shows the selection rectangle; without a drag it stays hidden.
                SetDisplaySelectionEntity(isDrag);
            }

            // The base MouseMove runs on every entity-mode move, after this handling.
            base.MouseMove(settings, m);
        }

        //Process the mouse up event (Editable selection mode)
        private void MouseUp_EntityMode(DrawingSettings settings, Drawing m)
        {
            Selection selection = m.GetSelection();
            Colorizer colorizer = settings.GetColorizer();
            bool entityMoved = false;

            // A press inside an unselected entity counts as a click even if the mouse dragged, so
            // it selects that entity rather than box-selecting.
            bool shouldDeselect = mClickedInEntity && !mClickedItemSelected;
            if (!isDrag || shouldDeselect)
            {
                HandleEntityClick(m, selection, colorizer);
            }
            else
            {
                entityMoved = HandleEntityDragComplete(settings, m, selection, colorizer);
            }

            // FireDrawingChanged is skipped only when a move was recorded.
            if (!entityMoved)
            {
                settings.FireDrawingChanged();
            }
        }

        private bool HandleEntityDragComplete(DrawingSettings settings, Drawing m, Selection selection, Colorizer colorizer)
        {
            // A visible rectangle means a box selection, which never counts as a move.
            if (GetRectangleDisplay())
            {
                ProcessEntityBoxSelection(m, selection, colorizer);
                return false;
            }

            // Otherwise a drag that built a MoveCommand is recorded and reported as a move.
            if (mCmd != null)
            {
                GetHistory().Add(mCmd);
                return true;
            }

            return false;
        }

        private void ProcessEntityBoxSelection(Drawing m, Selection selection, Colorizer colorizer)
        {
            RectangleF mSelect = GetSelectionRectangle();
            Color color = colorizer.GetSelectedEntityColor();

            // Without Ctrl or Shift, selection, editables and colors are all cleared first; toggle
            // mode is not consulted here.
            if (!IsCtrlPressed() && !IsShiftPressed())
            {
                colorizer.RemoveFromSelection(selection);
                m.RemoveAllEditable();
                selection.RemoveAll(false);
            }

            // Every drawing item whose outline hits the rectangle is considered, but only entities
            // and groupings are added; the editables list and the selection are updated together.
            foreach (DrawingItem i in m)
            {
                if (i.HitTestOutLine(mSelect))
                {
                    SelectionItem sli = i.GetSelectionItem();
                    if (sli.IsEntity() || sli.IsGrouping())
                    {
                        m.AddEditable(i);
                        colorizer.SetColor(sli, color);
                        selection.Add(sli, false);
                    }
                }
            }

            selection.FireSelectionChangedAddManual();
        }

        private void HandleEntityClick(Drawing m, Selection selection, Colorizer colorizer)
        {
            // A click outside every entity clears selection, editables and colors.
            if (!mClickedInEntity)
            {
                colorizer.RemoveFromSelection(selection);
                m.RemoveAllEditable();
                selection.RemoveAll(true);
                return;
            }

            MouseDragInfo mouse = GetMouse();
            SelectionItem sli = mouse?.ItemClicked?.GetSelectionItem();
            // Nothing happens if no clicked item is available.
            if (sli == null) return;

            // Clicking a selected entity deselects it unless Shift is held; clicking an unselected
            // one adds it without clearing the others.
            if (mClickedItemSelected)
            {
                if (IsShiftPressed()) return;

                colorizer.RemoveColor(sli);
                selection.Remove(sli, true);
                m.RemoveEditable(mouse.ItemClicked);
            }
            else
            {
                m.AddEditable(mouse.ItemClicked);
                colorizer.SetColor(sli, colorizer.GetSelectedEntityColor());
                selection.Add(sli, false);
                selection.FireSelectionChangedAddManual();
            }
        }

        #endregion
    }
}
