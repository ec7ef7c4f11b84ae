/*
 * Adapts a DrawingPathObject to DrawingItem: drawing passes the settings' line width to the path's
 * own Draw, which walks its forward transitions.
 */
namespace PartsDesignControl
{
	public class DrawingPathWrapper : DrawingItem {
		private DrawingPathObject mDrawingPath;
		public DrawingPathWrapper(DrawingPathObject dp) {
			mDrawingPath = dp;
		}

		/// <summary>
		/// Returns a zero-size rectangle at the origin whatever ultraPrecise is, as the path's own
		/// BoundingRect does.
		/// </summary>
		public override RectangleF GetBoundingRectangle(bool ultraPrecise) { return new(0,0,0,0);}

		public override void Draw(DrawingSettings d, Graphics g){  mDrawingPath.Draw(g, d.GetLineWidth()); }
		
		public DrawingPathObject DrawingPath
		{
			get{ return mDrawingPath; }
		}

        public override bool IsEntity()
        {
            return false;
        }

        public override SelectionItem GetSelectionItem() {
            return base.GetSelectionItem();
        }
    }
}
