using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace PartsDesignControl.Command
{
    /// <summary>
    /// Replaces each selected entity by smooth Bezier curves fitted through its outline
    /// (PathSimplifierCommand does the fitting). The points can first be linearized (curves
    /// flattened) or thinned (Ramer-Douglas-Peucker); sharp turns stay corners.
    /// </summary>
    public class ConvertEntityToCurveV4Command : AbstractEntityReplacementCommand
    {
        private double mTolerance = 0.01;
        private PreprocessMode mPreprocess = PreprocessMode.None;
        private double mPreprocessTolerance;
        private int mMaxReductionPasses = 1;
        private int mMinPointsForSmooth = 3;
        private int mMinCornerSpacing = 1;
        private int mCornerAngleDegrees = (int)PathSimplifierCommand.CornerAngleThresholdDegrees;

        public ConvertEntityToCurveV4Command(Drawing world, DrawingSettings settings, Selection s)
            : base(world, settings, s)
        {
        }

        /// <param name="tolerance">How far the merged curves may stray from the fitted ones.</param>
        /// <param name="preprocess">What to do with the outline's points first.</param>
        /// <param name="preprocessTolerance">Flattening tolerance (Linearize) or RDP distance (RdpReduce); 0 uses <paramref name="tolerance"/>.</param>
        public void SetParameters(double tolerance, PreprocessMode preprocess, double preprocessTolerance)
        {
            mTolerance = tolerance;
            mPreprocess = preprocess;
            mPreprocessTolerance = preprocessTolerance;
        }

        /// <param name="maxReductionPasses">How often neighbouring curves are merged at most.</param>
        /// <param name="minPointsForSmooth">Outlines with fewer points keep straight segments.</param>
        /// <param name="minCornerSpacing">The fewest points between two kept corners.</param>
        /// <param name="cornerAngleDegrees">Turns with an inner angle up to this stay sharp corners.</param>
        public void SetAdvancedParameters(int maxReductionPasses, int minPointsForSmooth, int minCornerSpacing, int cornerAngleDegrees)
        {
            // Passes, smoothing minimum and spacing are clamped to at least 1, 3 and 1; the corner
            // angle is taken as given.
            mMaxReductionPasses = Math.Max(1, maxReductionPasses);
            mMinPointsForSmooth = Math.Max(3, minPointsForSmooth);
            mMinCornerSpacing = Math.Max(1, minCornerSpacing);
            mCornerAngleDegrees = cornerAngleDegrees;
        }

        public override string GetDescription()
        {
            return "Convert To Curve";
        }

        protected override Entity ProcessEntity(Entity existing, DrawingSettings settings)
        {
            // Fewer than two vertices give no curve at all, so null is returned.
            if (existing.VertexCount < 2)
                return null;
            bool closed = existing.IsClosed();
            List<PointF> points = OutlinePoints(existing, closed);
            if (mPreprocess == PreprocessMode.RdpReduce)
            {
                // Simplify is given the squared distance. A tolerance of 0.5 passes 0.25, and a
                // preprocess tolerance of 0 falls back to mTolerance.
                double d = mPreprocessTolerance > 0 ? mPreprocessTolerance : mTolerance;
                points = PathSimplifierCommand.Simplify(points, (float)(d * d));
            }
            // Thinning may leave fewer than two points, too few for any segment.
            if (points.Count < 2)
                return null;

            List<(PointF p0, PointF p1, PointF p2, PointF p3)> curves;
            // Outlines shorter than the smoothing minimum keep straight pieces, e.g. 2 points when
            // the minimum is 3.
            if (points.Count < mMinPointsForSmooth)
            {
                curves = PathSimplifierCommand.ConvertToBezierSharp(points, (float)mTolerance);
            }
            else
            {
                // CornerAngleThresholdDegrees is static and shared. It is swapped in only for this
                // fit and restored in finally, even when fitting throws, so other callers see the
                // earlier value.
                double threshold = PathSimplifierCommand.CornerAngleThresholdDegrees;
                try
                {
                    PathSimplifierCommand.CornerAngleThresholdDegrees = mCornerAngleDegrees;
                    // Corners() uses mCornerAngleDegrees directly, not the static threshold.
                    curves = PathSimplifierCommand.ConvertToBezierSmooth(points, (float)mTolerance, Corners(points, closed));
                }
                finally
                {
                    PathSimplifierCommand.CornerAngleThresholdDegrees = threshold;
                }
                // Merges neighbouring curves at most mMaxReductionPasses times and stops early
                // once a pass merges nothing. With 3 passes and counts 10, 7, 7, it stops after
                // the second.
                for (int pass = 0; pass < mMaxReductionPasses; pass++)
                {
                    int before = curves.Count;
                    curves = PathSimplifierCommand.ReduceBezier(curves, mTolerance);
                    if (curves.Count == before)
                        break;
                }
            }
            if (curves.Count == 0)
                return null;

            // The replacement keeps the old Zorder and the old entity's settings.
            Entity fitted = new Entity(settings, existing.Zorder);
            existing.CopySettingsToOtherEntity(fitted);
            foreach (var c in curves)
                fitted.AddCurve(c.p0, c.p1, c.p2, c.p3);
            // A closed outline must be looped again after being rebuilt from curves.
            if (closed)
                fitted.Loop();
            return fitted;
        }

        /// <summary>The outline's points in order, ending on the start again when it is closed.</summary>
        private List<PointF> OutlinePoints(Entity e, bool closed)
        {
            List<PointF> points = new List<PointF>();
            if (mPreprocess == PreprocessMode.Linearize)
            {
                using (GraphicsPath path = e.GetCompleteEntityPath())
                {
                    // Flattening tolerance falls back to mTolerance when the preprocess tolerance
                    // is 0 or less.
                    double flatness = mPreprocessTolerance > 0 ? mPreprocessTolerance : mTolerance;
                    path.Flatten(new Matrix(), (float)flatness);
                    // Consecutive repeated points from flattening are dropped.
                    foreach (PointF p in path.PathPoints)
                        if (points.Count == 0 || points[points.Count - 1] != p)
                            points.Add(p);
                }
            }
            else
            {
                foreach (Vertex v in e.myVerticies)
                    points.Add(v.Position);
            }
            // The start point is appended only when the outline does not already end on it.
            if (closed && points.Count > 0 && points[points.Count - 1] != points[0])
                points.Add(points[0]);
            return points;
        }

        /// <summary>The points where the outline turns by an inner angle up to the corner angle, at least the spacing apart.</summary>
        private ISet<int> Corners(List<PointF> points, bool closed)
        {
            HashSet<int> corners = new HashSet<int>();
            // Starting at minus the spacing lets the first candidate pass the spacing test: with
            // spacing 3, i = 1 gives 1 - (-3) = 4 ≥ 3.
            int last = -mMinCornerSpacing;
            // The first and last points are never tested, since each needs two neighbours.
            for (int i = 1; i < points.Count - 1; i++)
            {
                PointF a = points[i - 1], b = points[i], c = points[i + 1];
                double ax = a.X - b.X, ay = a.Y - b.Y, cx = c.X - b.X, cy = c.Y - b.Y;
                double la = Math.Sqrt(ax * ax + ay * ay), lc = Math.Sqrt(cx * cx + cy * cy);
                // A zero-length arm, from repeated points, has no direction, so no angle is
                // measured.
                if (la < 1e-9 || lc < 1e-9)
                    continue;
                // The cosine is clamped to [-1, 1] because rounding can push it just outside,
                // where Acos gives NaN. A straight run measures 180 degrees, a right angle 90.
                double angle = Math.Acos(Math.Max(-1, Math.Min(1, (ax * cx + ay * cy) / (la * lc)))) * 180.0 / Math.PI;
                // Spacing is greedy from the last kept corner. With spacing 3, a corner at 2
                // blocks one at 4.
                if (angle <= mCornerAngleDegrees && i - last >= mMinCornerSpacing)
                {
                    corners.Add(i);
                    last = i;
                }
            }
            return corners;
        }
    }
}
