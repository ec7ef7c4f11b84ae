/*
 * Plots the drawing by order id through GPGLPlotByOrderID, asynchronously. The synchronous Execute
 * always throws NotSupportedException, so callers must use ExecuteAsync. ExecuteAsync unpacks the
 * printer settings, the retro plot list and the flags, then hands them to PlotAsync together with
 * the world and the selection's bounds.
 */
using System;
using System.Collections;
using PartsDesignControl.Plotter;
using System.Drawing.Printing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

using PartsDesignControl.Operation.HLProduction;

namespace PartsDesignControl.Operation.HLProduction
{
	/// <summary>
	/// Summary description for OperationPlotByOrderID.
	/// </summary>
	public class OperationPlotByOrderID : global::PartsDesignControl.Operation.Operation
	{
		public OperationPlotByOrderID()
		{
		}

		public override global::PartsDesignControl.Operation.Operation NewInstance()
		{
			return new OperationPlotByOrderID();
		}
        
        #region Operation Overrides

		public override string GetName()
		{
			return "Plot By Order ID";
		}

        public override global::PartsDesignControl.Operation.Operation.OperationType Execute( params object[] args )
		{
            throw new System.NotSupportedException("OperationPlotByOrderID.Execute is obsolete. Use ExecuteAsync (DD-389).");
		}

        public override async System.Threading.Tasks.Task<global::PartsDesignControl.Operation.Operation.OperationType> ExecuteAsync( object[] args, System.Threading.CancellationToken cancellationToken = default )
        {
            // Expected order: args[0] is a PrinterSettings, args[1] an ArrayList, args[2] the bool
            // plotSelected, and an optional args[3] the bool rebuildMirror, which defaults to
            // false.
            if( args.Length < 3 )
            {
                throw new InvalidOperationParametersException();
            }

            PrinterSettings printerSettings = (PrinterSettings)args[0];
            bool plotSelected = (bool)args[2];
            ArrayList retroPlot = (ArrayList) args[1];

            bool rebuildMirror = false;
            if(args.Length > 3)
            {
                rebuildMirror = (bool)args[3];
            }
            
            GPGLPlotByOrderID handle = new GPGLPlotByOrderID();
            
            // ConfigureAwait(false) lets the remainder run on any thread; after the await only the
            // return value is produced.
            await handle.PlotAsync( 
                printerSettings.PrinterName,
                GetSettings(),
                GetWorld(),
                GetWorld().GetSelection().GetBoundingRectangle(),
                retroPlot,
                plotSelected,
                rebuildMirror,
                cancellationToken ).ConfigureAwait(false);
            return OperationType.OneTimeOperation;
        }
        #endregion
	}
}
