/*
 * Declares the native calls that configure the library's IFM planner and one call that reads a
 * setting back, each bound to n64dll.dll with the Cdecl convention. Settings go in by value, while
 * the inquiry passes its Bool by reference so the native side writes into the caller's variable.
 */
using System.Runtime.InteropServices;
using PartsDesignControl.Operation.Positioning.Nesting.Nestlib;

namespace Nestlib
{
	public class IfmApi
	{
		#region DLL's Exported Functions

		[DllImport("n64dll.dll", EntryPoint = "NSetIFMParams", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NSetIFMParams(  IFMPlanner Planner,int BestShtType,int OptType);
       
		/// <summary>
		/// The ten arguments are passed in exactly this order, so reordering or retyping any of
		/// them here shifts every value the native function reads. The doubles go across as 64-bit
		/// values.
		/// </summary>
		[DllImport("n64dll.dll", EntryPoint = "NSetIFMParameters", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NSetIFMParameters(  IFMPlanner Planner,IFMType TypeOfForecaster,
			int OptimizationLevel,Bool IfAutoSheetSelect, double MinLength, double MaxLength, double MinWidth,
			double MaxWidth, double LengthIncrement, double WidthIncrement);

		[DllImport("n64dll.dll", EntryPoint = "NSetIFMTotLenWidVal", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NSetIFMTotLenWidVal(int TotLenVal,int TotWidVal); 

		[DllImport("n64dll.dll", EntryPoint = "NSetIFMConsiderShtQty", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NSetIFMConsiderShtQty(Bool IfConsiderSheetQty);
       
		[DllImport("n64dll.dll", EntryPoint = "NSetIFMCostAsSelectionCriteria", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NSetIFMCostAsSelectionCriteria(Bool IfCostAsSelectionCriteria);
       
		[DllImport("n64dll.dll", EntryPoint = "NInqIFMCostAsSelectionCriteria", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NInqIFMCostAsSelectionCriteria(ref Bool IfCostAsSelectionCriteria);

		#endregion
	}
}
