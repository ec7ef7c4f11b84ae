/*
 * Adds one RulerLine to the drawing from two float coordinates in args. When a third argument
 * reads "true", both coordinates are first shifted by the window origin and by zoom-scaled
 * offsets. The line is added directly, and no command goes to the history.
 */
using PartsDesignControl;
using System;
using System.Drawing;

namespace PartsDesignControl.Operation
{
    public class OperationAddGridLine : Operation
    {
        public OperationAddGridLine()
        {
        }

        override public Operation NewInstance()
        {
            return new OperationAddGridLine();
        }

        override public string GetName()
        {
            return "Add Grid Line";
        }
        public override OperationType Execute(params Object[] args)
        {
            // args[0] and args[1] must be boxed floats; any other type makes the cast throw.
            float val = (float)args[0];
            float lastVal = (float)args[1];
            DrawingSettings settings = GetSettings();
            RulerLine l;

            // Only a third argument whose ToString is exactly "true" triggers the shift; any other
            // value uses the coordinates as given.
            if (args.Length > 2 && args[2].ToString() == "true")
            {
                // Example: at zoom 2, gridWidth is 0.025 and gridOffset is 0.009, so val becomes
                // val - 0.009 + window.X + 0.010.
                float zoom = settings.GetZoom();
                RectangleF window = settings.GetWindowSize();
                float gridWidth = (.050f / zoom);
                float gridOffset = (.018f / zoom);
                val = val - gridOffset + window.X + 0.010f;
                lastVal = window.Y - lastVal + (.105f) - (gridWidth / 2 - gridOffset);
            }

            l = new RulerLine(settings, val, lastVal);
            this.GetWorld().Add(l);

            return OperationType.OneTimeOperation;
        }

    }
}
