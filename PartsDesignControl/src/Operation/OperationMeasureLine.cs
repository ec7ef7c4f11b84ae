/*
 * Provides a ruler tool. On initialize it adds a line item to the drawing that follows the mouse
 * drag. Mouse down shows the line and mouse up hides it. While the line is shown, it labels the
 * cursor end with the length in inches or centimetres, following the ruler setting, and mouse
 * moves report the length in the status text.
 */
using System.Drawing;
using System.Windows.Forms;

namespace PartsDesignControl.Operation
{
    /// <summary>
	/// This operation implements a measure line tool
	/// </summary>
	public class OperationMeasureLine : OperationSelectionLine
	{
        private class RulerDrawingLine(MouseDragInfo m) : SelectorLine(m)
        {
		    const float inchToCM = 2.54f;

            public override void Draw(DrawingSettings d, Graphics g)
            {
            	base.Draw(d, g);
            	if (DisplayLine)
            	{
            		float zoomFactor = d.GetZoom();

            		using System.Drawing.Font displayFont = new System.Drawing.Font("Arial", 10 / zoomFactor);
            		SolidBrush textbrush = new SolidBrush(d.GetColorizer().GetMeasureLineTextColor());
            		// Flips Y so the label renders upright, which is why the point's Y is negated;
            		// the second ScaleTransform undoes the flip. Font size and offset are divided
            		// by zoom so the label keeps the same on-screen size.
            		g.ScaleTransform(1, -1);
            		g.DrawString(GetDisplayValue(d, (float)Length), displayFont, textbrush, new PointF(myM.CurrentPoint.X, -myM.CurrentPoint.Y - .2f / zoomFactor), StringFormat.GenericDefault);
            		g.ScaleTransform(1, -1);

            		textbrush.Dispose();
            	}
            }

		    private string GetDisplayValue(DrawingSettings d, float length)
		    {
		    	if (((PartsDesignControl)d).GetRulerType() == PartsDesignControl.RulerType.Inches)
		    	{
		    		return length.ToString() + "\"";
		    	}
		    	// Lengths are taken as inches, so a length of 3 shows as 7.62 cm.
		    	return (length*inchToCM).ToString("N2") + " cm";
		    }
	    }

	    public OperationMeasureLine()
	    {
	    }
	    #region Operation overrides

		public override string GetName()
		{
			return "Measure Line";
		}
		public override Operation NewInstance()
		{
			return new OperationMeasureLine();
		}

		public override void MouseDown( DrawingSettings settings, Drawing m )
		{
			mLine.DisplayLine=true;
			base.MouseDown(settings, m);
		}

		public override void MouseMove(DrawingSettings settings, Drawing m)
		{
			if (mLine.DisplayLine)
			{
				// The status text uses the unconverted length with an inch mark whatever the ruler
				// type.
				settings.NotifyUser(mLine.Length.ToString() + "\"", false);
			}
			base.MouseMove(settings,  m);
		}

		public override void MouseUp(DrawingSettings settings, Drawing m)
		{
			mLine.DisplayLine = false;
			base.MouseUp(settings, m);
		}

		public override void OnInitialize(MouseDragInfo m, DrawingSettings s, Drawing w)
		{
			mLine = new RulerDrawingLine(m);
			w.AddDrawingItem(mLine);
			mWorld = w;
		}
		#endregion
	}
}
