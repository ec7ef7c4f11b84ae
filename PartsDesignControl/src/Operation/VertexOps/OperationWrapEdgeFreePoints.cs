using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PartsDesignControl.Command;
using PartsDesignControl.Command.VariableGeometry;
using PartsDesignControl.DrawingItems;

namespace PartsDesignControl.Operation.VertexOps
{
    /// <summary>
    /// Two-click wrap span sizing picks actual points anywhere along the outline
    /// rather than snapping to the nearest existing vertex. Each pick is registered
    /// on the segment it lands on, or on a vertex when one lies within a small
    /// tolerance, and the resulting span is defined by its end positions.
    /// </summary>
    public class OperationWrapEdgeFreePoints : Operation
    {
        /// <summary>Click pick anywhere on the outline; the segment index plus
        /// parameter t on that segment plus the picked point's world coords.</summary>
        public sealed class FreePointPick
        {
            public Entity Entity { get; }
            /// <summary>
            /// For a vertex snap, SegmentIndex is the vertex index and T is 0. Otherwise it is the
            /// index in GetSegments order, and T is the projection parameter on that segment.
            /// </summary>
            public int SegmentIndex { get; }
            public float T { get; }
            public PointF Position { get; }

            public FreePointPick(Entity entity, int segmentIndex, float t, PointF position)
            {
                Entity = entity;
                SegmentIndex = segmentIndex;
                T = t;
                Position = position;
            }

            /// <summary>
            /// The entity is not carried into the endpoint; OutlineSpan takes it separately.
            /// </summary>
            public SpanEndpoint ToSpanEndpoint() => new SpanEndpoint(SegmentIndex, T, Position);
        }

        // Trace tag used to grep free-point pick messages out of the log.
        private const string TracePrefix = "[WrapEdge][FreePoints]";

        // Per-op pick state. The wrap panel drives the lifecycle via the
        // events below; this op only collects world-space clicks.
        private FreePointPick mFirstPick;
        /// <summary>
        /// mSecondPick is only set while mFirstPick is set. CommitFirstPick clears it, and the
        /// restore and second-commit paths require a first pick.
        /// </summary>
        private FreePointPick mSecondPick;

        // The marker draws at the exact pick positions, which can be mid-segment.
        // Edit mode is forced on and vertex display forced off for the duration
        // of the op; original states are restored in OnDeinitialize.
        private bool mWasEditMode;
        /// <summary>
        /// Edit mode may be turned on and vertex display may be turned off. Each is restored in
        /// OnDeinitialize only if this op changed it.
        /// </summary>
        private bool mWasDisplayingVertices;

        /// <summary>Drawing item rendered above the entity to mark current pick positions.</summary>
        private WrapEdgeFreePointMarkerItem mMarker;

        // Reverse-direction toggle state. Re-running FireSpanReady once per toggle
        // keeps the panel's participating set and snapshot current.
        private bool mReverseDirection;

        // Drag-to-edit state. ID of the pick currently being dragged (1 = first,
        // 2 = second, 0 = none). The drag is armed on MouseDown over a marker and
        // moves the corresponding pick along its entity's outline until MouseUp
        // commits the new position.
        private int mDragArmedPick;
        private bool mIsDragging;
        /// <summary>
        /// This holds the raw CurrentPoint at MouseDown. The drag threshold is converted to the
        /// same units before comparing.
        /// </summary>
        private PointF mDragStartWorld;

        // Pixel-space threshold a mouse must travel from MouseDown before a press
        // on a marker is treated as a drag instead of a normal click. Scaled with
        // zoom so the threshold stays ~3 screen pixels.
        private const float DragThresholdScreenPx = 3.0f;

        // Pixel-space pick radius for marker hits. Larger than the body-click
        // tolerance (8 px) for a generous grab target.
        private const float MarkerHitToleranceScreenPx = 14.0f;

        // Manual double-click detection; SystemInformation.DoubleClickTime reads OS policy.
        private DateTime mLastClickTime = DateTime.MinValue;
        /// <summary>
        /// MinValue means the first click never counts as the second half of a double-click.
        /// </summary>
        private PointF mLastClickWorld = PointF.Empty;

        // Entities tinted in OnInitialize, so the tint can be removed again on exit.
        private readonly List<Entity> mColoredEntities = new List<Entity>();

        /// <summary>
        /// Hook for surfaces (the wrap panel) that want operation-local status updates
        /// like "First point selected — click the second point" and
        /// "Selection reset — click the first point again."
        /// </summary>
        public Action<string> OnStatusMessage { get; set; }

        /// <summary>
        /// Fires every time both picks are populated, including re-picks and after a
        /// toggle of <see cref="mReverseDirection"/>. The panel uses this to refresh
        /// its participating set and clip depth without losing its activation.
        /// </summary>
        public Action<OutlineSpan> OnSpanReady { get; set; }

        /// <summary>
        /// Fires once at OnDeinitialize with the final picks and reverse flag so the
        /// host (the wrap tab) can persist them. Used so reopening the tab without
        /// applying still shows the user's previous selection.
        /// </summary>
        public Action<FreePointPick, FreePointPick, bool> OnSavePickState { get; set; }

        /// <summary>
        /// Fires when the operation has reset (the "Selection reset" branch). Host code
        /// can then deactivate any tab pipeline state that referenced the dropped
        /// selection rather than ping-ponging it through OnSpanReady.
        /// </summary>
        public Action OnSpanCleared { get; set; }

        /// <summary>
        /// Fires when a candidate pick is rejected (open outline, or the pick touches
        /// a "do not wrap" mark).
        /// </summary>
        public Action<WrapEdgeSkipReason> OnPickRejected { get; set; }

        public override OperationType Execute(params object[] args)
        {
            return OperationType.PersistentOperation;
        }

        public override void OnInitialize(MouseDragInfo m, DrawingSettings s, Drawing world)
        {
            mWasEditMode = s.IsDrawingMode(DrawingModes.EditMode);
            mWasDisplayingVertices = s.IsDrawingMode(DrawingModes.DisplayVerticies);

            // Force edit mode (E) so the user can plainly see the entity outline
            // and the interactive picking context is obvious; force DisplayVerticies
            // (V) off so the vertex markers don't compete with the wrap markers
            // about to render at the picked positions.
            if (!mWasEditMode)
            {
                s.SetDrawingMode(DrawingModes.EditMode);
            }
            if (mWasDisplayingVertices)
            {
                s.UnSetDrawingMode(DrawingModes.DisplayVerticies);
            }

            mMarker = new WrapEdgeFreePointMarkerItem { Display = true, World = world };
            world.AddDrawingItem(mMarker);

            // Color every operable entity with the selected-entity color so the user
            // can see the choice set without first hovering each one individually.
            // Colored entities are tracked so the tint can be removed on exit.
            try
            {
                // If tinting throws partway, the entities already tinted stay in mColoredEntities
                // and are still cleared on exit.
                var colorizer = s.GetColorizer();
                if (colorizer != null)
                {
                    var wrapColor = colorizer.GetSelectedEntityColor();
                    foreach (DrawingItem di in world.Editables)
                    {
                        foreach (DrawingItem sub in di.GetEditables())
                        {
                            if (sub is Entity ent)
                            {
                                colorizer.SetColor(ent.GetSelectionItem(), wrapColor);
                                mColoredEntities.Add(ent);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Non-fatal: the user can still pick.
            }

            OnStatusMessage?.Invoke("Click the first point anywhere on the outline.");
            base.OnInitialize(m, s, world);
        }

        /// <summary>
        /// Restores previously saved first/second picks and reverse-direction state.
        /// Skips FireSpanReady when only one pick is supplied.
        /// </summary>
        public void RestorePickState(FreePointPick first, FreePointPick second, bool reverse)
        {
            // Before OnInitialize and after OnDeinitialize there is no marker, so the call does
            // nothing and no state is restored.
            if (mMarker == null) return;

            if (first != null && second != null)
            {
                mFirstPick = first;
                mSecondPick = second;
                // The saved reverse flag is applied as-is rather than recomputed from the shortest
                // arc. Restored picks do not go through ClassifyPickRejection.
                mReverseDirection = reverse;
                mMarker.FirstPickPosition = first.Position;
                mMarker.SecondPickPosition = second.Position;
                FireSpanReady();
                OnStatusMessage?.Invoke("Tab ready — drag a point to adjust, then click Apply.");
            }
            else if (first != null)
            {
                mFirstPick = first;
                mMarker.FirstPickPosition = first.Position;
                OnStatusMessage?.Invoke("First point selected. Click the second point on the same entity.");
            }
            // No picks in state — leave everything in the default "Click the first point" mode.

            GetSettings()?.Invalidate();
        }

        /// <summary>
        /// Unlike the double-click reset, this does not raise OnSpanCleared. Status is only
        /// reported when settings are available.
        /// </summary>
        public void ResetPicks()
        {
            ResetAllPicks();
            DrawingSettings s = GetSettings();
            if (s != null)
            {
                OnStatusMessage?.Invoke("Click the first point anywhere on the outline.");
                s.Invalidate();
            }
        }

        public void RequestFlip()
        {
            // This does nothing until both picks exist.
            if (mFirstPick == null || mSecondPick == null) return;
            DrawingSettings s = GetSettings();
            if (s != null) ToggleReverseDirection(s);
        }

        public override void OnDeinitialize()
        {
            try
            {
                // This is saved before ResetAllPicks below clears the picks, and either pick may
                // be null. The finally block runs the cleanup even if the handler throws.
                OnSavePickState?.Invoke(mFirstPick, mSecondPick, mReverseDirection);
            }
            finally
            {
                if (mMarker != null)
                {
                    GetWorld()?.RemoveDrawingItem(mMarker);
                    mMarker = null;
                }
                ResetAllPicks();

                // Tinting was added in OnInitialize for every entity in the
                // world. Remove it from each tracked entity so the outline returns
                // to its original color once the user leaves this op.
                try
                {
                    var colorizer = GetSettings()?.GetColorizer();
                    if (colorizer != null)
                    {
                        foreach (Entity ent in mColoredEntities)
                            colorizer.RemoveColor(ent.GetSelectionItem());
                    }
                }
                catch (Exception)
                {
                }
                // This is cleared even if color removal failed, so the next OnInitialize starts
                // with an empty list.
                mColoredEntities.Clear();

                DrawingSettings s = GetSettings();
                if (s != null)
                {
                    // Only the modes changed in OnInitialize are put back.
                    if (!mWasEditMode)
                        s.UnSetDrawingMode(DrawingModes.EditMode);
                    if (mWasDisplayingVertices)
                        s.SetDrawingMode(DrawingModes.DisplayVerticies);
                }

                try { base.OnDeinitialize(); } catch (Exception) { }
            }
        }

        // -- Pick commit ----------------------------------------------------

        public override void MouseDown(DrawingSettings settings, Drawing world)
        {
            if (GetMouse().Button != MouseButtons.Left) return;
            // Drag interception only applies once both picks are committed (Tab
            // state) — otherwise the click falls through to MouseUp.
            if (mFirstPick == null || mSecondPick == null) return;

            float mx = GetMouse().CurrentPoint.X;
            float my = GetMouse().CurrentPoint.Y;
            // A drag is armed only on a marker hit. mIsDragging stays false until the pointer
            // passes the threshold in MouseMove.
            int hit = HitTestMarker(settings, mx, my);
            if (hit > 0)
            {
                mDragArmedPick = hit;
                mIsDragging = false;
                mDragStartWorld = new PointF(mx, my);
            }
        }

        public override void MouseMove(DrawingSettings settings, Drawing world)
        {
            if (mMarker == null) return;
            float mx = GetMouse().CurrentPoint.X;
            float my = GetMouse().CurrentPoint.Y;

            if (mDragArmedPick > 0 && !mIsDragging)
            {
                // Zoom is floored at 0.5, so the world threshold cannot grow without bound or
                // divide by zero as zoom nears 0. Example: at zoom 0.2 the floor gives 3 / (0.5 *
                // ScreenToWorldFactor), which is 6 / ScreenToWorldFactor world units.
                float zoom = Math.Max(settings.GetZoom(), 0.5f);
                float thresholdWorld = DragThresholdScreenPx / (zoom * PartsDesignControl.ScreenToWorldFactor);
                float ddx = mx - mDragStartWorld.X;
                float ddy = my - mDragStartWorld.Y;
                // Squared lengths are compared to avoid a square root.
                if (ddx * ddx + ddy * ddy > thresholdWorld * thresholdWorld)
                    mIsDragging = true;
            }

            if (mIsDragging)
            {
                FreePointPick candidate = ProjectMouseToOutline(settings, world, mx, my);
                // The moved pick must stay on the same entity as the other pick and pass the
                // rejection rules. Otherwise this move is ignored and the pick keeps its last
                // accepted position. mReverseDirection is not recomputed while dragging.
                FreePointPick target = mDragArmedPick == 1 ? mSecondPick : mFirstPick;
                if (candidate != null && target != null && candidate.Entity == target.Entity &&
                    ClassifyPickRejection(candidate) == null)
                {
                    if (mDragArmedPick == 1)
                    {
                        mFirstPick = candidate;
                        mMarker.FirstPickPosition = candidate.Position;
                    }
                    else
                    {
                        mSecondPick = candidate;
                        mMarker.SecondPickPosition = candidate.Position;
                    }
                    FireSpanReady();
                    settings.Invalidate();
                }
                // While dragging, the hover preview is not updated.
                return;
            }

            // Hover preview: only while still in the "armed for second pick" state.
            // Once both picks are committed (Tab state), the hover ghost is suppressed.
            if (mSecondPick != null)
            {
                if (mMarker.HoverPosition.HasValue)
                {
                    mMarker.HoverPosition = null;
                    settings.Invalidate();
                }
                return;
            }

            // Hover also shows before the first pick, and a miss clears it.
            FreePointPick pick = ProjectMouseToOutline(settings, world, mx, my);
            mMarker.HoverPosition = pick?.Position;
            settings.Invalidate();
        }

        public override void MouseUp(DrawingSettings settings, Drawing world)
        {
            if (GetMouse().Button != MouseButtons.Left) return;
            float mx = GetMouse().CurrentPoint.X;
            float my = GetMouse().CurrentPoint.Y;

            // The pick was already moved during MouseMove, so release only ends the drag.
            // Returning here also skips DetectDoubleClick, so a drag release is not recorded as a
            // click.
            if (mIsDragging)
            {
                mIsDragging = false;
                mDragArmedPick = 0;
                OnStatusMessage?.Invoke("Tab updated — drag again to fine-tune, or click Apply to commit.");
                return;
            }

            // If the press started on a marker but the user released without
            // exceeding the drag threshold, the click still goes through
            // DetectDoubleClick below. We clear the dragArmedPick record so a
            // stale ID can't leak into the next interaction.
            bool wasMarkerPress = mDragArmedPick > 0;
            mDragArmedPick = 0;

            // Double-click handler: a second click on the same spot reverses the
            // direction when it lands on the operative entity, otherwise it resets.
            if (DetectDoubleClick(settings, mx, my) && mFirstPick != null && mSecondPick != null)
            {
                if (IsClickInsideOperativeEntity(mx, my))
                {
                    ToggleReverseDirection(settings);
                    return;
                }

                // Double-click outside the operative entity (e.g. on a bystander
                // path or on empty canvas) resets the operation rather than
                // toggling.
                ResetAllPicks();
                // Handler exceptions are swallowed so the status message and redraw below still
                // happen.
                try { OnSpanCleared?.Invoke(); } catch (Exception) { }
                OnStatusMessage?.Invoke("Selection reset. Click the first point anywhere on the outline.");
                settings.Invalidate();
                return;
            }

            // A marker grab with no movement does not create a new pick.
            if (wasMarkerPress)
            {
                return;
            }

            FreePointPick pick = ProjectMouseToOutline(settings, world, mx, my);
            // Clicks further than 8 screen pixels from every outline are ignored.
            if (pick == null) return;

            // A completed pair is only reset manually. A pick on a different
            // entity replaces the first pick, making the new entity the
            // operative one.

            if (mFirstPick != null && mSecondPick != null)
            {
                // Don't commit over a completed pair.
                return;
            }

            if (mFirstPick == null)
            {
                CommitFirstPick(pick, settings);
                return;
            }

            if (pick.Entity != mFirstPick.Entity)
            {
                // If the new pick is rejected, the existing first pick stays and only
                // OnPickRejected reports it.
                if (CommitFirstPick(pick, settings))
                {
                    OnStatusMessage?.Invoke("Different entity selected — first point replaced. Click the second point on the same entity.");
                }
                return;
            }

            CommitSecondPick(pick, settings);
        }

        /// <summary>
        /// Classifies whether a freshly picked location would block the wrap.
        ///
        /// Picks on an open outline are rejected. A pick at a vertex is rejected when
        /// both its ingress and egress are "do not wrap" marks; any other pick is
        /// rejected when the egress of its segment's start vertex is such a mark.
        ///
        /// Internal so the planner can be reasoned about in isolation. Returns null if
        /// the pick is a clean target.
        /// </summary>
        internal static WrapEdgeSkipReason? ClassifyPickRejection(FreePointPick pick)
        {
            // A null pick or entity is not rejected here.
            if (pick?.Entity == null) return null;

            // An open shape's outline has no shortest arc — any "between" two picks is
            // ambiguous. Force the user to close the shape before wrap tooling will
            // accept their picks.
            if (!pick.Entity.IsClosed())
                return WrapEdgeSkipReason.OutlineNotClosed;

            // Vertex pick: blocked only if both sides of the vertex carry a
            // "do not wrap" mark.
            if (pick.T <= 0.0001f)
            {
                Vertex lead = pick.Entity.myVerticies[pick.SegmentIndex];
                if (OutlineSpan.IsNonWrappableMark(lead.IngressType) &&
                    OutlineSpan.IsNonWrappableMark(lead.EgressType))
                {
                    return WrapEdgeSkipReason.SpanTouchesWrapTag;
                }
                return null;
            }

            // Mid-segment or trailing pick: blocked when the segment's start vertex
            // has a non-wrappable egress mark.
            if (OutlineSpan.IsNonWrappableMark(pick.Entity.myVerticies[pick.SegmentIndex].EgressType))
                return WrapEdgeSkipReason.SpanTouchesWrapTag;

            return null;
        }

        private bool CommitFirstPick(FreePointPick pick, DrawingSettings settings)
        {
            // A rejected pick leaves both picks and the marker unchanged and returns false.
            WrapEdgeSkipReason? rejection = ClassifyPickRejection(pick);
            if (rejection != null)
            {
                OnPickRejected?.Invoke(rejection.Value);
                return false;
            }

            mFirstPick = pick;
            // Clearing the second pick keeps the rule that a second pick never exists without a
            // first.
            mSecondPick = null;
            if (mMarker != null)
            {
                mMarker.FirstPickPosition = pick.Position;
                mMarker.SecondPickPosition = null;
                mMarker.HoverPosition = null;
            }
            OnStatusMessage?.Invoke("First point selected. Click the second point on the same entity.");
            settings.Invalidate();
            return true;
        }

        private void CommitSecondPick(FreePointPick pick, DrawingSettings settings)
        {
            if (mFirstPick == null) return;

            WrapEdgeSkipReason? rejection = ClassifyPickRejection(pick);
            if (rejection != null)
            {
                OnPickRejected?.Invoke(rejection.Value);
                return;
            }

            mSecondPick = pick;

            // Every new second pick resets the direction to the shortest arc, dropping any earlier
            // flip.
            mReverseDirection = OutlineSpan.ShortestArcIsReverse(
                mFirstPick.Entity,
                mFirstPick.ToSpanEndpoint(),
                pick.ToSpanEndpoint());

            if (mMarker != null)
            {
                mMarker.SecondPickPosition = pick.Position;
                mMarker.HoverPosition = null;
            }

            FireSpanReady();
            OnStatusMessage?.Invoke("Tab ready — drag a point to adjust, then click Apply.");
            settings.Invalidate();
        }

        /// <summary>Test seams over the private pick-commit and toggle logic.</summary>
        internal bool CommitFirstPickForTest(FreePointPick pick, DrawingSettings settings)
        {
            return CommitFirstPick(pick, settings);
        }

        internal void CommitSecondPickForTest(FreePointPick pick, DrawingSettings settings)
        {
            CommitSecondPick(pick, settings);
        }

        internal void ToggleReverseDirectionForTest(DrawingSettings settings)
        {
            ToggleReverseDirection(settings);
        }

        internal bool ReverseDirectionForTest => mReverseDirection;

        private void ResetAllPicks()
        {
            mFirstPick = null;
            mSecondPick = null;
            mDragArmedPick = 0;
            mIsDragging = false;
            mReverseDirection = false;
            if (mMarker != null)
            {
                mMarker.FirstPickPosition = null;
                mMarker.SecondPickPosition = null;
                mMarker.HoverPosition = null;
            }
        }

        /// <summary>
        /// Fires <see cref="OnSpanReady"/> when both picks are committed. The host
        /// feeds the span into the panel and refreshes the participating set / clip.
        /// </summary>
        private void FireSpanReady()
        {
            if (mFirstPick == null || mSecondPick == null) return;
            // The span always uses the first pick's entity. The click and drag paths only accept a
            // second pick on that same entity.
            var span = new OutlineSpan(
                mFirstPick.Entity,
                mFirstPick.ToSpanEndpoint(),
                mSecondPick.ToSpanEndpoint(),
                mReverseDirection);
            // Handler exceptions are swallowed so callers go on to their status update and redraw.
            try { OnSpanReady?.Invoke(span); } catch (Exception) { }
        }

        /// <summary>
        /// Flips the arc selection for the current pick pair and reports whether the
        /// wrap now follows the longer or the shorter arc.
        /// </summary>
        private void ToggleReverseDirection(DrawingSettings settings)
        {
            if (mFirstPick == null || mSecondPick == null) return;

            mReverseDirection = !mReverseDirection;
            FireSpanReady();

            // The wrap follows the longer arc exactly when the flag differs from the shortest-arc
            // choice. Example: the shortest arc is reverse (true) and the flag is now false, so
            // the longer arc is used.
            bool nowWrapsLonger = mReverseDirection !=
                OutlineSpan.ShortestArcIsReverse(mFirstPick.Entity, mFirstPick.ToSpanEndpoint(), mSecondPick.ToSpanEndpoint());
            OnStatusMessage?.Invoke(nowWrapsLonger
                ? "Direction flipped — wrap follows the longer arc. Double-click again to flip back."
                : "Direction flipped — wrap follows the shorter arc. Double-click again to flip.");

            settings.Invalidate();
        }

        /// <summary>
        /// Manual double-click detector. Two clicks at the same world position
        /// within OS-policy DoubleClickTime + DoubleClickSize count as a double-click.
        /// </summary>
        private bool DetectDoubleClick(DrawingSettings settings, float mx, float my)
        {
            DateTime now = DateTime.Now;
            int thresholdMs = SystemInformation.DoubleClickTime;
            Size clickSize = SystemInformation.DoubleClickSize;

            bool isDouble = false;
            if ((now - mLastClickTime).TotalMilliseconds < thresholdMs)
            {
                float zoom = Math.Max(settings.GetZoom(), 0.5f);
                // The larger DoubleClickSize dimension is used as a radius and converted to world
                // units with the same 0.5 zoom floor. Example: a 4 by 4 size at zoom 2 gives 4 /
                // (2 * ScreenToWorldFactor).
                float radius = Math.Max(clickSize.Width, clickSize.Height) / (zoom * PartsDesignControl.ScreenToWorldFactor);
                float ddx = mx - mLastClickWorld.X;
                float ddy = my - mLastClickWorld.Y;
                if (ddx * ddx + ddy * ddy <= radius * radius)
                {
                    isDouble = true;
                }
            }

            // This is updated on every call, including a detected double-click. So a third quick
            // click at the same spot counts as another double-click and flips or resets again.
            mLastClickTime = now;
            mLastClickWorld = new PointF(mx, my);

            return isDouble;
        }

        /// <summary>
        /// Returns true if the world-space point lies within the operative entity's
        /// bounding rectangle plus a small tolerance. Used by the double-click handler
        /// to decide whether a second click should reverse the direction (inside) or
        /// reset the operation (outside).
        /// </summary>
        private bool IsClickInsideOperativeEntity(float mx, float my)
        {
            return IsClickInsideEntity(mFirstPick?.Entity, mx, my);
        }

        /// <summary>
        /// Operative-entity body hit test, exposed for direct testing. Returns false
        /// for null entities or for entities whose bounding rectangle has zero area
        /// (degenerate / empty-vertex inputs).
        /// </summary>
        public static bool IsClickInsideEntity(Entity entity, float mx, float my)
        {
            if (entity == null) return false;

            RectangleF bounds;
            // Any failure to get the bounds counts as outside, which sends a double-click to the
            // reset path.
            try { bounds = entity.GetBoundingRectangle(false); }
            catch { return false; }

            // This only rejects when both dimensions are non-positive. A flat bound with zero
            // height is still tested, using the 0.05 minimum tolerance.
            if (bounds.Width <= 0f && bounds.Height <= 0f) return false;

            // Tolerance: 2.5% of the smaller visible dimension, clamped between
            // 0.05 and 0.5 world units.
            float visibleSpan = Math.Min(Math.Abs(bounds.Width), Math.Abs(bounds.Height));
            // Examples: 100 x 10 bounds give 10 * 0.025 = 0.25; 4 x 40 gives 0.1; 30 x 30 gives
            // 0.75, clamped to 0.5; 1 x 1 gives 0.025, raised to 0.05.
            float tolerance = Math.Max(0.05f, Math.Min(0.5f, visibleSpan * 0.025f));

            float minX = bounds.Left - tolerance;
            float maxX = bounds.Right + tolerance;
            float minY = bounds.Top - tolerance;
            float maxY = bounds.Bottom + tolerance;

            return mx >= minX && mx <= maxX && my >= minY && my <= maxY;
        }

        /// <summary>
        /// Returns which marker (if any) the given mouse position lies over.
        /// 1 = first pick, 2 = second pick, 0 = no hit. Uses a screen-pixel-scaled
        /// tolerance so the grab target stays in line with the visual marker size.
        /// </summary>
        private int HitTestMarker(DrawingSettings settings, float mx, float my)
        {
            float zoom = Math.Max(settings.GetZoom(), 0.5f);
            float tolWorld = MarkerHitToleranceScreenPx / (zoom * PartsDesignControl.ScreenToWorldFactor);
            float tolSq = tolWorld * tolWorld;
            float best = float.MaxValue;
            int hit = 0;

            if (mFirstPick != null)
            {
                float dx = mx - mFirstPick.Position.X;
                float dy = my - mFirstPick.Position.Y;
                float distSq = dx * dx + dy * dy;
                if (distSq <= tolSq && distSq < best)
                {
                    best = distSq;
                    hit = 1;
                }
            }
            if (mSecondPick != null)
            {
                float dx = mx - mSecondPick.Position.X;
                float dy = my - mSecondPick.Position.Y;
                float distSq = dx * dx + dy * dy;
                // Because the comparison is strict, the first pick wins when both markers are
                // equally close.
                if (distSq <= tolSq && distSq < best)
                {
                    best = distSq;
                    hit = 2;
                }
            }

            return hit;
        }

        /// <summary>
        /// Sweeps every editable entity's segments, returns the closest projection
        /// onto any segment within tolerance. If a vertex lies within the same
        /// tolerance of that projection, the candidate is replaced with the vertex.
        /// </summary>
        private static FreePointPick ProjectMouseToOutline(DrawingSettings settings, Drawing world, float mx, float my)
        {
            float zoom = Math.Max(settings.GetZoom(), 0.5f);
            const float TOLERANCE_SCREEN_PX = 8.0f;
            float tolWorld = TOLERANCE_SCREEN_PX / (zoom * PartsDesignControl.ScreenToWorldFactor);
            float tolSq = tolWorld * tolWorld;

            FreePointPick best = null;
            float bestDist = float.MaxValue;

            foreach (DrawingItem di in world.Editables)
            {
                foreach (DrawingItem sub in di.GetEditables())
                {
                    // Entities with fewer than two vertices have no segment to pick.
                    if (!(sub is Entity ent) || ent.VertexCount < 2) continue;

                    // segIndex follows GetSegments order. ClassifyPickRejection reads
                    // myVerticies[SegmentIndex] as that segment's start vertex.
                    int segIndex = 0;
                    foreach (EntitySegment segment in ent.GetSegments())
                    {
                        (PointF closest, float t) = segment.ClosestPointOnSegment(settings, mx, my);
                        float dx = closest.X - mx;
                        float dy = closest.Y - my;
                        float distSq = dx * dx + dy * dy;
                        // Because the comparison is strict, the first segment found is kept when
                        // distances are equal across entities.
                        if (distSq <= tolSq && distSq < bestDist)
                        {
                            bestDist = distSq;
                            best = new FreePointPick(ent, segIndex, t, closest);
                        }
                        segIndex++;
                    }
                }
            }

            if (best == null) return null;

            // Snap-to-vertex: if a vertex lies within the same screen-pixel
            // tolerance of the projected point, prefer it.
            int nearVertexIdx = FindVertexWithinTolerance(best.Entity, best.Position, tolSq);
            if (nearVertexIdx >= 0)
            {
                Vertex v = best.Entity.myVerticies[nearVertexIdx];
                return new FreePointPick(best.Entity, nearVertexIdx, 0f, v.Position);
            }

            return best;
        }

        /// <summary>
        /// Returns the index of the entity vertex closest to <paramref name="p"/>
        /// whose squared world distance is below <paramref name="toleranceSq"/>,
        /// or -1 when no vertex is within tolerance.
        /// </summary>
        private static int FindVertexWithinTolerance(Entity entity, PointF p, float toleranceSq)
        {
            int n = entity.VertexCount;
            int best = -1;
            // Starting at the tolerance with a strict less-than excludes a vertex exactly at the
            // tolerance, whereas the segment test accepts it. Ties keep the lowest index.
            float bestDist = toleranceSq;
            for (int i = 0; i < n; i++)
            {
                Vertex v = entity.myVerticies[i];
                float dx = v.Position.X - p.X;
                float dy = v.Position.Y - p.Y;
                float distSq = dx * dx + dy * dy;
                if (distSq < bestDist)
                {
                    bestDist = distSq;
                    best = i;
                }
            }
            return best;
        }

        public override bool DefaultDisplayControlPoints() => false;
        public override bool ShouldDisplayVerticies() => false;
        public override bool NotifyOfStatusChange => false;

        public override string GetName() => "Wrap Edge Free Points";

        public override Operation NewInstance() => new OperationWrapEdgeFreePoints();
    }
}
