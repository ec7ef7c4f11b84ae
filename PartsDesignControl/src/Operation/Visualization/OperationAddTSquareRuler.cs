using System;
using System.Windows.Forms;

namespace PartsDesignControl.Operation.Visualization
{
    /// <summary>
    /// T-Square Ruler Operation
    /// Places a TSquareRulerLine for angled measurements
    /// Includes 45-degree snapping with Alt key support
    /// </summary>
    public class OperationAddTSquareRuler : Operation
    {
        private TSquareRulerLine mSRL;

        public OperationAddTSquareRuler() :
            base()
        {
        }

        /// <summary>
        /// Creates and snaps the ruler at the mouse point straight away, so it appears before any
        /// mouse move.
        /// </summary>
        public override OperationType Execute(params Object[] args)
        {
            // Create T-Square ruler at mouse position
            var startPoint = GetMouse().CurrentPoint;
            mSRL = new TSquareRulerLine(GetWorld().DrawingSettings, startPoint);
            mSRL.UpdatePrimaryWithSnap(startPoint, IsAltPressed());
            mSRL.ShowPositionLabel = true;
            mSRL.LabelMousePosition = startPoint;
            GetWorld().Add(mSRL);
            
            return OperationType.OneTimeOperation;
        }

        public override void MouseMove(DrawingSettings settings, Drawing m)
        {
            var currentPoint = GetMouse().CurrentPoint;
            
            // A null ruler means none is in progress, for example after MouseDown cleared it. A
            // new one is then started at the selection center and follows the mouse from the next
            // move.
            if (mSRL != null)
            {
                // Check if Alt key is pressed for 45-degree snapping
                // Pass state explicitly so both endpoints use the same snap state
                mSRL.UpdatePrimaryWithSnap(currentPoint, IsAltPressed());
                mSRL.ShowPositionLabel = true;
                mSRL.LabelMousePosition = currentPoint;
                
                // Update user notification with position and angle info
                string snapInfo = IsAltPressed() ? " [45° Snap]" : "";
                var message = $"T: ({mSRL.Start.X:F3}\", {mSRL.Start.Y:F3}\") R:{mSRL.GetAngleDegrees():F1}°{snapInfo}";
                settings.NotifyUser(message, false);
            }
            else
            {
                // Initialize T-Square ruler on first mouse move
                var initialPoint = m.GetSelection().CenterPoint;
                mSRL = new TSquareRulerLine(settings, initialPoint);
                mSRL.ShowPositionLabel = true;
                mSRL.LabelMousePosition = currentPoint;
                m.Add(mSRL);
            }
        }

        public override void MouseDown(DrawingSettings settings, Drawing m)
        {
            // Finalize the T-Square ruler
            if (mSRL != null)
            {
                // Order matters: hide the label, drop the reference, then return to the previous
                // tool. This leaves the placed ruler in the drawing with no further updates.
                mSRL.ShowPositionLabel = false; // Hide position label after placement
            }
            mSRL = null;
            settings.SetCurrentTool(GetPreviousOperationName());
        }

        public override Operation NewInstance()
        {
            return new OperationAddTSquareRuler();
        }

        public override string GetName()
        {
            return "Add TSquare Ruler";
        }

        /// <summary>
        /// Check if Alt key is currently pressed for 45-degree snapping
        /// </summary>
        private static bool IsAltPressed()
        {
            // Bitwise test, so Alt counts even while Shift or Ctrl is also held.
            return (Control.ModifierKeys & Keys.Alt) == Keys.Alt;
        }
    }
}
