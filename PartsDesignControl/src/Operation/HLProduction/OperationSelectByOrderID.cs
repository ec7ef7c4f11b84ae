/*
 * Replaces the selection with the top-level items holding an entity whose decoded order id equals
 * args[0], and colours each with the colorizer's selected-entity colour. Entities with plotted
 * status 2 are considered only when args[1] is true; entities with any other status are always
 * checked.
 */
namespace PartsDesignControl.Operation.HLProduction
{
	/// <summary>
	/// Summary description for OperationSelectByOrderID.
	/// </summary>
	public class OperationSelectByOrderID : Operation
	{
		#region Constructor

		public OperationSelectByOrderID()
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

		    var plottedOnly = args.Length > 1 && (bool)args[1];

            // Colour, selection and editables are all cleared before the search, so no earlier
            // selection survives, even when nothing matches.
            GetSettings().GetColorizer().RemoveFromSelection( GetWorld().GetSelection() );
			GetWorld().GetSelection().RemoveAll(true);
            GetWorld().RemoveAllEditable();

			uint orderId = (uint)args[0];

			foreach( DrawingItem item in GetWorld() )
			{
				foreach( DrawingItem ditem in item.GetEditables() )
				{
					if( ditem.IsEntity() )
					{
						Entity entity = (Entity)ditem;

					    if ((entity.AppByte3 & 0x03) != 0x02 || (((entity.AppByte3 & 0x03) == 0x02) && plottedOnly))
					    {
					        uint t_orderId = (uint)(entity.AppByte1 << 14) | 
										   (uint)(entity.AppByte2 << 6) |
										   (uint)((entity.AppByte3 & 0xFC) >> 2);

					        if (t_orderId == orderId)
					        {
					            GetWorld().AddEditables(item);
					            GetWorld().GetSelection().Add(item.GetSelectionItem(), true);
					            GetSettings().GetColorizer().SetColor(item.GetSelectionItem(), GetSettings().GetColorizer().GetSelectedEntityColor());
					            // Stops at the first matching entity, so an item holding several
					            // matching entities is added only once.
					            break;
					        }
					    }
					}
				}
			}

            return OperationType.OneTimeOperation;
		}

		public override Operation NewInstance()
		{
			return new OperationSelectByOrderID();
		}

        public override string GetName()
		{
			return "Select By Order ID";
		}

		#endregion
	}
}
