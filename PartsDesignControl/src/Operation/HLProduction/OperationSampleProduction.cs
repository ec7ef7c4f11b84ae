/*
 * Fills a production area with a grid of copies of an XPL drawing passed as bytes in args[0],
 * sized to the width and height in args[1] and args[2]. A first load is only used to measure the
 * drawing's bounds and is then deleted. Each grid cell then reloads the bytes, moves the new
 * selection into its cell and unselects it. Everything after the initial unselect runs between
 * startBatch and endBatch on the history.
 */
using System;
using System.Drawing;
using PartsDesignControl.DrawingItems;
using PartsDesignControl.Command;

namespace PartsDesignControl.Operation.HLProduction
{
	/// <summary>
	/// Summary description for OperationSampleProduction.
	/// </summary>
	public class OperationSampleProduction : Operation
	{
		const float productionPadding = 0.1968504f;

		#region Constructors

		public OperationSampleProduction()
        {
		}

        #endregion

        #region Operation Overrides

		public override Operation NewInstance()
		{
			return new OperationSampleProduction();
		}


		public override Operation.OperationType Execute( params object[] args )
		{
			if( args.Length < 3 )
			{
				throw new InvalidOperationParametersException();
			}

			byte[] bytes = (byte[])args[0];
			float productionWidth = (float)args[1];
			float productionHeight = (float)args[2];

			OperationReadXPLArray pxpl = new OperationReadXPLArray();
			OperationUnSelectAll uas = new OperationUnSelectAll();

			uas.Initialize( GetMouse(), GetSettings(), GetWorld() );
			pxpl.Initialize( GetMouse(), GetSettings(), GetWorld() );

			uas.Execute( new object[]{} );
			GetHistory().startBatch();
			
			pxpl.Execute( new object[]{ bytes, true, true } );

			RectangleF bounds = GetWorld().GetSelection().GetBoundingRectangle( true );

			DeleteSelectionCommand command = new DeleteSelectionCommand( GetWorld(), 
				GetSettings(),
				GetWorld().GetSelection() );
			
			GetHistory().Add( command );
			command.Execute();

			int count_cols;
			int count_rows;
			// Five arguments give explicit column and row counts. Otherwise the counts are fitted
			// to the area and then reduced to leave room for padding on both sides of every copy.
			// Example: a width of 20 and a copy width of 1 give 20 columns; 21 paddings of
			// 0.1968504 take 4.13, so 4 columns are dropped, leaving 16.
			if( args.Length == 5 )
			{
				count_cols = (int)args[3];
				count_rows = (int)args[4];
			}
			else
			{
				count_cols = (int)Math.Floor( (double)(productionWidth / bounds.Width) );
				count_rows = (int)Math.Floor( (double)(productionHeight / bounds.Height) );

				count_cols = (int)((float)count_cols - Math.Floor( ((float)(count_cols+1)*productionPadding) / bounds.Width ));
				count_rows = (int)((float)count_rows - Math.Floor( ((float)(count_rows+1)*productionPadding) / bounds.Height ));
			}

			float x = productionPadding;
			float y = productionPadding;

			for( int i = 0; i < count_cols; i++ )
			{
				for( int j = count_rows-1; j >= 0; j-- )
				{
					pxpl.Execute( new object[]{ bytes, true, true } );

					// Moving from bounds.Location assumes each reload lands where the first load
					// did; the cells step by the copy size plus the padding.
					MoveCommand move = new MoveCommand( GetWorld().GetSelection(),
						bounds.Location,
						new PointF( x, y ) );

					move.Execute();

					uas.Execute( new object[]{} );
					
					y += bounds.Height + productionPadding;
				}

				y = productionPadding;
				x += bounds.Width + productionPadding;
			}

			GetHistory().endBatch();
            return OperationType.OneTimeOperation;
		}

        public override string GetName()
		{
			return "Sample Production";
		}

		#endregion
	}
}
