using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using SkiaSharp;
using PartsDesignControl.IO;

namespace PartsDesignControl.DrawingPathLib.Boolean
{
    /// <summary>
    /// Helper class for converting between Entity/DrawingPath and SkPath,
    /// and performing boolean operations on them.
    /// </summary>
    public static class SkiaPathHelper
    {
        /// <summary>
        /// Scale factor applied to paths before Skia boolean operations.
        /// </summary>
        private const float SCALE_FACTOR = 8.0f;

        /// <summary>
        /// Tolerance used for comparing points in 2D coordinate space.
        /// </summary>
        private const float NEAR_TOLERANCE = 0.005f;

        /// <summary>
        /// Tolerance used when flattening curves into line segments.
        /// </summary>
        private const float PATH_FLATTEN_TOLERANCE = 0.001f;

        /// <summary>
        /// Width of the knife/split line used in split operations.
        /// </summary>
        private const float SPLIT_LINE_WIDTH = 0.0005f;

        /// <summary>
        /// Determines if two points are nearly equal within tolerance.
        /// </summary>
        private static bool NearlyEqual(PointF a, PointF b)
        {
            return Math.Abs(a.X - b.X) < NEAR_TOLERANCE && Math.Abs(a.Y - b.Y) < NEAR_TOLERANCE;
        }

        /// <summary>
        /// Subtracts entity2 from entity1 using the Skia graphics library.
        /// Returns the resulting geometry as an ArrayList of Entity objects.
        /// </summary>
        /// <param name="entity1">The base entity (artwork path)</param>
        /// <param name="entity2">The entity to subtract (trim path)</param>
        /// <param name="settings">Drawing settings for curve flattening</param>
        /// <returns>ArrayList of resulting Entity objects</returns>
        public static ArrayList Difference(Entity entity1, Entity entity2, DrawingSettings settings)
        {
            return PerformOperation(entity1, entity2, settings, SKPathOp.Difference);
        }

        /// <summary>
        /// Unites entity1 and entity2 using the Skia graphics library.
        /// Returns the resulting geometry as an ArrayList of Entity objects.
        /// </summary>
        /// <param name="entity1">The first entity</param>
        /// <param name="entity2">The second entity</param>
        /// <param name="settings">Drawing settings for curve flattening</param>
        /// <returns>ArrayList of resulting Entity objects</returns>
        public static ArrayList Union(Entity entity1, Entity entity2, DrawingSettings settings)
        {
            return PerformOperation(entity1, entity2, settings, SKPathOp.Union);
        }

        /// <summary>
        /// Intersects entity1 and entity2 using the Skia graphics library.
        /// Returns the resulting geometry as an ArrayList of Entity objects.
        /// </summary>
        /// <param name="entity1">The first entity</param>
        /// <param name="entity2">The second entity</param>
        /// <param name="settings">Drawing settings for curve flattening</param>
        /// <returns>ArrayList of resulting Entity objects</returns>
        public static ArrayList Intersection(Entity entity1, Entity entity2, DrawingSettings settings)
        {
            return PerformOperation(entity1, entity2, settings, SKPathOp.Intersect);
        }

        /// <summary>
        /// XORs entity1 and entity2 using the Skia graphics library.
        /// Returns the resulting geometry as an ArrayList of Entity objects.
        /// </summary>
        /// <param name="entity1">The first entity</param>
        /// <param name="entity2">The second entity</param>
        /// <param name="settings">Drawing settings for curve flattening</param>
        /// <returns>ArrayList of resulting Entity objects</returns>
        public static ArrayList Xor(Entity entity1, Entity entity2, DrawingSettings settings)
        {
            return PerformOperation(entity1, entity2, settings, SKPathOp.Xor);
        }

        /// <summary>
        /// Performs a boolean operation between two entities using Skia.
        /// </summary>
        /// <param name="entity1">The base entity</param>
        /// <param name="entity2">The operand entity</param>
        /// <param name="settings">Drawing settings</param>
        /// <param name="operation">The Skia path operation to perform</param>
        /// <returns>ArrayList of resulting Entity objects</returns>
        private static ArrayList PerformOperation(Entity entity1, Entity entity2, DrawingSettings settings, SKPathOp operation)
        {
            ArrayList results = new ArrayList();

            if (entity1 == null || entity2 == null)
                return results;

            using (SKPath path1 = EntityToSkPath(entity1))
            using (SKPath path2 = EntityToSkPath(entity2))
            {
                if (path1.IsEmpty || path2.IsEmpty)
                    return results;

                SKMatrix scaleUp = SKMatrix.CreateScale(SCALE_FACTOR, SCALE_FACTOR);
                SKMatrix scaleDown = SKMatrix.CreateScale(1f / SCALE_FACTOR, 1f / SCALE_FACTOR);

                using (SKPath scaledPath1 = new SKPath())
                using (SKPath scaledPath2 = new SKPath())
                {
                    path1.Transform(scaleUp, scaledPath1);
                    path2.Transform(scaleUp, scaledPath2);

                    using (SKPath resultPath = new SKPath())
                    {
                        bool opSuccess = scaledPath1.Op(scaledPath2, operation, resultPath);
                        if (opSuccess)
                        {
                            using (SKPath unscaledPath = new SKPath())
                            {
                                resultPath.Transform(scaleDown, unscaledPath);

                                // Convert result back to entities
                                ArrayList resultEntities = SkPathToEntities(unscaledPath, settings, parent: entity1, minVertexCount: 3);
                                foreach (Entity ent in resultEntities)
                                {
                                    if (ent != null && ent.VertexCount >= 3)
                                        results.Add(ent);
                                }
                            }
                        }
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Converts an Entity to an SkPath.
        /// </summary>
        /// <param name="entity">The entity to convert</param>
        /// <returns>An SKPath representing the entity geometry</returns>
        public static SKPath EntityToSkPath(Entity entity)
        {
            SKPath path = new SKPath();
            path.FillType = SKPathFillType.EvenOdd;

            if (entity == null || entity.VertexCount < 2)
                return path;

            try
            {
                Vertex firstVertex = entity.myVerticies[0];
                path.MoveTo(firstVertex.Position.X, firstVertex.Position.Y);

                bool isClosed = entity.IsClosed();
                int segmentCount = isClosed ? entity.VertexCount : entity.VertexCount - 1;

                for (int i = 0; i < segmentCount; i++)
                {
                    Vertex current = entity.myVerticies[i];
                    Vertex next = entity.myVerticies[(i + 1) % entity.VertexCount];

                    if (current.EgressType.IsCurve && current.EgressControlPoint != null && next.IngressControlPoint != null)
                    {
                        path.CubicTo(
                            current.EgressControlPoint.Position.X, current.EgressControlPoint.Position.Y,
                            next.IngressControlPoint.Position.X, next.IngressControlPoint.Position.Y,
                            next.Position.X, next.Position.Y);
                    }
                    else
                    {
                        path.LineTo(next.Position.X, next.Position.Y);
                    }
                }

                if (isClosed)
                    path.Close();
            }
            catch
            {
                path.Dispose();
                throw;
            }

            return path;
        }

        /// <summary>
        /// Converts an SkPath back into an array of Entity objects.
        /// Inspects the Skia path verbs (MoveTo, LineTo, QuadTo, ConicTo, CubicTo, Close)
        /// and builds Vertex objects with their Ingress/Egress types and control points.
        /// </summary>
        /// <param name="skPath">The SkPath to convert</param>
        /// <param name="settings">Drawing settings used for flattening curves</param>
        /// <param name="parent">Optional parent entity to inherit placement A/B info from</param>
        /// <param name="minVertexCount">Minimum number of vertices required to create an Entity (default 3)</param>
        /// <returns>ArrayList of Entity objects representing the SkPath geometry</returns>
        public static ArrayList SkPathToEntities(SKPath skPath, DrawingSettings settings, Entity parent = null, int minVertexCount = 3)
        {
            ArrayList results = new ArrayList();

            if (skPath == null || skPath.IsEmpty)
                return results;

            using (SKPath.RawIterator iterator = skPath.CreateRawIterator())
            {
                SKPoint[] points = new SKPoint[4];
                SKPathVerb verb;
                Entity currentEntity = null;
                PointF contourStart = PointF.Empty;
                PointF lastPoint = PointF.Empty;
                bool contourOpen = false;

                while ((verb = iterator.Next(points)) != SKPathVerb.Done)
                {
                    switch (verb)
                    {
                        case SKPathVerb.Move:
                            if (currentEntity != null && currentEntity.VertexCount >= minVertexCount)
                            {
                                FinalizeEntity(currentEntity, parent);
                                results.Add(currentEntity);
                            }
                            currentEntity = new Entity(settings);
                            lastPoint = new PointF(points[0].X, points[0].Y);
                            contourStart = lastPoint;
                            contourOpen = true;
                            break;

                        case SKPathVerb.Line:
                            if (!contourOpen || currentEntity == null) break;
                            PointF end = new PointF(points[1].X, points[1].Y);
                            if (NearlyEqual(end, lastPoint)) break;
                            if (currentEntity.VertexCount <= 0 || !NearlyEqual(end, contourStart))
                            {
                                AddLineVertex(currentEntity, lastPoint, end);
                                lastPoint = end;
                            }
                            break;

                        case SKPathVerb.Cubic:
                            if (!contourOpen || currentEntity == null) break;
                            PointF cp1 = new PointF(points[1].X, points[1].Y);
                            PointF cp2 = new PointF(points[2].X, points[2].Y);
                            PointF end3 = new PointF(points[3].X, points[3].Y);
                            if (NearlyEqual(end3, lastPoint)) break;
                            if (currentEntity.VertexCount > 0 && NearlyEqual(end3, contourStart))
                            {
                                Vertex last = currentEntity.myVerticies[currentEntity.VertexCount - 1];
                                last.EgressType = VertexType.Curve;
                                last.EgressControlPoint.Position = cp1;
                                currentEntity.myVerticies[0].IngressControlPoint.Position = cp2;
                            }
                            else
                            {
                                AddCurveVertex(currentEntity, lastPoint, cp1, cp2, end3);
                                lastPoint = end3;
                            }
                            break;

                        case SKPathVerb.Quad:
                            {
                                if (!contourOpen || currentEntity == null) break;
                                PointF c1 = new PointF(points[1].X, points[1].Y);
                                PointF c2 = new PointF(points[2].X, points[2].Y);
                                if (NearlyEqual(c2, lastPoint)) break;
                                PointF m1 = new PointF(
                                    lastPoint.X + (2.0f / 3.0f) * (c1.X - lastPoint.X),
                                    lastPoint.Y + (2.0f / 3.0f) * (c1.Y - lastPoint.Y));
                                PointF m2 = new PointF(
                                    c2.X + (2.0f / 3.0f) * (c1.X - c2.X),
                                    c2.Y + (2.0f / 3.0f) * (c1.Y - c2.Y));
                                if (currentEntity.VertexCount > 0 && NearlyEqual(c2, contourStart))
                                {
                                    Vertex last = currentEntity.myVerticies[currentEntity.VertexCount - 1];
                                    last.EgressType = VertexType.Curve;
                                    last.EgressControlPoint.Position = m1;
                                    currentEntity.myVerticies[0].IngressControlPoint.Position = m2;
                                }
                                else
                                {
                                    AddCurveVertex(currentEntity, lastPoint, m1, m2, c2);
                                    lastPoint = c2;
                                }
                                break;
                            }

                        case SKPathVerb.Conic:
                            {
                                if (!contourOpen || currentEntity == null) break;
                                float weight = iterator.ConicWeight();
                                SKPoint[] converted;
                                SKPath.ConvertConicToQuads(points[0], points[1], points[2], weight, out converted, 2);
                                for (int i = 0; i + 2 < converted.Length; i += 2)
                                {
                                    PointF cq1 = new PointF(converted[i].X, converted[i].Y);
                                    PointF cq2 = new PointF(converted[i + 1].X, converted[i + 1].Y);
                                    PointF cq3 = new PointF(converted[i + 2].X, converted[i + 2].Y);
                                    if (NearlyEqual(cq3, lastPoint)) continue;
                                    PointF qm1 = new PointF(
                                        cq1.X + (2.0f / 3.0f) * (cq2.X - cq1.X),
                                        cq1.Y + (2.0f / 3.0f) * (cq2.Y - cq1.Y));
                                    PointF qm2 = new PointF(
                                        cq3.X + (2.0f / 3.0f) * (cq2.X - cq3.X),
                                        cq3.Y + (2.0f / 3.0f) * (cq2.Y - cq3.Y));
                                    if (currentEntity.VertexCount > 0 && NearlyEqual(cq3, contourStart))
                                    {
                                        Vertex last = currentEntity.myVerticies[currentEntity.VertexCount - 1];
                                        last.EgressType = VertexType.Curve;
                                        last.EgressControlPoint.Position = qm1;
                                        currentEntity.myVerticies[0].IngressControlPoint.Position = qm2;
                                    }
                                    else
                                    {
                                        AddCurveVertex(currentEntity, lastPoint, qm1, qm2, cq3);
                                        lastPoint = cq3;
                                    }
                                }
                                break;
                            }

                        case SKPathVerb.Close:
                            break;
                    }
                }

                if (currentEntity != null && currentEntity.VertexCount >= minVertexCount)
                {
                    FinalizeEntity(currentEntity, parent);
                    results.Add(currentEntity);
                }
            }

            return results;
        }

        /// <summary>
        /// Finalizes an entity by sealing the start vertex type and ensuring
        /// consistent control-point tangency between adjacent segments.
        /// </summary>
        private static void FinalizeEntity(Entity entity, Entity parent)
        {
            if (entity == null || entity.VertexCount < 3) return;
            Vertex firstVertex = entity.myVerticies[0];
            Vertex lastVertex = entity.myVerticies[entity.VertexCount - 1];
            if (lastVertex.EgressType == VertexType.None)
                lastVertex.EgressType = VertexType.Line;
            // Seal the closed loop: start vertex ingress must match last vertex egress
            firstVertex.IngressType = lastVertex.EgressType;
            EnsureSymmetricControlPoints(entity);
            if (parent != null)
            {
                entity.EntityPosition = parent.EntityPosition;
                entity.EntityVector = parent.EntityVector;
                entity.ArtworkPosition = parent.ArtworkPosition;
                entity.ArtworkVector = parent.ArtworkVector;
                entity.CoverageId = parent.CoverageId;
            }
        }

        /// <summary>
        /// Ensures control points on adjacent segments are collinear with the vertex,
        /// so tangency is maintained through boolean operation splits.
        /// </summary>
        private static void EnsureSymmetricControlPoints(Entity entity)
        {
            if (entity == null || entity.VertexCount < 3)
                return;

            for (int i = 0; i < entity.VertexCount; i++)
            {
                Vertex v = entity.myVerticies[i];
                Vertex prev = entity.myVerticies[(i - 1 + entity.VertexCount) % entity.VertexCount];
                Vertex next = entity.myVerticies[(i + 1) % entity.VertexCount];

                bool ingressIsCurve = v.IngressType.IsCurve;
                bool egressIsCurve = v.EgressType.IsCurve;

                // If incoming segment is a line but outgoing is a curve,
                // mirror the outgoing CP1 direction onto incoming CP2 so both sides are collinear.
                if (!ingressIsCurve && egressIsCurve)
                {
                    float dx = v.Position.X - prev.Position.X;
                    float dy = v.Position.Y - prev.Position.Y;
                    float len = (float)Math.Sqrt(dx * dx + dy * dy);
                    if (len < float.Epsilon) continue;

                    if (len > PATH_FLATTEN_TOLERANCE)
                    {
                        v.IngressControlPoint.Position = new PointF(
                            v.Position.X - dx / 3f,
                            v.Position.Y - dy / 3f);
                        v.IngressType = VertexType.Curve;

                        prev.EgressType = VertexType.Curve;
                        prev.EgressControlPoint.Position = new PointF(
                            prev.Position.X + dx / 3f,
                            prev.Position.Y + dy / 3f);
                    }
                }

                // If incoming segment is a curve but outgoing is a line,
                // mirror the incoming CP2 direction onto outgoing CP1.
                if (ingressIsCurve && !egressIsCurve)
                {
                    float dx = next.Position.X - v.Position.X;
                    float dy = next.Position.Y - v.Position.Y;
                    float len = (float)Math.Sqrt(dx * dx + dy * dy);
                    if (len < float.Epsilon) continue;

                    if (len > PATH_FLATTEN_TOLERANCE)
                    {
                        v.EgressControlPoint.Position = new PointF(
                            v.Position.X + dx / 3f,
                            v.Position.Y + dy / 3f);
                        v.EgressType = VertexType.Curve;

                        next.IngressType = VertexType.Curve;
                        next.IngressControlPoint.Position = new PointF(
                            next.Position.X - dx / 3f,
                            next.Position.Y - dy / 3f);
                    }
                }
            }
        }

        /// <summary>
        /// Converts a single SkPath back into a single Entity.
        /// </summary>
        /// <param name="skPath">The SkPath to convert</param>
        /// <param name="settings">Drawing settings used for flattening curves</param>
        /// <param name="parent">Optional parent entity to inherit placement A/B info from</param>
        /// <returns>The Entity, or null if the path contains no geometry</returns>
        public static Entity SkPathToEntity(SKPath skPath, DrawingSettings settings, Entity parent = null)
        {
            if (skPath == null || skPath.IsEmpty)
                return null;

            Entity entity = new Entity(settings);
            PointF contourStart = PointF.Empty;

            using (SKPath.RawIterator iterator = skPath.CreateRawIterator())
            {
                SKPoint[] points = new SKPoint[4];
                SKPathVerb verb;
                PointF lastPoint = PointF.Empty;
                bool hasStart = false;
                bool contourClosed = false;
                bool done = false;

                while (!done && (verb = iterator.Next(points)) != SKPathVerb.Done)
                {
                    switch (verb)
                    {
                        case SKPathVerb.Move:
                            if (contourClosed)
                            {
                                done = true;
                            }
                            else
                            {
                                lastPoint = new PointF(points[0].X, points[0].Y);
                                contourStart = lastPoint;
                                hasStart = true;
                            }
                            break;

                        case SKPathVerb.Line:
                            if (!hasStart) break;
                            PointF end = new PointF(points[1].X, points[1].Y);
                            if (NearlyEqual(end, lastPoint)) break;
                            if (entity.VertexCount <= 0 || !NearlyEqual(end, contourStart))
                            {
                                AddLineVertex(entity, lastPoint, end);
                                lastPoint = end;
                            }
                            break;

                        case SKPathVerb.Cubic:
                            if (!hasStart) break;
                            PointF cp1 = new PointF(points[1].X, points[1].Y);
                            PointF cp2 = new PointF(points[2].X, points[2].Y);
                            PointF end3 = new PointF(points[3].X, points[3].Y);
                            if (NearlyEqual(end3, lastPoint)) break;
                            if (entity.VertexCount > 0 && NearlyEqual(end3, contourStart))
                            {
                                Vertex last = entity.myVerticies[entity.VertexCount - 1];
                                last.EgressType = VertexType.Curve;
                                last.EgressControlPoint.Position = cp1;
                                entity.myVerticies[0].IngressControlPoint.Position = cp2;
                            }
                            else
                            {
                                AddCurveVertex(entity, lastPoint, cp1, cp2, end3);
                                lastPoint = end3;
                            }
                            break;

                        case SKPathVerb.Quad:
                            if (!hasStart) break;
                            PointF c1q = new PointF(points[1].X, points[1].Y);
                            PointF c2q = new PointF(points[2].X, points[2].Y);
                            if (NearlyEqual(c2q, lastPoint)) break;
                            PointF m1q, m2q;
                            if (entity.VertexCount > 0 && NearlyEqual(c2q, contourStart))
                            {
                                m1q = new PointF(lastPoint.X + (2.0f / 3.0f) * (c1q.X - lastPoint.X), lastPoint.Y + (2.0f / 3.0f) * (c1q.Y - lastPoint.Y));
                                m2q = new PointF(c2q.X + (2.0f / 3.0f) * (c1q.X - c2q.X), c2q.Y + (2.0f / 3.0f) * (c1q.Y - c2q.Y));
                                Vertex last = entity.myVerticies[entity.VertexCount - 1];
                                last.EgressType = VertexType.Curve;
                                last.EgressControlPoint.Position = m1q;
                                entity.myVerticies[0].IngressControlPoint.Position = m2q;
                            }
                            else
                            {
                                m1q = new PointF(lastPoint.X + (2.0f / 3.0f) * (c1q.X - lastPoint.X), lastPoint.Y + (2.0f / 3.0f) * (c1q.Y - lastPoint.Y));
                                m2q = new PointF(c2q.X + (2.0f / 3.0f) * (c1q.X - c2q.X), c2q.Y + (2.0f / 3.0f) * (c1q.Y - c2q.Y));
                                AddCurveVertex(entity, lastPoint, m1q, m2q, c2q);
                                lastPoint = c2q;
                            }
                            break;

                        case SKPathVerb.Conic:
                            if (!hasStart) break;
                            float weight = iterator.ConicWeight();
                            SKPoint[] converted;
                            SKPath.ConvertConicToQuads(points[0], points[1], points[2], weight, out converted, 2);
                            for (int i = 0; i + 2 < converted.Length; i += 2)
                            {
                                PointF cq1 = new PointF(converted[i].X, converted[i].Y);
                                PointF cq2 = new PointF(converted[i + 1].X, converted[i + 1].Y);
                                PointF cq3 = new PointF(converted[i + 2].X, converted[i + 2].Y);
                                if (NearlyEqual(cq3, lastPoint)) continue;
                                PointF mq1, mq2;
                                if (entity.VertexCount > 0 && NearlyEqual(cq3, contourStart))
                                {
                                    mq1 = new PointF(cq1.X + (2.0f / 3.0f) * (cq2.X - cq1.X), cq1.Y + (2.0f / 3.0f) * (cq2.Y - cq1.Y));
                                    mq2 = new PointF(cq3.X + (2.0f / 3.0f) * (cq2.X - cq3.X), cq3.Y + (2.0f / 3.0f) * (cq2.Y - cq3.Y));
                                    Vertex last = entity.myVerticies[entity.VertexCount - 1];
                                    last.EgressType = VertexType.Curve;
                                    last.EgressControlPoint.Position = mq1;
                                    entity.myVerticies[0].IngressControlPoint.Position = mq2;
                                }
                                else
                                {
                                    mq1 = new PointF(cq1.X + (2.0f / 3.0f) * (cq2.X - cq1.X), cq1.Y + (2.0f / 3.0f) * (cq2.Y - cq1.Y));
                                    mq2 = new PointF(cq3.X + (2.0f / 3.0f) * (cq2.X - cq3.X), cq3.Y + (2.0f / 3.0f) * (cq2.Y - cq3.Y));
                                    AddCurveVertex(entity, lastPoint, mq1, mq2, cq3);
                                    lastPoint = cq3;
                                }
                            }
                            break;

                        case SKPathVerb.Close:
                            contourClosed = true;
                            break;
                    }
                }
            }

            if (entity.VertexCount >= 3)
            {
                if (entity.VertexCount > 0)
                {
                    Vertex firstVertex = entity.myVerticies[0];
                    Vertex lastVertex = entity.myVerticies[entity.VertexCount - 1];
                    if (lastVertex.EgressType == VertexType.None)
                        lastVertex.EgressType = VertexType.Line;
                    firstVertex.IngressType = lastVertex.EgressType;
                }

                if (parent != null)
                {
                    entity.EntityPosition = parent.EntityPosition;
                    entity.EntityVector = parent.EntityVector;
                    entity.ArtworkPosition = parent.ArtworkPosition;
                    entity.ArtworkVector = parent.ArtworkVector;
                    entity.CoverageId = parent.CoverageId;
                }
            }

            return entity;
        }

        // --------------- Helpers for SkPath -> Entity ---------------

        /// <summary>
        /// Adds a straight-line vertex to an entity being built from Skia path data.
        /// </summary>
        private static void AddLineVertex(Entity entity, PointF from, PointF to)
        {
            if (entity.VertexCount == 0)
            {
                Vertex startVertex = new Vertex(entity, from.X, from.Y);
                startVertex.EgressType = VertexType.Line;
                entity.myVerticies.AddAndPreserve(startVertex);
            }

            Vertex endVertex = new Vertex(entity, to.X, to.Y);
            endVertex.IngressType = VertexType.Line;
            endVertex.EgressType = VertexType.Line;
            entity.myVerticies.AddAndPreserve(endVertex);
        }

        /// <summary>
        /// Adds a curved vertex to an entity being built from Skia path data,
        /// setting the egress control point on the previous vertex and the
        /// ingress control point on the new vertex.
        /// </summary>
        private static void AddCurveVertex(Entity entity, PointF from, PointF cp1, PointF cp2, PointF to)
        {
            if (entity.VertexCount == 0)
            {
                Vertex startVertex = new Vertex(entity, from.X, from.Y);
                startVertex.EgressType = VertexType.Curve;
                startVertex.EgressControlPoint.Position = cp1;
                entity.myVerticies.AddAndPreserve(startVertex);
            }
            else
            {
                // Set egress CP on last existing vertex
                Vertex last = entity.myVerticies[entity.VertexCount - 1];
                last.EgressType = VertexType.Curve;
                last.EgressControlPoint.Position = cp1;
            }

            Vertex endVertex = new Vertex(entity, to.X, to.Y);
            endVertex.IngressType = VertexType.Curve;
            endVertex.IngressControlPoint.Position = cp2;
            endVertex.EgressType = VertexType.Line; // default, will be overridden by next CP if needed
            entity.myVerticies.AddAndPreserve(endVertex);
        }

        /// <summary>
        /// Creates a rectangular split shape covering a line segment between lineStart and lineEnd.
        /// Used for split operations where we need to cut the entity along this line.
        /// </summary>
        /// <param name="lineStart">Start point of the cutting line</param>
        /// <param name="lineEnd">End point of the cutting line</param>
        /// <param name="lineWidth">Width of the cutting region (default 0.0005f in world units)</param>
        /// <returns>An SKPath representing a rectangle covering the cutting region</returns>
        public static SKPath CreateSplitRectangle(PointF lineStart, PointF lineEnd, float lineWidth = SPLIT_LINE_WIDTH)
        {
            SKPath path = new SKPath();
            path.FillType = SKPathFillType.EvenOdd;

            try
            {
                // Calculate direction perpendicular to the line
                float dx = lineEnd.X - lineStart.X;
                float dy = lineEnd.Y - lineStart.Y;
                float length = (float)Math.Sqrt(dx * dx + dy * dy);

                if (length < PATH_FLATTEN_TOLERANCE)
                {
                    // If line is degenerate, create a small square around the point
                    dx = 0;
                    dy = 1;
                }
                else
                {
                    dx /= length;
                    dy /= length;
                }

                // Perpendicular vector (normal to the line)
                float perpX = -dy * lineWidth;
                float perpY = dx * lineWidth;

                // Create a rectangle that extends beyond the line endpoints
                // Extend by a fixed distance to ensure we cut completely
                float extension = 10.0f;
                float extendX = dx * extension;
                float extendY = dy * extension;

                PointF p1 = new PointF(lineStart.X - extendX + perpX, lineStart.Y - extendY + perpY);
                PointF p2 = new PointF(lineStart.X - extendX - perpX, lineStart.Y - extendY - perpY);
                PointF p3 = new PointF(lineEnd.X + extendX - perpX, lineEnd.Y + extendY - perpY);
                PointF p4 = new PointF(lineEnd.X + extendX + perpX, lineEnd.Y + extendY + perpY);

                path.MoveTo(p1.X, p1.Y);
                path.LineTo(p2.X, p2.Y);
                path.LineTo(p3.X, p3.Y);
                path.LineTo(p4.X, p4.Y);
                path.Close();
            }
            catch
            {
                path.Dispose();
                throw;
            }

            return path;
        }

        /// <summary>
        /// Creates a curved split shape covering a line segment drawn sideways (bent through the middle)
        /// between lineStart and lineEnd. Used for split operations where the line is drawn sideways
        /// through the middle of a pocket or shape, cutting it in half from the side.
        /// The line is straight at the endpoints but bent in the middle (like a "C" or "U" shape).
        /// </summary>
        /// <param name="lineStart">Start point of the cutting line</param>
        /// <param name="lineEnd">End point of the cutting line</param>
        /// <param name="curveDrop">How far the curve drops/rises from straight line (at midpoint)</param>
        /// <param name="lineWidth">Width of the cutting region (default 0.0005f in world units)</param>
        /// <returns>An SKPath representing a curved shape covering the cutting region</returns>
        public static SKPath CreateCurvedSplitShape(PointF lineStart, PointF lineEnd, float curveDrop, float lineWidth = SPLIT_LINE_WIDTH)
        {
            // Calculate direction vector
            float dx = lineEnd.X - lineStart.X;
            float dy = lineEnd.Y - lineStart.Y;
            float length = (float)Math.Sqrt(dx * dx + dy * dy);
            
            if (length < PATH_FLATTEN_TOLERANCE)
            {
                return CreateSplitRectangle(lineStart, lineEnd, lineWidth);
            }

            // Normalized direction along the line
            float dirX = dx / length;
            float dirY = dy / length;
            
            // Perpendicular direction (for width and curve direction)
            float perpX = -dirY;
            float perpY = dirX;

            SKPath path = new SKPath();
            path.FillType = SKPathFillType.EvenOdd;

            try
            {
                // Extend slightly beyond endpoints to ensure complete cutting
                float extension = 0.5f; // Small extension for safety
                PointF extendedStart = new PointF(lineStart.X - dirX * extension, lineStart.Y - dirY * extension);
                PointF extendedEnd = new PointF(lineEnd.X + dirX * extension, lineEnd.Y + dirY * extension);

                // Calculate curve control point (bent through the middle)
                // The curve drops/rises perpendicular to the line at the midpoint
                float midX = (lineStart.X + lineEnd.X) / 2.0f;
                float midY = (lineStart.Y + lineEnd.Y) / 2.0f;
                PointF curveControlPoint = new PointF(
                    midX + perpX * curveDrop,
                    midY + perpY * curveDrop
                );

                // Create curved shape:
                // Start at extended start point with normal perpendicular offset
                PointF startP1 = new PointF(
                    extendedStart.X + perpX * lineWidth,
                    extendedStart.Y + perpY * lineWidth
                );
                
                // Line to original start (slightly inset)
                PointF startP2 = new PointF(
                    lineStart.X + perpX * lineWidth,
                    lineStart.Y + perpY * lineWidth
                );

                // Curved path through middle (using quadratic bezier: start, control, end)
                PointF curveEnd = new PointF(
                    lineEnd.X + perpX * lineWidth,
                    lineEnd.Y + perpY * lineWidth
                );
                PointF curveControl = new PointF(
                    curveControlPoint.X + perpX * lineWidth,
                    curveControlPoint.Y + perpY * lineWidth
                );

                // End cap across the extended end point
                PointF endP1 = new PointF(
                    extendedEnd.X + perpX * lineWidth,
                    extendedEnd.Y + perpY * lineWidth
                );
                PointF endP2 = new PointF(
                    extendedEnd.X - perpX * lineWidth,
                    extendedEnd.Y - perpY * lineWidth
                );

                // Opposite side (negative perpendicular)
                PointF curveStartOpposite = new PointF(
                    lineStart.X - perpX * lineWidth,
                    lineStart.Y - perpY * lineWidth
                );
                PointF curveEndOpposite = new PointF(
                    lineEnd.X - perpX * lineWidth,
                    lineEnd.Y - perpY * lineWidth
                );
                PointF curveControlOpposite = new PointF(
                    curveControlPoint.X - perpX * lineWidth,
                    curveControlPoint.Y - perpY * lineWidth
                );

                PointF startP1Opposite = new PointF(
                    extendedStart.X - perpX * lineWidth,
                    extendedStart.Y - perpY * lineWidth
                );

                // Build the curved shape path
                path.MoveTo(startP1.X, startP1.Y);
                path.LineTo(startP2.X, startP2.Y);
                
                // Curved section: top side
                path.QuadTo(
                    curveControl.X, curveControl.Y,
                    curveEnd.X, curveEnd.Y
                );
                
                path.LineTo(endP1.X, endP1.Y);
                path.LineTo(endP2.X, endP2.Y);
                
                // Curved section: bottom side (reverse direction)
                path.LineTo(curveEndOpposite.X, curveEndOpposite.Y);
                path.QuadTo(
                    curveControlOpposite.X, curveControlOpposite.Y,
                    curveStartOpposite.X, curveStartOpposite.Y
                );
                
                path.LineTo(startP1Opposite.X, startP1Opposite.Y);
                path.Close();
            }
            catch
            {
                path.Dispose();
                throw;
            }

            return path;
        }

        /// <summary>
        /// Computes the preview regions for a split operation using SkPath.
        /// Returns the contours left after cutting the entity along the line,
        /// each flattened to an array of points.
        /// </summary>
        public static List<PointF[]> ComputeSplitPreviewRegions(Entity entity, PointF lineStart, PointF lineEnd, bool isCurve, float curveDrop)
        {
            var result = new List<PointF[]>();
            if (entity == null) return result;

            try
            {
                using (SKPath entityPath = EntityToSkPath(entity))
                using (SKPath splitPath = (isCurve && Math.Abs(curveDrop) > PATH_FLATTEN_TOLERANCE)
                    ? CreateCurvedSplitShape(lineStart, lineEnd, curveDrop, SPLIT_LINE_WIDTH)
                    : CreateSplitRectangle(lineStart, lineEnd, SPLIT_LINE_WIDTH))
                {
                    SKMatrix scaleUp = SKMatrix.CreateScale(SCALE_FACTOR, SCALE_FACTOR);
                    SKMatrix scaleDown = SKMatrix.CreateScale(1.0f / SCALE_FACTOR, 1.0f / SCALE_FACTOR);

                    using (SKPath scaledEntity = new SKPath())
                    using (SKPath scaledSplit = new SKPath())
                    {
                        entityPath.Transform(scaleUp, scaledEntity);
                        splitPath.Transform(scaleUp, scaledSplit);

                        using (SKPath diff = new SKPath())
                        {
                            if (scaledEntity.Op(scaledSplit, SKPathOp.Difference, diff))
                            {
                                using (SKPath unscaledDiff = new SKPath())
                                {
                                    diff.Transform(scaleDown, unscaledDiff);
                                    result = ExtractContoursAsPointArrays(unscaledDiff);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Preview failures are non-fatal
            }

            return result;
        }

        /// <summary>
        /// Splits an entity along a line using SkPath boolean operations.
        /// Returns an ArrayList of Entity objects - the entity is split into pieces along the line.
        /// Uses Skia's path operations to cut the entity geometry along the specified line.
        /// </summary>
        /// <param name="entity">The entity to split</param>
        /// <param name="lineStart">Start point of the cutting line</param>
        /// <param name="lineEnd">End point of the cutting line</param>
        /// <param name="settings">Drawing settings for curve flattening</param>
        /// <param name="isCurve">Whether the split line should be drawn as a curve (bent through the middle)</param>
        /// <param name="curveDrop">How far the curve drops/rises from straight line (only used if isCurve is true)</param>
        /// <returns>ArrayList of Entity objects representing the split pieces</returns>
        public static ArrayList SplitEntity(Entity entity, PointF lineStart, PointF lineEnd, DrawingSettings settings, bool isCurve, float curveDrop)
        {
            ArrayList results = new ArrayList();

            if (entity == null)
                return results;

            bool useCurvedSplit = isCurve && Math.Abs(curveDrop) > PATH_FLATTEN_TOLERANCE;

            try
            {
                using (SKPath entityPath = EntityToSkPath(entity))
                // Create cutting shape - rectangle for straight lines, curved shape for curved lines
                using (SKPath splitPath = useCurvedSplit 
                    ? CreateCurvedSplitShape(lineStart, lineEnd, curveDrop, SPLIT_LINE_WIDTH)
                    : CreateSplitRectangle(lineStart, lineEnd, SPLIT_LINE_WIDTH))
                {
                    SKMatrix scaleUp = SKMatrix.CreateScale(SCALE_FACTOR, SCALE_FACTOR);
                    SKMatrix scaleDown = SKMatrix.CreateScale(1.0f / SCALE_FACTOR, 1.0f / SCALE_FACTOR);

                    using (SKPath scaledEntity = new SKPath())
                    using (SKPath scaledSplit = new SKPath())
                    {
                        entityPath.Transform(scaleUp, scaledEntity);
                        splitPath.Transform(scaleUp, scaledSplit);

                        using (SKPath diff = new SKPath())
                        {
                            bool opSuccess = scaledEntity.Op(scaledSplit, SKPathOp.Difference, diff);

                            if (opSuccess)
                            {
                                using (SKPath unscaledDiff = new SKPath())
                                {
                                    diff.Transform(scaleDown, unscaledDiff);
                                    ArrayList pieces = SkPathToEntities(unscaledDiff, settings, entity, minVertexCount: 3);
                                    foreach (Entity piece in pieces)
                                    {
                                        if (piece != null && piece.VertexCount >= 3)
                                            results.Add(piece);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // If path operations fail, return empty result
            }

            return results;
        }

        // --------------- Debugging helpers ---------------

        /// <summary>
        /// Writes verb counts for an SkPath to the debug output.
        /// </summary>
        private static void LogPathVerbs(SKPath path, string pathName)
        {
            if (path == null || path.IsEmpty)
                return;

            Dictionary<SKPathVerb, int> verbCounts = new Dictionary<SKPathVerb, int>();
            using (SKPath.RawIterator iterator = path.CreateRawIterator())
            {
                SKPoint[] points = new SKPoint[4];
                SKPathVerb verb;
                while ((verb = iterator.Next(points)) != SKPathVerb.Done)
                {
                    if (!verbCounts.ContainsKey(verb))
                        verbCounts[verb] = 0;
                    verbCounts[verb]++;
                }
            }

            string verbStr = string.Join(", ", verbCounts.Select(kv => $"{kv.Key}={kv.Value}"));
            System.Diagnostics.Debug.WriteLine($"[SkiaPathHelper] {pathName} verbs: {verbStr}");
        }

        /// <summary>
        /// Counts sampled points from an SkPath, up to maxPoints.
        /// </summary>
        private static void LogPathPoints(SKPath path, string pathName, int maxPoints)
        {
            if (path == null || path.IsEmpty)
                return;

            int loggedCount = 0;
            int pointCount = 0;
            using (SKPath.RawIterator iterator = path.CreateRawIterator())
            {
                SKPoint[] points = new SKPoint[4];
                SKPathVerb verb;
                while ((verb = iterator.Next(points)) != SKPathVerb.Done && loggedCount < maxPoints)
                {
                    switch (verb)
                    {
                        case SKPathVerb.Move:
                            pointCount++;
                            loggedCount++;
                            break;
                        case SKPathVerb.Line:
                            loggedCount++;
                            break;
                        case SKPathVerb.Quad:
                            loggedCount++;
                            break;
                        case SKPathVerb.Cubic:
                            loggedCount++;
                            break;
                        case SKPathVerb.Conic:
                            break;
                        case SKPathVerb.Close:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Extracts all contours of an SkPath as arrays of PointF (flattened polygons).
        /// Used for building the regions shown in split previews.
        /// </summary>
        private static List<PointF[]> ExtractContoursAsPointArrays(SKPath path)
        {
            var result = new List<PointF[]>();
            if (path == null || path.IsEmpty)
                return result;

            List<PointF> currentContour = new List<PointF>();
            PointF lastPoint = PointF.Empty;

            using (SKPath.RawIterator iterator = path.CreateRawIterator())
            {
                SKPoint[] points = new SKPoint[4];
                SKPathVerb verb;

                while ((verb = iterator.Next(points)) != SKPathVerb.Done)
                {
                    switch (verb)
                    {
                        case SKPathVerb.Move:
                            if (currentContour.Count >= 3)
                                result.Add(currentContour.ToArray());
                            currentContour = new List<PointF>();
                            lastPoint = new PointF(points[0].X, points[0].Y);
                            currentContour.Add(lastPoint);
                            break;

                        case SKPathVerb.Line:
                            lastPoint = new PointF(points[1].X, points[1].Y);
                            currentContour.Add(lastPoint);
                            break;

                        case SKPathVerb.Quad:
                            FlattenQuadraticBezier(currentContour, lastPoint,
                                new PointF(points[1].X, points[1].Y),
                                new PointF(points[2].X, points[2].Y), 8);
                            lastPoint = new PointF(points[2].X, points[2].Y);
                            break;

                        case SKPathVerb.Cubic:
                            FlattenCubicBezier(currentContour, lastPoint,
                                new PointF(points[1].X, points[1].Y),
                                new PointF(points[2].X, points[2].Y),
                                new PointF(points[3].X, points[3].Y), 16);
                            lastPoint = new PointF(points[3].X, points[3].Y);
                            break;

                        case SKPathVerb.Conic:
                            float weight = iterator.ConicWeight();
                            SKPoint[] convertedPoints;
                            SKPath.ConvertConicToQuads(points[0], points[1], points[2], weight, out convertedPoints, 2);
                            for (int i = 0; i + 2 < convertedPoints.Length; i += 2)
                            {
                                FlattenQuadraticBezier(currentContour,
                                    new PointF(convertedPoints[i].X, convertedPoints[i].Y),
                                    new PointF(convertedPoints[i + 1].X, convertedPoints[i + 1].Y),
                                    new PointF(convertedPoints[i + 2].X, convertedPoints[i + 2].Y), 8);
                            }
                            lastPoint = new PointF(points[2].X, points[2].Y);
                            break;

                        case SKPathVerb.Close:
                            // Contour is typically closed by the last Move or implicit closure
                            break;
                    }
                }
            }

            if (currentContour.Count >= 3)
                result.Add(currentContour.ToArray());

            return result;
        }

        /// <summary>
        /// Flattens a quadratic Bezier curve into the points list
        /// (adds subdivisions points excluding the start point).
        /// </summary>
        private static void FlattenQuadraticBezier(List<PointF> points, PointF p0, PointF p1, PointF p2, int subdivisions)
        {
            for (int i = 1; i <= subdivisions; i++)
            {
                float t = (float)i / (float)subdivisions;
                float mt = 1 - t;
                float x = mt * mt * p0.X + 2 * mt * t * p1.X + t * t * p2.X;
                float y = mt * mt * p0.Y + 2 * mt * t * p1.Y + t * t * p2.Y;
                points.Add(new PointF(x, y));
            }
        }

        /// <summary>
        /// Flattens a cubic Bezier curve into the points list
        /// (adds subdivisions points excluding the start point).
        /// </summary>
        private static void FlattenCubicBezier(List<PointF> points, PointF p0, PointF p1, PointF p2, PointF p3, int subdivisions)
        {
            for (int i = 1; i <= subdivisions; i++)
            {
                float t = (float)i / (float)subdivisions;
                float mt = 1 - t;
                float mt2 = mt * mt;
                float t2 = t * t;
                float mt3 = mt2 * mt;
                float t3 = t2 * t;
                float x = mt3 * p0.X + 3 * mt2 * t * p1.X + 3 * mt * t2 * p2.X + t3 * p3.X;
                float y = mt3 * p0.Y + 3 * mt2 * t * p1.Y + 3 * mt * t2 * p2.Y + t3 * p3.Y;
                points.Add(new PointF(x, y));
            }
        }

        /// <summary>
        /// Non-destructively fillets (rounds) a single corner of a closed entity
        /// using a tangent-circle and SkPath boolean operations.
        /// </summary>
        /// <param name="entity">The entity whose corner will be filleted</param>
        /// <param name="cx">Circle center X (world units)</param>
        /// <param name="cy">Circle center Y (world units)</param>
        /// <param name="radius">Fillet radius (world units)</param>
        /// <param name="settings">Drawing settings</param>
        /// <returns>A new Entity with the corner filleted, or null on failure</returns>
        public static Entity FilletWithCircle(Entity entity, float cx, float cy, float radius, DrawingSettings settings)
        {
            if (entity == null || entity.VertexCount < 3 || radius <= 0)
                return null;

            // Convert the entity to an SKPath
            using (SKPath entityPath = EntityToSkPath(entity))
            using (SKPath circlePath = new SKPath())
            {
                circlePath.AddCircle(cx, cy, radius, SKPathDirection.Clockwise);

                if (entityPath.IsEmpty || circlePath.IsEmpty)
                    return null;

                SKMatrix scaleUp = SKMatrix.CreateScale(SCALE_FACTOR, SCALE_FACTOR);
                SKMatrix scaleDown = SKMatrix.CreateScale(1f / SCALE_FACTOR, 1f / SCALE_FACTOR);

                using (SKPath scaledEntity = new SKPath())
                using (SKPath scaledCircle = new SKPath())
                {
                    entityPath.Transform(scaleUp, scaledEntity);
                    circlePath.Transform(scaleUp, scaledCircle);

                    // Subtract the circle from the entity. The difference keeps the
                    // entity with the circle's outer (major) arc, and leaves the
                    // triangular corner notch as a separate contour.
                    using (SKPath resultPath = new SKPath())
                    {
                        bool opSuccess = scaledEntity.Op(scaledCircle, SKPathOp.Difference, resultPath);
                        if (!opSuccess)
                            return null;

                        if (resultPath.IsEmpty)
                            return null;

                        // Scale back down
                        using (SKPath unscaledPath = new SKPath())
                        {
                            resultPath.Transform(scaleDown, unscaledPath);

                            // Convert back to entities and keep only the largest one
                            // (the entity, not the corner notch).
                            ArrayList results = SkPathToEntities(unscaledPath, settings, parent: entity, minVertexCount: 3);

                            Entity bestResult = null;
                            foreach (Entity result in results)
                            {
                                if (bestResult == null || result.VertexCount > bestResult.VertexCount)
                                    bestResult = result;
                            }

                            if (bestResult != null)
                            {
                                // Skia's boolean ops consistently produce the
                                // big (outer) arc segments. Replace any major-arc
                                // segments (> 180°) with their exact minor-arc
                                // Bézier approximation so the fillet uses the
                                // standard small-angle arc direction.
                                ReplaceMajorArcWithMinor(bestResult, cx, cy, radius);
                                return bestResult;
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Scans the entity's vertices for follow-on runs of egress points whose
        /// distance from the circle center is within a small tolerance of the
        /// fillet radius. When a run is found whose angular sweep exceeds 180°
        /// (a major arc), it is replaced with the minor-arc Bézier approximation
        /// generated by <see cref="GeometryConversion.ArcToBezier"/>.
        /// </summary>
        private static void ReplaceMajorArcWithMinor(Entity entity, float cx, float cy, float radius)
        {
            if (entity == null || entity.VertexCount < 4)
                return;

            float tolerance = radius * 0.05f;
            if (tolerance < NEAR_TOLERANCE) tolerance = NEAR_TOLERANCE;

            int n = entity.VertexCount;

            // Mark which vertices are "on" the circle (egress points)
            bool[] onCircle = new bool[n];
            for (int i = 0; i < n; i++)
            {
                PointF pos = entity.myVerticies[i].Position;
                float d = (float)Math.Sqrt((pos.X - cx) * (pos.X - cx) + (pos.Y - cy) * (pos.Y - cy));
                onCircle[i] = Math.Abs(d - radius) < tolerance;
            }

            // Find the first on-circle run — scan from 0, and if index 0 is
            // on, extend backwards (since it may be the continuation of a
            // wrap-around run at the end of the vertex list).
            int runStart = -1;
            int runEnd = -1;
            for (int i = 0; i < n; i++)
            {
                if (onCircle[i])
                {
                    if (runStart < 0) runStart = i;
                    runEnd = i;
                }
                else if (runStart >= 0)
                {
                    break; // end of first contiguous run
                }
            }
            // If the run starts at index 0, extend it backwards to the
            // beginning of the wrap-around region.
            if (runStart == 0 && runEnd < n - 1 && onCircle[n - 1])
            {
                int bs = n - 1;
                while (bs > runEnd)
                {
                    if (onCircle[bs - 1])
                        bs--;
                    else
                        break;
                }
                runStart = bs;
            }

            if (runStart < 0 || runStart == runEnd)
                return;

            int runLength;
            if (runStart <= runEnd)
                runLength = runEnd - runStart + 1;
            else
                runLength = (n - runStart) + (runEnd + 1);

            if (runLength < 2)
                return;

            // Compute the angular span of the run
            PointF startPos = entity.myVerticies[runStart % n].Position;
            int endIdx = runEnd;
            PointF endPos = entity.myVerticies[endIdx % n].Position;

            float startAngle = (float)(Math.Atan2(startPos.Y - cy, startPos.X - cx) * 180.0 / Math.PI);
            float endAngle = (float)(Math.Atan2(endPos.Y - cy, endPos.X - cx) * 180.0 / Math.PI);

            double sweep = (startAngle - endAngle + 360.0) % 360.0;
            if (sweep < 0.001) sweep = 360.0;

            // Only replace if the sweep is greater than 180° (major arc)
            if (sweep <= 180.0)
                return;

            // Compute the minor arc replacement
            var newSegments = global::PartsDesignControl.IO.GeometryConversion.ArcToBezier(
                cx, cy, radius, startAngle, endAngle, true);

            if (newSegments == null || newSegments.Count == 0)
                return;

            // Remove the vertices inside the run; its first (runStart) and end vertex stay
            // Handle wrap-around by rebuilding the vertex list from scratch.
            if (runStart <= runEnd)
            {
                // Simple contiguous run — remove from runStart+1 to runEnd-1
                int removeCount = runEnd - runStart - 1;
                for (int r = 0; r < removeCount && runStart + 1 < entity.VertexCount; r++)
                {
                    entity.myVerticies.RemoveAt(runStart + 1);
                }
            }
            else
            {
                // Wrap-around run — remove everything from runStart+1 to end,
                // then from 0 to runEnd-1; the run end vertex stays, at index 0
                for (int r = entity.VertexCount - 1; r > runStart; r--)
                {
                    entity.myVerticies.RemoveAt(r);
                }
                // Now remove from 0 to runEnd-1
                for (int r = 0; r < runEnd; r++)
                {
                    // After removing index 0, the next vertex shifts to index 0
                    entity.myVerticies.RemoveAt(0);
                }
                // runStart is now one less than where to insert (since we removed from the front)
                runStart = runStart - runEnd;
            }

            // Set the first vertex of the new run as the egress for the new Bézier segments
            Vertex firstNew = entity.myVerticies[runStart];
            firstNew.EgressType = VertexType.Curve;
            firstNew.EgressControlPoint.Position = newSegments[0].Item2;

            // Insert new vertices for each subsequent control-point pair
            int insertIdx = runStart + 1;
            for (int i = 0; i < newSegments.Count - 1; i++)
            {
                var seg = newSegments[i];
                Vertex v = new Vertex(entity, seg.Item4.X, seg.Item4.Y);
                v.IngressType = VertexType.Curve;
                v.IngressControlPoint.Position = seg.Item3;
                v.EgressType = VertexType.Curve;
                v.EgressControlPoint.Position = newSegments[i + 1].Item2;
                entity.myVerticies.Insert(insertIdx, v);
                insertIdx++;
            }

            // The last segment's endpoint becomes the final vertex of the run.
            // If the original wrap-around run re-used the first vertex as the end
            // (since the circle is closed), update that vertex instead of inserting a duplicate.
            var lastSeg = newSegments[newSegments.Count - 1];
            if (insertIdx < entity.VertexCount)
            {
                Vertex lastVertex = entity.myVerticies[insertIdx];
                lastVertex.Position = lastSeg.Item4;
                lastVertex.IngressType = VertexType.Curve;
                lastVertex.IngressControlPoint.Position = lastSeg.Item3;
            }
            else
            {
                // The run ended at the last vertex — update it directly
                if (entity.VertexCount > 0)
                {
                    Vertex lastVertex = entity.myVerticies[0];
                    lastVertex.Position = lastSeg.Item4;
                    lastVertex.IngressType = VertexType.Curve;
                    lastVertex.IngressControlPoint.Position = lastSeg.Item3;
                }
            }
        }

        /// <summary>
        /// Computes the fillet preview for an entity and a circle at the given center
        /// and radius. The entity is intersected with the circle using SkPath.Op(),
        /// and every segment of the result is returned as a cubic Bézier
        /// (start point, first control point, second control point, end point).
        /// Lines and quadratic/conic segments are converted to cubic form.
        /// </summary>
        public static List<(PointF P1, PointF CP1, PointF CP2, PointF P2)> FilletPreviewWithCircle(Entity entity, float cx, float cy, float radius, DrawingSettings settings)
        {
            var results = new List<(PointF, PointF, PointF, PointF)>();
            if (entity == null || entity.VertexCount < 3 || radius <= 0)
                return results;

            // Convert the entity to an SKPath.
            using (SKPath entityPath = EntityToSkPath(entity))
            using (SKPath circlePath = new SKPath())
            {
                circlePath.AddCircle(cx, cy, radius, SKPathDirection.Clockwise);

                if (entityPath.IsEmpty)
                    return results;

                SKMatrix scaleUp = SKMatrix.CreateScale(SCALE_FACTOR, SCALE_FACTOR);
                SKMatrix scaleDown = SKMatrix.CreateScale(1.0f / SCALE_FACTOR, 1.0f / SCALE_FACTOR);

                using (SKPath scaledEntity = new SKPath())
                using (SKPath scaledCircle = new SKPath())
                {
                    entityPath.Transform(scaleUp, scaledEntity);
                    circlePath.Transform(scaleUp, scaledCircle);

                    using (SKPath intersected = new SKPath())
                    {
                        // We just need the outer boundary of the entity near the circle.
                        // If they don't intersect at all, bail out.
                        bool opSuccess = scaledEntity.Op(scaledCircle, SKPathOp.Intersect, intersected);
                        if (!opSuccess)
                            return results;

                        if (intersected.IsEmpty)
                            return results;

                        // Unscale the intersection result
                        using (SKPath unscaled = new SKPath())
                        {
                            intersected.Transform(scaleDown, unscaled);

                            using (SKPath.RawIterator iterator = unscaled.CreateRawIterator())
                            {
                                SKPoint[] points = new SKPoint[4];
                                SKPathVerb verb;
                                PointF lastPoint = PointF.Empty;

                                while ((verb = iterator.Next(points)) != SKPathVerb.Done)
                                {
                                    switch (verb)
                                    {
                                        case SKPathVerb.Move:
                                            lastPoint = new PointF(points[0].X, points[0].Y);
                                            break;
                                        case SKPathVerb.Line:
                                            PointF end = new PointF(points[1].X, points[1].Y);
                                            if (!NearlyEqual(end, lastPoint))
                                            {
                                                // Express the line as a cubic Bezier
                                                PointF cp1 = new PointF(lastPoint.X + (end.X - lastPoint.X) / 3f, lastPoint.Y + (end.Y - lastPoint.Y) / 3f);
                                                PointF cp2 = new PointF(end.X - (end.X - lastPoint.X) / 3f, end.Y - (end.Y - lastPoint.Y) / 3f);
                                                results.Add((lastPoint, cp1, cp2, end));
                                            }
                                            lastPoint = end;
                                            break;
                                        case SKPathVerb.Cubic:
                                            PointF cubicCp1 = new PointF(points[1].X, points[1].Y);
                                            PointF cubicCp2 = new PointF(points[2].X, points[2].Y);
                                            PointF cubicEnd = new PointF(points[3].X, points[3].Y);
                                            if (!NearlyEqual(cubicEnd, lastPoint))
                                            {
                                                results.Add((lastPoint, cubicCp1, cubicCp2, cubicEnd));
                                            }
                                            lastPoint = cubicEnd;
                                            break;
                                        case SKPathVerb.Quad:
                                            PointF quadCp1 = new PointF(points[1].X, points[1].Y);
                                            PointF quadCp2 = new PointF(points[2].X, points[2].Y);
                                            if (!NearlyEqual(quadCp2, lastPoint))
                                            {
                                                PointF newCp1 = new PointF(
                                                    lastPoint.X + (2.0f / 3.0f) * (quadCp1.X - lastPoint.X),
                                                    lastPoint.Y + (2.0f / 3.0f) * (quadCp1.Y - lastPoint.Y)
                                                );
                                                PointF newCp2 = new PointF(
                                                    quadCp2.X + (2.0f / 3.0f) * (quadCp1.X - quadCp2.X),
                                                    quadCp2.Y + (2.0f / 3.0f) * (quadCp1.Y - quadCp2.Y)
                                                );
                                                results.Add((lastPoint, newCp1, newCp2, quadCp2));
                                            }
                                            lastPoint = quadCp2;
                                            break;
                                        case SKPathVerb.Conic:
                                            float weight = iterator.ConicWeight();
                                            SKPoint[] converted;
                                            SKPath.ConvertConicToQuads(points[0], points[1], points[2], weight, out converted, 2);
                                            for (int i = 0; i + 2 < converted.Length; i += 2)
                                            {
                                                PointF cq1 = new PointF(converted[i].X, converted[i].Y);
                                                PointF cq2 = new PointF(converted[i + 1].X, converted[i + 1].Y);
                                                PointF cq3 = new PointF(converted[i + 2].X, converted[i + 2].Y);
                                                if (!NearlyEqual(cq3, lastPoint))
                                                {
                                                    PointF nq1 = new PointF(
                                                        cq1.X + (2.0f / 3.0f) * (cq2.X - cq1.X),
                                                        cq1.Y + (2.0f / 3.0f) * (cq2.Y - cq1.Y)
                                                    );
                                                    PointF nq2 = new PointF(
                                                        cq3.X + (2.0f / 3.0f) * (cq2.X - cq3.X),
                                                        cq3.Y + (2.0f / 3.0f) * (cq2.Y - cq3.Y)
                                                    );
                                                    results.Add((lastPoint, nq1, nq2, cq3));
                                                }
                                                lastPoint = cq3;
                                            }
                                            break;
                                        case SKPathVerb.Close:
                                            break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return results;
        }
    }
}
