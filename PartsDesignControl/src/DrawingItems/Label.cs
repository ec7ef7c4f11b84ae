/*
 * Places a text on the drawing at one anchor point. The text starts as that point's coordinates
 * and can be replaced through Text. Draw scales the font against the zoom and mirrors the y axis
 * for the string alone. Transform moves only the anchor, so a label made from its place keeps
 * naming the point it was made at.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

/***************************************************************
 * Label
 * A text placed on the drawing; it starts out naming its own place.
 **************************************************************/
namespace PartsDesignControl.DrawingItems
{
    public class Label : DrawingItem, ITransformable
    {
        private PointF mLocation;
        private NonFunctionalSelectionItem mSelectionItem;

        public Label(PointF location)
        {
            mLocation = location;
            // Each axis gets three decimals and an inch mark, so a label made at (1.5, 2) reads
            // (1.500", 2.000").
            Text = string.Format("({0:F3}\", {1:F3}\")", location.X, location.Y);
            mSelectionItem = new NonFunctionalSelectionItem(this);
        }

        public string Text { get; set; }

        public override SelectionItem GetSelectionItem()
        {
            return mSelectionItem;
        }

        public override void Draw(DrawingSettings d, Graphics g, DrawMode m)
        {
            float zoom = d.GetZoom() > 0 ? d.GetZoom() : 1f;
            // Dividing by the zoom keeps the text one size on screen. With no colorizer the size
            // is 10 and the colour blue.
            float size = (d.GetColorizer()?.GetCoverageLabelFontSize() ?? 10) / zoom;
            using (System.Drawing.Font font = new System.Drawing.Font("Arial", size))
            using (SolidBrush brush = new SolidBrush(d.GetColorizer()?.GetCoverageLabelColor() ?? Color.Blue))
            {
                GraphicsState state = g.Save();
                // Drawing at -Y under a y mirror puts the text at mLocation with mirrored glyphs.
                // Restore keeps the mirror off later drawing.
                g.ScaleTransform(1, -1);
                g.DrawString(Text, font, brush, mLocation.X, -mLocation.Y);
                g.Restore(state);
            }
        }

        public override RectangleF GetBoundingRectangle(bool ultraPrecise)
        {
            return new RectangleF(mLocation, SizeF.Empty);
        }

        public void Transform(Matrix m, TransformType t)
        {
            PointF[] pts = { mLocation };
            m.TransformPoints(pts);
            mLocation = pts[0];
        }

        public PointF GetCenterPosition()
        {
            return mLocation;
        }
    }
}
