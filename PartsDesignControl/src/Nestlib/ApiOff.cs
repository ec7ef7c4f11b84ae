/*
 * Declares static bindings to offset routines exported by n64dll.dll, all called with the cdecl
 * convention. Each method binds to the native export of the same name. Each returns an int status
 * from the native side. Results come back through ref parameters, which marshal as pointers the
 * native code writes into. The names pair NOffsetStart with NOffsetEnd and NOffsetProfileStart
 * with NOffsetProfileEnd around the inquiry calls, but the declarations enforce no order, so
 * callers must keep the sequence the library expects.
 */
using System.Runtime.InteropServices;
using PartsDesignControl.Operation.Positioning.Nesting.Nestlib;

namespace Nestlib;

public class ApiOff
{
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NOffsetStart( );
    
    /// <summary>
    /// The two flags use the Bool type rather than C# bool, so they cross the boundary in that
    /// type's own layout instead of bool's default four-byte marshaling.
    /// </summary>
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NOffsetProfileStart(Bool IfClosedProfile, double OffsetDistance, OffsetDirection OffsetDirection, CornerType CornerType, Bool IfRemoveLoops);
    
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NOffsetProfileEnd( );
    
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NOffsetSingleProfile( );
    
    /// <summary>
    /// TotalProfiles is the count a caller loops over when passing ProfileNumber to the per-profile
    /// inquiries that follow.
    /// </summary>
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NOffsetInqTotalProfs( ref int TotalProfiles );
    
    /// <summary>
    /// The arguments are ref rather than out, so C# requires the caller to assign TotalEntities and
    /// both flags before the call, even though the native side fills them.
    /// </summary>
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NOffsetInqTotalEntities(int ProfileNumber, ref int TotalEntities, ref Bool IfSameStartPoint, ref Bool IfSameSense);
    
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NOffsetInqEntityType(int ProfileNumber, int EntityNumber, ref int EntityType);
    
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NOffsetInqLine(int ProfileNumber, int EntityNumber, ref double XCoodStart, ref double YCoodStart, ref double XCoodEnd, ref double YCoodEnd);
    
    /// <summary>
    /// An arc comes back as centre, start point and included angle, with no end point, so a caller
    /// derives the end by sweeping the start about the centre by IncludedAngle.
    /// </summary>
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NOffsetInqArc(int ProfileNumber, int EntityNumber, ref double XCoodCentre, ref double YCoodCentre, ref double XCoodStart, ref double YCoodStart, ref double IncludedAngle);
    
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NOffsetInqCircle(int ProfileNumber, int EntityNumber, ref double XCoodCentre, ref double YCoodCentre, ref double Radius);
    
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NOffsetEnd( );
    
    /// <summary>
    /// No profile or entity index is passed, so which geometry is measured depends on native state
    /// left by earlier calls.
    /// </summary>
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NProfileProperty(ref double Area, ref double Perimeter, ref double XCoodCG, ref double YCoodCG);

}
