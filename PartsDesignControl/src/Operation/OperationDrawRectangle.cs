using System;
using System.Drawing;

namespace PartsDesignControl.Operation
{
    /// <summary>
    /// Operation for drawing a rectangle, rounded rectangle, or ellipse.
    /// When the corner radius slider is set to 0%, a plain rectangle is created.
    /// Otherwise, a rounded 8-vertex bezier rectangle or true ellipse is created.
    /// </summary>
    public class OperationDrawRectangle : OperationSelectionEntityCreator
    {
        public OperationDrawRectangle()
            : base(OperationSelectionEntity.SelectionEntityDisplayTypes.Rectangle)
        {
        }

        /// <summary>
        /// Same 17 by 17 crosshair cursor as the instruction arrow tool.
        /// </summary>
        public System.Windows.Forms.Cursor GetCursor()
        {
            const int Dimension = 17;
            const int HalfDimension = Dimension / 2;
            using (var bitmap = new System.Drawing.Bitmap(Dimension, Dimension))
            {
                using (var graphics = System.Drawing.Graphics.FromImage(bitmap))
                {
                    graphics.Clear(System.Drawing.Color.Transparent);
                    graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                    using (var crosshair = new Pen(GetSettings()?.GetColorizer()?.GetDrawingToolCrosshairColor() ?? Color.Blue, 2))
                    {
                        graphics.DrawLine(crosshair, HalfDimension, 0, HalfDimension, Dimension - 1);
                        graphics.DrawLine(crosshair, 0, HalfDimension, Dimension - 1, HalfDimension);
                    }
                    return new System.Windows.Forms.Cursor(bitmap.GetHicon());
                }
            }
        }


        /// <summary>
        /// Executes the rectangle/ellipse drawing operation.
        /// </summary>
        public override OperationType Execute(params object[] args)
        {
            base.Execute(args);
            return OperationType.OneTimeOperation;
        }

        /// <summary>
        /// Creates a rectangle, rounded rectangle, or ellipse based on the slider value.
        /// </summary>
        /// <param name="rect">The rectangle bounds</param>
        /// <param name="radius">Whether to add corner radius</param>
        protected override Entity CreateEntity(RectangleF rect, bool radius)
        {
            var e = new Entity(GetSettings());

            // Check if we should create rounded rectangle or ellipse
            if (radius)
            {
                // CalculateCornerRadius never returns more than half the short side, so
                // effectivePercent stays within 0 to 0.5. For example, a 4 by 2 rectangle at 15%
                // gives radius 0.3 and percent 0.15, which makes a rounded rectangle.
                float cornerRadius = RoundedRectangleSettings.CalculateCornerRadius(rect.Width, rect.Height);
                float minDimension = Math.Min(Math.Abs(rect.Width), Math.Abs(rect.Height));
                // A zero width or height gives 0, which avoids dividing by zero and yields a plain
                // rectangle.
                float effectivePercent = minDimension > 0 ? cornerRadius / minDimension : 0f;

                // If corner radius is essentially 0, draw a plain rectangle
                if (effectivePercent > 0.001f)
                {
                    // If corner radius is at maximum (ellipse shape), draw true ellipse
                    if (effectivePercent >= 0.495f)
                    {
                        // At 0.495 the straight part of the short sides is only 1% of their length
                        // (1 - 2 * 0.495). A fixed radius larger than half the short side is
                        // clamped to 0.5 and lands here too: 1 in on a 1.5 by 3 rectangle becomes
                        // 0.75.
                        return CreateEllipse(e, rect);
                    }
                    else
                    {
                        // Draw rounded rectangle
                        return CreateRoundedRectangle(e, rect, cornerRadius);
                    }
                }
                // Otherwise fall through to create plain rectangle
            }

            // Create plain rectangle (4 vertices with straight lines) for 0% corner radius
            return CreatePlainRectangle(e, rect);
        }

        /// <summary>
        /// Creates a plain rectangle (4 vertices with straight lines).
        /// </summary>
        private Entity CreatePlainRectangle(Entity e, RectangleF rect)
        {
            // Vertices run clockwise in screen coordinates (y grows downward). The order of
            // AddVertex fixes which segment joins which pair of vertices.
            var v1 = new Vertex(e, rect.Left, rect.Top);
            var v2 = new Vertex(e, rect.Right, rect.Top);
            var v3 = new Vertex(e, rect.Right, rect.Bottom);
            var v4 = new Vertex(e, rect.Left, rect.Bottom);

            e.AddVertex(v1);
            e.AddVertex(v2);
            e.AddVertex(v3);
            e.AddVertex(v4);
            // After Loop, v4 to v1 is the closing segment, which is why v1's ingress type is set
            // as well.
            e.Loop();

            // All vertices are line connections (no curves for plain rectangle)
            v1.EgressType = VertexType.Line;
            v2.IngressType = VertexType.Line;
            v2.EgressType = VertexType.Line;
            v3.IngressType = VertexType.Line;
            v3.EgressType = VertexType.Line;
            v4.IngressType = VertexType.Line;
            v4.EgressType = VertexType.Line;
            v1.IngressType = VertexType.Line;

            // Subclasses change the finished entity through this hook. Keep the call after all
            // vertices and types are set.
            ApplyEntitySettings(e);
            return e;
        }

        /// <summary>
        /// Creates an ellipse spanning the entire bounding rectangle.
        /// Uses cubic Bezier curves to approximate an ellipse with 4 control points.
        /// </summary>
        private Entity CreateEllipse(Entity e, RectangleF rect)
        {
            // Calculate the center and radii of the ellipse
            float centerX = rect.Left + rect.Width / 2f;
            float centerY = rect.Top + rect.Height / 2f;
            float radiusX = rect.Width / 2f;
            float radiusY = rect.Height / 2f;

            // Control point offset for approximating circle with cubic Bezier
            // Magic number: 0.5523f = 4 * (sqrt(2) - 1) / 3 - for a full circle (kappa)
            // For an ellipse: 0.5523f * radiusX, 0.5523f * radiusY
            float kappaX = radiusX * RoundedRectangleSettings.KAPPA;
            // Example: a 4 by 2 rectangle has radiusX 2 and radiusY 1, giving kappaX 1.1046 and
            // kappaY 0.5523.
            float kappaY = radiusY * RoundedRectangleSettings.KAPPA;

            // Create 4 vertices at cardinal points (top, right, bottom, left)
            var v1 = new Vertex(e, centerX, rect.Top);                    // Top
            var v2 = new Vertex(e, rect.Right, centerY);                  // Right
            var v3 = new Vertex(e, centerX, rect.Bottom);                 // Bottom
            var v4 = new Vertex(e, rect.Left, centerY);                   // Left

            e.AddVertex(v1);
            e.AddVertex(v2);
            e.AddVertex(v3);
            e.AddVertex(v4);
            e.Loop();

            // Set up control points for proper ellipse appearance

            // v1 (Top) - connects from v4 (Left) and to v2 (Right)
            v1.EgressType = VertexType.Curve;
            // Control points lie on the tangent at each cardinal point: horizontal at top and
            // bottom, vertical at the sides. This keeps the four arcs joining smoothly.
            v1.EgressControlPoint.Position = new PointF(centerX + kappaX, rect.Top);
            // v1 ingress from v4 is set below

            // v2 (Right) - connects from v1 (Top) and to v3 (Bottom)
            v2.IngressType = VertexType.Curve;
            v2.IngressControlPoint.Position = new PointF(rect.Right, centerY - kappaY);
            v2.EgressType = VertexType.Curve;
            v2.EgressControlPoint.Position = new PointF(rect.Right, centerY + kappaY);

            // v3 (Bottom) - connects from v2 (Right) and to v4 (Left)
            v3.IngressType = VertexType.Curve;
            v3.IngressControlPoint.Position = new PointF(centerX + kappaX, rect.Bottom);
            v3.EgressType = VertexType.Curve;
            v3.EgressControlPoint.Position = new PointF(centerX - kappaX, rect.Bottom);

            // v4 (Left) - connects from v3 (Bottom) and to v1 (Top)
            v4.IngressType = VertexType.Curve;
            v4.IngressControlPoint.Position = new PointF(rect.Left, centerY + kappaY);
            v4.EgressType = VertexType.Curve;
            v4.EgressControlPoint.Position = new PointF(rect.Left, centerY - kappaY);

            // v1 ingress control point (from v4 to v1)
            v1.IngressType = VertexType.Curve;
            v1.IngressControlPoint.Position = new PointF(centerX - kappaX, rect.Top);

            ApplyEntitySettings(e);

            return e;
        }

        /// <summary>
        /// Creates an 8-vertex bezier rectangle with rounded corners.
        /// Preserves the original shape behavior.
        /// </summary>
        private Entity CreateRoundedRectangle(Entity e, RectangleF rect, float cornerRadius)
        {
            // Control point distance for smooth corner curves (approximates 90-degree arcs)
            // The magic number 0.5523f is 4 * (sqrt(2) - 1) / 3, which gives a good circle approximation
            float kappa = cornerRadius * RoundedRectangleSettings.KAPPA;

            // Create 8 vertices going clockwise from top-left corner
            var v1 = new Vertex(e, rect.Left, rect.Top + cornerRadius);           // Left edge start (below corner)
            var v2 = new Vertex(e, rect.Left + cornerRadius, rect.Top);           // Top edge start (after corner)
            var v3 = new Vertex(e, rect.Right - cornerRadius, rect.Top);          // Top edge end (before corner)
            var v4 = new Vertex(e, rect.Right, rect.Top + cornerRadius);          // Right edge start (below corner)
            var v5 = new Vertex(e, rect.Right, rect.Bottom - cornerRadius);       // Right edge end (above corner)
            var v6 = new Vertex(e, rect.Right - cornerRadius, rect.Bottom);       // Bottom edge start (before corner)
            var v7 = new Vertex(e, rect.Left + cornerRadius, rect.Bottom);        // Bottom edge end (after corner)
            var v8 = new Vertex(e, rect.Left, rect.Bottom - cornerRadius);        // Left edge end (above corner)

            // With this order, v1→v2, v3→v4, v5→v6 and v7→v8 are the corner arcs. v2→v3, v4→v5,
            // v6→v7 and v8→v1 are the straight edges.
            e.AddVertex(v1);
            e.AddVertex(v2);
            e.AddVertex(v3);
            e.AddVertex(v4);
            e.AddVertex(v5);
            e.AddVertex(v6);
            e.AddVertex(v7);
            e.AddVertex(v8);
            e.Loop();

            // Set up control points for smooth Bezier curves at corners
            // Control points extend perpendicular to edges for tangent continuity

            // v1 (left edge start, below top-left corner) - extends up
            v1.EgressType = VertexType.Curve;
            // Corner handles sit kappa * r from the vertex toward the corner. With r = 0.3, kappa
            // is 0.1657, so this point is at Top + 0.1343.
            v1.EgressControlPoint.Position = new PointF(
                rect.Left,
                rect.Top + cornerRadius - kappa
            );

            // v2 (top edge start, right of top-left corner) - extends left
            v2.IngressType = VertexType.Curve;
            v2.IngressControlPoint.Position = new PointF(
                rect.Left + cornerRadius - kappa,
                rect.Top
            );

            // v2 also has egress control to v3 (top edge middle)
            var topEdgeLength = (rect.Right - cornerRadius) - (rect.Left + cornerRadius);
            v2.EgressType = VertexType.Curve;
            // The straight edges are Curve segments too. Their handles lie on the edge at one
            // third and two thirds of its length, so the cubic draws a straight line. For example,
            // an edge 3.4 long puts its handles 1.133 in from each end.
            v2.EgressControlPoint.Position = new PointF(
                rect.Left + cornerRadius + topEdgeLength / 3,
                rect.Top
            );

            // v3 (top edge end, left of top-right corner) - extends right
            v3.IngressType = VertexType.Curve;
            v3.IngressControlPoint.Position = new PointF(
                rect.Right - cornerRadius - topEdgeLength / 3,
                rect.Top
            );
            v3.EgressType = VertexType.Curve;
            v3.EgressControlPoint.Position = new PointF(
                rect.Right - cornerRadius + kappa,
                rect.Top
            );

            // v4 (right edge start, below top-right corner) - extends up
            v4.IngressType = VertexType.Curve;
            v4.IngressControlPoint.Position = new PointF(
                rect.Right,
                rect.Top + cornerRadius - kappa
            );

            // v4 also has egress control to v5 (right edge middle)
            var rightEdgeLength = (rect.Bottom - cornerRadius) - (rect.Top + cornerRadius);
            v4.EgressType = VertexType.Curve;
            v4.EgressControlPoint.Position = new PointF(
                rect.Right,
                rect.Top + cornerRadius + rightEdgeLength / 3
            );

            // v5 (right edge end, above bottom-right corner) - extends down
            v5.IngressType = VertexType.Curve;
            v5.IngressControlPoint.Position = new PointF(
                rect.Right,
                rect.Bottom - cornerRadius - rightEdgeLength / 3
            );
            v5.EgressType = VertexType.Curve;
            v5.EgressControlPoint.Position = new PointF(
                rect.Right,
                rect.Bottom - cornerRadius + kappa
            );

            // v6 (bottom edge start, left of bottom-right corner) - extends right
            v6.IngressType = VertexType.Curve;
            v6.IngressControlPoint.Position = new PointF(
                rect.Right - cornerRadius + kappa,
                rect.Bottom
            );

            // v6 also has egress control to v7 (bottom edge middle)
            var bottomEdgeLength = (rect.Right - cornerRadius) - (rect.Left + cornerRadius);
            v6.EgressType = VertexType.Curve;
            v6.EgressControlPoint.Position = new PointF(
                rect.Right - cornerRadius - bottomEdgeLength / 3,
                rect.Bottom
            );

            // v7 (bottom edge end, right of bottom-left corner) - extends left
            v7.IngressType = VertexType.Curve;
            v7.IngressControlPoint.Position = new PointF(
                rect.Left + cornerRadius + bottomEdgeLength / 3,
                rect.Bottom
            );
            v7.EgressType = VertexType.Curve;
            v7.EgressControlPoint.Position = new PointF(
                rect.Left + cornerRadius - kappa,
                rect.Bottom
            );

            // v8 (left edge end, above bottom-left corner) - extends down
            v8.IngressType = VertexType.Curve;
            v8.IngressControlPoint.Position = new PointF(
                rect.Left,
                rect.Bottom - cornerRadius + kappa
            );

            // v8 also has egress control to v1 (left edge middle)
            var leftEdgeLength = (rect.Bottom - cornerRadius) - (rect.Top + cornerRadius);
            v8.EgressType = VertexType.Curve;
            v8.EgressControlPoint.Position = new PointF(
                rect.Left,
                rect.Bottom - cornerRadius - leftEdgeLength / 3
            );

            // v1 also needs ingress control from v8
            v1.IngressType = VertexType.Curve;
            v1.IngressControlPoint.Position = new PointF(
                rect.Left,
                rect.Top + cornerRadius + leftEdgeLength / 3
            );

            // Called last so overrides see the complete outline.
            ApplyEntitySettings(e);

            return e;
        }

        /// <summary>
        /// Post-processing hook for entities. Subclasses can override to customize entity properties.
        /// </summary>
        public override void PostProcessEntity(Entity e)
        {
            // Base implementation does nothing
        }

        /// <summary>
        /// Virtual method for subclasses to apply custom entity settings.
        /// Called after vertex/edge creation. The base implementation clears the application bytes.
        /// </summary>
        protected virtual void ApplyEntitySettings(Entity newEntity)
        {
            // The base clears all three application bytes; overrides decide their own values.
            newEntity.AppByte1 = newEntity.AppByte2 = newEntity.AppByte3 = 0;
        }
        public override Operation NewInstance()
        {
            return new OperationDrawRectangle();
        }

        public override string GetName()
        {
            return "Draw Rectangle";
        }
    }
}
