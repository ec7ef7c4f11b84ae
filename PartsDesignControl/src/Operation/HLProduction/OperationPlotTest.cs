/*
 * Runs a flatbed plot alignment test: the entities inside the selected items are gathered and
 * sent, pen only, to a GPGLFlatbedPlotter on the printer named by args[0]. As with
 * OperationPlotByOrderID, only ExecuteAsync works, and Execute always throws.
 */
using System;
using System.Collections;
using System.Runtime.Remoting;
using PartsDesignControl.EntityLabeling;
using PartsDesignControl.Plotter;
using System.Drawing.Printing;
using System.Timers;
using System.Threading;
using System.Threading.Tasks;

namespace PartsDesignControl.Operation.HLProduction
{
	/// <summary>
	/// Summary description for OperationPlotTest.
	/// </summary>
	public class OperationPlotTest : global::PartsDesignControl.Operation.Operation
	{
		public OperationPlotTest()
		{
		}

		public override global::PartsDesignControl.Operation.Operation NewInstance()
		{
			return new OperationPlotTest();
		}

        #region Operation Overrides
		public override string GetName()
		{
			return "Flatbed Plot Alignment Test";
		}

		public override global::PartsDesignControl.Operation.Operation.OperationType Execute( params object[] args )
		{
            throw new System.NotSupportedException("OperationPlotTest.Execute is obsolete. Use ExecuteAsync (DD-389).");
		}

        public override async System.Threading.Tasks.Task<global::PartsDesignControl.Operation.Operation.OperationType> ExecuteAsync( object[] args, System.Threading.CancellationToken cancellationToken = default )
        {
            // args[0] must hold a PrinterSettings; an empty array throws IndexOutOfRangeException
            // at this read.
            PrinterSettings printerSettings = (PrinterSettings)args[0];

            GPGLFlatbedPlotter handle = new GPGLFlatbedPlotter();
            handle.UsePenOnly = true;

            System.Collections.ArrayList entities = new System.Collections.ArrayList();

            // Only the entities among each selection item's editables are collected; non-entity
            // items are skipped.
            foreach( SelectionItem item in GetWorld().GetSelection() )
            {
                foreach( DrawingItem di in item.GetItem().GetEditables() )
                {
                    if( di.IsEntity() )
                    {
                        Entity tmp = (Entity)di;
                        entities.Add( tmp );
                    }
                }
            }

            // With no entities in the selection the plotter is never called, yet the operation
            // still reports OneTimeOperation. PlotAsync receives the world's bounding rectangle,
            // not the selection's.
            if( entities.Count > 0 )
            {
                // NOTE - use all entities in world
                await handle.PlotAsync(printerSettings.PrinterName,
                    this.GetSettings(),
                    entities,
                    GetWorld().GetBoundingRectangle(),
                    cancellationToken).ConfigureAwait(false);
            }

            return OperationType.OneTimeOperation;
        }
        #endregion
            
    }
}
