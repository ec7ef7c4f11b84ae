/*
 * Gathers the order ids stored on entities across the whole world into two ArrayLists supplied by
 * the caller. args[0] receives the ids of entities with status 0, and args[1] those with status 2.
 * Each id is rebuilt from AppByte1, AppByte2 and the upper six bits of AppByte3, and zero ids are
 * left out. Each list is filled through its own SimpleBST.
 */
using System.Collections;

namespace PartsDesignControl.Operation.HLProduction
{
	/// <summary>
	/// Summary description for OperationGetOrderIdList.
	/// </summary>
	public class OperationGetOrderIdList : Operation
	{
        #region Constructor

		public OperationGetOrderIdList()
        {
		}

        #endregion

        #region Operation Overrides

        public override Operation.OperationType Execute( params object[] args )
		{
			if( args.Length < 2 )
			{
				throw new InvalidOperationParametersException();
			}

			SimpleBST toPlotBucket = new SimpleBST();
			SimpleBST retroBucket = new SimpleBST();

			foreach( DrawingItem item in GetWorld() )
			{
				foreach( DrawingItem ditem in item.GetEditables() )
				{
					if( ditem.IsEntity() )
					{
						Entity entity = (Entity)ditem;
						
						if( (entity.AppByte3 & 0x03) == 0x00 )
						{
							uint byte1 = (uint)entity.AppByte1;
							uint byte2 = (uint)entity.AppByte2;
							uint byte3 = (uint)entity.AppByte3;

							// Reverses the packing done in OperationAssociateOrderIdWithSelection:
							// the bytes 0x06, 0x1A and 0x80 give 98304 + 1664 + 32 = 100000.
							uint orderId = (byte1 << 14) | (byte2 << 6) | ((byte3 & 0xFC) >> 2);

							if( orderId != 0x0000 )
								toPlotBucket.add( orderId );
						}
						else if( (entity.AppByte3 & 0x03) == 0x02 )
						{
							uint byte1 = (uint)entity.AppByte1;
							uint byte2 = (uint)entity.AppByte2;
							uint byte3 = (uint)entity.AppByte3;

							uint orderId = (byte1 << 14) | (byte2 << 6) | ((byte3 & 0xFC) >> 2);

							if( orderId != 0x0000 )
								retroBucket.add( orderId );
						}
					}
				}
			}

			// Both arguments must be ArrayLists; any other type throws InvalidCastException at
			// these casts.
			toPlotBucket.getNodeValueList( (ArrayList)args[0] );
			retroBucket.getNodeValueList( (ArrayList)args[1] );

            return OperationType.OneTimeOperation;
		}

		public override Operation NewInstance()
		{
			return new OperationGetOrderIdList();
		}

        public override string GetName()
		{
			return "Get Order Id List";
		}

		#endregion
	}
}
