/*
 * Contracts for the drawing control: event delegate shapes, enums for curve style, drawing,
 * selection and transform modes, and interfaces through which other code reaches the current
 * drawing and its settings. DrawingSettings is the broad service for zoom, grid, canvas, tools,
 * clipboard, modes and named drawing items. VertexParent answers for the vertices it owns, and
 * IActiveDrawingProvider returns the drawing and settings now active.
 */
using System.Drawing;

namespace PartsDesignControl
{
    /// <summary>
    /// Each delegate follows the sender-plus-arguments event shape, with its own argument type.
    /// </summary>
    public delegate void ChangedArtworkModeHandler(object sender, ChangedArtworkModeArgs args);

    public delegate void ChangedStatusHandler(object sender, ChangedArgs args);

    public delegate void CurrentOperationChangedHandler(object sender, CurrentOperationChangedArgs args);

    public delegate void DisplayEventHandler(object sender, LongRunningProcessWarningDisplayEventArgs e);

    public delegate void NotifyUserHandler(object sender, NotifyUserArgs args);

    public delegate void OperationExecutedHandler(object sender, OperationExecutedArgs args);

    public delegate void SelectionChangedEvent(object sender, SelectionChangedEventArgs e);

    public delegate void StringEventHandler(object sender, HistoryEventArgs args);

    public delegate void UserInputHandler(object sender, UserInputArgs e);

    public enum CurveStyles
    {
        Smooth = 0,
        Sharp = 1,
        Symmetric = 2,
    }

    public enum DrawMode
    {
        Normal = 0,
        LabelOnly = 1,
        PhysicalOnly = 2,
    }

    /// <summary>
    /// Values run 1 to 18 with no zero and no power-of-two spacing, so modes can't be OR-ed
    /// together. DrawingSettings sets, clears and tests them one at a time or through params
    /// arrays, and default(DrawingModes) is an unnamed 0.
    /// </summary>
    public enum DrawingModes
    {
        DrawRulers = 1,
        SnapToGrid = 2,
        DisplayVerticies = 3,
        DisplaySegmentMarkings = 4,
        FillEntities = 5,
        DisplayNDE = 6,
        DisplayControlPoints = 7,
        DisplayCoverageLabels = 8,
        DisplayHiddenEntities = 9,
        SnapToGuidelines = 10,
        DisplayCoverageAbbreviations = 11,
        UnScaledFonts = 12,
        DisplayPasteBackVertices = 13,
        EditMode = 14,
        MoveGirdLine = 15,
        IsDesigner = 16,
        DisplayUnnestedIndicator = 17,
        RulersOnTop = 18,
    }

    /// <summary>
    /// Both is 3, numerically Artwork | Entity (1 | 2), though the enum is not marked as flags.
    /// </summary>
    public enum PositionTransformMode
    {
        None = 0,
        Artwork = 1,
        Entity = 2,
        Both = 3,
    }

    /// <summary>
    /// Members run row by row over a 3 × 3 grid, so value / 3 gives the row and value % 3 the
    /// column; MidRight = 5 gives row 1, column 2.
    /// </summary>
    public enum SelectionMovePoint
    {
        TopLeft = 0,
        TopCenter = 1,
        TopRight = 2,
        MidLeft = 3,
        MidCenter = 4,
        MidRight = 5,
        BotLeft = 6,
        BotCenter = 7,
        BotRight = 8,
    }

    public enum SelectionMoveType
    {
        /// <summary>
        /// Starts at 1, so an unset field holds 0, which matches neither member.
        /// </summary>
        Absolute = 1,
        Relative = 2,
    }

    public enum TSquareHitPart
    {
        None = 0,
        Corner = 1,
        PrimaryLine = 2,
        SecondaryLine = 3,
        PrimaryEndHandle = 4,
        SecondaryEndHandle = 5,
    }

    public enum TransformType
    {
        StandardTransform = 0,
        FlipTransform = 1,
    }

    /// <summary>
    /// Paired Get and Set methods mean implementations keep zoom, camera point, tool, clipboard and
    /// layout mode as state. Execute and ExecuteAsync take an operation name string and untyped
    /// arguments, so the compiler checks neither.
    /// </summary>
    public interface DrawingSettings
    {
        float GetZoom();
        void SetZoom(float zoom);
        string LookupCoverage(int Id);
        Coverage GetCoverage(int Id);
        VertexType GetWrapDirection();
        PointF GetRulerOffset();
        CurveStyles GetCurveStyle();
        Drawing GetDrawing();
        SnapGrid GetGrid();
        RectangleF GetCanvas();
        RectangleF GetWindowSize();
        float GetScrollBarOffset();
        void SetZoomedIn(bool value);
        bool GetZoomedIn();
        /// <summary>
        /// Perimeter and wrap edge length are decimal while geometry here is float, so a value
        /// crossing from float needs an explicit conversion.
        /// </summary>
        void SetPerimeter(decimal value);
        decimal GetPerimeter();
        void SetWrapEdgeLength(decimal value);
        decimal GetWrapEdgeLength();
        float GetVertexSize();
        float GetLineWidth();
        void SetCameraPoint(PointF c);
        PointF GetCameraPoint();
        PointF GetCenter();
        Selection GetClipboardBuffer();
        void SetClipboardBuffer(Selection s);
        void FireDrawingChanged();
        void Invalidate();
        void Execute(string Op, params object[] args);
        void ExecuteAsync(string op, params object[] args);
        float GetNudgeIncrement();
        Colorizer GetColorizer();
        void SetCurrentTool(string tool);
        void SetToPreviousTool();
        string GetCurrentTool();
        void NotifyUser(string message, bool isCritical);
        PositionTransformMode GetArtworkLayoutMode();
        void SetArtworkLayoutMode(PositionTransformMode mode);
        void SetDrawingMode(DrawingModes m);
        void SetDrawingModes(params DrawingModes[] modes);
        void UnSetDrawingMode(DrawingModes m);
        void UnSetDrawingModes(params DrawingModes[] modes);
        bool IsDrawingMode(DrawingModes m);
        void ToggleDrawingMode(DrawingModes m);
        void ChangeDrawingModeState(DrawingModes m, bool state);
        /// <summary>
        /// Items are stored and fetched by the name string, so the same name must be used to look
        /// one up or unregister it.
        /// </summary>
        void RegisterDrawingItem(string name, DrawingItem di);
        void UnregisterDrawingItem(string name);
        DrawingItem GetRegisteredDrawingItem(string name);
        void SetUnnestedItemsBounds(RectangleF bounds);
        void ClearUnnestedItemsBounds();
        RectangleF GetUnnestedItemsBounds();
        string GetEntityFallbackLabel(Entity e);
        string GetEntityGroupLabel(Entity e);
    }

    public interface DrawingSummary
    {
        RectangleF GetSelectionSize();
        CurveStyles GetCurveStyle();
        bool isRedoStackEmpty();
        bool isUndoStackEmpty();
    }

    public interface EntityLabelGenerator
    {
        string getString(Entity e, DrawingSettings d);
    }

    public interface IActiveDrawingProvider
    {
        Drawing GetActiveDrawing();
        DrawingSettings GetActiveDrawingSettings();
        void InvalidateActiveDrawing();
    }

    public interface ICustomizationProvider
    {
        /// <summary>
        /// Returns a nullable color, so callers must handle a null result for an id.
        /// </summary>
        System.Drawing.Color? GetColor(string colorId);
        float GetSizeValue(string sizeId, float defaultValue);
        void UpdateSize(string sizeId, float newValue);
        void SaveChanges();
    }

    public interface IInfluenceZone
    {
        PointF InfluencePoint(float x, float y);
    }

    public interface ITransformable
    {
        void Transform(System.Drawing.Drawing2D.Matrix m, TransformType t);
        PointF GetCenterPosition();
    }

    /// <summary>
    /// Control vertices are registered, unregistered and checked one at a time, and slopes are
    /// asked for per vertex.
    /// </summary>
    public interface VertexParent
    {
        void RegisterCP(ControlVertex cp);
        void UnregisterCP(ControlVertex cp);
        bool IsRegisteredCP(ControlVertex cp);
        PointF GetIncomingSlope(Vertex v);
        PointF GetOutgoingSlope(Vertex v);
        DrawingSettings GetDrawingSettings();
    }
}
