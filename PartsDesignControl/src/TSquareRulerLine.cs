/*
 * Models a right-angled guide whose two arms share a corner, and lets the editor hit-test it, pull
 * points onto it, draw it and turn it. Every turn goes through TurnBy, which rotates both arm ends
 * about the corner together, so the arms stay perpendicular and keep their lengths; the endpoint
 * moves additionally reset one arm's length. GetHitPart decides which part lies under the cursor.
 * Draw thickens whichever part LastHitPart names, and that property is only read here. Transform
 * and Translate move all three points at once.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace PartsDesignControl
{
    /// <summary>
    /// A T-square guide: two arms at right angles from a corner (Start), the primary arm to
    /// Primary and the secondary arm to Secondary. Turning one arm turns the other with it.
    /// </summary>
    public class TSquareRulerLine : RulerLine
    {
        /// <summary>
        /// The corner shared by both arms; all angles and lengths are measured from it.
        /// </summary>
        private PointF mStart;
        private PointF mPrimary;
        private PointF mSecondary;

        /// <summary>
        /// All three points start at the corner, so both arms have zero length until an update
        /// places them.
        /// </summary>
        public TSquareRulerLine(DrawingSettings settings, PointF start)
            : this(settings, start, start, start)
        {
        }

        public TSquareRulerLine(DrawingSettings settings, PointF start, PointF primary, PointF secondary)
            : base(settings, float.PositiveInfinity, float.PositiveInfinity)
        {
            mStart = start;
            mPrimary = primary;
            mSecondary = secondary;
        }

        public PointF Start => mStart;

        public PointF Primary => mPrimary;

        public PointF Secondary => mSecondary;

        /// <summary>
        /// Read by Draw to thicken one part; nothing in this class sets it.
        /// </summary>
        public TSquareHitPart LastHitPart { get; set; }

        /// <summary>
        /// Degrees from Atan2, so between -180 and 180, measured from the positive x axis toward
        /// positive y.
        /// </summary>
        public float GetAngleDegrees()
        {
            return AngleOf(mPrimary);
        }

        /// <summary>
        /// Shifts all three points by the same amount, so angles and lengths stay as they were.
        /// </summary>
        public void Translate(float dx, float dy)
        {
            mStart = new PointF(mStart.X + dx, mStart.Y + dy);
            mPrimary = new PointF(mPrimary.X + dx, mPrimary.Y + dy);
            mSecondary = new PointF(mSecondary.X + dx, mSecondary.Y + dy);
        }

        /// <summary>Places the primary end at <paramref name="p"/> (its angle snapped to 45° steps when asked) with the secondary arm as long, a right angle further.</summary>
        public void UpdatePrimaryWithSnap(PointF p, bool snap45)
        {
            // Example: with the corner at (0,0) and p at (1,1.2), the length is about 1.562 and
            // the angle about 50.2, which snaps to 45. The primary lands near (1.105,1.105) and
            // the secondary, at 135 degrees, near (-1.105,1.105). The secondary's previous length
            // is discarded.
            float length = Length(p);
            float angle = snap45 ? SnapTo45(AngleOf(p)) : AngleOf(p);
            mPrimary = PointAt(angle, length);
            mSecondary = PointAt(angle + 90, length);
        }

        public void MovePrimaryEndpointTo(PointF p)
        {
            // Turns first so the secondary follows at a right angle, then puts the primary end
            // exactly on p, which also changes that arm's length to p's distance from the corner.
            TurnBy(AngleOf(p) - AngleOf(mPrimary));
            mPrimary = p;
        }

        /// <summary>
        /// Only turns the arms; both arm lengths are kept.
        /// </summary>
        public void MovePrimaryEndpointToAngle(float angleDegrees)
        {
            TurnBy(angleDegrees - AngleOf(mPrimary));
        }

        /// <summary>
        /// Like MovePrimaryEndpointTo, but the arm keeps its length and p gives only the direction.
        /// The angle difference can fall outside ±180 (from 170 to -170 gives -340), which rotates
        /// to the same place as +20.
        /// </summary>
        public void MovePrimaryLineTo(PointF p)
        {
            TurnBy(AngleOf(p) - AngleOf(mPrimary));
        }

        public void MovePrimaryLineToAngle(float angleDegrees)
        {
            TurnBy(angleDegrees - AngleOf(mPrimary));
        }

        /// <summary>
        /// Turns both arms by the secondary's change of direction, then sets the secondary's end to
        /// p, giving it p's length.
        /// </summary>
        public void MoveSecondaryEndpointTo(PointF p)
        {
            TurnBy(AngleOf(p) - AngleOf(mSecondary));
            mSecondary = p;
        }

        public void MoveSecondaryEndpointToAngle(float angleDegrees)
        {
            TurnBy(angleDegrees - AngleOf(mSecondary));
        }

        public void MoveSecondaryLineTo(PointF p)
        {
            TurnBy(AngleOf(p) - AngleOf(mSecondary));
        }

        public void MoveSecondaryLineToAngle(float angleDegrees)
        {
            TurnBy(angleDegrees - AngleOf(mSecondary));
        }

        /// <summary>Which part of the T-square lies under (x, y).</summary>
        public TSquareHitPart GetHitPart(float x, float y)
        {
            // Handles are tested with twice the arm tolerance and before the arms, so near an end
            // the handle wins over the line. The corner is tested first, so when the arms have
            // zero length every hit is the corner.
            float tol = GetTolerance();
            PointF p = new PointF(x, y);
            if (Distance(p, mStart) <= tol * 2)
                return TSquareHitPart.Corner;
            if (Distance(p, mPrimary) <= tol * 2)
                return TSquareHitPart.PrimaryEndHandle;
            if (Distance(p, mSecondary) <= tol * 2)
                return TSquareHitPart.SecondaryEndHandle;
            if (DistanceToArm(p, mPrimary) <= tol)
                return TSquareHitPart.PrimaryLine;
            if (DistanceToArm(p, mSecondary) <= tol)
                return TSquareHitPart.SecondaryLine;
            return TSquareHitPart.None;
        }

        public override SelectionItem HitTest(float x, float y)
        {
            // Any part returns the ruler's single selection item; which part was hit is not
            // recorded here.
            return GetHitPart(x, y) != TSquareHitPart.None ? GetSelectionItem() : null;
        }

        /// <summary>A point near an arm moves onto it.</summary>
        public override PointF InfluencePoint(float x, float y)
        {
            PointF p = new PointF(x, y);
            float tol = GetTolerance();
            // The primary arm is tried first, so near the corner, where both arms are within
            // tolerance, points go onto the primary.
            foreach (PointF end in new[] { mPrimary, mSecondary })
                if (DistanceToArm(p, end) <= tol)
                    return Project(p, end);
            return p;
        }

        /// <summary>
        /// The three points suffice because each arm is a straight segment from the corner;
        /// ultraPrecise makes no difference.
        /// </summary>
        public override RectangleF GetBoundingRectangle(bool ultraPrecise)
        {
            float left = Math.Min(mStart.X, Math.Min(mPrimary.X, mSecondary.X));
            float right = Math.Max(mStart.X, Math.Max(mPrimary.X, mSecondary.X));
            float top = Math.Min(mStart.Y, Math.Min(mPrimary.Y, mSecondary.Y));
            float bottom = Math.Max(mStart.Y, Math.Max(mPrimary.Y, mSecondary.Y));
            return RectangleF.FromLTRB(left, top, right, bottom);
        }

        public override void Transform(Matrix m, TransformType t)
        {
            // The matrix is applied to the corner and both ends; the transform type is not used.
            PointF[] pts = { mStart, mPrimary, mSecondary };
            m.TransformPoints(pts);
            mStart = pts[0];
            mPrimary = pts[1];
            mSecondary = pts[2];
        }

        public override PointF GetCenterPosition()
        {
            return mStart;
        }

        public override void Draw(DrawingSettings d, Graphics g)
        {
            float width = d.GetLineWidth();
            // Handles are drawn twice the tolerance across, centred on their points.
            float handle = 2 * GetTolerance();
            // Falls back to green only when there is no colorizer.
            Color color = d.GetColorizer()?.GetGuideEntityColor() ?? Color.Green;
            using (Pen p = new Pen(color, width))
            using (Pen hot = new Pen(color, width * 3))
            {
                g.DrawLine(LastHitPart == TSquareHitPart.PrimaryLine ? hot : p, mStart, mPrimary);
                g.DrawLine(LastHitPart == TSquareHitPart.SecondaryLine ? hot : p, mStart, mSecondary);
                g.DrawRectangle(LastHitPart == TSquareHitPart.Corner ? hot : p, mStart.X - handle / 2, mStart.Y - handle / 2, handle, handle);
                g.DrawEllipse(LastHitPart == TSquareHitPart.PrimaryEndHandle ? hot : p, mPrimary.X - handle / 2, mPrimary.Y - handle / 2, handle, handle);
                g.DrawEllipse(LastHitPart == TSquareHitPart.SecondaryEndHandle ? hot : p, mSecondary.X - handle / 2, mSecondary.Y - handle / 2, handle, handle);
            }
            // The label shows the corner coordinates to three decimals and the primary arm's angle
            // to one decimal.
            if (ShowPositionLabel)
                DrawLabel(d, g, $"T: ({mStart.X:F3}\", {mStart.Y:F3}\") R:{GetAngleDegrees():F1}°");
        }

        /// <summary>Turns both arms about the corner by <paramref name="degrees"/>.</summary>
        private void TurnBy(float degrees)
        {
            // RotateAt about the corner leaves the corner fixed, and both ends go through the same
            // matrix, so their right angle and lengths survive.
            using (Matrix m = new Matrix())
            {
                m.RotateAt(degrees, mStart);
                PointF[] pts = { mPrimary, mSecondary };
                m.TransformPoints(pts);
                mPrimary = pts[0];
                mSecondary = pts[1];
            }
        }

        private float AngleOf(PointF p)
        {
            // Measured about the corner; for a point on the corner itself, Atan2(0,0) gives 0.
            return (float)(Math.Atan2(p.Y - mStart.Y, p.X - mStart.X) * 180.0 / Math.PI);
        }

        private float Length(PointF p)
        {
            return Distance(p, mStart);
        }

        /// <summary>
        /// Example: with the corner at (1,1), an angle of 90 and a length of 2 give (1,3).
        /// </summary>
        private PointF PointAt(float angleDegrees, float length)
        {
            double a = angleDegrees * Math.PI / 180.0;
            return new PointF(mStart.X + (float)(Math.Cos(a) * length), mStart.Y + (float)(Math.Sin(a) * length));
        }

        private static float SnapTo45(float angleDegrees)
        {
            // Math.Round sends halfway values to the even multiple: 22.5 degrees becomes 0, 67.5
            // becomes 90, and 50.2 becomes 45.
            return (float)(Math.Round(angleDegrees / 45.0) * 45.0);
        }

        private static float Distance(PointF a, PointF b)
        {
            float dx = a.X - b.X, dy = a.Y - b.Y;
            return (float)Math.Sqrt(dx * dx + dy * dy);
        }

        private PointF Project(PointF p, PointF end)
        {
            // Clamps the foot of the perpendicular to the arm. For a corner at (0,0), an end at
            // (2,0) and p at (3,1), t = 1.5 is clamped to 1, giving (2,0). A zero-length arm
            // projects every point onto the corner.
            float dx = end.X - mStart.X, dy = end.Y - mStart.Y;
            float lenSq = dx * dx + dy * dy;
            if (lenSq < 1e-12f)
                return mStart;
            float t = Math.Max(0, Math.Min(1, ((p.X - mStart.X) * dx + (p.Y - mStart.Y) * dy) / lenSq));
            return new PointF(mStart.X + t * dx, mStart.Y + t * dy);
        }

        private float DistanceToArm(PointF p, PointF end)
        {
            // Distance to the nearest point of the arm segment, not of the infinite line through
            // it.
            return Distance(p, Project(p, end));
        }
    }
}
