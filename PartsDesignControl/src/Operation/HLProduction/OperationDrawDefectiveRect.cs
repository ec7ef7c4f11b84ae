/*
 * Draws a rectangle through the base rectangle operation and tags each new entity as defective.
 * Setting AppByte3 to exactly 1 also clears the order id bits it shares with the status bits, and
 * the DEFECTIVE colour follows when a colorizer exists.
 */
using System.Drawing;
using System.Windows.Forms;
using PartsDesignControl.DrawingItems;

namespace PartsDesignControl.Operation.HLProduction
{
	/// <summary>
	/// Summary description for OperationDrawDefectiveRect.
	/// </summary>
	public class OperationDrawDefectiveRect : OperationDrawRectangle
	{
		public OperationDrawDefectiveRect()
		{
		}

		protected override void ApplyEntitySettings( Entity newEntity )
		{
			newEntity.AppByte2 = newEntity.AppByte1 = 0;
			newEntity.AppByte3 = 0x01;

			Colorizer colorizer = GetSettings().GetColorizer();
			if( colorizer != null )
				colorizer.SetColor( newEntity.GetSelectionItem(), "DEFECTIVE" );
		}

		public override Operation NewInstance()
		{
			return new OperationDrawDefectiveRect();
		}

        public override string GetName()
		{
			return "Draw Defective Rectangle";
		}
	}
}
