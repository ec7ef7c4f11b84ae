using System;
using System.Drawing;

namespace PartsDesignControl.Operation.Visualization
{
    public class OperationRollVisualizer : Operation
    {
        public OperationRollVisualizer()
        {
        }

        public override Operation NewInstance()
        {
            return new OperationRollVisualizer();
        }

        public override string GetName()
        {
            return "Roll Visualizer";
        }

        public override OperationType Execute(params Object[] args)
        {
            // Every execution adds another item, and existing visualizers are not checked for.
            GetWorld().AddDrawingItem(new RollVisualizerDrawingItem(GetWorld()));
            return OperationType.OneTimeOperation;
        }

        /// <summary>
        /// Returns false to avoid registering as notifiable, preventing automatic execution after every operation.
        /// This prevents execution loops that were causing the drawing to keep expanding infinitely.
        /// </summary>
        public override bool NotifyOfExecution
        {
            get
            {
                // Return false to avoid registering as notifiable, preventing automatic execution
                // after every operation that could cause execution loops
                return false;
            }
        }

        /// <summary>
        /// Inner drawing item class for Split Roll Preview visualization
        /// </summary>
        private class RollVisualizerDrawingItem : DrawingItem
        {
            /// <summary>
            /// The drawing is kept rather than its bounds, so each draw uses the current extents.
            /// </summary>
            private Drawing mWorld;

            public RollVisualizerDrawingItem(Drawing world)
            {
                mWorld = world;
            }

            public override RectangleF GetBoundingRectangle(bool prec)
            {
                // Return empty rectangle to avoid affecting zoom extents
                return new RectangleF();
            }

            public override SelectionItem GetSelectionItem()
            {
                return new NonFunctionalSelectionItem(this);
            }

            /// <summary>
            /// All strips start at the top of the drawing's bounds, with heights 12, 18 and 24.
            /// They overlap: the top 12 units get all three tints, 12 to 18 green and red, and 18
            /// to 24 only red. An alpha of 10 out of 255 keeps them faint.
            /// </summary>
            public override void Draw(DrawingSettings d, Graphics g, DrawMode m)
            {
                // Simple visual indicator only
                var rect = mWorld.GetBoundingRectangle();
                
                using (Pen p = new Pen(d.GetColorizer().GetVisualizationBlueColor(), 0.01f))
                {
                    // No border - just the colored strips
                }

                // Draw three horizontal strips representing RGB channels
                using (SolidBrush fillBrush = new SolidBrush(Color.FromArgb(10, d.GetColorizer().GetVisualizationBlueColor())))
                {
                    g.FillRectangle(fillBrush, rect.Left, rect.Top, rect.Width, 12);
                    fillBrush.Color = Color.FromArgb(10, d.GetColorizer().GetVisualizationGreenColor());
                    g.FillRectangle(fillBrush, rect.Left, rect.Top, rect.Width, 18);
                    fillBrush.Color = Color.FromArgb(10, d.GetColorizer().GetVisualizationRedColor());
                    g.FillRectangle(fillBrush, rect.Left, rect.Top, rect.Width, 24);
                }
            }
        }
    }
}
