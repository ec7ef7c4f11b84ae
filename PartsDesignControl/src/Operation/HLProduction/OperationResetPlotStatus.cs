/*
 * Clears the two status bits of AppByte3 on every entity in the selection while keeping the order
 * id bits, so plotted, defective and sheet entities all return to status 0. Each change runs at
 * once and is collected into one nested command. That command is added to history even when the
 * selection is empty.
 */
namespace PartsDesignControl.Operation.HLProduction
{
	/// <summary>
	/// Summary description for OperationResetPlotStatus.
	/// </summary>
	public class OperationResetPlotStatus : Operation
	{
		public OperationResetPlotStatus()
		{
		}

		public override Operation NewInstance()
		{
			return new OperationResetPlotStatus();
		}

		#region Operation Overrides
		public override string GetName()
		{
			return "Reset Plot Status";
		}

		public override Operation.OperationType Execute( params object[] args )
		{
			global::PartsDesignControl.Command.NestedCommandCommand ncommand = new global::PartsDesignControl.Command.NestedCommandCommand();
			foreach( SelectionItem item in GetWorld().GetSelection() )
			{
				foreach( DrawingItem di in item.GetItem().GetEditables() )
				{
					if( di.IsEntity() )
					{
						Entity ent = (Entity)di;
						// Example: 0x82 becomes 0x80, which keeps the order id bits and drops
						// plotted status 2.
						byte _appByte3 = (byte)(ent.AppByte3 & 0xFC);

						global::PartsDesignControl.Command.CommandApplicationSpecificByteModifier command =
							new global::PartsDesignControl.Command.CommandApplicationSpecificByteModifier( ent,
							ent.AppByte1,
							ent.AppByte2,
							_appByte3 );

						ncommand.AddCommand( command );
						command.Execute();
					}
				}
			}

			GetHistory().Add( ncommand );
            return OperationType.OneTimeOperation;
		}
		#endregion
	}
}
