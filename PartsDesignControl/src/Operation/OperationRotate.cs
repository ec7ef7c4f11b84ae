using PartsDesignControl.Command;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace PartsDesignControl.Operation;

using System;
using System.Collections;
using System.Collections.Generic;

// The operation designed for rotating piece(s).
public class OperationRotate: Operation
{  
    /// <summary>
    /// mStart is true only while a left drag that began away from the center marker is rotating the
    /// selection; MouseMove ignores left drags without it.
    /// </summary>
    private bool mStart;
    private RotatePoint mControlPoint;
    private bool isDown = false;
    /// <summary>
    /// Angle in degrees of the last applied mouse position around the center; each move rotates by
    /// the difference from it.
    /// </summary>
    private float mPrevAngle;
    /// <summary>
    /// One command per drag: created on the first rotating move and cleared on mouse up, so all
    /// moves of one drag go into a single command.
    /// </summary>
    private RotateCommand mCmd;
    
    // Rotation point dragging state
    private bool mIsDraggingRotationPoint;

    // Keyboard rotation constants
    private const float KEYBOARD_ROTATION_STEP = 0.01f; // degrees per arrow key press

    // Track cumulative keyboard rotation since operation started (for display only)
    private float mTotalKeyboardRotation = 0f;

    /* The name of the cursor to set.  The default is empty which
       results in no cursor being changed.
       Returns: The name of the cursor file to associate with this operation after
       the mouse button has been released. */
    public override string GetMouseUpCursorName()
    {
        return "rotate32.ICO";
    }

    /* Method to show the control points.  Returns true if this operation intends
       to draw control points when it is selected.
       Returns:  True if this operation intends to use control points when active. */
    public override bool DefaultDisplayControlPoints()
    {
        return GetSettings().IsDrawingMode(DrawingModes.EditMode) ;
    }

    public OperationRotate(): base()
    {
        mStart = false;
    }

    /* Returns "use arrow keys for rotation" for this operation */
    public override bool WantsArrowKeysForRotation()
    {
        return true; // Indicate this operation handles arrow keys for rotation
    }

    /* Called on switching to this operation.  (ie. Mouse Move => Rotate)
       Controlpoint is passed to allow this method to initialize the control points. */
    public override void OnInitialize( MouseDragInfo m,
                                       DrawingSettings s,
                                       Drawing world )
    {
        // The marker starts at the selection's center point; SetPreviousOperationName may move it
        // to a stored user-set center.
        var position1 = world.GetSelection().CenterPoint;

        mControlPoint = new RotatePoint( this.GetMouse(), s, position1.X, position1.Y );
        // The marker is drawn as the drawing's top overlay; OnDeinitialize sets the overlay back
        // to null.
        world.TopOverlay = mControlPoint;

        // Reset keyboard rotation tracking for new operation
        mTotalKeyboardRotation = 0f;

        // Every selected item is recolored with the selected color so the items that will rotate
        // are marked.
        foreach ( SelectionItem i in world.GetSelection() )
        {
            s.GetColorizer().SetColor( i, s.GetColorizer().GetSelectedEntityColor() );
        }
    }

    /* Called on deinitialize */
    public override void OnDeinitialize()
    {
        this.GetWorld().TopOverlay = null;
    }

    /* Set the previously executed underlying operation normally called from the OperationWrapper
       when we want state information from the previous operation to pass through. */
    public override void SetPreviousOperationName( string previousOpName )
    {
        base.SetPreviousOperationName( previousOpName );

        Drawing d = this.GetWorld();
        // Without a world or a marker there is nothing to restore into, so the stored center is
        // left untouched.
        if ( d == null || mControlPoint == null )
        {
            return;
        }

        // If previous operation was Move Canvas or Rotate, check if user set a persistent rotation center
        // and restore it; otherwise clear
        if ( previousOpName == "Move Canvas" || previousOpName == "Rotate" )
        {
            // Check if the user had manually set a rotation center
            if ( d.RotateOperationCenterIsUserSet && d.RotateOperationCenter != null )
            {
                // Coming from Move Canvas or from Rotate itself keeps a center the user placed;
                // both the flag and a stored value are required.
                mControlPoint.Position = d.RotateOperationCenter.Value;
            }
        }
        else
        {
            // Any other previous operation discards the stored center, so the marker stays at the
            // selection center.
            d.RotateOperationCenter = null;
            d.RotateOperationCenterIsUserSet = false;
        }
    }

    // Angle in degrees from the rotation center to a world point
    private float CalculateAngleFromRotationCenter( float worldX, float worldY )
    {
        // Result is in (-180, 180] degrees, measured from the positive X axis in world
        // coordinates.
        float dx = worldX - mControlPoint.Position.X;
        float dy = worldY - mControlPoint.Position.Y;
        return (float)(Math.Atan2( dy, dx ) * 180.0 / Math.PI);
    }

    public override void MouseDown( DrawingSettings settings, Drawing m )
    {
        if ( this.GetMouse().Button == MouseButtons.Left )
        {
            float worldX = GetMouse().StartPoint.X;
            float worldY = GetMouse().StartPoint.Y;

            // Check if click is on the rotation center point
            if (mControlPoint != null && mControlPoint.HitTest( worldX, worldY ) != null )
            {
                // A press on the marker turns this drag into moving the center; mStart is cleared
                // so the same drag does not rotate.
                mIsDraggingRotationPoint = true;
                mControlPoint.IsBeingDragged = true;
                mStart = false;
                settings.NotifyUser( "R: Drag to move rotation center", false );
                settings.FireDrawingChanged();
            }
            else
            {
                // Normal rotation drag — store start angle in world-space
                mStart = true;
                // The start angle comes from the press point, so the first move rotates only by
                // how far the cursor has turned.
                mPrevAngle = CalculateAngleFromRotationCenter( worldX, worldY );
            }
        }
    }

    public override void MouseMove( DrawingSettings settings, Drawing m )
    {
        // Handle rotation center point dragging
        if (mIsDraggingRotationPoint && this.GetMouse().Button == MouseButtons.Left)
        {
            float worldX = GetMouse().CurrentPoint.X;
            float worldY = GetMouse().CurrentPoint.Y;
            PointF proposed = new PointF(worldX, worldY);
            bool isSnapped = false;

            // Guidelines take priority over the grid here. A guideline snap counts only if
            // InfluencePoint moved the point by more than 0.0001; grid snapping is always reported
            // as snapped.
            if (settings.IsDrawingMode(DrawingModes.SnapToGuidelines))
            {
                PointF influenced = m.InfluencePoint(worldX, worldY);
                if (Math.Abs(influenced.X - worldX) > 0.0001f || Math.Abs(influenced.Y - worldY) > 0.0001f)
                {
                    proposed = influenced;
                    isSnapped = true;
                }
            }
            else if (settings.IsDrawingMode(DrawingModes.SnapToGrid))
            {
                proposed = settings.GetGrid().GridSnap(proposed);
                isSnapped = true;
            }

            // Stored on the drawing with the user-set flag so the center survives switching to
            // Move Canvas and back, as handled in SetPreviousOperationName.
            mControlPoint.Position = proposed;
            m.RotateOperationCenter = proposed;
            m.RotateOperationCenterIsUserSet = true;

            string snapIndicator = isSnapped ? " [SNAPPED]" : "";
            settings.NotifyUser($"R: Rotation center: ({proposed.X:F4}, {proposed.Y:F4}){snapIndicator}", false);
            settings.FireDrawingChanged();
        }
        // Handle rotation command (only if not dragging rotation point)
        else if ( this.GetMouse().Button == MouseButtons.Left && mStart)
        {
            var selections = m.GetSelection();
            if ( mCmd == null)
            {
                mCmd = new RotateCommand( selections, m );
                // The command is added to history once, before its first MinorRotate; later moves
                // of the drag only add to it.
                this.GetHistory().Add( mCmd );
                // Use the control point's CURRENT position (no lag, no recalculation)
                mCmd.RotationPoint = mControlPoint.Position;
            }
            float mouseWorldX = GetMouse().CurrentPoint.X;
            float mouseWorldY = GetMouse().CurrentPoint.Y;
            float dx = mouseWorldX - mControlPoint.Position.X;
            float dy = mouseWorldY - mControlPoint.Position.Y;
            float distanceFromCenter = (float)Math.Sqrt(dx * dx + dy * dy);
            float zoom = settings.GetZoom();
            // Zero or negative zoom is treated as 1 to avoid dividing by zero below.
            if (zoom <= 0) zoom = 1.0f;
            float worldScaleFactor = PartsDesignControl.ScreenToWorldFactor;
            // Dead zone of 5 screen pixels around the center in world units: at zoom 2 it is 2.5 /
            // ScreenToWorldFactor. Near the center a small cursor move swings the angle widely.
            float minDistanceWorld = 5.0f / (zoom * worldScaleFactor);
            if (distanceFromCenter < minDistanceWorld)
            {
                // Inside the dead zone the angle is only tracked, not applied, so leaving the zone
                // does not cause a jump.
                mPrevAngle = CalculateAngleFromRotationCenter( mouseWorldX, mouseWorldY );
                return;
            }
            float currentAngle = CalculateAngleFromRotationCenter( mouseWorldX, mouseWorldY );
            float angleDifference = currentAngle - mPrevAngle;
            // Wraps the difference into [-180, 180] so crossing the ±180° seam turns the short
            // way: 170° to -175° gives -345°, wrapped to +15°.
            if (angleDifference > 180f) angleDifference -= 360f;
            else if (angleDifference < -180f) angleDifference += 360f;
            float correctedAngle = angleDifference;
            // Below 0.00001° nothing is applied and mPrevAngle is kept, so tiny differences add up
            // until they pass the threshold.
            if (Math.Abs(correctedAngle) > 0.00001f)
            {
                mCmd.MinorRotate( correctedAngle );
                mPrevAngle = currentAngle;
                settings.FireDrawingChanged();
            }
        }
    }

    public override void MouseUp( DrawingSettings settings, Drawing m )
    {
        // Ending a center drag leaves mCmd and mStart untouched, since no rotation was started.
        if (mIsDraggingRotationPoint)
        {
            // Finish rotation point drag
            mIsDraggingRotationPoint = false;
            mControlPoint.IsBeingDragged = false;
            settings.NotifyUser( $"R: Rotation center set to ({mControlPoint.Position.X:F4}, {mControlPoint.Position.Y:F4})", false );
            settings.FireDrawingChanged();
        }
        else
        {
            // Normal rotation operation
            mCmd = null;
            // A right-button release moves the center to the release point; unlike the left drag,
            // the guideline result is used even when it did not move the point.
            if (this.GetMouse().Button == MouseButtons.Right )
            {
                // Right-click: move rotation center without entering drag mode
                float x = GetMouse().CurrentPoint.X;
                float y = GetMouse().CurrentPoint.Y;
                var newCenter = new PointF(x, y);

                if (settings.IsDrawingMode(DrawingModes.SnapToGuidelines))
                    newCenter = m.InfluencePoint(x, y);
                else if (settings.IsDrawingMode(DrawingModes.SnapToGrid))
                    newCenter = settings.GetGrid().GridSnap(newCenter);

                mControlPoint.Position = newCenter;
                m.RotateOperationCenter = newCenter;
                m.RotateOperationCenterIsUserSet = true;
                settings.NotifyUser($"R: Rotation center set to ({newCenter.X:F4}, {newCenter.Y:F4})", false);
            }
            else
            {
                // A left release ends rotation; the next rotation needs a fresh press.
                mStart = false;
            }
            GetSettings().FireDrawingChanged();
        }
    }

    /* args[0] = an object of type float */
    public override OperationType Execute( params object[] args )
    {
        // args[0] must be a boxed float; a boxed double or int makes the cast below throw
        // InvalidCastException.
        if ( args.Length < 1 )
            throw new InvalidOperationParametersException();
        RotateCommand rc = new RotateCommand( this.GetWorld().GetSelection(), this.GetWorld() );
        // Without an initialized marker the selection's center point is the pivot.
        rc.RotationPoint = mControlPoint != null ? mControlPoint.Position : this.GetWorld().GetSelection().CenterPoint;
        rc.Angle = (float) args[0];
        this.GetHistory().Add( rc );
        rc.Execute();
        
        this.GetSettings().FireDrawingChanged();
        return OperationType.OneTimeOperation;
    }

    // Up and Down arrow keys rotate the selection around the rotation point;
    // any other key is passed on to the base operation.
    public override void KeyPress(
        DrawingSettings settings, 
        Drawing m,
        Keys k,
        Keys modifier)
    {
        if (k == Keys.Up || k == Keys.Down)
        {
            // Handle arrow keys for rotation
            Selection currentSelection = m.GetSelection();
            // With no selection, or with no marker yet, the key is consumed without rotating and
            // without falling back to the base.
            if (currentSelection == null || currentSelection.Count() == 0)
            {
                return; // No selection to rotate
            }

            // Check if the rotation point is defined
            if (mControlPoint == null)
            {
                return;
            }

            // 0.01° per press, 0.1° with Shift; Up turns by a positive angle, Down by a negative
            // one.
            float rotationAmount = KEYBOARD_ROTATION_STEP;
            bool isShift = (modifier & Keys.Shift) != 0;

            // Apply Shift to amount
            if (isShift)
            {
                rotationAmount *= 10f;
            }

            // Determine sign
            float newRotationAmount = (k == Keys.Up) ? rotationAmount : -rotationAmount;

            // Create a RotateCommand for this rotation using only the control point as the rotation center
            PointF newRotationCenter = mControlPoint.Position;

            // Each key press becomes its own history entry, so undo reverses one step at a time.
            var rotateCmd = new RotateCommand(currentSelection, m);
            rotateCmd.RotationPoint = newRotationCenter;
            rotateCmd.Angle = newRotationAmount;

            // Add to history and execute the command. It will modify the current selection.
            this.GetHistory().Add(rotateCmd);
            rotateCmd.Execute();

            // Only feeds the status message; reset in OnInitialize and never applied to the
            // drawing.
            mTotalKeyboardRotation += newRotationAmount;

            string directionArrow = k == Keys.Up ? "↑" : "↓";
            string shiftIndicator = isShift ? $"[Shift: {rotationAmount:G}°]" : $"[{rotationAmount:G}°]";
            settings.NotifyUser($"R: {Math.Abs(newRotationAmount):G}° {directionArrow} {shiftIndicator} | Total: {mTotalKeyboardRotation:G}°", false);
            settings.FireDrawingChanged(); // Redraw
        }
        else
        {
            // For any other keys, fall back to the default Operation behavior
            base.KeyPress(settings, m, k, modifier);
        }
    }

    /* Get a new instance of this object */
    public override Operation NewInstance()
    {
        return new OperationRotate();
    }

    /* Return this object's name */
    public override string GetName()
    {
        return "Rotate";
    }

    // The on-canvas marker for the rotation center, which can be hit and dragged.
    private class RotatePoint: DrawingItem
    {
        MouseDragInfo mMouseDragInfo;
        public PointF Position;
        DrawingSettings mSettings;
        private RotatePointSelectionItem mSelectionItem;

        public RotatePoint( MouseDragInfo mm, DrawingSettings settings, float x, float y ): base()
        {
            this.mSelectionItem = new RotatePointSelectionItem( this );
            Position = new PointF( x, y );
            mMouseDragInfo = mm;
            mSettings = settings;
        }

        /// <summary>
        /// Only changes the color in Draw: red while dragged, blue otherwise.
        /// </summary>
        public bool IsBeingDragged { get; set; } = false;
        
        /// Returns the hit detection size in world units
        /// Uses RotationCenterPointSize from colorizer (configurable, user-adjustable)
        /// Hit area is +2px larger for easier clicking (e.g., visual 30px → hit 32px)
        public float GetHitSize()
        {
            // Missing settings or zero or negative zoom fall back to zoom 1; a missing colorizer
            // falls back to size 18.
            float zoom = mSettings?.GetZoom() ?? 1.0f;
            if (zoom <= 0) zoom = 1.0f;
            float worldScaleFactor = PartsDesignControl.ScreenToWorldFactor;
            // Get rotation center point size from colorizer (user-configurable)
            float centerPointSize = mSettings?.GetColorizer()?.GetRotationCenterPointSize() ?? 18f;
            // Hit area is +2px larger than visual for easier clicking
            float hitSizeScreenPx = centerPointSize + 2f;
            // This is a diameter: size 18 gives 20 screen pixels, i.e. 20 / (zoom ×
            // ScreenToWorldFactor) world units; HitTest uses half of it.
            return hitSizeScreenPx / (zoom * worldScaleFactor);
        }

        public override void Draw( DrawingSettings d, System.Drawing.Graphics g )
        {
            float zoom = d.GetZoom();
            if (zoom <= 0) zoom = 1.0f;

            // Scale factor from screen pixels to world units
            float worldScaleFactor = PartsDesignControl.ScreenToWorldFactor;
            float lineWidth = d.GetLineWidth();

            // Get rotation center point size from colorizer (screen pixels)
            float centerPointSizeScreenPx = d.GetColorizer()?.GetRotationCenterPointSize() ?? 18f;
            
            // Convert screen pixels to world units
            float centerIndicatorRadiusWorld = centerPointSizeScreenPx / (zoom * worldScaleFactor);
            // Gap at the crosshair center is 17% of the size with a 1 pixel floor; size 18 gives a
            // 3.06 pixel gap.
            float centerGapWorld = Math.Max(1f, centerPointSizeScreenPx * 0.17f) / (zoom * worldScaleFactor);

            // Use red when being dragged, blue when idle — consistent with main display
            Color dotColor = IsBeingDragged ? Color.FromArgb(255, 200, 0, 0) : Color.FromArgb(255, 0, 100, 180);

            // The halo is drawn first and wider than the stroke, so the colored arms sit on a
            // white outline.
            float haloWidth = lineWidth * 3f;
            float strokeWidth = lineWidth * 1.2f;

            // Draw crosshairs: horizontal and vertical arms
            // Outer halo (white outline)
            using (Pen haloPen = new Pen(Color.White, haloWidth))
            {
                g.DrawLine(haloPen, Position.X - centerIndicatorRadiusWorld, Position.Y, Position.X - centerGapWorld, Position.Y);
                g.DrawLine(haloPen, Position.X + centerGapWorld, Position.Y, Position.X + centerIndicatorRadiusWorld, Position.Y);
                g.DrawLine(haloPen, Position.X, Position.Y - centerIndicatorRadiusWorld, Position.X, Position.Y - centerGapWorld);
                g.DrawLine(haloPen, Position.X, Position.Y + centerGapWorld, Position.X, Position.Y + centerIndicatorRadiusWorld);
            }

            // Inner stroke (colored)
            using (Pen strokePen = new Pen(dotColor, strokeWidth))
            {
                // Horizontal arm (left from center): from (cx - radius) to (cx - gap)
                g.DrawLine(strokePen, Position.X - centerIndicatorRadiusWorld, Position.Y, Position.X - centerGapWorld, Position.Y);
                // Horizontal arm (right from center): from (cx + gap) to (cx + radius)
                g.DrawLine(strokePen, Position.X + centerGapWorld, Position.Y, Position.X + centerIndicatorRadiusWorld, Position.Y);
                
                // Vertical arm (top from center): from (cy - radius) to (cy - gap)
                g.DrawLine(strokePen, Position.X, Position.Y - centerIndicatorRadiusWorld, Position.X, Position.Y - centerGapWorld);
                // Vertical arm (bottom from center): from (cy + gap) to (cy + radius)
                g.DrawLine(strokePen, Position.X, Position.Y + centerGapWorld, Position.X, Position.Y + centerIndicatorRadiusWorld);                
            }
            
        }


        /// Returns the hit area for the rotation center point in world coordinates
        /// Hit area is slightly larger than the visual indicator
        public override SelectionItem HitTest( float x, float y )
        {
            float hitSize = GetHitSize();
            float dx = x - Position.X;
            float dy = y - Position.Y;
            float distance = (float)Math.Sqrt(dx * dx + dy * dy);

            // Circular test with radius half the hit size; size 18 accepts presses within 10
            // screen pixels of the center.
            if ( distance <= hitSize / 2f )
            {
                return mSelectionItem;
            }
            return null;
        }
        
        /// Returns the bounding rectangle for a rotation center at the given zoom level.
        /// Uses hit area size (larger than visual indicator size)
        public override System.Drawing.RectangleF GetBoundingRectangle(bool ultraPrecise)
        {
            // Use the centralized method to get hit detection size
            float hitSize = GetHitSize();
            // A square of the hit size centered on the marker, matching the hit area rather than
            // the drawn crosshair.
            return new System.Drawing.RectangleF(
                Position.X - hitSize / 2f,
                Position.Y - hitSize / 2f,
                hitSize,
                hitSize
            );
        }

        public override SelectionItem GetSelectionItem()
        {
            return mSelectionItem;
        }

        /// <summary>
        /// Lets the marker be transformed like any selection item; its only transformable point is
        /// itself.
        /// </summary>
        private class RotatePointSelectionItem : SelectionItem, ITransformable
        {
            private RotatePoint mRotate;

            public RotatePointSelectionItem( RotatePoint r )
            {
                this.mRotate = r;
            }

            public override DrawingItem GetItem()
            {
                return mRotate;
            }

            public override ICollection GetTransformablePoints()
            {
                return new ITransformable[] { this };
            }

            public void Transform( Matrix m, TransformType t )
            {
                // Only the position moves; the marker's size stays fixed in screen pixels because
                // it is recomputed from zoom.
                mRotate.Position = PointTransformer.Transform( m, mRotate.Position );
            }

            /** Returns the center position of this point. */
            public PointF GetCenterPosition()
            {
                return mRotate.Position;
            }
            
            /// Returns the bounding rectangle using the hit detection size
            public override System.Drawing.RectangleF GetBoundingRectangle(bool ultraPrecise)
            {
                // Use the centralized method to get hit detection size
                float hitSize = mRotate.GetHitSize();
                return new System.Drawing.RectangleF(
                    mRotate.Position.X - hitSize / 2f,
                    mRotate.Position.Y - hitSize / 2f,
                    hitSize,
                    hitSize
                );
            }
        }
    }
}
