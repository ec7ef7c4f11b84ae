/*
 * Adds to the drawing a rectangle marking the sheet's size, with one corner at the origin, tagged
 * with sheet status and coloured with the SHEET key.
 */
using System.Drawing;

namespace PartsDesignControl.Operation.HLProduction
{
	/// <summary>
	/// Summary description for OperationAddSheetSizeEntity.
	/// </summary>
	public class OperationAddSheetSizeEntity : Operation
	{
		public OperationAddSheetSizeEntity()
		{
		}

		public override Operation NewInstance()
		{
			return new OperationAddSheetSizeEntity();
		}

        public override Operation.OperationType Execute( params object[] args )
		{
			// args[0] is the height along y and args[1] the width along x. Both must be boxed
			// floats, since unboxing a double as float throws InvalidCastException.
			if( args.Length < 2 )
			{
				throw new InvalidOperationParametersException();
			}


			Entity e = new Entity( this.GetSettings() );
			e.AddVertex( new Vertex( e, 0, 0 ) );
			e.AddVertex( new Vertex( e, 0, (float)args[0] ) );
			e.AddVertex( new Vertex( e, (float)args[1], (float)args[0] ) );
			e.AddVertex( new Vertex( e, (float)args[1], 0 ) );

			e.Loop();
			// Status bits of 3 mark a sheet: OperationApplyAttributes maps them to SHEET, and
			// OperationGetOrderIdList skips such entities.
			e.AppByte3 = 0x03;

			Colorizer colorizer = GetSettings().GetColorizer();
			if( colorizer != null )
				colorizer.SetColor( e.GetSelectionItem(), "SHEET" );

			global::PartsDesignControl.Command.AddDrawingItemToDrawingCommand command =
				new global::PartsDesignControl.Command.AddDrawingItemToDrawingCommand( GetWorld(), e );
			command.Execute();

            return OperationType.OneTimeOperation;
		}

        public override string GetName()
		{
			return "Show Sheet Size";
		}
	}
}
