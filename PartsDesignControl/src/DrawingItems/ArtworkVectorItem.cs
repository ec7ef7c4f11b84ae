/*
 * Draws an arrow from an entity's artwork position to its artwork vector, with the arrowhead at
 * the vector end. Only the entity reference is stored, and both points are read again on every
 * draw, so the arrow follows the entity's current values. ArtworkVector is passed to DrawLine as
 * the second endpoint, so it is an absolute point rather than an offset from ArtworkPosition.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
/***************************************************************
 * ArtworkVectorItem                                            
 * Graph of artwork vectors of entities                  
 **************************************************************/
namespace PartsDesignControl.DrawingItems
{
    public class ArtworkVectorItem : DrawingItem
    {
        private Entity mEntity;
        public ArtworkVectorItem(Entity e)
            : base()
        {
            mEntity = e;
        }

        public override void Draw(DrawingSettings d, Graphics g)
        {
            // Uses the colorizer's artwork-vector color, or red when there is no colorizer, with a
            // fixed width of 0.001 in the graphics' current units.
            using (Pen p = new Pen(d.GetColorizer()?.GetArtworkVectorColor() ?? System.Drawing.Color.Red, 0.001F))
            {
                // The anchor cap sits at the end of the line, so the arrowhead points at
                // ArtworkVector.
                p.EndCap = LineCap.ArrowAnchor;
                g.DrawLine(p, 
                               mEntity.ArtworkPosition, 
                               mEntity.ArtworkVector
                           );
            }
        }

        public override RectangleF GetBoundingRectangle()
        {
            return base.GetBoundingRectangle();
        }

        public override RectangleF GetBoundingRectangle(bool ultraPrecise)
        {
            // Returns a zero-sized rectangle at the origin whatever the flag is.
            return new RectangleF();
        }
     }
}
