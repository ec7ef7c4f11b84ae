/*
 * Binds the rectangle nesting workflow in n64dll.dll. By name the declarations fall into bracketed
 * phases: callbacks between RNStartSettingCallBacks and RNEndSettingCallBacks, parameters between
 * RNStartSetParams and RNEndSetParam, parts and sheets each between start and end list calls, then
 * RNNestOrder, inquiries that read sheets, parts and costs back, and RNEndRectangleNest. The
 * wrapper itself enforces no order and returns each int status as is. It also carries RN forms of
 * the PCB settings in PcbApi.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Nestlib
{
	public class optirect
	{
		// RECTANGLE NESTING API'S
		[DllImport("n64dll.dll",CallingConvention=CallingConvention.Cdecl)]
		public static extern int RNInitRectangleNest();

		[DllImport("n64dll.dll",CallingConvention=CallingConvention.Cdecl)]
		public static extern int RNStartSettingCallBacks();

        /// <summary>
        /// Every callback setter hands a delegate to native code; keep each in a field for the
        /// whole nest, because nothing else holds it once the call returns and the garbage
        /// collector may reclaim it.
        /// </summary>
        [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int RNSetErrorHandlerCB(FPtrRectErrorHandlerCB cb);

        [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int RNSetProgressCB(FPtrRectProgressCB cb);

        [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int RNSetPartNestedCB(FPtrRectPartNestedCB cb);

        /// <summary>
        /// Named RNStart rather than RNSet like its neighbours; binding uses this exact name, so it
        /// must not be renamed to match.
        /// </summary>
        [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int RNStartNewSheetCB(FPtrRectNewSheetCB cb);

        [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int RNSetNestedSheetResultCB(FPtrRectNestedSheetResultCB cb);

        [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int RNSetNestedOrderResultCB(FPtrRectNestedOrderResultCB cb);

		[DllImport("n64dll.dll",CallingConvention=CallingConvention.Cdecl)]
		public static extern int RNEndSettingCallBacks();

		[DllImport("n64dll.dll",CallingConvention=CallingConvention.Cdecl)]
		public static extern int RNStartSetParams();

		[DllImport("n64dll.dll",CallingConvention=CallingConvention.Cdecl)]
		public static extern int RNSetCutterDiameter(double CutterDiameter);

		[DllImport("n64dll.dll",CallingConvention=CallingConvention.Cdecl)]
		public static extern int RNSetClearance(double Clearance);
		
		[DllImport("n64dll.dll",CallingConvention=CallingConvention.Cdecl)]
		public static extern int RNSetMethodType(int AlgoType);
		
		[DllImport("n64dll.dll",CallingConvention=CallingConvention.Cdecl)]
		public static extern int RNSetResolution(double Resolution);

		[DllImport("n64dll.dll",CallingConvention=CallingConvention.Cdecl)]
		public static extern int RNEndSetParam();

		[DllImport("n64dll.dll",CallingConvention=CallingConvention.Cdecl)]
		public static extern int RNStartNewPartList();
		
		[DllImport("n64dll.dll",CallingConvention=CallingConvention.Cdecl)]
		public static extern int RNAddPartInfo(string PartName, int MinQuantity, 
			int MaxQuantity, double Length, double Width, int IfAllowRotate);
		
		/// <summary>
		/// GrainDirection is a char, marshalled as a single byte under the default ANSI character
		/// set.
		/// </summary>
		[DllImport("n64dll.dll",CallingConvention=CallingConvention.Cdecl)]
		public static extern int RNAddPartInfo2(string PartName, int MinQuantity, 
			int MaxQuantity, double Length, double Width, int IfAllowRotate,
			char GrainDirection);
		
		[DllImport("n64dll.dll",CallingConvention=CallingConvention.Cdecl)]
		public static extern int RNEndNewPartList();

		[DllImport("n64dll.dll",CallingConvention=CallingConvention.Cdecl)]
		public static extern int RNStartNewSheetList();

		[DllImport("n64dll.dll",CallingConvention=CallingConvention.Cdecl)]
		public static extern int RNAddSheetInfo(string SheetName, int Quantity, double Length,
		double Width, double CollarWidth, int IfRotate);
		
		/// <summary>
		/// Replaces the IfRotate flag of RNAddSheetInfo with a grain direction while keeping one
		/// CollarWidth.
		/// </summary>
		[DllImport("n64dll.dll",CallingConvention=CallingConvention.Cdecl)]
		public static extern int RNAddSheetInfo2(string SheetName, int Quantity, double Length,
			double Width, double CollarWidth, char GrainDirection);

        /// <summary>
        /// The array goes as a pointer to its first element with no length, so it must hold as many
        /// values as the library reads for the IfNonUniformCollar setting passed.
        /// </summary>
        [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int RNAddSheetInfo3(string SheetName, int Quantity, double Length,
            double Width, int IfNonUniformCollar, double[] CollarWidth, char GrainDirection);

		[DllImport("n64dll.dll",CallingConvention=CallingConvention.Cdecl)]
		public static extern int RNEndNewSheetList();

		[DllImport("n64dll.dll",CallingConvention=CallingConvention.Cdecl)]
		public static extern int RNNestOrder();

		/// <summary>
		/// SheetName is written into the StringBuilder's existing capacity, and the refs receive
		/// size, rotation flag and the count of part instances.
		/// </summary>
		[DllImport("n64dll.dll",CallingConvention=CallingConvention.Cdecl)]
		public static extern int RNInqNestedSheet(StringBuilder SheetName, ref double Length, 
			ref double Width, ref int IfRotated, ref int TotalNestedPartInstances);

		/// <summary>
		/// The name buffer must have capacity for the longest part name before the call;
		/// coordinates and rotation come back through refs.
		/// </summary>
		[DllImport("n64dll.dll",CallingConvention=CallingConvention.Cdecl)]
		public static extern int RNInqNestedPart(int Index, StringBuilder PartName, 
			ref double XCoodOnSheet, ref double YCoodOnSheet, ref int IfRotated);
		
		/// <summary>
		/// Returns the count directly as its int result instead of through a ref.
		/// </summary>
		[DllImport("n64dll.dll",CallingConvention=CallingConvention.Cdecl)]
		public static extern int RNInqTotalInputPartTypes();
		
		[DllImport("n64dll.dll",CallingConvention=CallingConvention.Cdecl)]
		public static extern int RNInqTotalPartsNested(int PartIndex, StringBuilder PartName, 
			ref int TotalInputParts, ref int TotalNestedParts);
		
		[DllImport("n64dll.dll",CallingConvention=CallingConvention.Cdecl)]
		public static extern int RNEndRectangleNest();

		[DllImport("n64dll.dll",CallingConvention=CallingConvention.Cdecl)]
		public static extern int RNInqCutterDiameter(ref double cutterDia);

		[DllImport("n64dll.dll",CallingConvention=CallingConvention.Cdecl)]
		public static extern int RNInqClearance(ref double clearance);

		[DllImport("n64dll.dll",CallingConvention=CallingConvention.Cdecl)]
		public static extern int RNInqResolution(ref double resln);

		[DllImport("n64dll.dll",CallingConvention=CallingConvention.Cdecl)]
		public static extern int RNInqNestedPartInstances(StringBuilder PartName, 
			ref int totPartInstances);

		[DllImport("n64dll.dll",CallingConvention=CallingConvention.Cdecl)]
		public static extern int RNInqNestedPartType(int Index, StringBuilder PartName,
		ref double length, ref double width, ref int totPartInstances);

		[DllImport("n64dll.dll", CallingConvention=CallingConvention.Cdecl)]
		public static extern int RNInqLastNestedPartInstance(StringBuilder PartName,
             ref double XCoodOnSheet, ref double YCoodOnSheet, ref int IfRotated);

		[DllImport("n64dll.dll", CallingConvention=CallingConvention.Cdecl)]
		public static extern int RNInqSheetTotalNested(StringBuilder SheetName, ref int instances);

		/// <summary>
		/// Here PartName is an input string marshalled as ANSI, and instance chooses which placed
		/// copy of that part is read.
		/// </summary>
		[DllImport("n64dll.dll", CallingConvention=CallingConvention.Cdecl)]
		public static extern int RNInqNestedInstance(string PartName, int instance, ref double XCoodOnSheet, 
			ref double YCoodOnSheet, ref int IfRotated);
		
		
		/// <summary>
		/// Inserts an ifRectangular int between MaxQuantity and Length, otherwise matching
		/// RNAddPartInfo2 argument for argument.
		/// </summary>
		[DllImport("n64dll.dll",CallingConvention=CallingConvention.Cdecl)]
		public static extern int RNAddPartInfo3(string PartName, int MinQuantity, 
			int MaxQuantity, int ifRectangular, double Length, double Width, int IfAllowRotate,
			char GrainDirection);

		
		[DllImport("n64dll.dll",CallingConvention=CallingConvention.Cdecl)]
		public static extern int RNSetPartPriority(int Priority);

        [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int RNSetNewPartGeomHandleCB(FPtrRectNewPartGeomHandleCB cb);

        [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int RNSetNestFillersUptoNestedHeight(int IfNestFillersOnlyUptoNestedHeight);


        /// <summary>
        /// Costs are keyed by sheet name; RNInqSheetCost reads one back by that name, and
        /// RNInqTotalCostOfNestedSheets writes a single total through its ref.
        /// </summary>
        [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int RNAddSheetCost(string SheetName, double SheetCost);

        [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int RNInqSheetCost(string SheetName, ref double SheetCost);

        [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int RNInqTotalCostOfNestedSheets(ref double TotalCost);

		
		/// <summary>
		/// These mirror PcbApi under RN names, but RNEnableCentralNesting takes an int where
		/// NSetEnableCentralNesting takes Bool, so the two are not drop-in replacements.
		/// </summary>
		[DllImport("n64dll.dll",CallingConvention=CallingConvention.Cdecl)]
		public static extern int RNEnableCentralNesting(int ifEnableCentralNesting);

        
		[DllImport("n64dll.dll",CallingConvention=CallingConvention.Cdecl)]
		public static extern int RNSetPCBNestXYClearance(int ifEnableXYClearance,
			double ClearanceAlongX, double ClearanceAlongY);


		[DllImport("n64dll.dll",CallingConvention=CallingConvention.Cdecl)]
		public static extern int RNSetPCBNestBalancedNesting(int IfEnableBalancedNesting);
	}
}
