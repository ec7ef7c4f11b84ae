/*
 * Recolours the whole world from the status held in the low two bits of each entity's AppByte3. A
 * status of 1 gives DEFECTIVE, 2 gives PLOTTED and 3 gives SHEET, while 0 leaves the colour as it
 * is.
 */
namespace PartsDesignControl.Operation.HLProduction
{
	/// <summary>
	/// Summary description for OperationApplyAttributes.
	/// </summary>
	public class OperationApplyAttributes : Operation
	{
		#region Constructors

		public OperationApplyAttributes()
        {
		}

        #endregion

        #region Operation Overrides

		public override Operation NewInstance()
		{
			return new OperationApplyAttributes();
		}


        public override Operation.OperationType Execute( params object[] args )
		{
			foreach( DrawingItem i in GetWorld() )
			{
				foreach( DrawingItem item in i.GetEditables() )
				{
					if( item.IsEntity() )
					{
						Entity e = (Entity)item;

						Colorizer colorizer = GetSettings().GetColorizer();

						switch( e.AppByte3 & 0x03 )
						{
							case 1:
							{
								// The colour goes on the outer item i, not on the entity, so a
								// group holding several entities can be coloured once per entity,
								// in iteration order.
								if( colorizer != null )
									colorizer.SetColor( i.GetSelectionItem(), "DEFECTIVE" );
										
								break;
							}
				
							case 2:
							{
								if( colorizer != null )
									colorizer.SetColor( i.GetSelectionItem(), "PLOTTED" );

								break;
							}

							case 0x03:
							{
								if( colorizer != null )
									colorizer.SetColor( i.GetSelectionItem(), "SHEET" );
							
								break;
							}
						}
					}
				}
			}
            
            return OperationType.OneTimeOperation;
		}

        public override string GetName()
		{
			return "Apply Attributes";
		}

		#endregion
	}
}
