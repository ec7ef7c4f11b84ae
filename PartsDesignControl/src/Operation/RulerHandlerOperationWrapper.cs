/*
 * Lets the user create, drag and hover-inspect ruler guidelines and edit T-square rulers by
 * intercepting mouse events before they reach a wrapped operation. A press on the ruler margin
 * (MouseDownRuler) adds a new guideline to the drawing's own selection. A press on the canvas
 * (MouseDown) may instead pick a T-square part or the nearest existing guideline into a private
 * selection. MouseMove then moves whichever of these is active by the cursor delta from
 * mLastPosition, and MouseUp ends the gesture. Only when none of these is in progress do press,
 * move and release reach the wrapped operation through the base class. The hover label, the drag
 * flags and the saved pre-drag selection are shared across calls, so each handler first clears
 * whatever state an earlier, unfinished gesture left behind.
 */
using PartsDesignControl.Command;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PartsDesignControl.Operation;

public class RulerHandlerOperationWrapper: GenericOperationWrapper
{
    /// <summary>
    /// True from a MouseDownRuler that created a guideline until the drag ends; while set,
    /// MouseMove translates the drawing's whole selection, which then holds just that new
    /// guideline.
    /// </summary>
    private bool mIsDragRuler;
    /// <summary>
    /// Last cursor point applied to a drag, in drawing coordinates; every drag computes its delta
    /// from it, so each press resets it, otherwise the first move would jump by the distance
    /// travelled since the previous gesture.
    /// </summary>
    private PointF mLastPosition;
    /// <summary>
    /// Holds an existing guideline picked by MouseDown; dragging it moves only this set and leaves
    /// m.GetSelection() as it is.
    /// </summary>
    private Selection mRulerSelection;
    /// <summary>
    /// Snapshot of the user's selection taken by MouseDownRuler, restored when the new-guideline
    /// drag ends; null until the first ruler press.
    /// </summary>
    private Selection? mPreviousSelection;
    /// <summary>
    /// Guideline whose label is shown because the cursor is near it, kept so the label can be
    /// hidden when the cursor leaves, the mode changes or a press starts.
    /// </summary>
    private RulerLine mHoveredRulerLine;
    /// <summary>
    /// These three T-square fields are set together on a hit in MouseDown and cleared together in
    /// MouseDown and MouseUp; mEditingTSquarePart selects the MouseMove branch.
    /// </summary>
    private bool mIsEditingTSquare;
    private TSquareRulerLine mEditingTSquare;
    private TSquareHitPart mEditingTSquarePart;

    public RulerHandlerOperationWrapper( Operation UnderlyingOperation ): base( UnderlyingOperation )
    {
        // Created once and reused; the handlers empty it with RemoveAll instead of replacing it.
        this.mRulerSelection = new Selection();
    }

    // Check if ALT key is pressed (for 45-degree snap)
    // Uses Control.ModifierKeys for consistent modifier key detection across form and canvas
    private static bool IsAltPressed()
    {
        // Reads the live keyboard state at call time rather than from the event, and masks only
        // the Alt bit, so it is still true when Ctrl or Shift are held as well.
        return (Control.ModifierKeys & Keys.Alt) == Keys.Alt;
    }

    // Snap angle to nearest 45 degrees
    private static float SnapAngleTo45Degrees(float angleRadians)
    {
        // Example: 0.9 rad / 0.7854 = 1.146, rounds to 1, giving 0.7854 (45 degrees). Math.Round
        // on an exact midpoint rounds to even, so 22.5 degrees (0.5 octants) snaps to 0. Atan2
        // input gives octants -4..4, and both ends mean the same direction.
        float PI_4 = (float)(Math.PI / 4.0); // 45 degrees
        long snappedOctant = (long)Math.Round(angleRadians / PI_4);
        return snappedOctant * PI_4;
    }

    // Calculate angle from start point to target point, optionally snapping to 45 degrees
    private static float CalculateAngle(PointF start, PointF target, bool snap)
    {
        // Angle 0 points along +X and Y is taken as drawn; a target equal to start gives
        // Atan2(0,0) = 0.
        float angle = (float)Math.Atan2(target.Y - start.Y, target.X - start.X);
        return snap ? SnapAngleTo45Degrees(angle) : angle;
    }

    public override Operation NewInstance()
    {
        // The new wrapper starts with fresh ruler state; nothing from this instance is carried
        // over.
        return new RulerHandlerOperationWrapper( this.GetUnderlyingOperation().NewInstance() );
    }

    public override void MouseDownRuler( DrawingSettings settings, Drawing m )
    {
        Selection selection = m.GetSelection();
        // A new press while a guideline drag is still active; labels are hidden before RemoveAll,
        // because ClearGuidelineLabels walks the selection's editables and would find nothing
        // afterwards.
        if ( mIsDragRuler )
        {
            ClearGuidelineLabels( selection );
            mIsDragRuler = false; // an extra down, probably one button was released outside the canvas.
            selection.RemoveAll( true );
            if ( mPreviousSelection != null )
            {
                m.SetSelection( mPreviousSelection ); // move to previous state.
            }

            // Re-read because SetSelection may have put a different selection object in place;
            // continuing with the old local would change a selection the drawing no longer uses.
            selection = m.GetSelection();
        }

        // Cloned after any restore, so the snapshot is the user's selection and not a leftover
        // guideline.
        mPreviousSelection = selection.Clone();
        var mouse = GetMouse();
        selection.RemoveAll( true ); // deselect all others.

        // The margin test uses the raw point against the ruler offset, while the guideline is
        // placed at the converted CurrentPoint. The left margin is tested first, so a press in the
        // corner where both hold creates an X-positioned line. If neither holds, nothing is
        // created and mIsDragRuler stays false, but the selection has still been saved and
        // cleared.
        if ( mouse.RawCurrentPoint.X < settings.GetRulerOffset().X ) // there is some fudging large enough to catch everything.
        {
            RulerLine r = new RulerLine( settings, mouse.CurrentPoint.X, float.PositiveInfinity );
            m.Add( r );
            // Putting the new guideline into the drawing's selection is what lets MouseMove move
            // it through m.GetSelection().Translate.
            selection.Add( r.GetSelectionItem(), true );
            mIsDragRuler = true;
            settings.FireDrawingChanged();
        }
        else if ( mouse.RawCurrentPoint.Y < settings.GetRulerOffset().Y ) // there is some fudging large enough to catch everything.
        {
            RulerLine r = new RulerLine( settings, float.PositiveInfinity, mouse.CurrentPoint.Y );
            m.Add( r );
            selection.Add( r.GetSelectionItem(), true );
            mIsDragRuler = true;
            settings.FireDrawingChanged();
        }
        
        // Set in every case so the first MouseMove delta starts at the press point.
        mLastPosition = mouse.CurrentPoint;
    }

    public override void MouseDown( DrawingSettings settings, Drawing m )
    {
        MouseDragInfo mouse = GetMouse();
        // Set before any branch so every drag started by this press measures from here.
        mLastPosition = mouse.CurrentPoint;

        // Clear any hovered guideline label when user starts interacting (left-click)
        ClearHoveredGuideline();

        // Any guideline still held from an earlier press is released, so one press never drags
        // two.
        if ( mRulerSelection.Count() > 0 )
        {
            mRulerSelection.RemoveAll( true );
        }

        // Same recovery as in MouseDownRuler for a new-guideline drag that never saw its release.
        if ( mIsDragRuler )
        {
            ClearGuidelineLabels( m.GetSelection() );
            mIsDragRuler = false;
            m.GetSelection().RemoveAll( true );
            if ( mPreviousSelection != null )
            {
                m.SetSelection( mPreviousSelection );
            }
        }

        // Stale T-square edit state is dropped, including its label and hit-part highlight, before
        // a new hit test.
        if (mIsEditingTSquare)
        {
            // Clear label and hover state before resetting editing state
            if (mEditingTSquare != null)
            {
                mEditingTSquare.ShowPositionLabel = false;
                mEditingTSquare.LastHitPart = TSquareHitPart.None;
            }
            mIsEditingTSquare = false;
            mEditingTSquare = null;
            mEditingTSquarePart = TSquareHitPart.None;
        }

        // Check for T-square hit first (higher priority for direct interaction).
        // Only intercepted when the guidelines (MoveGirdLine) are active — other modes
        // (MoveCanvas, RotatePiece, MovePiece, Designer) must pass events through so
        // canvas pan, piece dragging, and rotation still work.
        if (settings.IsDrawingMode(DrawingModes.MoveGirdLine))
        {
            // The first T-square in list order that reports a hit wins; the return skips the
            // guideline hit test and base.MouseDown, so the wrapped operation never sees this
            // press.
            foreach (DrawingItem item in m.DrawingItemsList)
            {
                if (item is TSquareRulerLine tsquare)
                {
                    TSquareHitPart hitPart = tsquare.GetHitPart(mouse.CurrentPoint.X, mouse.CurrentPoint.Y);
                    if (hitPart != TSquareHitPart.None)
                    {
                        mIsEditingTSquare = true;
                        mEditingTSquare = tsquare;
                        mEditingTSquarePart = hitPart;
                        tsquare.LastHitPart = hitPart;
                        tsquare.ShowPositionLabel = true;
                        // Seeds the label at the press point so it shows before the first move.
                        tsquare.LabelMousePosition = mouse.CurrentPoint;
                        settings.FireDrawingChanged();
                        return;
                    }
                }
            }
        }
        
        // Hit test the rulers — only when guidelines (MoveGirdLine) are active.
        if (settings.IsDrawingMode(DrawingModes.MoveGirdLine))
        {
            SelectionItem bestRuler = null;
            float closestDistance = float.MaxValue;


            foreach ( DrawingItem i in m.DrawingItemsList )
            {
                // Hit-tests at StartPoint, while the T-square test above uses CurrentPoint.
                SelectionItem h = i.HitTest( mouse.StartPoint.X, mouse.StartPoint.Y );
                if ( h != null && h.IsNonDrawingElement() )
                {
                    
                    // Calculate distance from hit point to the line
                    float distance = float.MaxValue;
                    // Distance is measured only along the guideline's fixed axis. Example:
                    // guidelines at X = 2.0 and X = 2.1, press at 2.08, distances 0.08 and 0.02,
                    // so the second wins; on a tie the strict less-than keeps the earlier one.
                    if (i is RulerLine ruler && !(i is TSquareRulerLine))
                    {
                        if (!float.IsInfinity(ruler.HorizontalPos))
                        {
                            distance = Math.Abs(ruler.HorizontalPos - mouse.StartPoint.X);
                        }
                        else if (!float.IsInfinity(ruler.VerticalPos))
                        {
                            distance = Math.Abs(ruler.VerticalPos - mouse.StartPoint.Y);
                        }
                    }
                    else
                    {
                        // Any other non-drawing hit, T-squares included, scores 0 and so beats
                        // every guideline with a positive distance.
                        distance = 0; // Non-ruler special cases get highest priority
                    }
                    
                    // Keep track of the ruler closest to the hit point
                    if (distance < closestDistance)
                    {
                        closestDistance = distance;
                        bestRuler = h;
                    }
                }
            }
            
            // Add the best ruler selection if found
            if (bestRuler != null)
            {
                mRulerSelection.Add( bestRuler, true );

                //Additional logic to not select a guideline that belongs to a piece.
                //only select when the user is right at the edge of the ruler and not any other drawing.
                if (settings.IsDrawingMode(DrawingModes.EditMode ))
                {
                    foreach ( DrawingItem i in m.DrawingItemsList )
                    {
                        if (i is not RulerLine && i.HitTest( mouse.StartPoint.X, mouse.StartPoint.Y ) != null)
                        {
                            mRulerSelection.RemoveAll( true );
                            break;
                        }
                    }
                }

                if ( mRulerSelection.Count() > 0 )
                {
                    mLastPosition = mouse.CurrentPoint;
                }
            }
        }

        // The press reaches the wrapped operation only when no guideline was kept, so picking a
        // guideline suppresses the normal press handling.
        if (mRulerSelection.Count() == 0)
        {
            base.MouseDown( settings, m );
        }

        
    }

    public override void MouseUp( DrawingSettings settings, Drawing m )
    {
        // The T-square edit ends here and returns without base.MouseUp, matching MouseDown, which
        // also withheld the press from the wrapped operation.
        if (mIsEditingTSquare)
        {
            // Clear label and hover state before resetting editing state
            if (mEditingTSquare != null)
            {
                mEditingTSquare.ShowPositionLabel = false;
                mEditingTSquare.LastHitPart = TSquareHitPart.None;
            }
            mIsEditingTSquare = false;
            mEditingTSquare = null;
            mEditingTSquarePart = TSquareHitPart.None;
            settings.FireDrawingChanged();
            return;
        }

        if ( mIsDragRuler )
        {
            // Only a left-button release ends the drag; other buttons leave it running until the
            // recovery in the next press. mPreviousSelection is non-null here, since
            // MouseDownRuler assigns it before it can set mIsDragRuler.
            if ( GetMouse().Button == MouseButtons.Left )
            {
                // still dragging so deselect everything.
                ClearGuidelineLabels( m.GetSelection() );
                mIsDragRuler = false;
                m.GetSelection().RemoveAll( true );
                m.SetSelection( mPreviousSelection );
                settings.FireDrawingChanged();
            }
        }
        else
        {
            // With no guideline held, the release belongs to the wrapped operation.
            if ( mRulerSelection.Count() == 0 )
            {
                base.MouseUp( settings, m );
            }
            else
            {
                // Labels are hidden before emptying, since afterwards the set no longer lists the
                // guidelines.
                ClearGuidelineLabels( mRulerSelection );
                mRulerSelection.RemoveAll( true ); // Deselect.
                settings.FireDrawingChanged();
            }
        }
    }

    public override void MouseMove( DrawingSettings settings, Drawing m )
    {
        PointF mPoint = GetMouse().CurrentPoint;
        
        if (mIsEditingTSquare && mEditingTSquare != null)
        {
            // Snapshots used at the end to decide whether anything moved and a redraw is needed.
            PointF oldStart = mEditingTSquare.Start;
            PointF oldPrimary = mEditingTSquare.Primary;
            PointF oldSecondary = mEditingTSquare.Secondary;

            // Check modifier states
            bool altPressed = IsAltPressed();
            // In every branch below, grid snapping takes priority over guideline snapping.
            bool snapToGrid = settings.IsDrawingMode(DrawingModes.SnapToGrid);
            bool snapToGuidelines = settings.IsDrawingMode(DrawingModes.SnapToGuidelines);

            switch (mEditingTSquarePart)
            {
                // Moves the whole T-square by a snapped delta. Example: Start (1,1), last (5,5),
                // cursor (5.3,5.1) gives proposed (1.3,1.1); if GridSnap returns (1.25,1.0) the
                // applied delta is (0.25,0). mLastPosition only advances when something moved, so
                // small moves within a snap step add up until they cross one.
                case TSquareHitPart.Corner:
                    // Use mLastPosition delta like the base class for delta movement
                    PointF proposedStart = new PointF(
                        mEditingTSquare.Start.X + (mPoint.X - mLastPosition.X),
                        mEditingTSquare.Start.Y + (mPoint.Y - mLastPosition.Y)
                    );

                    // Apply snapping: grid takes priority, then guidelines
                    if (snapToGrid)
                    {
                        proposedStart = settings.GetGrid().GridSnap(proposedStart);
                    }
                    else if (snapToGuidelines)
                    {
                        proposedStart = m.InfluencePoint(proposedStart.X, proposedStart.Y);
                    }

                    // Calculate delta from current position to proposed position (after snapping)
                    float correctedDeltaX = proposedStart.X - mEditingTSquare.Start.X;
                    float correctedDeltaY = proposedStart.Y - mEditingTSquare.Start.Y;

                    // Only apply if there's actual movement
                    if (Math.Abs(correctedDeltaX) > 0.00001f || Math.Abs(correctedDeltaY) > 0.00001f)
                    {
                        mEditingTSquare.Translate(correctedDeltaX, correctedDeltaY);
                        mLastPosition = mPoint;
                    }
                    break;

                // The line follows the cursor angle measured from Start; Alt snaps it to 45
                // degrees, and grid or guideline snapping is not used for this part.
                case TSquareHitPart.PrimaryLine:
                    // Check if ALT is pressed for 45-degree snap
                    if (altPressed)
                    {
                        mEditingTSquare.MovePrimaryLineToAngle(CalculateAngle(mEditingTSquare.Start, mPoint, true));
                    }
                    else
                    {
                        mEditingTSquare.MovePrimaryLineTo(mPoint);
                    }
                    break;

                case TSquareHitPart.SecondaryLine:
                    // Check if ALT is pressed for 45-degree snap
                    if (altPressed)
                    {
                        mEditingTSquare.MoveSecondaryLineToAngle(CalculateAngle(mEditingTSquare.Start, mPoint, true));
                    }
                    else
                    {
                        mEditingTSquare.MoveSecondaryLineTo(mPoint);
                    }
                    break;

                // When grid or guideline snapping is on, Alt is ignored. Otherwise
                // snappedPointPrimary equals the cursor, so Alt uses the raw angle: Start (0,0),
                // cursor (3,2.6) gives 0.714 rad, 0.909 octants, rounded to 1, i.e. 45 degrees.
                case TSquareHitPart.PrimaryEndHandle:
                    // Apply snapping to mouse position before passing to endpoint movement methods
                    PointF snappedPointPrimary = mPoint;
                    if (snapToGrid)
                    {
                        snappedPointPrimary = settings.GetGrid().GridSnap(mPoint);
                    }
                    else if (snapToGuidelines)
                    {
                        snappedPointPrimary = m.InfluencePoint(mPoint.X, mPoint.Y);
                    }

                    // Check if ALT is pressed for 45-degree snap mode (but not if snapping is active)
                    if (snapToGrid || snapToGuidelines)
                    {
                        // Snapping is active, use the snapped endpoint directly
                        mEditingTSquare.MovePrimaryEndpointTo(snappedPointPrimary);
                    }
                    else if (altPressed)
                    {
                        mEditingTSquare.MovePrimaryEndpointToAngle(CalculateAngle(mEditingTSquare.Start, snappedPointPrimary, true));
                    }
                    else
                    {
                        mEditingTSquare.MovePrimaryEndpointTo(snappedPointPrimary);
                    }
                    break;

                // Same rules as the primary end handle, applied to the secondary arm.
                case TSquareHitPart.SecondaryEndHandle:
                    // Apply snapping to mouse position before passing to endpoint movement methods
                    PointF snappedPointSecondary = mPoint;
                    if (snapToGrid)
                    {
                        snappedPointSecondary = settings.GetGrid().GridSnap(mPoint);
                    }
                    else if (snapToGuidelines)
                    {
                        snappedPointSecondary = m.InfluencePoint(mPoint.X, mPoint.Y);
                    }

                    // Check if ALT is pressed for 45-degree snap mode (but not if snapping is active)
                    if (snapToGrid || snapToGuidelines)
                    {
                        // Snapping is active, use the snapped endpoint directly
                        mEditingTSquare.MoveSecondaryEndpointTo(snappedPointSecondary);
                    }
                    else if (altPressed)
                    {
                        mEditingTSquare.MoveSecondaryEndpointToAngle(CalculateAngle(mEditingTSquare.Start, snappedPointSecondary, true));
                    }
                    else
                    {
                        mEditingTSquare.MoveSecondaryEndpointTo(snappedPointSecondary);
                    }
                    break;
            }

            // Trigger redraw if something changed
            if (Math.Abs(mEditingTSquare.Start.X - oldStart.X) > 0.00001f ||
                Math.Abs(mEditingTSquare.Start.Y - oldStart.Y) > 0.00001f ||
                Math.Abs(mEditingTSquare.Primary.X - oldPrimary.X) > 0.00001f ||
                Math.Abs(mEditingTSquare.Primary.Y - oldPrimary.Y) > 0.00001f ||
                Math.Abs(mEditingTSquare.Secondary.X - oldSecondary.X) > 0.00001f ||
                Math.Abs(mEditingTSquare.Secondary.Y - oldSecondary.Y) > 0.00001f)
            {
                mEditingTSquare.LabelMousePosition = mPoint;
                settings.FireDrawingChanged();
            }
            // Returning keeps both the guideline drag and base.MouseMove out of a T-square edit.
            return;
        }

        if ( mIsDragRuler )
        {
            // Moves everything in the drawing's selection by the cursor delta on both axes, then
            // shows the new position.
            m.GetSelection().Translate( mPoint.X - mLastPosition.X, mPoint.Y - mLastPosition.Y );
            mLastPosition = mPoint;
            ShowGuidelinePosition(settings, m.GetSelection(), mPoint, true);
        }
        else
        {
            // A picked guideline moves only in MoveGirdLine mode; in either case base.MouseMove is
            // skipped while one is held.
            if ( mRulerSelection.Count() > 0 )
            {
                // Only drag when guidelines mode is explicitly active.
                if (settings.IsDrawingMode(DrawingModes.MoveGirdLine))
                {
                    mRulerSelection.Translate( mPoint.X - mLastPosition.X, mPoint.Y - mLastPosition.Y );
                    mLastPosition = mPoint;
                    ShowGuidelinePosition(settings, mRulerSelection, mPoint, true);
                }
            }
            else
            {
                // Collects label changes so at most one redraw is requested per move.
                bool stateChanged = false;

                // Hover highlight and label only in Guidelines mode (MoveGirdLine).
                // In all other modes (EditMode, MoveCanvas, RotatePiece, MovePiece, Designer)
                // we actively suppress any existing highlight so it does not leak across modes.
                if (!settings.IsDrawingMode(DrawingModes.MoveGirdLine))
                {
                    if (mHoveredRulerLine != null)
                    {
                        mHoveredRulerLine.ShowPositionLabel = false;
                        mHoveredRulerLine = null;
                        stateChanged = true;
                    }
                }
                else
                {
                    // Hover-based ruler line hit detection to show label
                    // Only trigger if cursor is near the line (within 5 pixels)
                    RulerLine currentHovered = null;
                    foreach (DrawingItem item in m.DrawingItemsList)
                    {
                        if (item is TSquareRulerLine tsquare)
                        {
                            // Converts 5 screen pixels to drawing units; for example, if zoom
                            // times ScreenToWorldFactor is 200, the tolerance is 0.025.
                            float tolerance = 5f / (settings.GetZoom() * PartsDesignControl.ScreenToWorldFactor);

                            // Check first endpoint
                            float distToStart = (float)Math.Sqrt(Math.Pow(mPoint.X - tsquare.Start.X, 2) +
                                                                  Math.Pow(mPoint.Y - tsquare.Start.Y, 2));
                            // The corner point is given twice the arm tolerance as its radius.
                            if (distToStart <= tolerance * 2)
                            {
                                currentHovered = tsquare;
                                break;
                            }

                            // Check primary arm segment
                            bool nearPrimary = IsPointNearLine(mPoint, tsquare.Start, tsquare.Primary, tolerance);

                            // Check secondary arm segment
                            bool nearSecondary = IsPointNearLine(mPoint, tsquare.Start, tsquare.Secondary, tolerance);

                            // The first item in list order that is near wins, because of the
                            // break.
                            if (nearPrimary || nearSecondary)
                            {
                                currentHovered = tsquare;
                                break;
                            }
                        }
                        else if (item is RulerLine ruler)
                        {
                            float tolerance = 5f / (settings.GetZoom() * PartsDesignControl.ScreenToWorldFactor);

                            // Check if cursor is near this ruler line
                            bool isNear = false;
                            // Infinite or NaN positions are skipped, so only the guideline's fixed
                            // axis is compared against the tolerance band.
                            if (!float.IsInfinity(ruler.HorizontalPos) && !float.IsNaN(ruler.HorizontalPos))
                            {
                                isNear = mPoint.X >= ruler.HorizontalPos - tolerance && mPoint.X <= ruler.HorizontalPos + tolerance;
                            }
                            else if (!float.IsInfinity(ruler.VerticalPos) && !float.IsNaN(ruler.VerticalPos))
                            {
                                isNear = mPoint.Y >= ruler.VerticalPos - tolerance && mPoint.Y <= ruler.VerticalPos + tolerance;
                            }

                            if (isNear)
                            {
                                currentHovered = ruler;
                                break;
                            }
                        }
                    }

                    // Reference comparison: moving from one guideline to another swaps which label
                    // is shown.
                    if (currentHovered != mHoveredRulerLine)
                    {
                        // Turn off old hovered ruler's label
                        if (mHoveredRulerLine != null)
                        {
                            mHoveredRulerLine.ShowPositionLabel = false;
                            stateChanged = true;
                        }

                        // Turn on new hovered ruler's label
                        mHoveredRulerLine = currentHovered;
                        if (mHoveredRulerLine != null)
                        {
                            mHoveredRulerLine.ShowPositionLabel = true;
                            mHoveredRulerLine.LabelMousePosition = mPoint;
                            stateChanged = true;
                        }
                    }
                    else if (mHoveredRulerLine != null)
                    {
                        // Update label position for currently hovered ruler
                        mHoveredRulerLine.LabelMousePosition = mPoint;
                        stateChanged = true;
                    }
                }

                if (stateChanged)
                {
                    settings.FireDrawingChanged();
                }
                // Reached in every hover case, so the wrapped operation still sees moves whenever
                // no guideline is held.
                base.MouseMove( settings, m );
            }
        }
    }
    
    private void ShowGuidelinePosition(DrawingSettings settings, Selection selection, PointF mousePosition, bool showLabel = false)
    {
        // An empty or null selection is a no-op and does not request a redraw either.
        if (selection == null || selection.Count() == 0)
            return;

        string vResult = null;
        string hResult = null;
        string tSquareResult = null;

        // With several items of one kind, the last one's text wins. HorizontalPos is reported as
        // V: a guideline at 2.5 gives V: 2.500".
        foreach (DrawingItem item in selection.GetEditables())
        {
            if (item is TSquareRulerLine tsquare)
            {
                tsquare.ShowPositionLabel = showLabel;
                tsquare.LabelMousePosition = mousePosition;
                tSquareResult = $"T: ({tsquare.Start.X:F3}\", {tsquare.Start.Y:F3}\")";
            }
            else if (item is RulerLine ruler)
            {
                ruler.ShowPositionLabel = showLabel;
                ruler.LabelMousePosition = mousePosition;

                if (!float.IsInfinity(ruler.HorizontalPos) && !float.IsNaN(ruler.HorizontalPos))
                {
                    vResult = $"V: {ruler.HorizontalPos:F3}\"";
                }
                else if (!float.IsInfinity(ruler.VerticalPos) && !float.IsNaN(ruler.VerticalPos))
                {
                    hResult = $"H: {ruler.VerticalPos:F3}\"";
                }
            }
        }

        // Prefer T-square message over combined V/H messages
        string result = null;
        // A T-square message wins; otherwise V and H are joined with two spaces when both exist.
        if (tSquareResult != null)
            result = tSquareResult;
        else if (vResult != null && hResult != null)
            result = vResult + "  " + hResult;
        else if (vResult != null)
            result = vResult;
        else if (hResult != null)
            result = hResult;

        // The message goes to the user only in IsDesigner mode, but the redraw is requested
        // whenever the selection is non-empty.
        if (result != null && settings.IsDrawingMode(DrawingModes.IsDesigner))
        {
            settings.NotifyUser(result, false);
        }
        settings.FireDrawingChanged();
    }
    
    /// <summary>
    /// Hides the labels of any RulerLine items but leaves their label positions as they are.
    /// </summary>
    private void ClearGuidelineLabels(Selection selection)
    {
        if (selection == null)
            return;

        foreach (DrawingItem item in selection.GetEditables())
        {
            if (item is RulerLine ruler)
            {
                ruler.ShowPositionLabel = false;
            }
        }
    }

    /// <summary>
    /// Does not request a redraw itself, so the hidden label disappears at the next redraw.
    /// </summary>
    private void ClearHoveredGuideline()
    {
        if (mHoveredRulerLine != null)
        {
            mHoveredRulerLine.ShowPositionLabel = false;
            mHoveredRulerLine = null;
        }
    }

    /// <summary>
    /// Projects the point onto the segment and clamps the result. Example: segment (0,0)-(4,0),
    /// point (2,0.03), tolerance 0.05: length squared 16, t = 8/16 = 0.5, projection (2,0),
    /// distance 0.03, true. Point (5,0): t = 1.25 clamps to 1, distance 1, false.
    /// </summary>
    private static bool IsPointNearLine(PointF point, PointF lineStart, PointF lineEnd, float tolerance)
    {
        // Calculate distance from point to line segment
        float lineVecX = lineEnd.X - lineStart.X;
        float lineVecY = lineEnd.Y - lineStart.Y;
        float pointVecX = point.X - lineStart.X;
        float pointVecY = point.Y - lineStart.Y;

        float lineLengthSquared = lineVecX * lineVecX + lineVecY * lineVecY;
        
        // A squared length under 0.0001, i.e. a length under 0.01, is treated as a point to avoid
        // dividing by nearly zero.
        if (lineLengthSquared < 0.0001f) // Line is a single point
        {
            float distance = (float)Math.Sqrt(Math.Pow(point.X - lineStart.X, 2) + Math.Pow(point.Y - lineStart.Y, 2));
            return distance <= tolerance;
        }

        float dot = (pointVecX * lineVecX + pointVecY * lineVecY) / lineLengthSquared;
        
        // Clamp to segment
        dot = Math.Max(0, Math.Min(1, dot));

        float projX = lineStart.X + dot * lineVecX;
        float projY = lineStart.Y + dot * lineVecY;

        float finalDistance = (float)Math.Sqrt(Math.Pow(point.X - projX, 2) + Math.Pow(point.Y - projY, 2));
        return finalDistance <= tolerance;
    }
}
