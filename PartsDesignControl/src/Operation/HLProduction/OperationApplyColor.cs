/*
 * Passes the current selection and the colour key in args[0] to the colorizer's AddFromSelection;
 * when the settings supply no colorizer, nothing happens.
 */
using System.Drawing;

namespace PartsDesignControl.Operation.HLProduction
{
	/// <summary>
	/// Summary description for OperationApplyColor.
	/// </summary>
	public class OperationApplyColor : Operation
	{
        #region Constructor

		public OperationApplyColor()
        {
		}

        #endregion

        #region Operation Overrides

		public override Operation NewInstance()
		{
			return new OperationApplyColor();
		}


        public override Operation.OperationType Execute( params object[] args )
		{
			// An empty argument array throws here; a non-string args[0] throws
			// InvalidCastException at the cast below.
			if( args.Length < 1 )
			{
				throw new InvalidOperationParametersException();
			}

			Colorizer colorizer = GetSettings().GetColorizer();
			if( colorizer != null )
				colorizer.AddFromSelection( GetWorld().GetSelection(), (string)args[0] );

            return OperationType.OneTimeOperation;
		}

        public override string GetName()
		{
			return "Apply Color";
		}

		#endregion
	}
}
