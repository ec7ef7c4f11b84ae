/*
 * Converts drawing entities into NestLib closed profiles and applies NestLib placements back to
 * entities. Each outline is flattened from the entity's graphics path into a polygon and written
 * segment by segment, inside the GeomStart/End and ProfsStart/End brackets NestLib expects. A
 * single entity is written within part brackets and a group within cluster brackets. Placements
 * become a GDI+ Matrix that rotates and then translates, used both for entities and for single
 * points. Area comes from the same flattened outline through the shoelace formula.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using Nestlib;
using PartsDesignControl.Nesting.Domain.Entities;
using PartsDesignControl.Nesting.Domain.Interfaces;
using PartsDesignControl.Operation.Positioning.Nesting.Nestlib;

namespace PartsDesignControl.Nesting.Infrastructure.NestLib
{
    /// <summary>
    /// Hands the drawing's outlines to NestLib and applies its placements. NestLib takes lines,
    /// arcs and circles, so each outline goes as its flattened polygon, closed, as a material profile.
    /// </summary>
    public class NestLibGeometryConverter : IGeometryConverter
    {
        /// <summary>
        /// Largest distance between a curve and the lines that stand for it, in drawing units.
        /// </summary>
        private const float FlattenTolerance = 0.01f;

        /// <summary>
        /// Writes the part geometry NestLib asked for (from inside its geometry callback).
        /// </summary>
        public void WriteEntityGeometry(Entity entity)
        {
            // The calls must nest in this order: geometry start, profiles start, one closed
            // profile, then the two ends in reverse order.
            GeomUtil.NDwgGeomStart();
            GeomUtil.NDwgProfsStart(Bool.FALSE);
            WriteProfile(entity);
            GeomUtil.NDwgProfsEnd();
            GeomUtil.NDwgGeomEnd();
        }

        /// <summary>
        /// Writes a cluster's geometry: one profile for each entity of the group.
        /// </summary>
        public void WriteGroupGeometry(Group group)
        {
            // Same bracketing as a single part, but with the cluster geometry calls. Members are
            // written in the group's own order.
            GeomUtil.NDwgClusterGeomStart();
            GeomUtil.NDwgProfsStart(Bool.FALSE);
            foreach (DrawingItem member in group.GetEditables())
            {
                // Members that are not entities are skipped and contribute no profile.
                if (member is Entity entity)
                {
                    WriteProfile(entity);
                }
            }

            GeomUtil.NDwgProfsEnd();
            GeomUtil.NDwgClusterGeomEnd();
        }

        public void ApplyPlacement(Entity entity, PlacementTransform transform)
        {
            // The matrix is disposed once the entity has been transformed.
            using (Matrix matrix = CreateMatrix(transform))
            {
                entity.Transform(matrix, TransformType.StandardTransform);
            }
        }

        public Entity CreateNestedClone(Entity original, PlacementTransform transform, DrawingSettings settings)
        {
            // The placement is applied to the object Clone returns, not to original.
            Entity clone = (Entity)original.Clone(settings);
            ApplyPlacement(clone, transform);
            return clone;
        }

        public PointF TransformPoint(PointF point, PlacementTransform transform)
        {
            // A one-element array is used because Matrix.TransformPoints works on arrays. Example:
            // (1, 0) at 90 degrees with a move of (5, 0) becomes (5, 1).
            PointF[] points = { point };
            using (Matrix matrix = CreateMatrix(transform))
            {
                matrix.TransformPoints(points);
            }

            return points[0];
        }

        public RectangleF GetBoundingBox(Entity entity)
        {
            return entity.GetBoundingRectangle();
        }

        /// <summary>
        /// Area inside the outline, in square drawing units.
        /// </summary>
        public double CalculateArea(Entity entity)
        {
            PointF[] outline = GetOutline(entity);
            double twiceArea = 0;
            for (int i = 0; i < outline.Length; i++)
            {
                PointF p1 = outline[i];
                PointF p2 = outline[(i + 1) % outline.Length];
                // Shoelace terms in double, wrapping from the last point back to the first. A unit
                // square gives a sum of 2, so an area of 1. An empty outline gives 0.
                twiceArea += (double)p1.X * p2.Y - (double)p2.X * p1.Y;
            }

            // The absolute value makes the result independent of the outline's winding direction.
            return Math.Abs(twiceArea) / 2.0;
        }

        public double CalculatePerimeter(Entity entity)
        {
            return (double)entity.PerimeterLength().Item1;
        }

        private static void WriteProfile(Entity entity)
        {
            PointF[] outline = GetOutline(entity);
            // Fewer than two points cannot form a segment, so no profile is written.
            if (outline.Length < 2)
            {
                return;
            }

            GeomUtil.NDwgClosedProfStart(ProfileType.NEST_MATERIAL_PROFILE);
            for (int i = 0; i < outline.Length; i++)
            {
                PointF p1 = outline[i];
                PointF p2 = outline[(i + 1) % outline.Length];
                // Zero-length segments, such as a closing point equal to the start, are not sent.
                if (p1 != p2)
                {
                    GeomUtil.NDwgAddLine(p1.X, p1.Y, p2.X, p2.Y);
                }
            }

            GeomUtil.NDwgClosedProfEnd();
        }

        private static PointF[] GetOutline(Entity entity)
        {
            using (GraphicsPath path = entity.GetCompleteEntityPath())
            {
                // An empty path yields an empty outline, which callers treat as no profile and
                // zero area.
                if (path.PointCount == 0)
                {
                    return new PointF[0];
                }

                // Replaces curves with lines that stay within FlattenTolerance of the curve. A
                // null matrix leaves the coordinates untransformed.
                path.Flatten(null, FlattenTolerance);
                return path.PathPoints;
            }
        }

        private static Matrix CreateMatrix(PlacementTransform transform)
        {
            Matrix matrix = new Matrix();
            // Appending the rotation and then the translation rotates about the origin first, then
            // moves. The caller disposes the returned matrix.
            matrix.Rotate((float)transform.Angle, MatrixOrder.Append);
            matrix.Translate((float)transform.XMatrix, (float)transform.YMatrix, MatrixOrder.Append);
            return matrix;
        }
    }
}
