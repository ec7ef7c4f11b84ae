/*
 * Wraps the overlap checker in n64dll.dll: start and end a check, enable it, install a result
 * callback, then read the overlap count and fetch each overlap by index.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;


namespace Nestlib
{
	public class OvlapApi
	{
		[DllImport("n64dll.dll",CallingConvention=CallingConvention.Cdecl)]
		public static extern int NStartOverlapCheck();

		[DllImport("n64dll.dll",CallingConvention=CallingConvention.Cdecl)]
		public static extern int NEndOverlapCheck();

		[DllImport("n64dll.dll",CallingConvention=CallingConvention.Cdecl)]
		public static extern int NSetEnableOverLapCheck();

        [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSetOverlapCheckResultCB(FPtrOverlapErrorHandlerCB cb);
		
		[DllImport("n64dll.dll",CallingConvention=CallingConvention.Cdecl)]
		public static extern int NInqTotOverlaps(ref int NoOfParts);
		
		/// <summary>
		/// PartName1 and PartName2 are output buffers; each StringBuilder needs enough Capacity
		/// beforehand, since the marshaller passes a buffer of that size and copies back what the
		/// library writes.
		/// </summary>
		[DllImport("n64dll.dll",CallingConvention=CallingConvention.Cdecl)]
		public static extern int NInqOverlapParts(
			int Index, 
			ref int FirstPartId, 
			ref int SecondPartId,
			StringBuilder PartName1,
			StringBuilder PartName2,
			ref int Type,
			ref double IntersectionPointX,
			ref double IntersectionPointY);
	}
}
