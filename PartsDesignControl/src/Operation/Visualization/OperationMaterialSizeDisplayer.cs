using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace PartsDesignControl.Operation.Visualization
{
    /// <summary>
    /// Sets the world size and keeps one registered bounding-box item in step with it. The
    /// arguments are width and length, then optionally a fixOrigin bool, a top margin, a bottom
    /// margin and a clearFixedOrigin bool.
    /// </summary>
    public class OperationMaterialSizeDisplayer : Operation
    {
        private const string REGISTERNAME = "MaterialBoundingBox";

        public OperationMaterialSizeDisplayer()
        {

        }

        public override Operation NewInstance()
        {
            return new OperationMaterialSizeDisplayer();
        }

        public override OperationType Execute(params object[] args)
        {
            // Width and length are both required. Everything after them is optional.
            if (args.Length < 2)
                throw new InvalidOperationParametersException();
            else
            {
                // The first two arguments must be boxed floats. Unboxing a boxed double or int
                // here throws InvalidCastException.
                var width = (float)args[0];
                var length = (float)args[1];
                
                // Handle optional fixOrigin parameter (3rd argument)
                bool fixOrigin = false;
                // A third argument that is not a bool is ignored, and fixOrigin stays false.
                if (args.Length >= 3 && args[2] is bool b)
                {
                    fixOrigin = b;
                }
                
                // Get or Set the Registered Drawing Item of the Width Label
                MaterialBoundingBoxDrawingItem mbb = (MaterialBoundingBoxDrawingItem)GetSettings().GetRegisteredDrawingItem(REGISTERNAME);
                // The first call creates the item, registers it under REGISTERNAME and adds it to
                // the world. Later calls find it and update that same item instead of adding
                // another.
                if (mbb == null)
                {
                    mbb = new MaterialBoundingBoxDrawingItem();
                    GetSettings().RegisterDrawingItem(REGISTERNAME, mbb);
                    GetWorld().AddDrawingItem(mbb);
                }

                // If rectangle already has fixed origin and we're not storing, preserve position
                if (mbb.UseFixedOrigin && !fixOrigin)
                {
                    // Only update dimensions, preserve position
                    var currentBounds = GetWorld().GetBoundingRectangle(true);
                    // Once the origin is fixed, a call without fixOrigin skips SetSize and ignores
                    // the given width and length. Length takes the horizontal extent of the bounds
                    // and Width the vertical.
                    mbb.br = currentBounds;
                    mbb.Length = currentBounds.Width;
                    mbb.Width = currentBounds.Height;
                    goto applyMargins;
                }

                // Update world set size (preserve useViewbox setting for scaling behavior)
                GetWorld().SetSize(width, length);
                
                // Update the drawing item
                mbb.Width = width;
                mbb.Length = length;

                // Handle storing vs scaling behavior
                bool shouldStore = fixOrigin;
                
                if (shouldStore)
                {
                    // When storing: use a rectangle of the given size starting at the origin
                    float rectWidth = length;
                    // Length is the horizontal extent and Width the vertical, so the rectangle's
                    // width comes from length.
                    float rectHeight = width;
                    
                    // If length/width are infinity (not specified), use actual drawing bounds
                    if (float.IsInfinity(length) || float.IsNaN(length) || length <= 0)
                    {
                        // Ten past the drawing's right edge, so a rectangle starting at x = 0
                        // encloses it. For example, Right 42 gives 52.
                        rectWidth = (float)(GetWorld().GetBoundingRectangle(true).Right + 10); // Add some padding
                        if (rectWidth <= 0)
                            rectWidth = 100; // Default fallback
                    }
                    if (float.IsInfinity(width) || float.IsNaN(width) || width <= 0)
                    {
                        rectHeight = GetWorld().GetBoundingRectangle(true).Height;
                        if (rectHeight <= 0)
                            rectHeight = 60; // Default fallback
                    }
                    
                    // Store the bounding rectangle starting at 0,0
                    mbb.br = new System.Drawing.RectangleF(
                        new System.Drawing.PointF(0, 0),
                        new System.Drawing.SizeF(rectWidth, rectHeight)
                    );
                    
                    // Mark rectangle as having fixed origin
                    mbb.UseFixedOrigin = true;
                }
                else
                {
                    // When scaling: keep original behavior for proper aspect ratio
                    mbb.br = GetWorld().GetBoundingRectangle(true);
                }
                
                // Apply margins if provided
                // All parameters are optional - default to 0 if not provided
                applyMargins:
                if (args.Length >= 4)
                {
                    // TopMargin
                    if (args[3] is float topMargin)
                        mbb.TopMargin = topMargin;
                    else if (args[3] is double doubleTopMargin)
                        mbb.TopMargin = (float)doubleTopMargin;
                    
                    // If only topMargin is provided, bottomMargin defaults to 0
                    if (args.Length == 4)
                    {
                        // Exactly four arguments reset BottomMargin to 0. With fewer, both margins
                        // keep their previous values. A margin that is neither float nor double is
                        // ignored.
                        mbb.BottomMargin = 0;
                    }
                }
                // BottomMargin if explicitly provided (args.Length >= 5)
                if (args.Length >= 5)
                {
                    if (args[4] is float bottomMargin)
                        mbb.BottomMargin = bottomMargin;
                    else if (args[4] is double doubleBottomMargin)
                        mbb.BottomMargin = (float)doubleBottomMargin;
                }

                // Handle 6th parameter: clear fixed origin (only on artwork load)
                if (args.Length >= 6 && args[5] is bool clearFixedOrigin && clearFixedOrigin)
                {
                    // Only an explicit true clears the fixed origin. The margins stay as they are.
                    mbb.UseFixedOrigin = false;
                    // Note: keep margins - they should be preserved when toggling back
                }

                // Always one-time, whichever path was taken.
                return OperationType.OneTimeOperation;
            }
        }

        public override bool NotifyOfExecution => false;

        public override string GetName()
        {
            return "Set Material Size";
        }

        /// <summary>
        /// Clears the fixed origin state of the material bounding box
        /// </summary>
        public void ResetFixedOrigin()
        {
            MaterialBoundingBoxDrawingItem mbb = (MaterialBoundingBoxDrawingItem)GetSettings().GetRegisteredDrawingItem(REGISTERNAME);
            if (mbb != null)
            {
                // Dimensions, bounds and margins stay as they are. Only the next Execute without
                // fixOrigin takes the world size again.
                mbb.UseFixedOrigin = false;
                // Note: Margins are NOT cleared here to preserve label position
            }
        }

        /// <summary>
        /// Draws the material outline and margin lines from the values Execute stores.
        /// </summary>
        private class MaterialBoundingBoxDrawingItem : DrawingItem
        {
            public float Width;
            public float Length;
            public float TopMargin;
            public float BottomMargin;
            public bool UseFixedOrigin;
            public System.Drawing.RectangleF br;

            public MaterialBoundingBoxDrawingItem() : base()
            {

            }

            public override RectangleF GetBoundingRectangle(bool prec)
            {
                // An empty rectangle, so the item reports no extent of its own.
                return new RectangleF();
            }

            public override void Draw(DrawingSettings d, Graphics g, DrawMode m)
            {
                // Only show in Entity layout mode
                if (d.GetArtworkLayoutMode() == PositionTransformMode.Entity)
                {
                    // Get colorizer settings
                    var colorizer = d.GetColorizer();
                    // Red, 0.01 wide, when there is no colorizer.
                    Color boundingBoxColor = colorizer?.GetBoundingBoxColor() ?? Color.Red;
                    float lineWidth = colorizer?.GetBoundingBoxWidth() ?? 0.01f;
                    
                    // Draw main bounding box (material boundary)
                    // Calculate bounding rectangle from Length and Width properties
                    using (Pen p = new Pen(boundingBoxColor, lineWidth))
                    {
                        p.DashStyle = DashStyle.Dash;
                        
                        // Calculate width and height, handling edge case where Length might be infinity initially
                        float rectWidth = Length;
                        // Each side falls back first to the stored bounds and then to 100 by 60.
                        if (float.IsInfinity(Length) || float.IsNaN(Length) || Length <= 0)
                        {
                            rectWidth = br.Width;
                            if (float.IsInfinity(rectWidth) || float.IsNaN(rectWidth) || rectWidth <= 0)
                                rectWidth = 100; // Fallback default
                        }
                        
                        float rectHeight = Width;
                        if (float.IsInfinity(Width) || float.IsNaN(Width) || Width <= 0)
                        {
                            rectHeight = br.Height;
                            if (float.IsInfinity(rectHeight) || float.IsNaN(rectHeight) || rectHeight <= 0)
                                rectHeight = 60; // Fallback default
                        }
                        
                        // Draw main rectangle directly without translation
                        g.DrawRectangle(p, br.Left, br.Top, rectWidth, rectHeight);
                    }
                    
                    // Draw margin line if TopMargin is set (BottomMargin defaults to 0 when not specified)
                    if (TopMargin > 0 || BottomMargin > 0)
                    {
                        using (Pen marginPen = new Pen(Color.FromArgb(128, 0, 128), 0.015f))
                        {
                            marginPen.DashStyle = DashStyle.Dash;
                            // Calculate margin line at top and bottom edges
                            float calcMarginRectWidth = Length;
                            // Only infinity and NaN are replaced here. A zero or negative Length
                            // is used as it is.
                            if (float.IsInfinity(Length) || float.IsNaN(Length))  
                            {
                                calcMarginRectWidth = br.Width;
                                if (float.IsInfinity(calcMarginRectWidth) || float.IsNaN(calcMarginRectWidth) || calcMarginRectWidth <= 0)
                                    calcMarginRectWidth = 100;
                            }
                            float marginLeft = br.Left;
                            // BottomMargin defaults to 0 conceptually, only draw if explicitly set
                            if (BottomMargin > 0)
                            {
                                // World y points upwards, so the bottom margin line lies
                                // BottomMargin above the bottom edge at br.Top.
                                float marginTopY = br.Top + BottomMargin;
                                g.DrawLine(marginPen, marginLeft, marginTopY, marginLeft + calcMarginRectWidth, marginTopY);
                            }
                            if (TopMargin > 0)
                            {
                                // This uses the Width field, not the fallback height. For example,
                                // Top 0, Width 48 and TopMargin 2 put the line at y = 46.
                                float marginBottomY = br.Top + Width - TopMargin;
                                g.DrawLine(marginPen, marginLeft, marginBottomY, marginLeft + calcMarginRectWidth, marginBottomY);
                            }
                        }
                    }
                }
            }
        }

    }
}
