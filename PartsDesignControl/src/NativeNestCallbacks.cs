/*
 * Cdecl delegate types for callbacks handed to native nesting code, and enums for planners,
 * progress codes, remnants and shear-nesting settings and errors. The prefixes FPtr, FPtrRect and
 * FPtrSN group the delegates into families, each with its own error, progress and result
 * callbacks. Every callback returns int to its native caller, and some receive another callback as
 * an argument.
 */
using System.Runtime.InteropServices;
using PartsDesignControl.Operation.Positioning.Nesting.Nestlib;

/// <summary>
/// Native code holds only a function pointer, so each delegate instance passed out must stay
/// referenced from managed code as long as native code may call it, or the garbage collector can
/// reclaim it.
/// </summary>
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate int FPtrErrorHandlerCB(NestingErrorType Identifier, NestErrorMessageType Type, WhomToInform WhomToInform, string ErrorMessage);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate int FPtrGeometryFromDwgCB(int Id, int Type, int Value, string Message);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate int FPtrNestedOrderResultCB(int TotalSheetTypesNested, int TotalSheetsNested);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate int FPtrNestedSheetResultCB(int MultipleSheets);

/// <summary>
/// The new-part callback receives an error-handler callback as an argument, so a callback travels
/// from native code back into managed code.
/// </summary>
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate int FPtrNewPartGeomHandleCB(string PartName, FPtrErrorHandlerCB cb);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate int FPtrNewSheetGeomHandleCB(string SheetName, FPtrErrorHandlerCB cb);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate int FPtrProgressFunctionCB(ProgressCallBack Progress, string TypeOfProgress);

/// <summary>
/// The buffer arrives as ref char with its length in BufSz; FPtrWriteOptDataCB has the same shape.
/// </summary>
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate int FPtrReadOptDataCB(ref char Buffer, uint BufSz);

/// <summary>
/// BufSize and RemainingBufSize are passed by reference, so the managed handler can write both back
/// to native code.
/// </summary>
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate int FPtrReadPartDataCB(string PartName, string PartDataId, ref char Buffer, ref int BufSize, ref int RemainingBufSize);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate int FPtrRectErrorHandlerCB(int Identifier, int ErrorType, string ErrorMessage);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate int FPtrRectNestedOrderResultCB(int TotalSheetTypesNested, int TotalSheetsNested);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate int FPtrRectNestedSheetResultCB(int SheetCount, double Utilization);

/// <summary>
/// Like FPtrNewPartGeomHandleCB, but hands over a FPtrRectPartHandleCB, whose parameters match
/// FPtrGeometryFromDwgCB.
/// </summary>
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate int FPtrRectNewPartGeomHandleCB(string PartName, FPtrRectPartHandleCB cb);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate int FPtrRectNewSheetCB(string SheetName, double Length, double Width, int Quantity);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate int FPtrRectPartHandleCB(int Id, int Type, int Value, string Message);

/// <summary>
/// Carries a part name, X and Y as double, and an integer Angle.
/// </summary>
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate int FPtrRectPartNestedCB(string PartName, double X, double Y, int Angle);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate int FPtrRectProgressCB(int Progress, string TypeOfProgress);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate int FPtrSNErrorHandlerCB(int Identifier, SNErrorType TypeofError, SNWhomToInform WhomtoInform, string ErrorMessage);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate int FPtrSNNestedOrderResultCB(int TotalSheetTypesNested, int TotalSheetsNested);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate int FPtrSNNestedSheetResultCB(int MultipleSheets);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate int FPtrSNProgressFunctionCB(ProgressCallBack Progress, string TypeOfProgress);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate int FPtrSequenceResultCB(int NoPartsSequenced);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate int FPtrWriteOptDataCB(ref char Buffer, uint BufSz);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate int FPtrWritePartDataCB(string PartName, string PartDataId, ref char Buffer, ref int BufSize, ref int RemainingBufSize);

/// <summary>
/// These enums sit in the global namespace, like the delegates above, so they need no using
/// directive.
/// </summary>
public enum IFMPlanner
{
    SEQUENCE_PLNR = 1,
    INVENTORY_PLNR = 2,
}

public enum IFMProgress
{
    PROGRESS_IFM_OTHER = 200,
    PROGRESS_IFM_UNDOSHEET = 201,
    PROGRESS_IFM_STTRIAL = 202,
    PROGRESS_IFM_ENDTRIAL = 203,
    PROGRESS_IFM_RESULTS = 204,
}

public enum RemnantConstraintType
{
    BY_RATIO = 0,
    BY_VALUE = 1,
}

public enum RemnantShapeType
{
    TRUE_SHAPE = 0,
    RECTANGULAR = 1,
    STEPPED = 2,
    CLEAN_CUT = 3,
}

public enum SNAccuracy
{
    NEST_FINE = 1,
    NEST_MEDIUM = 2,
    NEST_COARSE = 3,
}

/// <summary>
/// Codes come in blocks by hundreds: 1 to 5, then 201 to 210, 301 to 303, 401 to 402 and 501.
/// </summary>
public enum SNError
{
    SNERR_UNKNOWN_ERROR = 1,
    SNERR_LIB_CANT_OPEN = 2,
    SNERR_CANT_SET_PARAM = 3,
    SNERR_CANT_ADD_PART = 4,
    SNERR_ERROR_CB_NOT_REGISTERED = 5,
    SNERR_INCORRECT_ACCURACY_LEVEL = 201,
    SNERR_INCORRECT_OPTIMISATION_LEVEL = 202,
    SNERR_CUTTER_DIA_TOO_SMALL = 203,
    SNERR_CLEARANCE_TOO_SMALL = 204,
    SNERR_SHEAR_LENGTH_TOO_SMALL = 205,
    SNERR_SHEAR_WIDTH_TOO_SMALL = 206,
    SNERR_TRIMWIDTH_TOO_SMALL = 207,
    SNERR_INVALID_TRIMWIDTHS = 208,
    SNERR_INVALID_NESTDIRECTION = 209,
    SNERR_INVALID_NESTCORNER = 210,
    SNERR_SHEAR_PART_REPEATED = 301,
    SNERR_INCORRECT_PART_TYPE = 302,
    SNERR_INCORRECT_PART_INSTANCE = 303,
    SNERR_SHEAR_SHEET_REPEATED = 401,
    SNERR_BIG_SHEET = 402,
    SNERR_INCORRECT_SHEAR_CUT_NUMBER = 501,
}

/// <summary>
/// SHEARLIB_BREAK is -1, outside the positive severity values 1 to 4.
/// </summary>
public enum SNErrorType
{
    SHEARLIB_BREAK = -1,
    SNERR_TYPE_WARNING = 1,
    SNERR_TYPE_ERROR_RECOVERED = 2,
    SNERR_TYPE_FATAL_ERROR = 3,
    SNERR_TYPE_INTERNAL_ERROR = 4,
}

public enum SNNestingCorner
{
    SN_CORNER_LOWER_LEFT = 1,
    SN_CORNER_LOWER_RIGHT = 2,
    SN_CORNER_UPPER_RIGHT = 3,
    SN_CORNER_UPPER_LEFT = 4,
}

/// <summary>
/// SNAccuracy and this enum both define NEST_MEDIUM as 2; they are separate types, so the names
/// don't clash.
/// </summary>
public enum SNOptimizationLevel
{
    NEST_NONE = 0,
    NEST_LOW = 1,
    NEST_MEDIUM = 2,
    NEST_FULL = 3,
}

/// <summary>
/// SNERR_INFO_ALL is 3, numerically SNERR_INFO_DEVELOPER | SNERR_INFO_USER (1 | 2).
/// </summary>
public enum SNWhomToInform
{
    SNERR_INFO_DEVELOPER = 1,
    SNERR_INFO_USER = 2,
    SNERR_INFO_ALL = 3,
}
