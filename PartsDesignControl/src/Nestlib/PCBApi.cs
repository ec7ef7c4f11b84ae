/*
 * Declares three PCB nesting switches in n64dll.dll: central nesting, separate X and Y clearances,
 * and balanced nesting.
 */
using PartsDesignControl.Operation.Positioning.Nesting.Nestlib;
using System.Runtime.InteropServices;

namespace Nestlib
{
	public class PcbApi
	{
		// PCB Order APIs
		[DllImport("n64dll.dll",CallingConvention=CallingConvention.Cdecl)]
		public static extern int NSetEnableCentralNesting(Bool ifEnableCentralNesting);

		/// <summary>
		/// The int flag comes first, and both clearance doubles are sent on every call.
		/// </summary>
		[DllImport("n64dll.dll",CallingConvention=CallingConvention.Cdecl)]
		public static extern int NSetPCBNestXYClearance(int ifEnableXYClearance,
			double ClearanceAlongX, double ClearanceAlongY);

		[DllImport("n64dll.dll",CallingConvention=CallingConvention.Cdecl)]
		public static extern int NSetPCBNestBalancedNesting(int IfEnableBalancedNesting);
	}

}
