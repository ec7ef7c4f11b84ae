/*
 * Maps the inquiry entry points of n64dll.dll onto static P/Invoke methods that read settings and
 * nesting results back into the caller's variables. Numbers and flags come out through ref
 * parameters, which are passed as pointers to the caller's storage. Text comes out through
 * StringBuilder buffers that the caller sizes before the call, while plain string arguments only
 * carry names in. Parameter lists pair up, so count or last-position calls yield the indices that
 * indexed calls such as the instance, common-edge, guillotine-cut and grid queries take. Every
 * method hands back the library's int result untouched.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using PartsDesignControl.Operation.Positioning.Nesting.Nestlib;

namespace Nestlib
{
	/// <summary>
	/// Holds only static extern methods, so there is no instance state here and calls share
	/// whatever state the native library keeps between them.
	/// </summary>
	public class Inquire
	{
		#region DLL's Exported Functions
		/// <summary>
		/// MessageType is written through its reference, and MessageString is a StringBuilder. The
		/// caller must give it enough Capacity for the whole message before the call, because the
		/// marshaler passes a buffer of that size and copies it back afterwards.
		/// </summary>
		[DllImport("n64dll.dll", EntryPoint = "NInqMessage", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NInqMessage(int MessageId, ref NestErrorMessageType MessageType , StringBuilder MessageString);

		/// <summary>
		/// Each single-value inquiry passes a ref double, so the native code writes straight into
		/// the caller's variable. As C# requires for ref, that variable must be definitely assigned
		/// before the call, even though its value is replaced.
		/// </summary>
		[DllImport("n64dll.dll", EntryPoint = "NInqResolution", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NInqResolution(ref double Resolution);

		[DllImport("n64dll.dll", EntryPoint = "NInqCutterDiameter", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NInqCutterDiameter(ref double CutterDiameter);

		[DllImport("n64dll.dll", EntryPoint = "NInqClearance", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NInqClearance(ref double Clearance);

		/// <summary>
		/// One call returns both a flag through the Bool reference and a double, so the two values
		/// always come from the same native state.
		/// </summary>
		[DllImport("n64dll.dll", EntryPoint = "NInqFlatEnd", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NInqFlatEnd(ref Bool IfFlatEnd, ref double HeightFraction);

		[DllImport("n64dll.dll", EntryPoint = "NInqTolerance", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NInqTolerance(ref Bool IfToleranceOn, ref double ToleranceValue);
        
		[DllImport("n64dll.dll", EntryPoint = "NInqConnectingDistance", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NInqConnectingDistance(ref double ConnectingDistance);
        
		[DllImport("n64dll.dll", EntryPoint = "NInqMinComnEdgeLength", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NInqMinComnEdgeLength(ref double MinComnEdgeLength);
        
		[DllImport("n64dll.dll", EntryPoint = "NInqComnEdgeProximity", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NInqComnEdgeProximity(ref double Proximity);
        
		/// <summary>
		/// The result is written directly into a SequenceMethod variable, so that enum's underlying
		/// size and member values must match what the native side stores.
		/// </summary>
		[DllImport("n64dll.dll", EntryPoint = "NInqPartSeqMethod", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NInqPartSeqMethod(ref SequenceMethod PartSeqMethod);

		[DllImport("n64dll.dll", EntryPoint = "NInqFitPartInPart", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NInqFitPartInPart(ref PartInPart PartInPart);

		/// <summary>
		/// PartName is a StringBuilder, so the native code gets a writable buffer whose size is the
		/// Capacity set before the call, and its contents are copied back afterwards.
		/// </summary>
		[DllImport("n64dll.dll", EntryPoint = "NInqPartNested", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NInqPartNested(  StringBuilder PartName, ref int TotalNested);

		/// <summary>
		/// Unlike the StringBuilder form above, PartName here is a plain string, so it only names
		/// the part to look up. Both counts come back by reference.
		/// </summary>
		[DllImport("n64dll.dll", EntryPoint = "NInqPartNestedQuantity", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NInqPartNestedQuantity(string PartName, ref int NestedOnCurrSheet,ref int TotalNested);
 
		[DllImport("n64dll.dll", EntryPoint = "NInqPartOrientationAnalysed", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NInqPartOrientationAnalysed(  StringBuilder PartName, ref double Angle);

		[DllImport("n64dll.dll", EntryPoint = "NInqInputPartIndex", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NInqInputPartIndex(string PartName, ref int InputPartIndex);

		[DllImport("n64dll.dll", EntryPoint = "NInqSheetTotalNested", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NInqSheetTotalNested(  StringBuilder SheetName, ref int TotalNested);

		/// <summary>
		/// PartTypeIndex selects a nested part type, and its name fills PartName while its count
		/// fills TotalNestedInstances. The valid index range is enforced by the native code, not
		/// here.
		/// </summary>
		[DllImport("n64dll.dll", EntryPoint = "NInqNestedPartType", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NInqNestedPartType(int PartTypeIndex,   StringBuilder PartName, ref int TotalNestedInstances);
        
		[DllImport("n64dll.dll", EntryPoint = "NInqLastNestedPartType", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NInqLastNestedPartType(int PartTypeIndex,   StringBuilder PartName, ref int TotalNestedInstances);
		
		/// <summary>
		/// Nine outputs describe one placed instance chosen by PartTypeIndex and InstanceIndex:
		/// sheet and matrix coordinates, length, height, angle, a mirror flag and IdNestedPart.
		/// Here the mirror flag is a plain int rather than Bool, so callers test it as a number.
		/// </summary>
		[DllImport("n64dll.dll", EntryPoint = "NInqNestedInstance", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NInqNestedInstance(int PartTypeIndex, int InstanceIndex,
			ref double XCoodOnSheet, ref double YCoodOnSheet, ref double XCoodInMatrix, ref double YCoodInMatrix,
			ref double PartLength, ref double PartHeight, ref double Angle, ref int IfMirror, ref int IdNestedPart);
        
		[DllImport("n64dll.dll", EntryPoint = "NInqNestedInstanceFitType", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NInqNestedInstanceFitType(int PartTypeIndex, int InstanceIndex,
			ref int NestedPartFitType);
                            
		[DllImport("n64dll.dll", EntryPoint = "NInqNestedMirrorMTInstance", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NInqNestedMirrorMTInstance(int PartTypeIndex, int InstanceIndex,
			ref Bool IfMirroredTorches, ref double MirrorAxis);   
               
		/// <summary>
		/// Takes an identifier with the same name as the last output of NInqNestedInstance.
		/// PartName is a string, so it travels into the call only and is never filled in.
		/// </summary>
		[DllImport("n64dll.dll", EntryPoint = "NInqIdentifierInstance", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NInqIdentifierInstance(int IdNestedPart,
			string PartName, ref int TotTorches, ref double TorchDistance, ref double XCoodOnSheet,
			ref double YCoodOnSheet, ref double XCoodInMatrix, ref double YCoodInMatrix, ref double PartLength, 
			ref double PartHeight, ref double Angle, ref Bool IfMirror);
        
		[DllImport("n64dll.dll", EntryPoint = "NInqIdentifierMirrorMTInstance", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NInqIdentifierMirrorMTInstance(int IdNestedPart,
			string PartName, ref int TotTorches, ref double TorchDistance, ref double XCoodOnSheet,
			ref double YCoodOnSheet, ref double XCoodInMatrix, ref double YCoodInMatrix, ref double PartLength, 
			ref double PartHeight, ref double Angle, ref Bool IfMirror, ref Bool IfMirroredTorches, 
			ref double MirrorAxis);

		/// <summary>
		/// Besides position, size and angle, this form reports TotTorches and TorchDistance. The
		/// MirrorMT variant below repeats these outputs in the same order and appends
		/// IfMirroredTorches and MirrorAxis.
		/// </summary>
		[DllImport("n64dll.dll", EntryPoint = "NInqLastNestedInstance", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NInqLastNestedInstance(int PartTypeIndex, int InstanceIndex,
			ref double XCoodOnSheet, ref double YCoodOnSheet, ref double XCoodInMatrix, ref double YCoodInMatrix,
			ref double PartLength, ref double PartHeight, ref double Angle, ref Bool IfMirror, ref int TotTorches,
			ref double TorchDistance);
       
		[DllImport("n64dll.dll", EntryPoint = "NInqLastNestedMirrorMTInstance", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NInqLastNestedMirrorMTInstance(int PartTypeIndex, int InstanceIndex,
			ref double XCoodOnSheet, ref double YCoodOnSheet, ref double XCoodInMatrix, ref double YCoodInMatrix,
			ref double PartLength, ref double PartHeight, ref double Angle, ref Bool IfMirror, ref int TotTorches,
			ref double TorchDistance, ref Bool IfMirroredTorches, ref double MirrorAxis);

		/// <summary>
		/// The sheet name fills the StringBuilder and eleven values come back by reference.
		/// NInqCurrentSheet uses exactly this list, and NInqNestedSheet2 adds a trailing
		/// IfMirroredTorches.
		/// </summary>
		[DllImport("n64dll.dll", EntryPoint = "NInqNestedSheet", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NInqNestedSheet( StringBuilder SheetName, ref int InstanceIndex,
			ref Bool IfRectangular, ref double Length, ref double Width, ref double CollarWidths,
			ref double NetSheetArea, ref int TotalPartsNested, ref double TotalPartArea, ref double TotalCutArea,
			ref double NestedLength, ref double NestedWidth);
         
		[DllImport("n64dll.dll", EntryPoint = "NInqNestedSheet2", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NInqNestedSheet2(StringBuilder SheetName, ref int InstanceIndex,
			ref Bool IfRectangular, ref double Length, ref double Width, ref double CollarWidths,
			ref double NetSheetArea, ref int TotalPartsNested, ref double TotalPartArea, ref double TotalCutArea,
			ref double NestedLength, ref double NestedWidth, ref Bool IfMirroredTorches);
		        
		/// <summary>
		/// Both results are enum values written by reference, so NestingCorner and NestedDirection
		/// must match the native value sizes.
		/// </summary>
		[DllImport("n64dll.dll", EntryPoint = "NInqNestedSheetCornerDirn", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NInqNestedSheetCornerDirn(ref NestingCorner NestedCorner,
			ref NestedDirection NestedDirn);
        
		[DllImport("n64dll.dll", EntryPoint = "NInqCurrentSheet", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NInqCurrentSheet(  StringBuilder SheetName, ref int InstanceIndex,
			ref Bool IfRectangular, ref double Length, ref double Width, ref double CollarWidths,
			ref double NetSheetArea, ref int TotalPartsNested, ref double TotalPartArea, ref double TotalCutArea,
			ref double NestedLength, ref double NestedWidth);
       
		/// <summary>
		/// The local area comes back as its XMin, YMin, XMax and YMax corners, alongside
		/// IfLocalAreaNest and the sheet name buffer, from a single call.
		/// </summary>
		[DllImport("n64dll.dll", EntryPoint = "NInqCurrentSheetLocalArea", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NInqCurrentSheetLocalArea(StringBuilder SheetName,ref Bool IfLocalAreaNest,
			ref double XMin, ref double YMin, ref double XMax, ref double YMax);
        
		[DllImport("n64dll.dll", EntryPoint = "NInqCurrSheetRailDirection", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NInqCurrSheetRailDirection(ref RailDirection RailDirection);

		/// <summary>
		/// Returns resolution, cutter diameter, clearance and both offset distances in one call.
		/// NInqResolution, NInqCutterDiameter and NInqClearance read the first three singly.
		/// </summary>
		[DllImport("n64dll.dll", EntryPoint = "NInqNestedParameters", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NInqNestedParameters(ref double Resolution, ref double CutterDiameter,
			ref double Clearance, ref double PartOffsetDist, ref double SheetOffsetDist);

		[DllImport("n64dll.dll", EntryPoint = "NInqLayGetNextTorch", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NInqLayGetNextTorch(ref int NoOfTorches, ref double TorchDistance,
			ref double StartXCood, ref double EndXCood, ref int TotalPartsNested);

		/// <summary>
		/// Both indices are outputs. Their types and names match the PartTypeIndex and
		/// InstanceIndex inputs of NInqLastNestedInstance, so the result of this call can be passed
		/// straight to it.
		/// </summary>
		[DllImport("n64dll.dll", EntryPoint = "NInqLastNestedPart", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NInqLastNestedPart(ref int PartTypeIndex, ref int InstanceIndex);
        
		[DllImport("n64dll.dll", EntryPoint = "NInqLastMultiTorchNestedPart", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NInqLastMultiTorchNestedPart(ref int PartTypeIndex, ref int InstanceIndex);
        
		/// <summary>
		/// NoCommonEdges comes back by reference, and NInqCommonEdge takes an int named Count as
		/// its selector, so a loop over common edges is bounded by this value. Whether the first
		/// index is zero or one is decided natively.
		/// </summary>
		[DllImport("n64dll.dll", EntryPoint = "NInqCommonEdgeCount", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NInqCommonEdgeCount(ref int NoCommonEdges);
        
		/// <summary>
		/// Each call returns two segments, one on part IdPart and the matching one on part
		/// IdCommonEdgePart, each as two endpoints.
		/// </summary>
		[DllImport("n64dll.dll", EntryPoint = "NInqCommonEdge", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NInqCommonEdge(int Count, ref int IdPart, ref double EdgeX1,
			ref double EdgeY1, ref double EdgeX2, ref double EdgeY2, ref int IdCommonEdgePart,
			ref double CommonEdgeX1, ref double CommonEdgeY1, ref double CommonEdgeX2, 
			ref double CommonEdgeY2);
        
		/// <summary>
		/// The log file name is written into the caller's StringBuilder, so its Capacity must cover
		/// the full path length.
		/// </summary>
		[DllImport("n64dll.dll", EntryPoint = "NInqLogFileName", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NInqLogFileName(  StringBuilder FileName);
        
		[DllImport("n64dll.dll", EntryPoint = "NInqMltrchGetNestedRegion", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NInqMltrchGetNestedRegion(ref double StartXCood, ref double EndXCood ,
			ref double StartYCood, ref double EndYCood);
       
		/// <summary>
		/// OrientationId, angle, sheet and matrix position, size and a Bool mirror flag come back
		/// together for the part named in the buffer.
		/// </summary>
		[DllImport("n64dll.dll", EntryPoint = "NInqNestedPartOrientation", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NInqNestedPartOrientation(  StringBuilder PartName, ref int OrientationId,
			ref double Angle, ref double XCoodOnSheet, ref double YCoodOnSheet, ref double XCoodInMatrix,
			ref double YCoodInMatrix, ref double PartLength, ref double PartHeight, ref Bool IfMirror);
        
		[DllImport("n64dll.dll", EntryPoint = "NInqPartNotNested", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NInqPartNotNested(  StringBuilder PartName);
     
//       Guillotine Inquire functions
		[DllImport("n64dll.dll", EntryPoint = "NInqGetGuillotineCut", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NInqGetGuillotineCut(ref Bool IfGuillotineCut);
        
		/// <summary>
		/// NInqGuillotineCutInfo and NInqGuillotineCutType both take an int index, so loops over
		/// cuts are bounded by the count returned here.
		/// </summary>
		[DllImport("n64dll.dll", EntryPoint = "NInqGuillotineCutCount", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NInqGuillotineCutCount(ref int GuillotineCutCount);
        
		/// <summary>
		/// Each cut comes back as a segment from StartX, StartY to EndX, EndY.
		/// </summary>
		[DllImport("n64dll.dll", EntryPoint = "NInqGuillotineCutInfo", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NInqGuillotineCutInfo(int index, ref double StartX, ref double StartY, ref double EndX, ref double EndY);
        
		[DllImport("n64dll.dll", EntryPoint = "NInqGuillotineCutMinimumPhysicalDistance", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NInqGuillotineCutMinimumPhysicalDistance(ref double MinPhysicalDistance);
        
		[DllImport("n64dll.dll", EntryPoint = "NInqGuillotineCutSmallPartDistance", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NInqGuillotineCutSmallPartDistance(ref double SmallPartDistance);
        
		[DllImport("n64dll.dll", EntryPoint = "NInqGuillotineCutDistanceRatio", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NInqGuillotineCutDistanceRatio(ref double DistanceRatio);

		/// <summary>
		/// BuildInfo, like the other StringBuilder outputs, needs enough Capacity set before the
		/// call.
		/// </summary>
		[DllImport("n64dll.dll", EntryPoint = "NInqGetBuildInfo", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NInqGetBuildInfo(StringBuilder BuildInfo);

		[DllImport("n64dll.dll", EntryPoint = "NInqIfOnlyPreprocessing", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NInqIfOnlyPreprocessing(ref Bool IfOnlyPreprocessing);

		[DllImport("n64dll.dll", EntryPoint = "NInqNextPartType", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NInqNextPartType(  StringBuilder PartName);

		[DllImport("n64dll.dll", EntryPoint = "NInqPartBeingNested", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NInqPartBeingNested(  StringBuilder PartName);

		/// <summary>
		/// Orientation comes back as a double alongside the name buffer in the same call.
		/// </summary>
		[DllImport("n64dll.dll", EntryPoint = "NInqOrientationBeingTried", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NInqOrientationBeingTried(  StringBuilder PartName,
			ref double Orientation);

		[DllImport("n64dll.dll", EntryPoint = "NInqIfAccuNest", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NInqIfAccuNest(ref Bool ifAccuNest);

		/// <summary>
		/// SheetName is input only as a string. Cost comes back as a double here, and priority
		/// comes back as an int in the next declaration.
		/// </summary>
		[DllImport("n64dll.dll", EntryPoint = "NInqSheetCost", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NInqSheetCost(string SheetName, ref double SheetCost);
        
		[DllImport("n64dll.dll", EntryPoint = "NInqSheetPriority", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NInqSheetPriority(string SheetName, ref int SheetPriority);
        
		[DllImport("n64dll.dll", EntryPoint = "NInqTotalCostOfNestedSheets", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NInqTotalCostOfNestedSheets(ref double TotalCostOfNestedSheets);
        
		[DllImport("n64dll.dll", EntryPoint = "NInqIfTubeNesting", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NInqIfTubeNesting(ref Bool ifTubeNest);
        
		/// <summary>
		/// CutType is an int, not an enum, so its values are read as plain numbers.
		/// </summary>
		[DllImport("n64dll.dll", EntryPoint = "NInqGuillotineCutType", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NInqGuillotineCutType(int Index,ref int CutType);

		[DllImport("n64dll.dll", EntryPoint = "NInqPartStatusOnNestedQty", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NInqPartStatusOnNestedQty(StringBuilder PartName);
        
		/// <summary>
		/// TotalNumberOfGridsOnSheet is returned by reference. NInqPartNestedInGrid and
		/// NInqGridDetails both take a GridIndex, so this count bounds loops over them.
		/// </summary>
		[DllImport("n64dll.dll", EntryPoint = "NInqTotalGrids", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NInqTotalGrids(StringBuilder PartName,ref int TotalNumberOfGridsOnSheet);
        
		[DllImport("n64dll.dll", EntryPoint = "NInqPartNestedInGrid", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NInqPartNestedInGrid(int GridIndex,  StringBuilder PartName, ref int TotalNestedInstances);
        
		/// <summary>
		/// Describes one grid by its start point, matrix position, X and Y pitch, angle, row and
		/// column counts, mirror flag and IdNestedPart. As in NInqNestedInstance, the mirror flag
		/// is an int here.
		/// </summary>
		[DllImport("n64dll.dll", EntryPoint = "NInqGridDetails", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NInqGridDetails(int GridIndex,
			ref double XStartCoodOnSheet, ref double YStartCoodOnSheet, 
			ref double XCoodInMatrix, ref double YCoodInMatrix, ref double Xpitch, ref double Ypitch, 
			ref double Angle, ref int GridRows,ref int GridColumns,
			ref int IfMirror, ref int IdNestedPart);
		
		/// <summary>
		/// The flag comes back as an int, while the matching setter NSetOutPutNestedGridDetails
		/// takes Bool, so callers compare this value as a number.
		/// </summary>
		[DllImport("n64dll.dll", EntryPoint = "NInqOutPutNestedGridDetails", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NInqOutPutNestedGridDetails(ref int ifGridDetails);
            
		/// <summary>
		/// NInqId and NInqIRLS each return a single int by reference and take no input.
		/// </summary>
		[DllImport("n64dll.dll", EntryPoint = "NInqId", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NInqId(ref int Id);

		[DllImport("n64dll.dll", EntryPoint = "NInqIRLS", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NInqIRLS(ref int IfIRLS);
        
		/// <summary>
		/// Two StringBuilder buffers are passed, so both need sufficient Capacity. The corner comes
		/// back as a CornerBeingTried value by reference.
		/// </summary>
		[DllImport("n64dll.dll", EntryPoint = "NInqMultiCornerBeingTried", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NInqMultiCornerBeingTried(StringBuilder PartName,StringBuilder SheetName,ref CornerBeingTried CornerBeingTried);

		#endregion
	}
}
