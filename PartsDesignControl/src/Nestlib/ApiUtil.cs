/*
 * Declares static bindings to functions exported by the native library n64dll.dll, each using the
 * C calling convention. The class keeps no managed state; callers pass plain values in and receive
 * numeric results through ref parameters, which give the native code the address of the caller's
 * variable.
 */
using System.Runtime.InteropServices;
using PartsDesignControl.Operation.Positioning.Nesting.Nestlib;

namespace Nestlib;

public class ApiUtil
{
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NPartUtilityStart();

    /// <summary>
    /// With no CharSet set, both names are marshalled as null-terminated ANSI strings.
    /// </summary>
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NPartSetPartNames(string Part1Name, string Part2Name);
    
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NPartCheckPartInPart(ref int Result);
    
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NPartCheckPartInPart2(ref int Result);
    
    /// <summary>
    /// The enum argument crosses the boundary as its underlying integer value.
    /// </summary>
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NPartCheckMinimumDistance(MinimumDistanceType Type, ref double Result);
    
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]  
    public static extern int NPartCheckMinimumDistanceWithPoints(MinimumDistanceType Type, ref double Result, ref double FirstPointXCoord, ref double FirstPointYCoord, ref double SecondPointXCoord, ref double SecondPointYCoord);

    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NPartCheckMinimumDistanceAlongAngle(double Angle, ref double Result, ref double FirstPointXCoord, ref double FirstPointYCoord, ref double SecondPointXCoord, ref double SecondPointYCoord);

    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NPartGetPartAreas(string PartName, ref double TotalArea, ref double NetArea, ref double Perimeter);

    /// <summary>
    /// Unlike the other bindings, this one returns nothing, so the caller gets no status code from
    /// it.
    /// </summary>
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern void NPartUtilityEnd();

}
