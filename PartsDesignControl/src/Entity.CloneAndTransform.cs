using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace PartsDesignControl
{
    public partial class Entity : ITransformable
    {
        /// <summary>The split and control points of a corner filleted by splitting the curves on both sides.</summary>
        private struct CurveSplitFilletGeometry
        {
            public PointF QIn0;
            public PointF DcIn0;
            public PointF PIn;
            public PointF CpIn;
            public PointF CpOut;
            public PointF POut;
            public PointF DcOut1;
            public PointF QOut2;
            public float EffectiveRadius;
        }

        public override SelectionItem GetSelectionItem()
        {
            return mSelectionItem;
        }

        public object Clone()
        {
            return Clone(mSettings);
        }

        /// <summary>A copy of the entity with copies of its vertices, for the drawing <paramref name="settings"/> belong to.</summary>
        public virtual object Clone(DrawingSettings settings)
        {
            // Vertices are cloned with the new entity as owner, and the copy keeps this entity's
            // Zorder.
            Entity e = new Entity(settings, Zorder);
            foreach (Vertex v in myVerticies)
                e.myVerticies.AddAndPreserve((Vertex)v.Clone(e));
            CopySettingsToOtherEntity(e);
            // The copy takes the same UniqueId and guide links, so it is indistinguishable from
            // the source by id.
            e.UniqueId = UniqueId;
            e.GuideEntity = GuideEntity;
            e.GuideSourceUniqueId = GuideSourceUniqueId;
            return e;
        }

        /// <summary>Gives <paramref name="other"/> this entity's application data, coverage, visibility and position frames.</summary>
        public void CopySettingsToOtherEntity(Entity other)
        {
            other.AppByte1 = AppByte1;
            other.AppByte2 = AppByte2;
            other.AppByte3 = AppByte3;
            other.AppVal1 = AppVal1;
            other.AppVal2 = AppVal2;
            other.AppVal3 = AppVal3;
            other.CoverageId = CoverageId;
            other.DisplayInArtwork = DisplayInArtwork;
            other.EntityPosition = EntityPosition;
            other.EntityVector = EntityVector;
            other.ArtworkPosition = ArtworkPosition;
            other.ArtworkVector = ArtworkVector;
        }

        public override IEnumerable<PointF> GetPoints()
        {
            List<PointF> points = new List<PointF>(myVerticies.Count);
            foreach (Vertex v in myVerticies)
                points.Add(v.Position);
            return points;
        }

        public override bool IsInPolygon(PointF p)
        {
            return IsInComplexPolygon(p);
        }

        /// <summary>Starts an open outline at its open end (the vertex entered from nowhere); a closed one is left as it is.</summary>
        public void Normalize()
        {
            int start = -1;
            // The open end is the first vertex with no ingress. A closed outline has none, so
            // start stays -1.
            for (int i = 0; i < myVerticies.Count && start < 0; i++)
                if (myVerticies[i].IngressType == VertexType.None)
                    start = i;
            // When no open end is found, or it is already vertex 0, the order is left unchanged.
            if (start <= 0)
                return;
            // With 5 vertices and start 2 the new order is 2, 3, 4, 0, 1. The same Vertex objects
            // are kept, not copies.
            List<Vertex> rotated = new List<Vertex>(myVerticies.Count);
            for (int i = 0; i < myVerticies.Count; i++)
                rotated.Add(myVerticies[(start + i) % myVerticies.Count]);
            while (myVerticies.Count > 0)
                myVerticies.RemoveAt(myVerticies.Count - 1);
            foreach (Vertex v in rotated)
                myVerticies.AddAndPreserve(v);
        }

        /// <summary>
        /// Moves the outline. The entity frame follows in the Entity layout mode, the artwork
        /// frame in the Artwork mode, both in Both, neither in None.
        /// </summary>
        public void Transform(Matrix m, TransformType t)
        {
            foreach (Vertex v in myVerticies)
                v.Transform(m, t);
            // Without settings only the entity frame follows the move.
            PositionTransformMode mode = mSettings != null ? mSettings.GetArtworkLayoutMode() : PositionTransformMode.Entity;
            if (mode == PositionTransformMode.Entity || mode == PositionTransformMode.Both)
            {
                // The vector goes through TransformPoints like a point, so any translation in m
                // shifts it too.
                EntityPosition = TransformPoint(m, EntityPosition);
                EntityVector = TransformPoint(m, EntityVector);
            }
            if (mode == PositionTransformMode.Artwork || mode == PositionTransformMode.Both)
            {
                ArtworkPosition = TransformPoint(m, ArtworkPosition);
                ArtworkVector = TransformPoint(m, ArtworkVector);
            }
        }

        public PointF GetCenterPosition()
        {
            RectangleF r = GetBoundingRectangle(false);
            return new PointF(r.Left + r.Width / 2, r.Top + r.Height / 2);
        }

        private static PointF TransformPoint(Matrix m, PointF p)
        {
            // Matrix.TransformPoints works only on arrays, so the point is wrapped in one.
            PointF[] pts = { p };
            m.TransformPoints(pts);
            return pts[0];
        }

        /// <summary>
        /// Wraps the outline from vertex <paramref name="vertIdx1"/> forward to <paramref name="vertIdx2"/>
        /// around the circle (centre, radius): the vertices between them give way to the tangent
        /// lines and the arc that ComputeMagnetWrapPreview works out.
        /// </summary>
        public void MagnetWrapAtVertices(int vertIdx1, int vertIdx2, PointF center, float radius)
        {
            // If the preview fails or returns no segments, the outline is left untouched.
            var (success, _, segments) = ComputeMagnetWrapPreview(vertIdx1, vertIdx2, center, radius);
            if (!success || segments == null || segments.Count == 0)
                return;
            Vertex v1 = myVerticies[vertIdx1];
            Vertex v2 = myVerticies[vertIdx2];
            List<Vertex> between = new List<Vertex>();
            // The vertices between the two indices are collected walking forward with wraparound,
            // then removed. Removing them inside the walk would shift the indices being walked.
            for (int i = (vertIdx1 + 1) % myVerticies.Count; i != vertIdx2; i = (i + 1) % myVerticies.Count)
                between.Add(myVerticies[i]);
            foreach (Vertex v in between)
                myVerticies.RemoveWithoutRecalculating(v);

            v1.EgressType = VertexType.Curve;
            v1.EgressControlPoint.Position = segments[0].h1;
            // The position of v1 is looked up again because the removals may have moved it.
            int insertAt = myVerticies.IndexOf(v1) + 1;
            // Each boundary between consecutive segments gets one joint, so 3 segments add 2
            // joints. Each joint sits at the end of segment i, with handles from both segments.
            for (int i = 0; i < segments.Count - 1; i++)
            {
                Vertex joint = new Vertex(this, segments[i].b);
                joint.IngressType = VertexType.Curve;
                joint.IngressControlPoint.Position = segments[i].h2;
                joint.EgressType = VertexType.Curve;
                joint.EgressControlPoint.Position = segments[i + 1].h1;
                myVerticies.InsertAndPreserve(insertAt++, joint);
            }
            // The last segment's second handle becomes v2's incoming control point, ending the
            // wrap at v2.
            v2.IngressType = VertexType.Curve;
            v2.IngressControlPoint.Position = segments[segments.Count - 1].h2;
        }
    }
}
