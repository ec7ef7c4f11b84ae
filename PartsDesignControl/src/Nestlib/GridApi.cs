/*
 * Exposes the grid settings of the native nesting library n64dll.dll to managed code as static
 * P/Invoke declarations. Each declaration is bound by its exact entry point with the Cdecl
 * convention. Flags travel as the Bool type and part names as strings. Each call returns the
 * library's int result unchanged, and nothing on this side checks it.
 */
using System.Runtime.InteropServices;
using PartsDesignControl.Operation.Positioning.Nesting.Nestlib;

namespace Nestlib
{
	public class GridApi
	{
		#region DLL's Exported Functions

		/// <summary>
		/// Entry points are named explicitly, so renaming a C# method keeps its binding. A
		/// misspelled EntryPoint only fails when the method is first called, with
		/// EntryPointNotFoundException.
		/// </summary>
		[DllImport("n64dll.dll", EntryPoint = "NSetSinglePartGridParams", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NSetSinglePartGridParams(Bool ifsinglePartGrid);

		[DllImport("n64dll.dll", EntryPoint = "NSetGridGenMethod", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NSetGridGenMethod(int method);  

		[DllImport("n64dll.dll", EntryPoint = "NSetPartFreeRotation", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NSetPartFreeRotation(string PartName);         

		/// <summary>
		/// PartName is a string under the default DllImport CharSet, so it is marshaled as a
		/// null-terminated ANSI copy and only carries the name into the native call.
		/// </summary>
		[DllImport("n64dll.dll", EntryPoint = "NSetSinglePartGrid", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NSetSinglePartGrid(string PartName, Bool ifSinglePartGrid);

		[DllImport("n64dll.dll", EntryPoint = "NSetNestFillerWithMainQty", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NSetNestFillerWithMainQty(Bool ifNestFillerWithMainQty);

		[DllImport("n64dll.dll", EntryPoint = "NSetEnableComnEdgeProximityForGridFit", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NSetEnableComnEdgeProximityForGridFit(Bool IfCEProximityWithGrid);

		[DllImport("n64dll.dll", EntryPoint = "NSetPreferComnEdgeForGridPairing", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NSetPreferComnEdgeForGridPairing(string PartName,Bool ifCEdgePrefer_Grid);

		[DllImport("n64dll.dll", EntryPoint = "NSetDisableBestNestingDirnForGrid", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NSetDisableBestNestingDirnForGrid(Bool ifDisableBestNestingDirnForGrid);

		[DllImport("n64dll.dll", EntryPoint = "NSetOutPutNestedGridDetails", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NSetOutPutNestedGridDetails(Bool ifGridDetails);

		#endregion

	}
}
