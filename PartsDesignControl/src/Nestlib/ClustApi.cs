/*
 * Declares bindings that define clusters of elements and tune how n64dll.dll pairs and groups
 * them. NStartCluster opens a named cluster, and NAddClusterElement places elements in it by name,
 * type, position and angle. NEndCluster closes the cluster. The Info calls and the type, mirror
 * and geometry setters attach settings by cluster or element name. The Set and Inq functions with
 * matching suffixes write and read integer tuning values. They return void, so only the Inq
 * read-back shows what the library holds. Strings marshal as ANSI by default.
 */
using System.Runtime.InteropServices;
using PartsDesignControl.Operation.Positioning.Nesting.Nestlib;

namespace Nestlib;

public class ClustApi
{
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NStartCluster(string ClusterName, ClusterType ClusterType, Bool IfDisintegrate, Bool IfCommonPunch, Bool IfCommonEdge );
    
    /// <summary>
    /// No cluster name is passed, so the element joins whichever cluster NStartCluster most
    /// recently opened on the native side.
    /// </summary>
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NAddClusterElement(string ElementName, int ElementType, double XPos, double YPos, double Angle);
    
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NEndCluster( );
    
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NSetClusterType(string ClusterName, ClusterType ClusterType);
    
    /// <summary>
    /// A double[] marshals as a pointer to its first element with no length attached, so size is
    /// the only count the native side sees and must not exceed angList.Length.
    /// </summary>
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NDefineClusterAngleList(int size, double[] angList);

    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NAddClusterInfo(string ClusterName, double StepAngle, GrainDirection GrainDirection, int Priority, FitType TypeOfFit, Bool IfCommonFlame);
    
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NAddPairInfo(string ClusterName, double StepAngle, GrainDirection GrainDirection, int Priority, FitType TypeOfFit);
    
    /// <summary>
    /// Unlike NAddClusterInfo, the common-edge and common-punch flags here are plain ints, not
    /// Bool. MatrixLength and MatrixWidth give the grid of the named element.
    /// </summary>
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NAddMatrixInfo(string ClusterName, double StepAngle, int Priority, FitType TypeOfFit, int CommEdgeFlag, int CommonPunchFlag, string ElementName, int MatrixLength, int MatrixWidth);

    /// <summary>
    /// This setter and the four after it return void, so a bad value cannot be reported through a
    /// return code. Reading back with the matching NInq function is the only check available.
    /// </summary>
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern void NSetOverlapPairJumpStep(int JumpStep);
    
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern void NSetOverlapPairCutOffPercentValue(int CutOffPercent);
    
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern void NSetHVPairCutOffPercentValue(int CutOffPercent);
    
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern void NSetOverlap_HV_Util_Diff_CutOffPercent(int CutOffPercent);
    
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern void NSetPart_Material_Util_CutOff(int CutOffPercent);

    /// <summary>
    /// Each NInq function writes the current native value into its ref int. The caller must still
    /// assign the variable first, as ref requires.
    /// </summary>
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern void NInqOverlapPairJumpStep(ref int JumpStep);
    
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern void NInqOverlapPairCutOffPercentValue(ref int CutOffPercent);
    
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern void NInqHVPairCutOffPercentValue(ref int CutOffPercent);
    
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern void NInqOverlap_HV_Util_Diff_CutOffPercent(ref int CutOffPercent);
    
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern void NInqPart_Material_Util_CutOff(ref int CutOffPercent);
    
    /// <summary>
    /// Takes no cluster name, so the setting applies to native state rather than to one named
    /// cluster.
    /// </summary>
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NSetClusterUnifiedGeometry(Bool ifUnifiedGeometry);
    
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NDwgElementNameInUDCProfile(string UDCElementName);
    
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NSetClusterPreferCommonEdge(Bool ifCommonEdgePrefer);

    /// <summary>
    /// Addresses a single element by name, so mirroring is set per element rather than per cluster.
    /// </summary>
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NSetIfMirrorElement(string ElementName, Bool ifMirror);
}
