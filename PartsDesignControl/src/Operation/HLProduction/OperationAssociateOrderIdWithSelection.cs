/*
 * Writes an order id into the three application bytes of each selected entity whose status bits
 * are 0, and gathers the byte changes into one nested history command. An empty selection throws.
 */
using System;

namespace PartsDesignControl.Operation.HLProduction
{
	/// <summary>
	/// Summary description for OperationAssociateOrderIdWithSelection.
	/// </summary>
	public class OperationAssociateOrderIdWithSelection : Operation
	{
        #region Constructor

		public OperationAssociateOrderIdWithSelection()
        {
		}

        #endregion

        #region Operation Overrides

        public override Operation.OperationType Execute( params object[] args )
		{
			if( args.Length < 1 )
			{
				throw new InvalidOperationParametersException();
			}

			uint orderId = (uint)args[0];

			// Stays false when every selected entity already carries a nonzero status, so no empty
			// nested command reaches history.
			bool appliedOrderId = false;

			// apply order id
			if( GetWorld().GetSelection().Count() > 0 )
			{
				global::PartsDesignControl.Command.NestedCommandCommand nestedCommand = new global::PartsDesignControl.Command.NestedCommandCommand();
				
				foreach( SelectionItem item in GetWorld().GetSelection() )
				{
					foreach( DrawingItem ditem in item.GetItem().GetEditables() )
					{
						if (ditem.IsEntity())
						{
							Entity entity = (Entity)ditem;

							// Entities with status 1, 2 or 3 (defective, plotted, sheet) keep
							// their bytes; only status 0 entities take the id.
							if( (entity.AppByte3 & 0x03) == 0 )
							{
								// Only 22 bits fit. Shifted left by 2, the id fills 24 bits across
								// the three bytes and leaves the two status bits of byte3 at 0.
								// Example: 100000 becomes 400000, giving the bytes 0x06, 0x1A and
								// 0x80.
								uint normalbits = orderId & 0x003FFFFF;
								uint noplotbit = 0;

								uint totalbits = (normalbits << 2) | noplotbit;

								byte byte1 = (byte)((totalbits & 0x00ff0000) >> 16);
								byte byte2 = (byte)((totalbits & 0x0000ff00) >> 8);
								byte byte3 = (byte)(totalbits &0x000000ff);

								global::PartsDesignControl.Command.CommandApplicationSpecificByteModifier command =
									new global::PartsDesignControl.Command.CommandApplicationSpecificByteModifier(entity,
									byte1,
									byte2,
									byte3);

								nestedCommand.AddCommand(command);
								// Each command runs at once; the nested command only collects them
								// so they form a single history entry.
								command.Execute();
								appliedOrderId = true;
							}
						}
					}
				}

				if (appliedOrderId)
					GetHistory().Add(nestedCommand);
			}

			// NOTE - if there is no selection throw an error
			else
			{
				throw new Exception( "No selection available" );
			}

            return OperationType.OneTimeOperation;
		}

		public override Operation NewInstance()
		{
			return new OperationAssociateOrderIdWithSelection();
		}

        public override string GetName()
		{
			return "Associate OrderId With Selection";
		}

		#endregion
	}
}
