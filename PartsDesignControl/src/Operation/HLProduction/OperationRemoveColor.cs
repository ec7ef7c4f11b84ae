/*
 * Removes the colour key in args[0] from the current selection through the colorizer's
 * RemoveFromSelection. Unlike OperationApplyColor there is no null check here, so the settings
 * must supply a colorizer.
 */
using System.Drawing;

namespace PartsDesignControl.Operation.HLProduction
{
	/// <summary>
	/// Summary description for OperationRemoveColor.
	/// </summary>
	public class OperationRemoveColor : Operation
	{
        #region Constructor

		public OperationRemoveColor()
        {
		}

        #endregion

        #region Operation Overrides

		public override Operation NewInstance()
		{
			return new OperationRemoveColor();
		}


        public override Operation.OperationType Execute( params object[] args )
		{
			if( args.Length < 1 )
			{
				throw new InvalidOperationParametersException();
			}

			GetSettings().GetColorizer().RemoveFromSelection( GetWorld().GetSelection(), (string)args[0] );
			
            return OperationType.OneTimeOperation;
		}

        public override string GetName()
		{
			return "Remove Color";
		}

		#endregion
	}
}
