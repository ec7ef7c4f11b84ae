using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace PartsDesignControl
{
    /// <summary>
    /// The drawing control. It holds a Drawing and shows it (zoom, camera, rulers, grid); the host runs
    /// operations on it by name and the current tool gets the mouse and the keys. World units are inches,
    /// y upwards; the camera is the world point at the control's top left corner.
    /// </summary>
    public partial class PartsDesignControl : UserControl, DrawingSettings
    {
        /// <summary>Screen pixels per world unit at zoom 1.</summary>
        public const float ScreenToWorldFactor = 96f;

        /// <summary>World units per screen pixel at zoom 1.</summary>
        public const float WorldToScreenFactor = 1f / ScreenToWorldFactor;

        /// <summary>The unit the rulers, the grid and measurements show.</summary>
        public enum RulerType
        {
            Inches,
            Centimeters,
        }

        private readonly Drawing mDrawing;
        private readonly Colorizer mColorizer = new Colorizer(null);
        private readonly HashSet<DrawingModes> mDrawingModes = new HashSet<DrawingModes> { DrawingModes.DrawRulers, DrawingModes.DisplayHiddenEntities };
        private readonly Dictionary<string, DrawingItem> mRegisteredDrawingItems = new Dictionary<string, DrawingItem>();
        private readonly Dictionary<int, Coverage> mCoverages = new Dictionary<int, Coverage>();
        private float mZoom = 1f;
        /// <summary>
        /// The camera starts one ruler width, in world units, left of x = 0. At zoom 1 the world
        /// origin then sits just right of the left ruler.
        /// </summary>
        private PointF mCameraPoint = new PointF(-RulerSize / ScreenToWorldFactor, 0);
        private bool mZoomedIn;
        private decimal mPerimeter;
        private decimal mWrapEdgeLength;
        private Selection mClipboardBuffer;
        private PositionTransformMode mArtworkLayoutMode = PositionTransformMode.Entity;
        private readonly RulerType mRulerType = RulerType.Inches;
        private readonly VertexType mWrapDirection = VertexType.CurveWrapOutward;
        private readonly CurveStyles mCurveStyle = CurveStyles.Smooth;
        private RectangleF mUnnestedItemsBounds = RectangleF.Empty;

        public event NotifyUserHandler UserNotified;
        public event ChangedArtworkModeHandler ArtworkLayoutModeChanged;
        public event SelectionChangedEvent SelectionChanged;
        public event StringEventHandler HistoryChanged;

        public PartsDesignControl()
        {
            mDrawing = new Drawing(this);
            mDrawing.CommandStack.HistoryChanged += OnHistoryChanged;
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
            // This leaves mCurrentTool set for the mouse and key handlers, which call it without a
            // null check. If "New Pointer" were not an operation name, the constructor would throw
            // ArgumentException.
            SetCurrentTool("New Pointer");
        }

        public Drawing GetDrawing() { return mDrawing; }

        public float GetZoom() { return mZoom; }

        public void SetZoom(float zoom) { mZoom = zoom; Invalidate(); }

        public void SetZoomedIn(bool value) { mZoomedIn = value; }

        public bool GetZoomedIn() { return mZoomedIn; }

        public PointF GetCameraPoint() { return mCameraPoint; }

        public void SetCameraPoint(PointF c) { mCameraPoint = c; Invalidate(); }

        /// <summary>The visible part of the world: left, top (the camera), width and height.</summary>
        public RectangleF GetWindowSize()
        {
            // Size in world units is pixels divided by (zoom × dpi). For example, 960 pixels at
            // zoom 2 and 96 dpi is 5 inches.
            return new RectangleF(mCameraPoint.X, mCameraPoint.Y, ClientSize.Width / (mZoom * mDpi.Width), ClientSize.Height / (mZoom * mDpi.Height));
        }

        /// <summary>The visible part of the world as a rectangle with Top the lowest y.</summary>
        public RectangleF GetCanvas()
        {
            RectangleF w = GetWindowSize();
            // Y grows upwards, so the camera's y is the top edge and the canvas reaches Height
            // below it.
            return new RectangleF(w.X, w.Y - w.Height, w.Width, w.Height);
        }

        public PointF GetCenter()
        {
            RectangleF c = GetCanvas();
            return new PointF(c.X + c.Width / 2, c.Y + c.Height / 2);
        }

        /// <summary>The width of the left ruler and the height of the top one, in pixels (none when rulers are off).</summary>
        public PointF GetRulerOffset()
        {
            return IsDrawingMode(DrawingModes.DrawRulers) ? new PointF(RulerSize, RulerSize) : PointF.Empty;
        }

        public float GetScrollBarOffset() { return VScroll ? SystemInformation.VerticalScrollBarWidth : 0; }

        public RulerType GetRulerType() { return mRulerType; }

        /// <summary>The snap grid: a quarter inch, or half a centimetre.</summary>
        public SnapGrid GetGrid()
        {
            float spacing = GetGridSpacing();
            return new SnapGrid(spacing, spacing, PointF.Empty);
        }

        private float GetGridSpacing()
        {
            // Half a centimetre expressed in inches (about 0.19685), so the grid stays in world
            // inches in both unit systems.
            return mRulerType == RulerType.Inches ? 0.25f : 0.5f / 2.54f;
        }

        /// <summary>One screen pixel in world units.</summary>
        public float GetLineWidth() { return 1f / (mZoom * mDpi.Width); }

        /// <summary>
        /// The marker shrinks in world units as zoom grows, so it keeps the same size on screen.
        /// </summary>
        public float GetVertexSize() { return 0.05f / mZoom; }

        /// <summary>An arrow key moves the selection one screen pixel.</summary>
        public float GetNudgeIncrement() { return GetLineWidth(); }

        public void SetPerimeter(decimal value) { mPerimeter = value; }

        public decimal GetPerimeter() { return mPerimeter; }

        public void SetWrapEdgeLength(decimal value) { mWrapEdgeLength = value; }

        public decimal GetWrapEdgeLength() { return mWrapEdgeLength; }

        public VertexType GetWrapDirection() { return mWrapDirection; }

        public CurveStyles GetCurveStyle() { return mCurveStyle; }

        public Colorizer GetColorizer() { return mColorizer; }

        public Selection GetClipboardBuffer() { return mClipboardBuffer; }

        public void SetClipboardBuffer(Selection s) { mClipboardBuffer = s; }

        /// <summary>The coverages that LookupCoverage and GetCoverage find by id.</summary>
        public void SetCoverages(IEnumerable<Coverage> coverages)
        {
            // The previous set is dropped entirely, so ids that are not in the new list give null.
            mCoverages.Clear();
            foreach (Coverage c in coverages)
                mCoverages[c.Id] = c;
            Invalidate();
        }

        public Coverage GetCoverage(int Id)
        {
            return mCoverages.TryGetValue(Id, out Coverage c) ? c : null;
        }

        public string LookupCoverage(int Id)
        {
            return GetCoverage(Id)?.CoverageName;
        }

        /// <summary>"Part n" for the drawing's n-th entity (front to back, group members in order).</summary>
        public string GetEntityFallbackLabel(Entity e)
        {
            int n = 0;
            foreach (DrawingItem di in mDrawing)
            {
                foreach (DrawingItem item in di.GetEditables())
                {
                    // Only entities raise n, and group members are counted in order. An entity not
                    // in the drawing gives null.
                    if (item is Entity)
                        n++;
                    if (item == e)
                        return "Part " + n;
                }
            }
            return null;
        }

        /// <summary>"Group n" for an entity in the drawing's n-th group (front to back), or null.</summary>
        public string GetEntityGroupLabel(Entity e)
        {
            int n = 0;
            foreach (DrawingItem di in mDrawing)
            {
                // Only top-level groups are numbered, so an entity outside any group gives null.
                if (!(di is Group g))
                    continue;
                n++;
                if (g.GetEditables().Contains(e))
                    return "Group " + n;
            }
            return null;
        }

        public PositionTransformMode GetArtworkLayoutMode() { return mArtworkLayoutMode; }

        public void SetArtworkLayoutMode(PositionTransformMode mode)
        {
            mArtworkLayoutMode = mode;
            ArtworkLayoutModeChanged?.Invoke(this, new ChangedArtworkModeArgs(mode));
            Invalidate();
        }

        public bool IsDrawingMode(DrawingModes m) { return mDrawingModes.Contains(m); }

        public void SetDrawingMode(DrawingModes m) { ChangeDrawingModeState(m, true); }

        public void UnSetDrawingMode(DrawingModes m) { ChangeDrawingModeState(m, false); }

        public void ToggleDrawingMode(DrawingModes m) { ChangeDrawingModeState(m, !IsDrawingMode(m)); }

        public void SetDrawingModes(params DrawingModes[] modes)
        {
            foreach (DrawingModes m in modes)
                SetDrawingMode(m);
        }

        public void UnSetDrawingModes(params DrawingModes[] modes)
        {
            foreach (DrawingModes m in modes)
                UnSetDrawingMode(m);
        }

        public void ChangeDrawingModeState(DrawingModes m, bool state)
        {
            // The set makes adding a present mode or removing an absent one harmless. The control
            // repaints either way.
            if (state)
                mDrawingModes.Add(m);
            else
                mDrawingModes.Remove(m);
            Invalidate();
        }

        /// <summary>
        /// Registering under a name already in use replaces the old item.
        /// </summary>
        public void RegisterDrawingItem(string name, DrawingItem di) { mRegisteredDrawingItems[name] = di; }

        public void UnregisterDrawingItem(string name) { mRegisteredDrawingItems.Remove(name); }

        public DrawingItem GetRegisteredDrawingItem(string name)
        {
            return mRegisteredDrawingItems.TryGetValue(name, out DrawingItem di) ? di : null;
        }

        /// <summary>Where the items that did not fit the nesting lie; shown in DisplayUnnestedIndicator mode.</summary>
        public void SetUnnestedItemsBounds(RectangleF bounds) { mUnnestedItemsBounds = bounds; Invalidate(); }

        public void ClearUnnestedItemsBounds() { SetUnnestedItemsBounds(RectangleF.Empty); }

        public RectangleF GetUnnestedItemsBounds() { return mUnnestedItemsBounds; }

        public void FireDrawingChanged() { Invalidate(); }

        public void FireSelectionChangedEvent()
        {
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(null, true));
        }

        public void NotifyUser(string message, bool isCritical)
        {
            UserNotified?.Invoke(this, new NotifyUserArgs(message, isCritical));
        }

        /// <summary>The current tool hears of each change of the history, then the host.</summary>
        private void OnHistoryChanged(object sender, HistoryEventArgs args)
        {
            // The null check covers a history change that happens before the first tool is set.
            mCurrentTool?.HistoryNotify(args.Command, args.Type);
            HistoryChanged?.Invoke(this, args);
            Invalidate();
        }
    }
}
