/*
 * Declares the managed entry points into the native library n64dll.dll: parallelogram grid
 * generation, profile geometry, remnant sheets and automatic part sequencing. Each member is a
 * static extern method with the Cdecl calling convention, so the runtime loads the library on the
 * first call and binds each entry point by name. A missing library or entry point surfaces as
 * DllNotFoundException or EntryPointNotFoundException at that call, not at startup. Most functions
 * return an int status, and results come back through ref parameters that the native side writes
 * into the caller's variables. The native library holds the state between calls, and these classes
 * keep none of their own.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using PartsDesignControl.Operation.Positioning.Nesting.Nestlib;

namespace Nestlib;

/// <summary>
/// Groups the parallelogram grid calls, named as an init call, a perform call and an end call.
/// </summary>
public class PrlgmApi
{
	[DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern int NPrlgmInitGridGeneration();

	/// <summary>
	/// The part is named by string only, so the native library must already know that name. The
	/// eleven ref doubles are output slots, and because C# requires ref arguments to be definitely
	/// assigned, callers must initialise each one (for example to 0) before the call.
	/// </summary>
	[DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern int NPrlgmPerformGridGeneration([MarshalAs(UnmanagedType.LPStr)] string PartName, double SeperationDist, double Resolution,
		ref double FirstAngle, ref double FirstXMatrix, ref double FirstYMatrix, ref double SecondAngle, ref double SecondXMatrix,
		ref double SecondYMatrix, ref double HorizPitchX, ref double HorizPitchY, ref double VertPitchX, ref double VertPitchY,
		ref double PrlgmUtil);

	[DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern void NPrlgmEndGridGeneration();
}

/// <summary>
/// Profiles are identified by plain int handles that NCreateProfile returns and that later calls
/// pass back as h. NDeleteProfile takes the handle, so the caller owns each handle and must not use
/// it after deletion.
/// </summary>
public class ProfApi
{
	[DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern int NStartProfileUtility();

	[DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern int NEndProfileUtility();

	[DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern int NCreateProfile();

	[DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern void NDeleteProfile(int h);

	[DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern void NCopyProfile(int lhs, int rhs);

	[DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern void NSetProfileAccuracy(int h, double Accuracy);

	[DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern double NGetProfileAccuracy(int h);

	[DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern int NIfProfileOpen(Bool h);

	[DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern int NGetProfileDir(int h);

	[DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern void NReverseProfileDir(int h);

	/// <summary>
	/// The primitive adders take raw coordinates: a line by its end points, a circle by centre and
	/// radius, and an arc by centre, start point and included angle.
	/// </summary>
	[DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern void NAddLineToProfile(int h, double StartPointX, double StartPointY, double EndPointX, double EndPointY);

	[DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern void NAddCircleToProfile(int h, double CenterPointX, double CenterPointY, double Radius);

	[DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern void NAddArcToProfile(int h, double CenterPointX, double CenterPointY, double StartPointX, double StartPointY,
		double IncludedAngle);

	[DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern int NGetNumberOfPrimitivesInProfile(int h);

	/// <summary>
	/// The index and type calls let a caller walk a profile: count its primitives, ask the type at
	/// each index, then call the matching line, circle or arc getter with that same index.
	/// </summary>
	[DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern int NGetProfilePrimitiveType(int h, int IndexInProfile);

	[DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern void NGetLineFromProfile(int h, int IndexInProfile, ref double StartPointX, ref double StartPointY,
		ref double EndPointX, ref double EndPointY);

	[DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern void NGetCircleFromProfile(int h, int IndexInProfile, ref double CenterPointX, ref double CenterPointY,
		ref double Radius);

	[DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern void NGetArcFromProfile(int h, int IndexInProfile, ref double CenterPointX, ref double CenterPointY,
		ref double StartPointX, ref double StartPointY, ref double StartAngle, ref double IncludedAngle);

	/// <summary>
	/// The int array is marshalled as a pointer to its first element, and the native side cannot
	/// see its length, so n must not exceed ProfileArray.Length.
	/// </summary>
	[DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern int NFindBoundaryProfile(int[] ProfileArray, int n);

	[DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern void NValidateProfile(int h);

	/// <summary>
	/// Returns a raw pointer that the marshaller neither converts nor frees, so the caller must
	/// read it with Marshal methods and handle any release itself.
	/// </summary>
	[DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern IntPtr
		NValidateProfile2(int h);

	[DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern int NCompareProfileGeom(int lhs, int rhs);

	/// <summary>
	/// The native side writes a pointer-sized value into nonIntersectingHandleList and a 16-bit
	/// count into noOfProfs, and the caller must decode the pointed-to data itself.
	/// </summary>
	[DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern int NGetNonIntersectingProfiles(int h, ref nint nonIntersectingHandleList, ref short noOfProfs);

	[DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern int NGetProfileDetails(int h);

	[DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern int NInqNumberOfProfiles(ref int noOfProfiles);

	[DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern int NGetProfileType(int profileIndex, ref int h, ref int profileType);

	[DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern int NIfDetectLeadins(Bool ifDetectLeadins);
}

/// <summary>
/// Groups the remnant sheet calls: a start call, constraint setters, generation, queries by layout,
/// sheet, profile and entity index, and an end call. Enum parameters are passed as their underlying
/// integer values.
/// </summary>
public class RemApi
{
	[DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern int NStartRemnantSheet(RemnantShapeType remnantShape, Bool ifOnlyOnLastSheet);

	[DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern int NSetRemnantAreaConstraint(double minArea);

	[DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern int NSetRemnantWidthConstraint(double minWidth);

	[DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern int NSetRemnantLengthConstraint(double minLength);

	[DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern int NGenerateRemnantSheet();

	/// <summary>
	/// The StringBuilder is passed as a writable character buffer, so its Capacity must be large
	/// enough for the name the native side writes, or the text can be cut off or overrun.
	/// </summary>
	[DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern int NGetRemnantSheet(StringBuilder sheetName, ref int instance, ref int nRemnantSheets);

	[DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern int NGetRemnantSheetInfo(int layoutIdx, int remShtIdx, ref int nProfiles);

	/// <summary>
	/// profileType and nEntities are outputs, and the caller passes both by ref.
	/// </summary>
	[DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern int NGetRemnantSheetProfileInfo(int layoutIdx, int shtInstance, int profileInstance, ref ProfileType profileType,
		ref int nEntities);

	[DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern int NGetRemnantSheetEntityInfo(int layoutIdx, int shtInstance, int profileInstance, int entId,
		ref EntityType type);

	/// <summary>
	/// The line, arc and circle getters take no layout, sheet, profile or entity index, so these
	/// arguments do not choose which entity's geometry comes back.
	/// </summary>
	[DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern int NGetRemnantSheetLine(ref double xStart, ref double yStart, ref double xEnd, ref double yEnd);

	/// <summary>
	/// The arc is returned by centre, start point and included angle, with no separate end point or
	/// radius.
	/// </summary>
	[DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern int NGetRemnantSheetArc(ref double xCenter, ref double yCenter, ref double xStart, ref double yStart,
		ref double includedAng);

	[DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern int NGetRemnantSheetCircle(ref double xCenter, ref double yCenter, ref double radius);

	[DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern int NSetRemnantMaxHeightLengthRatio(double maxHeightLengthRatio);

	[DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern int NSetRemnantEdgeConstraints(RemnantConstraintType edgeConstraintType, double firstEdgeLength, double secondEdgeLength);

	[DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern int NEndRemnantSheet();
}

/// <summary>
/// Groups the automatic sequencing calls. The declarations are bracketed by name into a start call,
/// a parameter block, a layout input block, a run call, result queries and a close call.
/// </summary>
public class SeqApi
{
	[DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern int NStartAutoSeq();

	/// <summary>
	/// The delegate is marshalled to a native function pointer. The managed delegate must stay
	/// referenced for as long as native code may call it, or the garbage collector can reclaim it
	/// and a later callback will fail.
	/// </summary>
	[DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern int NSetSequenceResultCB(FPtrSequenceResultCB cb);

	// Parameter Functions
	[DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern int NStartSetSeqParams();

	[DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern int NSetMaxNeighborDistance(double Distance);

	/// <summary>
	/// Corner and Direction are passed as bare ints, and their meanings are defined by the native
	/// library.
	/// </summary>
	[DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern int NSetSequenceCorner(int Corner);

	[DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern int NSetSequenceDirection(int Direction);

	[DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern int NSetSequenceStyle(SequenceStyle Style);

	[DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern int NSetMultiTorchInfo(int MaxNumberOfTorches, Bool IfAutoclamping);

	[DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern int NEndSetSeqParams();

	// Layout Input Functions
	[DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern int NStartLayoutInput();

	/// <summary>
	/// The sheet name is marshalled with LPStr as a null-terminated ANSI string, so characters
	/// outside the system code page may not survive the conversion.
	/// </summary>
	[DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern int NAddNestedSheet(
		[MarshalAs(UnmanagedType.LPStr)] string SheetName, Bool IfRectangular, double Length, double Width);

	/// <summary>
	/// Identifier is the caller's own number for this placed part, and the sequence queries hand it
	/// back through their ref int parameter.
	/// </summary>
	[DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern int NAddPartToSequence([MarshalAs(UnmanagedType.LPStr)] string PartName,
		int Identifier, int NumberOfTorches, double Pitch,
		double XMatrix, double YMatrix, double Angle);

	[DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern int NEndLayoutInput();

	[DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern int NAutoSeqParts();

	// Function to retrieve sequenced parts.
	[DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern int NInqSequencedPart(ref int Identifier);

	// Retrieves last sequenced part info
	[DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern int NInqLastSequencedPart(ref int Identifier);

	/// <summary>
	/// Listed apart from the parameter setters below, which are named option switches such as the
	/// quick generation, mirroring, thermal distance and large-part cutoff settings.
	/// </summary>
	[DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern int NCloseAutoSeq();

	[DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern int NSetQuickSeqGen(Bool ifQuickSeqGen);

	[DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern int NSetSeqByLeadEnts(Bool useLeadEnts);

	[DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern int NSetMirrorOptionForNestedPart(MirrorType ifMirror);

	[DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern int NSetCutWithMaxNoOfTorchesFirst(Bool CutWithMultiTorchFirst);

	[DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern int NSetThermalDistance(double Distance);

	[DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern int NSetCutLargePartsLater(Bool CutLargePartsLater);

	/// <summary>
	/// The value is passed through unchanged as a double, so any range or scale the percentage must
	/// follow is set by the native library.
	/// </summary>
	[DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern int NSetLargePartCutOffPercentage(double percent);
}
