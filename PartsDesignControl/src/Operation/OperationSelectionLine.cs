using System;
using System.Drawing;

namespace PartsDesignControl.Operation
{
    /// <summary>
    /// Base of the tools that drag a straight line from the point where the mouse went down to the point
    /// where it is now. The line is an item of the drawing while the tool is active and shows when
    /// DisplayLine is set.
    /// </summary>
    public abstract class OperationSelectionLine : Operation
    {
        /// <summary>The line from the mouse-down point to the current mouse point.</summary>
        public class SelectorLine : DrawingItem
        {
            /// <summary>
            /// This keeps the caller's drag info, not a copy of its points. Every draw reads the
            /// current points, so the line follows the mouse without updates.
            /// </summary>
            protected MouseDragInfo myM;

            public SelectorLine(MouseDragInfo m)
            {
                myM = m;
                Zorder = -100;
            }

            /// <summary>
            /// This starts false. Until a subclass sets it, the line is neither drawn nor given
            /// bounds.
            /// </summary>
            public bool DisplayLine { get; set; }

            /// <summary>The length of the line in world units.</summary>
            public double Length
            {
                get
                {
                    double dx = myM.CurrentPoint.X - myM.StartPoint.X;
                    double dy = myM.CurrentPoint.Y - myM.StartPoint.Y;
                    // Euclidean distance between the two points. From (0,0) to (3,4) gives 5.
                    return Math.Sqrt(dx * dx + dy * dy);
                }
            }

            public override void Draw(DrawingSettings d, Graphics g)
            {
                if (!DisplayLine)
                    return;
                using (Pen p = new Pen(d.GetColorizer()?.GetDrawingToolCrosshairColor() ?? Color.Blue, d.GetLineWidth()))
                    g.DrawLine(p, myM.StartPoint, myM.CurrentPoint);
            }

            public override RectangleF GetBoundingRectangle(bool ultraPrecise)
            {
                // A hidden line has empty bounds.
                if (!DisplayLine)
                    return RectangleF.Empty;
                return RectangleF.FromLTRB(Math.Min(myM.StartPoint.X, myM.CurrentPoint.X), Math.Min(myM.StartPoint.Y, myM.CurrentPoint.Y),
                    Math.Max(myM.StartPoint.X, myM.CurrentPoint.X), Math.Max(myM.StartPoint.Y, myM.CurrentPoint.Y));
            }
        }

        protected SelectorLine mLine;

        public override void OnInitialize(MouseDragInfo m, DrawingSettings s, Drawing w)
        {
            // A new line is made on each initialize and added to the drawing given here.
            // OnDeinitialize removes the current one.
            mLine = new SelectorLine(m);
            w.AddDrawingItem(mLine);
        }

        public override void OnDeinitialize()
        {
            // With no drawing, removal is skipped.
            GetWorld()?.RemoveDrawingItem(mLine);
        }
    }
}
