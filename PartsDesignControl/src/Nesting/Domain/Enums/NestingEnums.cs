/*
 * Domain enums for nesting jobs: cluster type, corner, direction, grain, fit, mirror mode, speed
 * and efficiency ratings, job stage, strategy type, optimizer trial set and part ordering. Every
 * value is explicit, so a stored or marshaled number keeps its member if members are reordered.
 */
namespace PartsDesignControl.Nesting.Domain.Enums
{
    public enum NestingClusterType
    {
        AutoVertical = 1,
        AutoHorizontal = 2,
        AutoBest = 3,
        UserDefined = 4,
        RectangularMatrix = 5,
        Grid = 6,
        AutoOverlap = 7,
        AutoNoPitch = 8,
        SingleGrid = 9,
        AutoStaggered = 10,
        BestOfAll = 11,
        ImprovedOverlap = 12,
        AdvancedOverlap = 13,
        AdvancedOverlap2 = 14,
    }

    /// <summary>
    /// LowerLeft to UpperLeft are 1 to 4, the same numbers and order as SNNestingCorner.
    /// </summary>
    public enum NestingCorner
    {
        LowerLeft = 1,
        LowerRight = 2,
        UpperRight = 3,
        UpperLeft = 4,
    }

    /// <summary>
    /// X and Y share 88 and 89 with Horizontal and Vertical in NestingGrainDirection, so a numeric
    /// cast between the two enums pairs them that way.
    /// </summary>
    public enum NestingDirection
    {
        X = 88,
        Y = 89,
    }

    public enum NestingEfficiencyCategory
    {
        Basic = 1,
        Good = 2,
        High = 3,
        VeryHigh = 4,
        Optimal = 5,
    }

    public enum NestingFitType
    {
        QuickestFit = 1,
        CenterOfGravityFit = 2,
        GridFit = 3,
        CG2Fit = 4,
        AdvancedGridFit = 5,
    }

    public enum NestingGrainDirection
    {
        None = 78,
        Horizontal = 88,
        Vertical = 89,
    }

    public enum NestingMirrorMode
    {
        None = 0,
        OriginalThenMirror = 1,
        MirrorHalfCount = 2,
        ForceMirror = 3,
        BestOriginalOrMirror = 4,
    }

    public enum NestingSpeedCategory
    {
        VeryFast = 1,
        Fast = 2,
        Medium = 3,
        Slow = 4,
        VerySlow = 5,
    }

    /// <summary>
    /// Stages count up from NotStarted at 0; Completed, Failed and Cancelled take the last three
    /// values, 7 to 9.
    /// </summary>
    public enum NestingStage
    {
        NotStarted = 0,
        Initializing = 1,
        AnalyzingParts = 2,
        ConfiguringSheet = 3,
        Nesting = 4,
        Optimizing = 5,
        ProcessingResults = 6,
        Completed = 7,
        Failed = 8,
        Cancelled = 9,
    }

    /// <summary>
    /// Numbered in blocks starting at 1, 10, 20, 30 and 40 with gaps between, so the values are not
    /// contiguous and can't serve as array indices.
    /// </summary>
    public enum NestingStrategyType
    {
        QuickNest = 1,
        CenterOfGravity = 2,
        CG2 = 3,
        GridFit = 10,
        AdvancedGrid = 11,
        HexagonalGrid = 12,
        GridFitOptimized = 13,
        AutoOverlap = 20,
        AutoBestXY = 21,
        StaggeredPair = 22,
        VerticalPair = 23,
        HorizontalPair = 24,
        UserDefinedCluster = 25,
        RectangularMatrix = 26,
        FullOptimizer = 30,
        ProgressiveOptimizer = 31,
        GridOptimizer = 32,
        TrueProgressiveOptimizer = 33,
        ExtendedFullOptimizer = 34,
        CountMaximizer = 35,
        NextGenMultiPart = 40,
        FastNextGen = 41,
    }

    /// <summary>
    /// Values match Nestlib.OptimizerTrialSet member for member (3, 4, 9, 13 to 20, 90), without
    /// its entry at 99.
    /// </summary>
    public enum OptimizerTrialSet
    {
        Sequence = 3,
        Random = 4,
        MultiPart = 9,
        Clustering = 13,
        NaturalAxis = 14,
        EnhancedFit = 15,
        NewHeuristics = 16,
        XYFit = 17,
        GridFit = 18,
        NestingDirection = 19,
        CornerOptimization = 20,
        Backtracking = 90,
    }

    public enum PartSequenceMethod
    {
        SortByArea = 1,
        SortByPerimeter = 2,
    }
}
