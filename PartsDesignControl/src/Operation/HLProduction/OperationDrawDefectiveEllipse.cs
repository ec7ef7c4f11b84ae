/*
 * Draws an ellipse through the base ellipse operation and marks each new entity as defective: the
 * order id bytes are cleared, the status bits are set to 1, and the DEFECTIVE colour is applied
 * when a colorizer exists.
 */
using System.Windows.Forms;

namespace PartsDesignControl.Operation.HLProduction
{
	/// <summary>
	/// Summary description for OperationDrawDefectiveEllipse.
	/// </summary>
	public class OperationDrawDefectiveEllipse : OperationDrawEllipse
	{
		public OperationDrawDefectiveEllipse()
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
			return new OperationDrawDefectiveEllipse();
		}

        public override string GetName()
		{
			return "Draw Defective Ellipse";
		}
	}
}
