/*
 * Draws an arrow from an entity's position to its entity vector point, reading both from the
 * entity on each draw. It uses the colorizer's entity-vector color, or blue when there is no
 * colorizer, and draws nothing in label-only mode.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
/***************************************************************
 * EntityVectorItem                                            
 * Graph of vectors on the curves of entities                  
 **************************************************************/
namespace PartsDesignControl.DrawingItems
{
    public class EntityVectorItem : DrawingItem
    {
        private Entity mEntity;
        public EntityVectorItem(Entity e)
            : base()
        {
            mEntity = e;
        }

        public override void Draw(DrawingSettings d, Graphics g, DrawMode m)
        {
            // Label-only passes draw no vector.
            if (m == DrawMode.LabelOnly) return;
            using (Pen p = new Pen(d.GetColorizer()?.GetEntityVectorColor() ?? System.Drawing.Color.Blue, 0.001f))
            {
                // Puts the arrowhead at EntityVector, the second endpoint.
                p.EndCap = LineCap.ArrowAnchor;
                g.DrawLine(p, 
                               mEntity.EntityPosition, 
                               mEntity.EntityVector
                           );
            }
        }

        public override RectangleF GetBoundingRectangle()
        {
            return base.GetBoundingRectangle();
        }

        public override RectangleF GetBoundingRectangle(bool ultraPrecise)
        {
            // Zero-sized rectangle at the origin whatever the flag is.
            return new RectangleF();
        }
     }
}
