/*
 * Holds one outline point of an entity together with up to two control vertices, one for the side
 * coming in and one for the side going out. Setting a side's type or control point keeps the
 * parent entity's control-point registration in step. A control point is registered only while its
 * side is curved and the vertex is already in the parent's vertex list. Transform moves the point
 * and both control points with one matrix, while the Position setter moves the point alone. Angle
 * reads the neighbouring vertices through the parent, or a control point where a side is curved.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace PartsDesignControl
{
    /// <summary>
    /// A point of an entity's outline. The segment on each side is of its IngressType/EgressType;
    /// a curved side uses the matching control point (a ControlVertex the vertex carries).
    /// </summary>
    public class Vertex : DrawingItem, ITransformable
    {
        /// <summary>
        /// Counts every vertex constructed; each new vertex takes the next value as its mCount.
        /// </summary>
        private static int sCount;

        public int mCount;
        protected PointF myPoint;
        protected Entity mParent;
        private ControlVertex mIngressControlPoint;
        private ControlVertex mEgressControlPoint;
        private VertexType mIngressType = VertexType.None;
        private VertexType mEgressType = VertexType.None;
        /// <summary>
        /// Created once per vertex, so GetSelectionItem hands back the same object every time.
        /// </summary>
        private SelectionItem mSelectionItem;

        public Vertex(Entity parent, PointF p)
            : this(parent, p, true)
        {
        }

        public Vertex(Entity parent, float x, float y)
            : this(parent, new PointF(x, y), true)
        {
        }

        /// <summary>
        /// Subclasses may pass false to get no control points; the control point positions then
        /// fall back to the vertex itself.
        /// </summary>
        protected Vertex(Entity parent, PointF p, bool withControlPoints)
        {
            mCount = ++sCount;
            mParent = parent;
            myPoint = p;
            mSelectionItem = new VertexSelectionItem(this);
            if (withControlPoints)
            {
                // Both control points start at the vertex's own position.
                mIngressControlPoint = new ControlVertex(this, p.X, p.Y);
                mEgressControlPoint = new ControlVertex(this, p.X, p.Y);
            }
        }

        public PointF Position
        {
            get { return myPoint; }
            // Moves only the vertex; unlike Transform, this leaves its control points where they
            // are.
            set { myPoint = value; }
        }

        public VertexType IngressType
        {
            get { return mIngressType; }
            set
            {
                mIngressType = value;
                // Registration follows the type: a curve registers the ingress control point with
                // the parent, and any other type unregisters it. If the vertex is not yet in the
                // parent's list nothing changes, so set types after adding the vertex.
                UpdateRegistration(mIngressControlPoint, value);
            }
        }

        public VertexType EgressType
        {
            get { return mEgressType; }
            set
            {
                mEgressType = value;
                UpdateRegistration(mEgressControlPoint, value);
            }
        }

        public ControlVertex IngressControlPoint
        {
            get { return mIngressControlPoint; }
            set
            {
                // The old control point is unregistered only if the parent has it registered; the
                // new one is registered according to the current ingress type.
                Unregister(mIngressControlPoint);
                mIngressControlPoint = value;
                UpdateRegistration(value, mIngressType);
            }
        }

        public ControlVertex EgressControlPoint
        {
            get { return mEgressControlPoint; }
            set
            {
                Unregister(mEgressControlPoint);
                mEgressControlPoint = value;
                UpdateRegistration(value, mEgressType);
            }
        }

        /// <summary>
        /// Falls back to the vertex's own position when there is no control point.
        /// </summary>
        public PointF IngressControlPointPosition => mIngressControlPoint?.Position ?? myPoint;

        public PointF EgressControlPointPosition => mEgressControlPoint?.Position ?? myPoint;

        /// <summary>The angle in degrees (0..180) between the directions in which the outline leaves this vertex.</summary>
        public float Angle
        {
            get
            {
                // 180 means a straight continuation. It is returned whenever no direction can be
                // taken: no parent, fewer than two vertices, the vertex missing from its parent,
                // or a zero-length direction.
                if (mParent == null || mParent.VertexCount < 2)
                    return 180f;
                int pos = mParent.myVerticies.IndexOf(this);
                if (pos < 0)
                    return 180f;
                int count = mParent.VertexCount;
                // Neighbours wrap around, so at position 0 of 4 vertices the previous one is index
                // 3. A curved side takes its control point as the direction instead of the
                // neighbour.
                PointF prev = mIngressType.IsCurve ? IngressControlPointPosition : mParent.myVerticies[(pos + count - 1) % count].Position;
                PointF next = mEgressType.IsCurve ? EgressControlPointPosition : mParent.myVerticies[(pos + 1) % count].Position;
                double ax = prev.X - myPoint.X, ay = prev.Y - myPoint.Y;
                double bx = next.X - myPoint.X, by = next.Y - myPoint.Y;
                double la = Math.Sqrt(ax * ax + ay * ay), lb = Math.Sqrt(bx * bx + by * by);
                if (la < 1e-9 || lb < 1e-9)
                    return 180f;
                // The cosine is clamped because rounding can push it just beyond ±1, where Acos
                // returns NaN. Example: a vertex at (0,0) with the previous point at (1,0) and the
                // next at (0,1) gives a cosine of 0 and 90 degrees.
                double cos = Math.Max(-1, Math.Min(1, (ax * bx + ay * by) / (la * lb)));
                return (float)(Math.Acos(cos) * 180.0 / Math.PI);
            }
        }

        public Entity GetParentEntity()
        {
            return mParent;
        }

        /// <summary>
        /// Only parent pointers change; registration with the new entity is left to the type
        /// setters.
        /// </summary>
        public void ChangeParentEntity(Entity e)
        {
            mParent = e;
            mIngressControlPoint?.ChangeParentEntity(e);
            mEgressControlPoint?.ChangeParentEntity(e);
        }

        public override SelectionItem GetSelectionItem()
        {
            return mSelectionItem;
        }

        public virtual object Clone(Entity p)
        {
            // Builds a fresh vertex with its own control points, then copies the state across.
            Vertex v = new Vertex(p, myPoint);
            CloneSet(v, p);
            return v;
        }

        /// <summary>Copies this vertex's types and control point positions onto the clone <paramref name="v"/> of entity <paramref name="p"/>.</summary>
        protected void CloneSet(Vertex v, Entity p)
        {
            // The parent is set first, so the type setters below register control points with p
            // when the clone is already in p's list.
            v.ChangeParentEntity(p);
            v.IngressType = mIngressType;
            v.EgressType = mEgressType;
            // Positions are copied only where both vertices carry control points.
            if (mIngressControlPoint != null && v.mIngressControlPoint != null)
                v.mIngressControlPoint.Position = mIngressControlPoint.Position;
            if (mEgressControlPoint != null && v.mEgressControlPoint != null)
                v.mEgressControlPoint.Position = mEgressControlPoint.Position;
            // The clone keeps its own mCount and does not take this vertex's.
            v.Zorder = Zorder;
        }

        protected float GetMarkerSize()
        {
            DrawingSettings s = mParent?.GetDrawingSettings();
            // Falls back to 0.05 when there is no parent or no settings, or when the configured
            // size is zero or negative.
            float size = s != null ? s.GetVertexSize() : 0.05f;
            return size > 0 ? size : 0.05f;
        }

        public override RectangleF GetBoundingRectangle(bool ultraPrecise)
        {
            float size = GetMarkerSize();
            // Example: a size of 0.05 at (1,1) gives a square starting at (0.975,0.975) with sides
            // of 0.05; ultraPrecise makes no difference.
            return new RectangleF(myPoint.X - size / 2, myPoint.Y - size / 2, size, size);
        }

        public override SelectionItem HitTest(float x, float y)
        {
            return GetBoundingRectangle(false).Contains(x, y) ? GetSelectionItem() : null;
        }

        public virtual void Draw(DrawingSettings ds, Graphics g, Pen p)
        {
            RectangleF r = GetBoundingRectangle(false);
            g.DrawRectangle(p, r.X, r.Y, r.Width, r.Height);
        }

        /// <summary>Draws the handle lines from this vertex to the control points of its curved sides.</summary>
        public virtual void DrawConnectingLines(Graphics g)
        {
            DrawingSettings s = mParent?.GetDrawingSettings();
            // The colour falls back to blue when there are no settings or no colorizer, and the
            // width falls back to 0.001 when there are no settings.
            using (Pen p = new Pen(s?.GetColorizer()?.GetControlHandleColor() ?? Color.Blue, s != null ? s.GetLineWidth() : 0.001f))
            {
                // Only curved sides get a handle line.
                if (mIngressType.IsCurve && mIngressControlPoint != null)
                    g.DrawLine(p, myPoint, mIngressControlPoint.Position);
                if (mEgressType.IsCurve && mEgressControlPoint != null)
                    g.DrawLine(p, myPoint, mEgressControlPoint.Position);
            }
        }

        /// <summary>Moves the vertex and the control points it carries.</summary>
        public virtual void Transform(Matrix m, TransformType t)
        {
            // The same matrix moves the point and both control points, so the curve handles travel
            // with the vertex; the transform type is not used.
            myPoint = Transform(m, myPoint);
            if (mIngressControlPoint != null)
                mIngressControlPoint.Position = Transform(m, mIngressControlPoint.Position);
            if (mEgressControlPoint != null)
                mEgressControlPoint.Position = Transform(m, mEgressControlPoint.Position);
        }

        public PointF GetCenterPosition()
        {
            return myPoint;
        }

        protected static PointF Transform(Matrix m, PointF p)
        {
            // TransformPoints works on an array, so a single point goes through a one-element
            // array.
            PointF[] pts = { p };
            m.TransformPoints(pts);
            return pts[0];
        }

        private bool IsInParent()
        {
            // Membership in the parent's vertex list, not just the parent pointer, decides whether
            // registration happens.
            return mParent != null && mParent.myVerticies != null && mParent.myVerticies.Contains(this);
        }

        private void UpdateRegistration(ControlVertex cp, VertexType t)
        {
            if (cp == null || !IsInParent())
                return;
            // A null type counts as not curved and unregisters the control point.
            if (t != null && t.IsCurve)
                mParent.RegisterCP(cp);
            else
                mParent.UnregisterCP(cp);
        }

        private void Unregister(ControlVertex cp)
        {
            // Checked first, so a control point the parent never registered is left alone.
            if (cp != null && mParent != null && mParent.IsRegisteredCP(cp))
                mParent.UnregisterCP(cp);
        }
    }
}
