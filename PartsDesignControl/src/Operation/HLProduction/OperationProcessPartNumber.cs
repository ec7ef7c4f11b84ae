/*
 * Encodes a part number string into AppVal1, AppVal2 and AppVal3 of every entity in the selection,
 * together with a running index and the total entity count. A first pass counts the entities and a
 * second pass writes the values. H followed by four or more digits, optional letters and -1 uses
 * one packing. Any other string containing digits uses a wider numeric packing, and a string
 * without digits leaves entities unchanged.
 */
using System;
using System.Text.RegularExpressions;

namespace PartsDesignControl.Operation.HLProduction
{
	/// <summary>
	/// Summary description for OperationProcessPartNumber.
	/// </summary>
	public class OperationProcessPartNumber : Operation
	{
        #region Constructor

		public OperationProcessPartNumber()
        {
		}

        #endregion

        #region Operation Overrides

		public override Operation NewInstance()
		{
			return new OperationProcessPartNumber();
		}


        public override Operation.OperationType Execute( params object[] args )
		{
			if( args.Length < 1 )
			{
				throw new InvalidOperationParametersException();
			}

			string pn = (string)args[0];
			int count = 0;
			int countVal2 = 0;

			foreach( SelectionItem item in GetWorld().GetSelection() )
			{
				foreach( DrawingItem di in item.GetItem().GetEditables() )
				{
					if( di.IsEntity() )
					{
						count++;
					}
				}
			}

			foreach( SelectionItem item in GetWorld().GetSelection() )
			{
				foreach( DrawingItem di in item.GetItem().GetEditables() )
				{
					if( di.IsEntity() )
					{
						Entity ent = (Entity)di;

						// The pattern is not anchored, so it matches anywhere in the string;
						// uppercasing first lets "h12345a" match.
						Regex r = new Regex( "[H]([0-9][0-9][0-9][0-9][0-9]*)([A-Z])?([A-Z])?(-1)*" );
						Regex r2 = new Regex( "([0-9]+)" );

						pn = pn.ToUpper();

						uint partNum = 0;
						uint subPm = 0;
						uint revision = 0;

						if( r.IsMatch( pn ) )
						{
							Match m = r.Match( pn );
							if( m.Groups.Count > 0 )
							{
								partNum = (uint)uint.Parse( m.Groups[1].Value );
								if( m.Groups[2].Length > 0 )
									subPm = (uint)( (char)m.Groups[2].Value.ToCharArray(0,1)[0] - 'A' + 1 );

								if( m.Groups[3].Length > 0 )
									subPm = (uint)( (subPm * 26) + (char)m.Groups[3].Value.ToCharArray(0,1)[0] - 'A' + 1 );

								if( m.Groups[4].Length > 0 )
									revision = 1;
							}
							
							ent.AppVal1 = 0;
							// The part number occupies bits 11 to 27, the suffix bits 1 to 10 and
							// the revision bit 0. For H12345AB-1 that gives 12345*2048 + 28*2 + 1
							// = 25282617. Part numbers above 131071 lose their high bits.
							ent.AppVal1 = ((partNum & 0x1FFFF) << 11);
							ent.AppVal1 += ((subPm & 0x3FF) << 1);
							ent.AppVal1 += revision;

							ent.AppVal2 = (uint)++countVal2;
							ent.AppVal3 = (uint)count;

							partNum++;
						}
						else if( r2.IsMatch( pn ) )
						{
							Match m = r2.Match( pn );
							if( m.Groups.Count > 0 )
							{
								ulong partNumber = ulong.Parse( m.Groups[1].Value );

								uint partNumberLow = (uint)(partNumber & 0x00FFFFFFFF);
								// AppVal1 takes the low 32 bits. AppVal2 takes bits 32 to 54
								// shifted left 9, 0x40 as a marker, and the running index in its
								// low 6 bits, so the index wraps to 0 at the 64th entity. For
								// 12345678901 the low part is 3755744309 and the high part 2,
								// giving a first AppVal2 of 1024 + 64 + 1 = 1089.
								uint partNumberHigh = (uint)((partNumber >> 32) & 0x007FFFFF);

								ent.AppVal1 = partNumberLow & 0xFFFFFFFF;
								ent.AppVal2 = ((partNumberHigh & 0xFFFFFFFF) << 9) | 0x40 | (uint)(++countVal2 & 0x3F);
								ent.AppVal3 = (uint)count;

								partNum++;
							}
						}
					}
				}
			}
            
            return OperationType.OneTimeOperation;
		}

        public override string GetName()
		{
			return "Process Part Number";
		}

		#endregion
	}
}
