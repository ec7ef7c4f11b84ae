/*
 * Copies the current selection with GroupCopyFlipTranslateCommand, offset along x by one and a
 * half times the selection's width. It records the command in history and then zooms to the
 * extents of the drawing.
 */
using PartsDesignControl.DrawingItems;
using PartsDesignControl.Command;
using System.Drawing;

namespace PartsDesignControl.Operation.HLProduction
{
	/// <summary>
	/// Summary description for OperationMirrorSelection.
	/// </summary>
	public class OperationMirrorSelection : Operation
	{
		#region Constructors

		public OperationMirrorSelection()
        {
		}

        #endregion

        #region Operation Overrides

		public override Operation.OperationType Execute( params object[] args )
		{
			if( args.Length == 1 )
			{
				bool doSelectAll = (bool)args[0];
			}

			RectangleF bounds = GetWorld().GetSelection().GetBoundingRectangle( true );
			// For a selection 4 units wide, the copy is offset 6 units in x and 0 in y.
			GroupCopyFlipTranslateCommand copy = new GroupCopyFlipTranslateCommand( GetWorld().DrawingSettings,
				GetWorld(), GetWorld().GetSelection(), bounds.Width + (bounds.Width/2.0f), 0, true );

			GetHistory().Add( copy );
			copy.Execute();

			ZoomHelper.ZoomExtents( GetWorld(), GetWorld().DrawingSettings );
				
            return OperationType.OneTimeOperation;
		}

		public override Operation NewInstance()
		{
			return new OperationMirrorSelection();
		}

        public override string GetName()
		{
			return "Mirror Selection";
		}

		#endregion
	}
}
