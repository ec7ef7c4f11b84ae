/*
 * An ellipse tool built on OperationSelectionEntityCreator with the Ellipse display type.
 * CreateEntity turns the dragged rectangle into a closed entity of four cubic curves that meet at
 * the midpoints of the rectangle's sides. GetCursor draws a crosshair cursor in the colorizer's
 * crosshair color. Execute defers to the base and always reports OneTimeOperation.
 */
using PartsDesignControl.DrawingItems;
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace PartsDesignControl.Operation
{
    public class OperationDrawEllipse : OperationSelectionEntityCreator
    {
        public OperationDrawEllipse() : base(OperationSelectionEntity.SelectionEntityDisplayTypes.Ellipse)
        {
        }



        public Cursor GetCursor()
        {
            // A 17-pixel square gives an odd width, so center 8 is the exact middle pixel and both
            // lines cross there.
            int size = 17; 
            int center = size / 2; 

            using (Bitmap bmp = new Bitmap(size, size))
            {
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    g.Clear(Color.Transparent);
                    g.SmoothingMode = SmoothingMode.AntiAlias; 

                    // Falls back to blue when the settings, the colorizer or its color is null.
                    Color? drawToolCrosshairColor = GetSettings()?.GetColorizer()?.GetDrawingToolCrosshairColor();

                    using (Pen pen = new Pen(drawToolCrosshairColor ?? Color.Blue, 2))
                    {
                        g.DrawLine(pen, center, 0, center, size - 1);
                        g.DrawLine(pen, 0, center, size - 1, center);
                    }

                    // The bitmap is disposed when the using block ends, but the cursor keeps the
                    // icon handle created from it.
                    return new Cursor(bmp.GetHicon());
                }
            }
        }

        public override OperationType Execute(params Object[] args)
        {
            base.Execute(args);

            return OperationType.OneTimeOperation;
        }

        /// <summary>
        /// Virtual so a subclass can apply different values; here all three bytes are set to zero.
        /// </summary>
        protected virtual void ApplyEntitySettings(Entity newEntity) 
        { 
            newEntity.AppByte3 = newEntity.AppByte2 = newEntity.AppByte1 = 0; 
        }

        public override void PostProcessEntity(Entity e) {; }
        /// <summary>
        /// Each curve starts where the previous one ended: left to bottom, bottom to right, right
        /// to top, then top back to the left-side midpoint. Control points sit c times the width or
        /// height away from those midpoints. Example: Left 0, Top 0, width 100, height 50 gives
        /// left (0,25), topLeft (0,38.805), bottLeft (22.39,50) and bottom (50,50).
        /// </summary>
        protected override Entity CreateEntity(RectangleF rect, bool radius)
        {
            float c = 0.27610016f;

            Entity newEntity = new Entity(GetSettings());

            var left = new PointF(rect.Left, rect.Bottom - rect.Height / 2);
            var topLeft = new PointF(rect.Left, rect.Bottom - rect.Height / 2f + rect.Height * c);
            var bottLeft = new PointF(rect.Left + rect.Width / 2f - rect.Width * c, rect.Bottom);
            var bottom = new PointF(rect.Left + rect.Width / 2, rect.Bottom);

            newEntity.AddCurve(left, topLeft, bottLeft, bottom);

            var bottRight = new PointF(rect.Left + rect.Width / 2f + rect.Width * c, rect.Bottom);
            var right = new PointF(rect.Right, rect.Bottom - rect.Height / 2f);
            var topRight = new PointF(rect.Right, rect.Bottom - rect.Height / 2f + rect.Height * c);

            newEntity.AddCurve(bottom, bottRight, topRight, right);


            var rightBezier = new PointF(rect.Right, rect.Bottom - rect.Height / 2f - rect.Height * c);
            var topLeftBezier = new PointF(rect.Left + rect.Width / 2f + rect.Width * c, rect.Top);
            var topBezier = new PointF(rect.Left + rect.Width / 2, rect.Top);
            var leftBezier = new PointF(rect.Left, rect.Bottom - rect.Height / 2f - rect.Height * c);

            newEntity.AddCurve(right, rightBezier, topLeftBezier, topBezier);

            var topRightBezier = new PointF(rect.Left + rect.Width / 2f - rect.Width * c, rect.Top);
            var right2 = new PointF(rect.Left, rect.Top + rect.Height / 2);

            newEntity.AddCurve(topBezier, topRightBezier, leftBezier, right2);
            // Close runs after all four curves are added, once the last curve has returned to the
            // starting midpoint.
            newEntity.Close();



            // Entity settings are applied last, to the finished closed shape.
            ApplyEntitySettings(newEntity);
            return newEntity;
        }

        public override Operation NewInstance()
        {
            return new OperationDrawEllipse();
        }
        public override string GetName()
        {
            return "Draw Ellipse";
        }
    }

}
