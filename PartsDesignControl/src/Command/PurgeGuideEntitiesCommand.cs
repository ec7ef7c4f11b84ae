/*
 * Undoable drawing edits, each implementing ICommand so Execute applies the change and Unexecute
 * reverses it. The replacement commands clone an entity, apply the geometric edit to the clone,
 * and then swap the clone for the original either inside the group that contains it or at drawing
 * level. Rotation changes the shared selection in place and undoes by rotating back. Scaling and
 * purging take items out and put them back. Unexecute assumes Execute ran first and that the
 * drawing has not been changed in between.
 */
using System.Collections;
using System.Collections.Generic;

namespace PartsDesignControl.Command
{
    /// <summary>
    /// Removes all entities from the drawing, restoring them on undo.
    /// </summary>
    public class PurgeGuideEntitiesCommand : ICommand
    {
        /// <summary>
        /// Holds the items taken out by the latest Execute. Unexecute re-adds exactly these, so it
        /// only has an effect after Execute has filled the list.
        /// </summary>
        private ArrayList mItems;
        private Drawing mWorld;
        private DrawingSettings mSettings;
        public PurgeGuideEntitiesCommand(Drawing world, DrawingSettings settings)
        {
            mWorld = world;
            mSettings = settings;
            mItems = new ArrayList();
        }
        public void Execute()
        {
            // Cleared so that a repeated Execute records only the entities present now rather than
            // adding to an earlier run's list.
            mItems.Clear();
            // Entities are gathered first and removed in a second loop, so mWorld.DrawingItems is
            // not changed while it is being enumerated.
            foreach (DrawingItem di in mWorld.DrawingItems)
            {
                if (di.IsEntity())
                    mItems.Add(di);
            }
            foreach (DrawingItem di in mItems)
            {
                mWorld.RemoveDrawingItem(di);
            }
        }


        public void Unexecute()
        {
            foreach (DrawingItem di in mItems)
            {
                // Items are re-added in the order they were collected.
                mWorld.AddDrawingItem(di);
            }
        }

        public string GetDescription()
        {
            return null;
        }
    }

    /// <summary>
    /// The base class drives the swap. This subclass only supplies a clone with RadiusEdges
    /// applied, so the existing entity stays unmodified.
    /// </summary>
    public class RadiusSelectionEdgesCommand : AbstractEntityReplacementCommand
    {
        public RadiusSelectionEdgesCommand(Drawing d, Selection s, DrawingSettings settings) : base(d, settings, s)
        {
        }

        public override string GetDescription() { return "Radius Selection"; }

        protected override Entity ProcessEntity(Entity existing, DrawingSettings settings)
        {
            // Working on a clone leaves the existing entity intact for restoring on undo.
            Entity replacement = (Entity)existing.Clone(settings);
            replacement.RadiusEdges();
            return replacement;
        }
    }

    public class FilletCornerCommand : AbstractEntityReplacementCommand
    {
        private float mRadius;
        private List<int> mVertexIndices;
        private bool mIsAuto;

        /// <summary>
        /// Collects the (int, string) pairs returned by FilletCorners for every processed entity.
        /// It is only ever appended to, so if ProcessEntity runs again the list grows further.
        /// </summary>
        public List<(int, string)> SkipReasons { get; } = new List<(int, string)>();
        public FilletCornerCommand(Drawing d, Selection s, DrawingSettings settings, float radiusInches, List<int> vertexIndices = null, bool isAuto = false) 
            : base(d, settings, s)
        {
            mRadius = radiusInches;
            // A null vertex list is passed unchanged to FilletCorners, which decides what null
            // means.
            mVertexIndices = vertexIndices;
            mIsAuto = isAuto;
        }

        protected override Entity ProcessEntity(Entity existing, DrawingSettings settings)
        {
            Entity replacement = (Entity)existing.Clone(settings);
            var reasons = replacement.FilletCorners(mRadius, mVertexIndices, mIsAuto);
            // A null or empty result means nothing was skipped, so nothing is recorded.
            if (reasons != null && reasons.Count > 0)
            {
                SkipReasons.AddRange(reasons);
            }
            return replacement;
        }

        public override string GetDescription() { return "Radius Corner"; }
    }

    /// <summary>
    /// Every constructor computes the edited clone up front, so Execute and Unexecute only exchange
    /// two ready entities. mGroup is captured at construction and decides whether the exchange
    /// happens inside a group or at drawing level.
    /// </summary>
    public class FilletSegmentCommand : ICommand
    {
        private readonly Drawing mWorld;
        private readonly DrawingSettings mSettings;
        private readonly Entity mOriginal;
        private readonly Entity mClone;
        private readonly Group mGroup;

        public List<(int, string)> SkipReasons { get; } = new List<(int, string)>();

        public FilletSegmentCommand(Drawing d, Entity entity, DrawingSettings settings, float radius, System.Drawing.PointF center)
        {
            mWorld    = d;
            mSettings = settings;
            mOriginal = entity;
            mGroup    = GroupHelper.GetGroupContainingEntity(d, entity);

            // This overload takes its clone from FilletWithCircle instead of Clone. If that
            // returns null, IsValid is false and both Execute and Unexecute return at once.
            mClone = global::PartsDesignControl.DrawingPathLib.Boolean.SkiaPathHelper.FilletWithCircle(entity, center.X, center.Y, radius, settings);
        }

        public FilletSegmentCommand(Drawing d, Entity entity, DrawingSettings settings, float radius,
            System.Drawing.PointF center, int entrySeg, float entryT, System.Drawing.PointF entryPt,
            int exitSeg, float exitT, System.Drawing.PointF exitPt, bool flipArc = false)
        {
            mWorld    = d;
            mSettings = settings;
            mOriginal = entity;
            mGroup    = GroupHelper.GetGroupContainingEntity(d, entity);

            mClone = (Entity)entity.Clone(settings);
            mClone.FilletSpanAtCenter(entrySeg, entryT, entryPt, exitSeg, exitT, exitPt, center, radius, flipArc);
        }

        public FilletSegmentCommand(Drawing d, Entity entity, DrawingSettings settings,
            int entrySeg, float entryT, System.Drawing.PointF entryPt,
            int exitSeg,  float exitT,  System.Drawing.PointF exitPt,
            System.Drawing.PointF center, float radius,
            List<(System.Drawing.PointF s, System.Drawing.PointF s1, System.Drawing.PointF e1, System.Drawing.PointF e)> arcSegments,
            bool keepArcOnCircle = false)
        {
            mWorld    = d;
            mSettings = settings;
            mOriginal = entity;
            mGroup    = GroupHelper.GetGroupContainingEntity(d, entity);

            mClone = (Entity)entity.Clone(settings);
            mClone.FilletSpanAtCenter(entrySeg, entryT, entryPt, exitSeg, exitT, exitPt, center, radius, arcSegments, keepArcOnCircle);
        }

        public FilletSegmentCommand(Drawing d, Entity entity, DrawingSettings settings, float radius, System.Drawing.PointF center, int vertIdx1, int vertIdx2)
        {
            mWorld    = d;
            mSettings = settings;
            mOriginal = entity;
            mGroup    = GroupHelper.GetGroupContainingEntity(d, entity);

            mClone = (Entity)entity.Clone(settings);
            mClone.MagnetWrapAtVertices(vertIdx1, vertIdx2, center, radius);
        }

        // Constructor for callers that pass original + clone.
        public FilletSegmentCommand(Drawing d, Entity original, Entity clone)
        {
            mWorld    = d;
            // The caller supplies an already built clone, so no settings are needed and mSettings
            // stays null.
            mSettings = null;
            mOriginal = original;
            mClone    = clone;
            mGroup    = GroupHelper.GetGroupContainingEntity(d, original);
        }

        public FilletSegmentCommand(Drawing d, Entity entity, DrawingSettings settings, float radius, System.Collections.Generic.List<int> vertexIndices)
        {
            mWorld    = d;
            mSettings = settings;
            mOriginal = entity;
            mGroup    = GroupHelper.GetGroupContainingEntity(d, entity);

            mClone = (Entity)entity.Clone(settings);
            var reasons = mClone.FilletCorners(radius, vertexIndices, false);
            if (reasons != null && reasons.Count > 0) SkipReasons.AddRange(reasons);
        }

        public FilletSegmentCommand(Drawing d, Entity entity, DrawingSettings settings, System.Collections.Generic.List<(int idx, float r)> corners)
        {
            mWorld    = d;
            mSettings = settings;
            mOriginal = entity;
            mGroup    = GroupHelper.GetGroupContainingEntity(d, entity);

            mClone = (Entity)entity.Clone(settings);
            var reasons = mClone.FilletCorners(corners);
            if (reasons != null && reasons.Count > 0) SkipReasons.AddRange(reasons);
        }

        /// <summary>
        /// Lets callers check for a null clone, which turns Execute and Unexecute into no-ops.
        /// </summary>
        public bool   IsValid      => mClone != null;
        public Entity ResultEntity => mClone;

        public void Execute()
        {
            if (mClone == null) return;
            if (mGroup != null)
            {
                // Inside a group the swap goes through selection items. The clone then takes the
                // group's Editable flag so it matches how the group is set.
                mGroup.Remove(mOriginal.GetSelectionItem());
                mGroup.Add(mClone.GetSelectionItem());
                mClone.Editable = mGroup.Editable;
            }
            else
            {
                mWorld.Remove(mOriginal);
                mWorld.Add(mClone);
            }
            // The editable registration is swapped in both branches, after the item itself has
            // been replaced.
            mWorld.RemoveEditable(mOriginal);
            mWorld.AddEditable(mClone);
        }

        public void Unexecute()
        {
            if (mClone == null) return;
            if (mGroup != null)
            {
                // Mirrors Execute step for step with the roles of clone and original exchanged.
                mGroup.Remove(mClone.GetSelectionItem());
                mGroup.Add(mOriginal.GetSelectionItem());
                mOriginal.Editable = mGroup.Editable;
            }
            else
            {
                mWorld.Remove(mClone);
                mWorld.Add(mOriginal);
            }
            mWorld.RemoveEditable(mClone);
            mWorld.AddEditable(mOriginal);
        }

        public string GetDescription() => "Radius Corner";
    }

    /// <summary>
    /// Works on a clone of the selection, so later changes to the caller's selection do not change
    /// what this command rotates or undoes.
    /// </summary>
    public class RotateCommand : ICommand
    {
        private Drawing mDrawing;
        private System.Drawing.PointF mRotPt;
        private float mAngle;
        private Selection mS;

        public RotateCommand(Selection s, float angle, System.Drawing.PointF rotationPoint, Drawing d)
        {
            mS = s.Clone();
            mAngle = angle;
            mRotPt = rotationPoint;
            mDrawing = d;
        }

        /// <summary>
        /// Leaves the rotation point at its default (0,0) and the angle at 0. The caller sets
        /// RotationPoint and builds up the angle through MinorRotate.
        /// </summary>
        public RotateCommand(Selection s,  Drawing d)
        {
            mS = s.Clone();
            mAngle = 0;
            
            mDrawing = d;
        }


        public System.Drawing.PointF RotationPoint
        {
            get { return mRotPt; }
            set { mRotPt = value; }
        }


        public float Angle
        {
            get { return mAngle; }
            set { mAngle = value; }
        }


        /// <summary>
        /// Rotates at once and adds to the running total. For example, drags of 10 and then 5
        /// degrees leave mAngle at 15, and Unexecute turns the selection back by 15 about the same
        /// point.
        /// </summary>
        public void MinorRotate(float angle)
        {
            mS.RotateAt(mRotPt, angle);
            mAngle += angle;
        }


        public void Execute()
        {
            mS.RotateAt(mRotPt, mAngle);
        }


        public void Unexecute()
        {

            // Undo is the same rotation with the opposite sign. It returns items to where they
            // were only if mRotPt is unchanged since Execute.
            mS.RotateAt(mRotPt, -mAngle);
        }

        public string GetDescription() { return "Rotate Selection"; }
    }

    /// <summary>
    /// Replaces each selected item with a scaled clone and keeps the originals for undo.
    /// </summary>
    public class ScaleByFactorCommand : ICommand
    {
        private System.Collections.ArrayList mEntities;
        private System.Collections.ArrayList mNewEntities;
        private Drawing mDrawing;
        private float mX;
        private float mY;

        public ScaleByFactorCommand(Selection s, Drawing d, float scaleX, float scaleY)
        {
            mEntities = new System.Collections.ArrayList();
            mNewEntities = new System.Collections.ArrayList();
            foreach (SelectionItem si in s)
            {
                mEntities.Add(si.GetItem());
            }
            mDrawing = d;
            mX = scaleX;
            mY = scaleY;
        }


        /// <summary>
        /// mX and mY are divided by the item's bounds, so they act as target sizes. For example, a
        /// width of 4 with mX = 8 gives sx = 2, and the clone becomes 8 wide about the same center.
        /// </summary>
        private DrawingItem ScaleEntity(DrawingItem di)
        {
            System.Drawing.RectangleF bounds = di.GetBoundingRectangle(true);
            System.Drawing.PointF center = new System.Drawing.PointF(bounds.Left + bounds.Width / 2,
                                                       bounds.Top + bounds.Height / 2);

            float sx = mX  / bounds.Width;
            float sy = mY  / bounds.Height;
            Selection s = new Selection();
            DrawingItem item = null;
            if (di is Entity)
                item = (DrawingItem)((Entity)di).Clone(mDrawing.DrawingSettings);
            else if (di is Group)
                item = (DrawingItem)((Group)di).Clone(mDrawing.DrawingSettings);
            // The temporary selection holds only the clone, so the transforms below move the clone
            // and never di itself.
            s.Add(item.GetSelectionItem(), true);
            s.Remove(di.GetSelectionItem(), true);
            using (System.Drawing.Drawing2D.Matrix t = new System.Drawing.Drawing2D.Matrix(),
                                                   t2 = new System.Drawing.Drawing2D.Matrix(),
                                                   scale = new System.Drawing.Drawing2D.Matrix())
            {
                // Move the center to the origin, scale, then move it back, so the bounding-box
                // center stays fixed while the size changes.
                t.Translate(-center.X, -center.Y);
                t2.Translate(center.X, center.Y);

                scale.Scale(sx, sy);
                s.Transform(t);
                s.Transform(scale);
                s.Transform(t2);

                return item;
            }
        }


        public void Execute()
        {
            // Clones are built only on the first Execute. A redo re-adds the same clone objects
            // instead of scaling again.
            bool scaled = mNewEntities.Count > 0;
            foreach (DrawingItem di in mEntities)
            {
                if (!scaled)
                    mNewEntities.Add(ScaleEntity(di));
                mDrawing.Remove(di);
            }
            foreach (DrawingItem di in mNewEntities)
            {
                mDrawing.Add(di);
            }
        }


        public void Unexecute()
        {
            // Removes the clones and restores the originals. The clones are kept for the next
            // Execute.
            foreach (DrawingItem di in mNewEntities)
            {
                mDrawing.Remove(di);
            }
            foreach (DrawingItem di in mEntities)
            {
                mDrawing.Add(di);
            }
        }

        public string GetDescription() { return null; }
    }
}
