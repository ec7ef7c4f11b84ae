/*
 * Operation enums for radius units, text case, text path shape, weeding line direction and nesting
 * rotation, plus the nesting library's rotation method, boolean, path optimization, callback ids
 * and calling process.
 */
namespace PartsDesignControl.Operation
{
    /// <summary>
    /// Percent is 0 and so the default; the other three are length units.
    /// </summary>
    public enum RadiusModeType
    {
        Percent = 0,
        Millimeters = 1,
        Centimeters = 2,
        Inches = 3,
    }
}

namespace PartsDesignControl.Operation.Font
{
    public enum CaseTransform
    {
        None = 0,
        Upper = 1,
        Lower = 2,
        Title = 3,
    }

    public enum TextPathShape
    {
        None = 0,
        Arc = 1,
        Wave = 2,
        Ellipse = 3,
        Bridge = 4,
        Slant = 5,
    }

    /// <summary>
    /// Both is 2, not Horizontal | Vertical (0 | 1 = 1), so it must be compared by equality, not
    /// tested as bits.
    /// </summary>
    public enum WeedingLineDirection
    {
        Horizontal = 0,
        Vertical = 1,
        Both = 2,
    }
}

namespace PartsDesignControl.Operation.Positioning.Nesting
{
    public enum NestingRotationType
    {
        None = 0,
        Free = 1,
        Restricted = 2,
    }
}

namespace PartsDesignControl.Operation.Positioning.Nesting.Nestlib
{
    public enum AngleRotationMethodType
    {
        ROT_ANGLE_METHOD_STEP = 0,
        ROT_ANGLE_METHOD_ANGLE_LIST = 1,
        ROT_ANGLE_METHOD_FREE = 2,
    }

    /// <summary>
    /// TRUE is 1 and FALSE is 0, kept as enum integers rather than a C# bool.
    /// </summary>
    public enum Bool
    {
        TRUE = 1,
        FALSE = 0,
    }

    public enum CPGPathOptimizationOption
    {
        NO_OPTIMISATION = 0,
        OPTIMISATION = 1,
        AUTO_OPTIMISATION = 2,
    }

    public enum CallBack
    {
        NEST_ERROR_HANDLER_CB = 1,
        NEST_PROGRESS_FUNCTION_CB = 2,
        NEST_NEW_PART_GEOM_HANDLE_CB = 3,
        NEST_NEW_SHEET_GEOM_HANDLE_CB = 4,
        NEST_SET_NESTED_SHEET_RESULT_CB = 5,
        NEST_SET_NESTED_ORDER_RESULT_CB = 6,
        /// <summary>
        /// NEST_SET_SEQUENCE_RESULT_CB shares 6 with NEST_SET_NESTED_ORDER_RESULT_CB, so the two
        /// compare equal and ToString may give either name.
        /// </summary>
        NEST_SET_SEQUENCE_RESULT_CB = 6,
        NEST_CLUSTER_LEAD_GEOM_HANDLE_CB = 7,
        NEST_SET_READ_PART_DATA_CB = 8,
        NEST_SET_WRITE_PART_DATA_CB = 9,
    }

    public enum CallingProcessId
    {
        NEST_APP32 = 1,
        NEST_DLL16 = 2,
        NEST_GTDLL = 3,
    }
}
