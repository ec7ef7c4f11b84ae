/*
 * Command contracts for editing code: ICommand pairs Execute with Unexecute and a description
 * string. The enums choose a preprocessing mode, a vertex continuity mode and a span segment kind,
 * and a static class holds the fixed tolerances used by wrap edge geometry.
 */
using System.Collections;
using System.Drawing;

namespace PartsDesignControl.Command
{
    public interface ICommand
    {
        void Execute();
        void Unexecute();
        string GetDescription();
    }

    public enum PreprocessMode
    {
        None = 0,
        Linearize = 1,
        RdpReduce = 2,
    }
}

namespace PartsDesignControl.Command.VariableGeometry
{
    /// <summary>
    /// AllSmooth, AllSharp and Symmetric are numbered 1 to 3, one higher than Smooth, Sharp and
    /// Symmetric in CurveStyles, so a numeric cast between the two enums does not pair equal names.
    /// </summary>
    public enum VertexContinuityMode
    {
        AutoDetect = 0,
        AllSmooth = 1,
        AllSharp = 2,
        Symmetric = 3,
    }
}

namespace PartsDesignControl.Command.VariableGeometry.TrailingEdge
{
    public interface ISubtractedEntityCreator
    {
        Entity GetEntity(ArrayList cuveList, DrawingSettings settings, PointF topLeft, PointF topRight);
        float GetCutLineY();
        bool CreatesHorizontalCutLine();
    }
}

namespace PartsDesignControl.Command.VariableGeometry.WrapEdge
{
    internal enum SpanSegmentKind
    {
        Line = 0,
        Curve = 1,
    }

    internal static class WrapEdgeTolerances
    {
        public const float FlattenTolerance = 0.002f;
        public const float SchneiderMaxError = 0.005f;
        public const float Kappa = 0.5522848f;
        public const int SelfIntersectionCleanupMinSamples = 50;
        public const float MicroSliceMaxChord = 0.15f;
        public const float Classification = 0.001f;
        public const float PreservedSnap = 0.005f;
        /// <summary>
        /// Equals PreservedSnap squared, 0.005 × 0.005 = 2.5e-05, so it matches a squared distance
        /// against the same 0.005 limit; change the two together.
        /// </summary>
        public const float PreservedSnapSq = 2.5e-05f;
        public const float SplitVerification = 0.1f;
        public const float MaxControlPointDisplacement = 0.0005f;
        public const float MergerMinT = 0.02f;
        public const float PreservedPosition = 0.001f;
        public const float MergerG1PositionTolerance = 0.00025f;
        public const float StraightnessRel = 0.015f;
        public const int MinPreviewSliceVerts = 4;
    }
}
