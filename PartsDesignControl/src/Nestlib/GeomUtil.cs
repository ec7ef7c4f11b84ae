/*
 * Declares bindings for building and reading drawing geometry in n64dll.dll. Building runs through
 * Start and End pairs for geometry, primitives, profiles, closed and punch profiles, lead-ins,
 * grid points, queue profiles and pierce points. Between those pairs, NDwgAddLine, NDwgAddArc and
 * NDwgAddCircle add entities. The add calls name no target, so the native library holds the
 * current geometry between calls. Reading opens with NDwgStartGetGeom and NDwgStartGetGeomProfile,
 * which returns a profile count and extents. Per-profile and per-entity getters follow, then the
 * matching End calls. The declarations enforce none of this nesting.
 */
using System.Runtime.InteropServices;
using PartsDesignControl.Operation.Positioning.Nesting.Nestlib;

namespace Nestlib;

public class GeomUtil
{
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NDwgGeomStart();

    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NDwgPrimsStart();
    
    /// <summary>
    /// IfArrangeProfiles uses the Bool type, not C# bool, so it marshals in that type's layout.
    /// </summary>
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NDwgProfsStart(Bool IfArrangeProfiles );
    
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NDwgIncrementStart( );
    
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NDwgIncrementEnd( );
    
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NDwgGridPointsStart();
    
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NDwgGridPointsEnd();
    
    /// <summary>
    /// The three arrays are parallel: index i of each gives one point's X, Y and angle. Only
    /// pointers cross the boundary, so every array must hold at least arraySize elements.
    /// </summary>
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NDwgAddGridPoints(int arraySize, double[] arrayXCood, double[] arrayYCood,  double[] arrayAngle);

    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NDwgPunchProfsStart();
    
    /// <summary>
    /// ProfileType classifies the closed profile that the following add calls build until
    /// NDwgClosedProfEnd.
    /// </summary>
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NDwgClosedProfStart(ProfileType ProfileType);
    
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NDwgClosedPunchProfStart();
    
    /// <summary>
    /// Lead-ins reuse the ProfileType type for their kind and take an Angle alongside it.
    /// </summary>
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NDwgLeadinsStart(ProfileType LeadinType, double Angle);
    
    /// <summary>
    /// No profile is named, so the new diameter applies to whatever native state is current when it
    /// is called.
    /// </summary>
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NDwgChangeCutterDia(double CutterDiameter);
    
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NDwgAddLine(double StartPointX, double StartPointY, double EndPointX, double EndPointY);
    
    /// <summary>
    /// An arc is given as centre, start point and included angle, matching the shape the offset and
    /// geometry readers return.
    /// </summary>
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NDwgAddArc(double CentreX, double CentreY, double StartX, double StartY, double IncludedAngle);
    
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NDwgAddCircle(double CentreX, double CentreY, double Radius);
    
    /// <summary>
    /// Entity type, extension and offset are passed as bare ints and doubles, and they refer to no
    /// entity index. They act on the native side's current entity.
    /// </summary>
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NDwgAddEntityType (int entityType);
    
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NDwgAddEntityExtension(int entityType, double entityExtension);
    
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NDwgAddEntityOffset(double entityOffset);

    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NDwgPrimsEnd();
    
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NDwgProfsEnd( );
    
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NDwgPunchProfsEnd( );
    
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NDwgClosedProfEnd( );
    
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NDwgClosedPunchProfEnd( );
    
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NDwgLeadinsEnd( );
    
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NDwgGeomEnd( );

    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NDwgStartGetGeom();
    
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NDwgEndGetGeom( );
    
    /// <summary>
    /// GeomName marshals as ANSI text. NoProfiles and the lower-left and upper-right extent corners
    /// are written back. NoProfiles bounds the ProfileIndex used in the getters that follow.
    /// </summary>
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NDwgStartGetGeomProfile( string GeomName, ProfileSubType ProfileSubType, ref int NoProfiles, ref double ExtLLX, ref double ExtLLY, ref double ExtURX, ref double ExtURY);
    
    /// <summary>
    /// Profile type comes back as a raw int here, although ProfileType is used for input elsewhere.
    /// NoEntities bounds EntityIndex for this profile.
    /// </summary>
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NDwgGetGeomProfileEntities( int ProfileIndex, ref int ProfileType, ref int NoEntities );
    
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NDwgGetLeadProfileAngle( int ProfileIndex, ref double LeadAngle );
    
    /// <summary>
    /// The returned EntityType is what a reader has to inspect before choosing among the line, arc
    /// and circle getters below, since each expects a different set of outputs.
    /// </summary>
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NDwgGetGeomProfileEntityType( int ProfileIndex, int EntityIndex, ref int EntityType);
    
    /// <summary>
    /// Indexed by grid list and point rather than by profile and entity, so grid points are read on
    /// their own indices.
    /// </summary>
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NDwgGetGeomProfileGridPoint( int GridListIndex, int GridPointIndex, ref double XCood, ref double YCood, ref double GridAng);
    
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NDwgGetGeomProfileEntityLine( int ProfileIndex, int EntityIndex, ref double StartX, ref double StartY, ref double EndX, ref double EndY);
    
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NDwgGetGeomProfileEntityArc( int ProfileIndex, int EntityIndex, ref double CentreX, ref double CentreY, ref double StartX, ref double StartY, ref double IncludedAngle);
    
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NDwgGetGeomProfileEntityCircle( int ProfileIndex, int EntityIndex, ref double CentreX, ref double CentreY, ref double radius);
    
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NDwgEndGetGeomProfile( );

    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NDwgClusterGeomStart( );
    
    /// <summary>
    /// Cluster lead-ins take the same ProfileType and angle arguments as NDwgLeadinsStart, inside
    /// the cluster geometry bracket.
    /// </summary>
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NDwgClusterLeadinsStart(ProfileType LeadinType, double Angle);
    
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NDwgClusterLeadinsEnd( );
    
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NDwgClusterGeomEnd( );
    
    /// <summary>
    /// PartName marshals as ANSI text. cb is handed to native code, which can call back into
    /// managed code while the call runs.
    /// </summary>
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NReadGeometryFromDwg(string PartName, FPtrGeometryFromDwgCB cb);

    /// <summary>
    /// The explicit EntryPoint equals the method name, so the binding is the same as the default.
    /// The same holds for the three queue-profile declarations below.
    /// </summary>
    [DllImport("n64dll.dll", EntryPoint = "NDwgQProfsStart", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NDwgQProfsStart();

    [DllImport("n64dll.dll", EntryPoint = "NDwgClosedQProfStart", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NDwgClosedQProfStart(ProfileType type);

    [DllImport("n64dll.dll", EntryPoint = "NDwgClosedQProfEnd", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NDwgClosedQProfEnd();
    
    [DllImport("n64dll.dll", EntryPoint = "NDwgQProfsEnd", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NDwgQProfsEnd();

    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NDwgSetCPGParams(double Acceleration, double FeedRate);

    /// <summary>
    /// Twist and dwell points share one shape: a position plus a DwellTime.
    /// </summary>
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NDwgAddTwistPoint(double TwistPointX, double TwistPointY, double DwellTime);

    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NDwgAddDwellPoint(double DwellPointX, double DwellPointY, double DwellTime);

    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NDwgPiercePointStart();

    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NDwgPiercePointEnd();
    
    /// <summary>
    /// Takes the profile type as a plain int, unlike NDwgClosedProfStart, which takes ProfileType.
    /// </summary>
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NDwgPiercePointProfStart(int PiercePointProfType);

    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NDwgPiercePointProfEnd();

    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NDwgSetPiercePointProfOffset(double ProfOffset);

    /// <summary>
    /// ifXYSpacing is an int flag rather than Bool. The two spacing values give separate X and Y
    /// distances.
    /// </summary>
    [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int NDwgAddPiercePoint(int ifXYSpacing, double PartSpacingInXDirection, double PartSpacingInYDirection);

}
