/*
 * Splits a drawing entity along a straight line or a quadratic curve into separate closed pieces,
 * as an undoable command. The constructor does all the geometry up front: it requires at least two
 * boundary hits, takes the pieces from SkiaPathHelper.SplitEntity, keeps the closed ones with
 * three or more vertices, gives them the original's artwork frame and a separation offset, and can
 * round the new corners through CurveHood tags and fillets. Execute swaps the original for the
 * pieces in the drawing and its group, then moves each piece off the cut. Unexecute reverses this,
 * and a failed construction leaves IsSuccessful false and both calls doing nothing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using PartsDesignControl;
using PartsDesignControl.Operation.Artwork;

namespace PartsDesignControl.Command
{
    /// <summary>
    /// Command to split an entity along a straight or curved line into separate closed parts,
    /// which are moved slightly apart from each other. The new split corners can optionally be filleted.
    /// <see cref="ResultEntities"/> contains one entity per closed region created by the split.
    /// </summary>
    public class SplitEntityCommand : ICommand
    {
        // Fillet constants
        private const float FILLET_K_BEZIER = 0.5522848f;        // 4/3*(tan(pi/8)) for 90-deg cubic arcs
        /// <summary>
        /// FilletSplitCorner drops vertices closer than this to a split corner before it builds the
        /// arc. ApplyFilletAtIntersectionVertices also merges adjacent pairs that are closer than
        /// this.
        /// </summary>
        private const float FILLET_NEAR_THRESHOLD = 0.15f;        // near-duplicate vertex distance
        /// <summary>
        /// Caps the fillet radius at 45% of each adjacent edge chord, so two fillets at the two
        /// ends of one edge use at most 90% of it and cannot overlap. Example: edges of 10 and 4
        /// with radius 3 give r = min(3, 4.5, 1.8) = 1.8.
        /// </summary>
        private const float FILLET_CONTROL_POINT_SCALE = 0.45f;   // control-point extent as fraction of adjacent edge length

        /// <summary>
        /// The drawing that Execute and Unexecute add to and remove from; the constructor only
        /// stores it.
        /// </summary>
        private Drawing mWorld;
        private DrawingSettings mSettings;
        /// <summary>
        /// The entity being split. Execute removes it and Unexecute puts it back, and during
        /// filleting it supplies the artwork frame and the outline edges.
        /// </summary>
        private Entity mEntityToRemove;
        /// <summary>
        /// Pieces of the two-piece path; Entity1, Entity2, ResultEntities, Execute and Unexecute
        /// read them only while mIsMultiSplit is false.
        /// </summary>
        private Entity mEntity1;
        private Entity mEntity2;
        /// <summary>
        /// Pieces produced by the multi-piece path; index i pairs with mSeparationVectors[i]. It is
        /// reset to null when fewer than two valid pieces survive filtering.
        /// </summary>
        private List<Entity> mResultEntities;
        /// <summary>
        /// The group that held the original, or null. The pieces join it in Execute and leave it in
        /// Unexecute.
        /// </summary>
        private Group mOriginalGroup;
        /// <summary>
        /// Set only at the end of a constructor run that produced at least two pieces. It gates
        /// Execute, Unexecute and ResultEntities.
        /// </summary>
        private bool mSplitSuccessful;
        private string mErrorMessage;
        /// <summary>
        /// Set true by CreateMultiIntersectionSplitWithClipper once it has at least two valid
        /// pieces. It selects which set of entity and offset fields the properties and the commands
        /// use.
        /// </summary>
        private bool mIsMultiSplit;
        /// <summary>
        /// Offsets for the two-piece path; they are equal and opposite and perpendicular to the
        /// cut.
        /// </summary>
        private PointF mSeparationVector1;
        private PointF mSeparationVector2;
        /// <summary>
        /// One offset per piece of the multi-piece path, in the same order as mResultEntities.
        /// </summary>
        private List<PointF> mSeparationVectors;
        /// <summary>
        /// Cut endpoints kept for the fillet pass, which rebuilds the cut polyline from them to
        /// find the cut edges on each piece.
        /// </summary>
        private PointF mLineStart;
        private PointF mLineEnd;
        /// <summary>
        /// When mCurveDrop is above 0.001 in magnitude, the cut is the quadratic Bezier whose
        /// control point sits mCurveDrop from the chord midpoint along the perpendicular (-vy, vx).
        /// </summary>
        private bool mIsCurve;
        private float mCurveDrop;
        /// <summary>
        /// The fillet radius; mApplyFillet is true only when it exceeds 0.001.
        /// </summary>
        private float mCornerRadius;
        private bool mApplyFillet;
        /// <summary>
        /// For hits on curve segments, these are the subdivision points recomputed by
        /// CalculateCurveControlPoints, not the raw hit locations.
        /// </summary>
        private List<PointF> mIntersectionPositions; // stored for targeted corner fillet after split

        /// <summary>
        /// Optional telemetry sink shared by all instances; when it is null, TrackException does
        /// nothing.
        /// </summary>
        public static Microsoft.ApplicationInsights.TelemetryClient Telemetry { get; set; }

        /// <summary>
        /// Reports an exception with the method name and this class as context. Any failure inside
        /// telemetry itself is swallowed, so reporting never replaces the exception that the caller
        /// then rethrows or handles.
        /// </summary>
        private static void TrackException(Exception ex, string methodName)
        {
            try { Telemetry?.TrackException(ex, new Dictionary<string, string>
            {
                { "Method", methodName }, { "Context", "SplitEntityCommand" }
            }); } catch { }
        }

        // Separation distance in mm - pixels are separated by this amount after split
        private float mSeparationDistance = 3.0f;

        /// <summary>
        /// Performs the whole split immediately and leaves the drawing untouched until Execute.
        /// Nothing is thrown to the caller: no intersections, too few valid pieces and exceptions
        /// all end with IsSuccessful false and a text in ErrorMessage. Filleting, when requested,
        /// edits the pieces here, before Execute moves them.
        /// </summary>
        public SplitEntityCommand(Drawing world, DrawingSettings settings, Entity entity, PointF lineStart, PointF lineEnd, bool isCurve = false, float curveDrop = 0.0f, float cornerRadius = 0.0f, float separationDistance = 0.0f)
        {
            mIsCurve = isCurve;
            mCurveDrop = curveDrop;
            mCornerRadius = cornerRadius;
            // A radius of 0.001 or less counts as no fillet.
            mApplyFillet = cornerRadius > 0.001f;
            mWorld = world;
            mSettings = settings;
            mSplitSuccessful = false;
            // An empty message means no failure has been recorded; every failure path below
            // overwrites it.
            mErrorMessage = "";

            try
            {
                mEntityToRemove = entity;

                // Calculate separation distance
                // If provided by caller, use that. Otherwise calculate from entity bounds.
                if (separationDistance > 0.0f)
                {
                    // A distance supplied by the caller is used as given, with no clamping.
                    mSeparationDistance = separationDistance;
                }
                else
                {
                    // Calculate entity bounds for separation distance
                    RectangleF bounds = entity.GetBoundingRectangle(false);
                    // Example: bounds of 20 x 8 give a minimum of 8, and 10% of that is 0.8, which
                    // lies inside [0.2, 3]. Bounds of 100 x 50 give 5, capped to 3, and 1 x 1
                    // gives 0.1, raised to 0.2. ComputeSeparationDistance applies the same
                    // formula.
                    float minDimension = System.Math.Min(bounds.Width, bounds.Height);
                    // Use a reasonable separation: at least 0.2mm, at most 3mm or 10% of smallest dimension
                    mSeparationDistance = System.Math.Max(0.2f, System.Math.Min(minDimension * 0.1f, 3.0f));
                }

                // Find which group contains the entity
                mOriginalGroup = GroupHelper.GetGroupContainingEntity(world, entity);

                // Find intersections with the actual split line.
                // For curve splits, compute intersections against the sampled
                // quadratic path so the rendered curve matches the math.
                List<IntersectionInfo> intersections = (mIsCurve && System.Math.Abs(mCurveDrop) > 0.001f)
                    ? FindIntersectionsAlongCurve(entity, lineStart, lineEnd, mCurveDrop)
                    : FindIntersections(entity, new LineF(lineStart, lineEnd));

                // The curved search is used only when the drop exceeds 0.001 in magnitude; a
                // flatter curve is tested as its straight chord. FindIntersections returns an
                // empty list on an internal exception, so that case also ends here with this
                // message.
                if (intersections.Count == 0)
                {
                    mErrorMessage = "Split line must cross the entity";
                    return;
                }

                // A single hit means the line touches the outline or ends inside it, so there is
                // no closed region on each side.
                if (intersections.Count == 1)
                {
                    mErrorMessage = "Split line must fully cross the entity (needs 2 intersection points)";
                    return;
                }

                // Store the original line endpoints for proper closure
                mLineStart = lineStart;
                // The endpoints are stored only after both checks pass; the fillet pass is the
                // only reader.
                mLineEnd = lineEnd;
                // These positions are in the coordinates of the pieces before they are moved,
                // which the fillet pass needs because it runs before Execute applies the
                // separation.
                mIntersectionPositions = intersections.Select(i => i.Position).ToList();

                // Always use the multi-intersection approach for cleaner uniform cuts
                intersections.Sort((a, b) =>
                {
                    // Orders hits along the outline, first by the start-vertex index of the hit
                    // segment, then by the parameter along it. Example: two hits on segment 3 at t
                    // 0.7 and 0.2 come out as 0.2, then 0.7.
                    int cmp = a.SegmentIndex.CompareTo(b.SegmentIndex);
                    return cmp != 0 ? cmp : a.ParameterT.CompareTo(b.ParameterT);
                });
                // The pieces come from the path-based split of the entity and the raw line, not
                // from the hit list; the hits serve here only for the checks above and as fillet
                // targets. On failure this call sets mErrorMessage and returns without usable
                // pieces.
                CreateMultiIntersectionSplitWithClipper(entity, lineStart, lineEnd);

                // Mark success only when multi-split produced valid results
                if (mIsMultiSplit && mResultEntities != null && mResultEntities.Count >= 2)
                {
                    // Apply fillet AFTER successful split, targeting actual split intersection
                    // corners tagged as CurveHood.
                    if (mApplyFillet)
                    {
                        // Filleting edits the pieces in place. An exception here goes to the catch
                        // below, so the split is reported as failed even though pieces exist.
                        ApplyFilletToResultEntities();
                    }

                    mSplitSuccessful = true;
                }
            }
            catch (Exception ex)
            {
                // Any exception from the steps above lands here. mSplitSuccessful stays false, so
                // Execute and Unexecute do nothing.
                mErrorMessage = $"Failed to split entity: {ex.Message}";
                TrackException(ex, "SplitEntityCommand.Constructor");
            }
        }

        /// <summary>
        /// Gets whether the split operation was successful.
        /// </summary>
        public bool IsSuccessful => mSplitSuccessful;

        /// <summary>
        /// Gets the error message if the split was not successful.
        /// </summary>
        public string ErrorMessage => mErrorMessage;

        /// <summary>
        /// Gets the first entity created from the split.
        /// </summary>
        public Entity Entity1 => mIsMultiSplit ? (mResultEntities?.Count > 0 ? mResultEntities[0] : null) : mEntity1;

        /// <summary>
        /// Gets the second entity created from the split.
        /// </summary>
        public Entity Entity2 => mIsMultiSplit ? (mResultEntities?.Count > 1 ? mResultEntities[1] : null) : mEntity2;

        /// <summary>
        /// Gets all entities created from the split as a collection.
        /// In binary mode this contains exactly two entities (same as Entity1/Entity2).
        /// In multi-intersection mode this contains one entity per closed region.
        /// Empty if the split was not successful.
        /// </summary>
        public IReadOnlyList<Entity> ResultEntities
        {
            get
            {
                // A failed split yields a new empty list rather than null.
                if (!mSplitSuccessful)
                    return new List<Entity>();

                // The two-piece path builds a fresh two-element list on each call.
                if (!mIsMultiSplit)
                    return new List<Entity> { mEntity1, mEntity2 };

                // The multi-piece path returns the internal list itself, exposed as read-only.
                return mResultEntities;
            }
        }

        /// <summary>
        /// Gives the two pieces of the two-piece path equal and opposite offsets perpendicular to
        /// the cut. The sign comes from which side of the cut mEntity1's vertex average lies on, so
        /// mEntity1 and mEntity2 must be built first. Example: the cut (0,0)-(10,0) has unit
        /// direction (1,0) and perpendicular (0,1). mEntity1 centred at (5,4) projects to 4, which
        /// is &gt;= 0, so it moves by (0, d) and mEntity2 by (0, -d).
        /// </summary>
        private void CalculateSeparationVectors(PointF lineStart, PointF lineEnd)
        {
            try
            {
                // Calculate perpendicular direction to the split line
                // The separation should always be perpendicular to the split line
                float lineVectorX = lineEnd.X - lineStart.X;
                float lineVectorY = lineEnd.Y - lineStart.Y;

                // Normalize the line vector
                float lineLength = (float)Math.Sqrt(lineVectorX * lineVectorX + lineVectorY * lineVectorY);
                // A cut shorter than 0.001 has no usable direction, so the pieces are pushed apart
                // horizontally instead.
                if (lineLength < 0.001f)
                {
                    // Degenerate line - use default separation (left/right)
                    mSeparationVector1 = new PointF(-mSeparationDistance, 0);
                    mSeparationVector2 = new PointF(mSeparationDistance, 0);
                    return;
                }

                lineVectorX /= lineLength;
                lineVectorY /= lineLength;

                // Perpendicular direction: rotate 90 degrees (perpendicular to line)
                // For horizontal line (1, 0), perpendicular is (0, 1) or (0, -1)
                // For vertical line (0, 1), perpendicular is (-1, 0) or (1, 0)
                float perpX = -lineVectorY;
                // (-y, x) turns the unit direction a quarter turn. Either perpendicular would do,
                // because the side test below fixes the sign.
                float perpY = lineVectorX;

                // Determine which side each part is on by checking which side the entity centers are relative to the line
                PointF entity1Center = GetEntityCenter(mEntity1);
                PointF entity2Center = GetEntityCenter(mEntity2);

                // Calculate vector from line center to each entity
                float lineCenterX = (lineStart.X + lineEnd.X) / 2.0f;
                float lineCenterY = (lineStart.Y + lineEnd.Y) / 2.0f;

                float toEntity1X = entity1Center.X - lineCenterX;
                // Measuring from the cut's midpoint rather than from an endpoint does not change
                // the sign of the projection, because both points lie on the cut line.
                float toEntity1Y = entity1Center.Y - lineCenterY;

                // Projection onto the perpendicular determines which side
                float cross1 = toEntity1X * perpX + toEntity1Y * perpY;

                // Set separation vectors perpendicular to the split line
                // Entity1 gets separation in the direction of the perpendicular that moves it away from Entity2
                if (cross1 >= 0)
                {
                    // A projection of exactly 0, meaning the centre lies on the cut line, counts
                    // as the positive side.
                    mSeparationVector1 = new PointF(perpX * mSeparationDistance, perpY * mSeparationDistance);
                    mSeparationVector2 = new PointF(-perpX * mSeparationDistance, -perpY * mSeparationDistance);
                }
                else
                {
                    mSeparationVector1 = new PointF(-perpX * mSeparationDistance, -perpY * mSeparationDistance);
                    mSeparationVector2 = new PointF(perpX * mSeparationDistance, perpY * mSeparationDistance);
                }
            }
            catch (Exception ex)
            {
                TrackException(ex, "CalculateSeparationVectors");
                throw;
            }
        }

        /// <summary>
        /// Returns the plain average of the vertex positions, not an area centroid, so a side with
        /// many closely spaced vertices pulls the result toward it. Example: (0,0), (4,0), (4,2)
        /// and (0,2) average to (2,1). An entity with no vertices, or any exception, gives
        /// PointF.Empty, which is (0,0).
        /// </summary>
        private PointF GetEntityCenter(Entity entity)
        {
            try
            {
                if (entity.VertexCount == 0)
                    return PointF.Empty;

                float centerX = 0;
                float centerY = 0;

                // The sum is divided by VertexCount, so it assumes myVerticies holds exactly
                // VertexCount entries.
                foreach (Vertex vertex in entity.myVerticies)
                {
                    centerX += vertex.Position.X;
                    centerY += vertex.Position.Y;
                }

                centerX /= entity.VertexCount;
                centerY /= entity.VertexCount;

                return new PointF(centerX, centerY);
            }
            catch (Exception ex)
            {
                TrackException(ex, "GetEntityCenter");
                return PointF.Empty;
            }
        }

        /// <summary>
        /// Shifts an entity by an offset. Each vertex goes through Vertex.Transform with a
        /// translation matrix, and EntityPosition and EntityVector move by the same amount so the
        /// entity's reference frame stays with its outline. Execute and Unexecute call it with
        /// opposite offsets, so a pair of calls cancels out.
        /// </summary>
        private void TranslateEntity(Entity entity, PointF offset)
        {
            System.Drawing.Drawing2D.Matrix matrix = null;
            try
            {
                matrix = new System.Drawing.Drawing2D.Matrix();
                matrix.Translate(offset.X, offset.Y);

                // Translate all vertices
                foreach (Vertex v in entity.myVerticies)
                {
                    // StandardTransform is the mode used for every vertex of the moved entity.
                    v.Transform(matrix, TransformType.StandardTransform);
                }

                // Update entity position and vector
                entity.EntityPosition = new PointF(entity.EntityPosition.X + offset.X, entity.EntityPosition.Y + offset.Y);
                entity.EntityVector = new PointF(entity.EntityVector.X + offset.X, entity.EntityVector.Y + offset.Y);
            }
            catch (Exception ex)
            {
                TrackException(ex, "TranslateEntity");
                throw;
            }
            finally
            {
                // The matrix is disposed in finally, so it is released even when a vertex
                // transform throws.
                matrix?.Dispose();
            }
        }

        /// <summary>
        /// Creates a multi-intersection split that handles all polygon cases.
        /// Keeps every closed region with at least three vertices and computes
        /// a separation vector for each of them.
        /// </summary>
        private void CreateMultiIntersectionSplitWithClipper(Entity entity, PointF lineStart, PointF lineEnd)
        {
            try
            {
                // Use the SkiaSharp-based split
                var pathArrays = global::PartsDesignControl.DrawingPathLib.Boolean.SkiaPathHelper
                    .SplitEntity(entity, lineStart, lineEnd, mSettings, mIsCurve, mCurveDrop);

                // The helper returns one entity per region. Fewer than two means the cut did not
                // separate the outline; mResultEntities is still null then, so the constructor
                // reports failure.
                if (pathArrays.Count < 2)
                {
                    mErrorMessage = "Split did not produce multiple parts. Try a different split line.";
                    return;
                }

                mResultEntities = new List<Entity>();
                mSeparationVectors = new List<PointF>();

                foreach (Entity splitEntity in pathArrays)
                {
                    // Null pieces, pieces with fewer than three vertices and open pieces are
                    // dropped without a message. Only the pieces that remain get artwork data.
                    if (splitEntity != null && splitEntity.VertexCount >= 3 && splitEntity.IsClosed())
                    {
                        // Preserve artwork relationship only; do NOT copy entity position
                        // into a newly-split polygon.
                        SetupEntityArtworkFromOriginal(splitEntity, entity);
                        mResultEntities.Add(splitEntity);
                    }
                }

                // Filtering can leave fewer than two pieces even when the helper returned more.
                // The list is reset to null so the constructor's success check fails.
                if (mResultEntities.Count < 2)
                {
                    mErrorMessage = "Split did not produce enough valid parts.";
                    mResultEntities = null;
                    return;
                }

                // Offsets are computed from the pieces before filleting, because the fillet pass
                // runs later in the constructor.
                CalculateMultiSeparationVectors(lineStart, lineEnd);
                // Set last, so it becomes true only after both mResultEntities and
                // mSeparationVectors are filled.
                mIsMultiSplit = true;
            }
            catch (Exception ex)
            {
                TrackException(ex, "CreateMultiIntersectionSplitWithClipper");
                throw;
            }
        }

        /// <summary>
        /// Gives a piece the same relation between entity and artwork that the original had. The
        /// piece's offset from the original EntityPosition is rotated by the angle from
        /// ArtworkDeltaCalculator and added to the original ArtworkPosition. ArtworkVector and
        /// EntityVector then keep the original's offsets from their positions. Example: original at
        /// (0,0) with artwork at (100,50), piece at (10,0) and an angle of 90 give an offset of
        /// (0,10) and an artwork position of (100,60).
        /// </summary>
        private void SetupEntityArtworkFromOriginal(Entity newEntity, Entity original)
        {
            System.Drawing.Drawing2D.Matrix matrix = null;
            try
            {
                ArtworkDeltaCalculator calculator = new ArtworkDeltaCalculator(original.EntityPosition, original.EntityVector,
                    original.ArtworkPosition, original.ArtworkVector);
                calculator.Calculate();

                float rotationAngle = calculator.RotationAngle;

                // Set entity position relative to original (maintain translation offset)
                PointF translationOffset = new PointF(
                    newEntity.EntityPosition.X - original.EntityPosition.X,
                    newEntity.EntityPosition.Y - original.EntityPosition.Y
                );

                // Apply rotation to the translation offset
                matrix = new System.Drawing.Drawing2D.Matrix();
                // RotateAt about (0,0) is a plain rotation. The angle is in degrees, as GDI+
                // Matrix expects.
                matrix.RotateAt(rotationAngle, new PointF(0, 0));
                PointF[] rotatedOffset = new PointF[] { translationOffset };
                matrix.TransformPoints(rotatedOffset);

                // Set artwork positions (maintaining artwork relationship)
                newEntity.ArtworkPosition = new PointF(
                    original.ArtworkPosition.X + rotatedOffset[0].X,
                    original.ArtworkPosition.Y + rotatedOffset[0].Y
                );

                // Calculate artwork vector relative to artwork position
                PointF originalArtworkOffset = new PointF(
                    original.ArtworkVector.X - original.ArtworkPosition.X,
                    original.ArtworkVector.Y - original.ArtworkPosition.Y
                );
                // The artwork vector keeps the original's length and direction relative to the
                // artwork position; only its anchor moves.
                newEntity.ArtworkVector = new PointF(
                    newEntity.ArtworkPosition.X + originalArtworkOffset.X,
                    newEntity.ArtworkPosition.Y + originalArtworkOffset.Y
                );

                // Set entity vector relative to entity position
                PointF originalEntityVectorOffset = new PointF(
                    original.EntityVector.X - original.EntityPosition.X,
                    original.EntityVector.Y - original.EntityPosition.Y
                );
                // The entity vector is re-anchored at the piece's own EntityPosition, which the
                // split helper set.
                newEntity.EntityVector = new PointF(
                    newEntity.EntityPosition.X + originalEntityVectorOffset.X,
                    newEntity.EntityPosition.Y + originalEntityVectorOffset.Y
                );
            }
            catch (Exception ex)
            {
                TrackException(ex, "SetupEntityArtworkFromOriginal");
                throw;
            }
            finally
            {
                matrix?.Dispose();
            }
        }

        /// <summary>
        /// Gives every piece an offset of length mSeparationDistance along the cut's perpendicular,
        /// pointing to the side of the cut line where the piece's vertex average lies. Pieces on
        /// the same side all get the same offset, so they keep their positions relative to each
        /// other. Example: the cut (0,0)-(0,10) has unit direction (0,1) and perpendicular (-1,0).
        /// A piece centred at (3,5) projects to -3, so it gets (d, 0) and moves further right.
        /// </summary>
        private void CalculateMultiSeparationVectors(PointF lineStart, PointF lineEnd)
        {
            try
            {
                // With no pieces the method returns before the list is rebuilt.
                if (mResultEntities == null || mResultEntities.Count == 0) return;

                float lineVectorX = lineEnd.X - lineStart.X;
                float lineVectorY = lineEnd.Y - lineStart.Y;
                float lineLength = (float)Math.Sqrt(lineVectorX * lineVectorX + lineVectorY * lineVectorY);
                // A cut shorter than 0.001 falls back to the direction (1,0), so the pieces
                // separate vertically. The two-piece path falls back to horizontal instead.
                if (lineLength < 0.001f) { lineVectorX = 1; lineVectorY = 0; }
                else { lineVectorX /= lineLength; lineVectorY /= lineLength; }

                float perpX = -lineVectorY;
                float perpY = lineVectorX;
                float lineCenterX = (lineStart.X + lineEnd.X) / 2.0f;
                float lineCenterY = (lineStart.Y + lineEnd.Y) / 2.0f;

                mSeparationVectors = new List<PointF>();
                foreach (Entity entity in mResultEntities)
                {
                    PointF center = GetEntityCenter(entity);
                    // The side test uses the straight line through the cut endpoints even for a
                    // curved cut, so a piece inside a curve's bulge is judged against the chord.
                    float cross = (center.X - lineCenterX) * perpX + (center.Y - lineCenterY) * perpY;
                    if (cross >= 0)
                        mSeparationVectors.Add(new PointF(perpX * mSeparationDistance, perpY * mSeparationDistance));
                    else
                        mSeparationVectors.Add(new PointF(-perpX * mSeparationDistance, -perpY * mSeparationDistance));
                }
            }
            catch (Exception ex)
            {
                TrackException(ex, "CalculateMultiSeparationVectors");
                throw;
            }
        }

        /// <summary>
        /// Computes the shared separation distance for a set of bounds,
        /// matching SplitEntityCommand's internal logic.
        /// </summary>
        public static float ComputeSeparationDistance(RectangleF bounds)
        {
            // Uses the constructor's clamp: 10% of the smaller side, kept within [0.2, 3].
            // Example: a 12 x 30 box gives 1.2.
            float minDimension = Math.Min(bounds.Width, bounds.Height);
            return Math.Max(0.2f, Math.Min(minDimension * 0.1f, 3.0f));
        }

        /// <summary>
        /// Counts the number of intersection points between an entity's boundary
        /// and the given split line.
        /// </summary>
        public static int CountIntersections(Entity entity, PointF lineStart, PointF lineEnd)
        {
            // Each segment adds at most one hit, because GetHitLocation returns a single location
            // per segment (tolerance 0.001), so a segment the line crosses twice counts once. A
            // hit whose Position equals PointF.Empty counts as a miss, and any exception returns
            // 0.
            try
            {
                var splitLine = new LineF(lineStart, lineEnd);
                int count = 0;
                foreach (EntitySegment segment in entity.GetSegments())
                {
                    // The same 0.001 tolerance is used by FindIntersectionPoints and
                    // FindIntersections, so all three scans agree on which segments are hit.
                    var hitLocation = segment.GetHitLocation(splitLine, 0.001f);
                    if (hitLocation != null && hitLocation.Position != PointF.Empty)
                        count++;
                }
                return count;
            }
            catch (Exception ex)
            {
                TrackException(ex, "CountIntersections");
                return 0;
            }
        }

        /// <summary>
        /// Returns the positions of all intersection points between an entity's boundary
        /// and the given split line.
        /// </summary>
        public static List<PointF> FindIntersectionPoints(Entity entity, PointF lineStart, PointF lineEnd)
        {
            // Performs the same scan as CountIntersections but returns the positions, so the list
            // has one entry per hit segment in segment order. Any exception returns an empty list.
            try
            {
                var splitLine = new LineF(lineStart, lineEnd);
                var points = new List<PointF>();
                foreach (EntitySegment segment in entity.GetSegments())
                {
                    var hitLocation = segment.GetHitLocation(splitLine, 0.001f);
                    if (hitLocation != null && hitLocation.Position != PointF.Empty)
                        points.Add(hitLocation.Position);
                }
                return points;
            }
            catch (Exception ex)
            {
                TrackException(ex, "FindIntersectionPoints");
                return new List<PointF>();
            }
        }

        /// <summary>
        /// Finds all intersection points (positions only) between an entity's boundary and a line.
        /// Returns all intersection positions without grouping by segment to avoid duplicates.
        /// </summary>
        private List<IntersectionInfo> FindIntersections(Entity entity, LineF splitLine)
        {
            // Builds one IntersectionInfo per hit segment. It records the start-vertex index and
            // the hit parameter so the hits can be ordered along the outline, and curve segments
            // also get their subdivision data. Any exception yields an empty list, which the
            // constructor reports as a cut that does not cross.
            try
            {
                List<IntersectionInfo> allIntersections = new List<IntersectionInfo>();

                // Get all segments from the entity
                foreach (EntitySegment segment in entity.GetSegments())
                {
                    // Use EntitySegment.GetHitLocation to find intersection with high precision
                    var hitLocation = segment.GetHitLocation(splitLine, 0.001f);

                    if (hitLocation != null && hitLocation.Position != PointF.Empty)
                    {
                        Vertex startVertex = segment.GetStartVertex();
                        Vertex endVertex = segment.GetEndVertex();
                        // The segment counts as a curve according to its start vertex's egress
                        // type, which describes the edge leaving that vertex.
                        bool isCurve = startVertex.EgressType.IsCurve;

                        IntersectionInfo intersection = new IntersectionInfo
                        {
                            Position = hitLocation.Position,
                            SegmentIndex = segment.GetStartVertexPosition(),
                            ParameterT = hitLocation.RelativeT,
                            Segment = segment,
                            StartVertex = startVertex,
                            EndVertex = endVertex,
                            IsCurve = isCurve
                        };

                        // For curves, calculate the control points for the left and right parts
                        if (isCurve)
                        {
                            // t is clamped to [0, 1] here and to [0.001, 0.999] inside the call,
                            // so neither half of the split curve collapses. ParameterT keeps the
                            // raw value.
                            CalculateCurveControlPoints(intersection, startVertex, endVertex,
                                Math.Clamp(hitLocation.RelativeT, 0.0f, 1.0f));
                        }

                        allIntersections.Add(intersection);
                    }
                }

                return allIntersections;
            }
            catch (Exception ex)
            {
                TrackException(ex, "FindIntersections");
                return new List<IntersectionInfo>();
            }
        }

        /// <summary>
        /// Finds intersections for curved split lines by sampling the actual quadratic path.
        /// </summary>
        private List<IntersectionInfo> FindIntersectionsAlongCurve(Entity entity, PointF lineStart, PointF lineEnd, float curveDrop)
        {
            // Approximates the curved cut by 24 chords of a quadratic Bezier and collects the hits
            // of each chord. The control point lies curveDrop from the midpoint along (-vy,
            // vx)/|v|, so the curve's peak at t = 0.5 lies only half as far out. Example: the cut
            // (0,0)-(10,0) with drop 4 has its control point at (5,4) and its peak at 0.25*(0,0) +
            // 0.5*(5,4) + 0.25*(10,0) = (5,2).
            float vx = lineEnd.X - lineStart.X;
            float vy = lineEnd.Y - lineStart.Y;
            float mag = (float)Math.Sqrt(vx * vx + vy * vy);
            // A cut of near-zero length has no perpendicular, so the straight test is used.
            if (mag < 0.001f)
                return FindIntersections(entity, new LineF(lineStart, lineEnd));

            float px = -vy / mag;
            float py = vx / mag;
            float midx = (lineStart.X + lineEnd.X) / 2.0f;
            float midy = (lineStart.Y + lineEnd.Y) / 2.0f;
            PointF ctrl = new PointF(midx + px * curveDrop, midy + py * curveDrop);

            var all = new List<IntersectionInfo>();
            PointF prev = lineStart;
            int samples = 24;
            for (int s = 1; s <= samples; s++)
            {
                // t runs from 1/24 to 1 while prev starts at lineStart, so the chords cover the
                // curve from end to end without a gap.
                float t = s / (float)samples;
                float u = 1 - t;
                float x = u * u * lineStart.X + 2 * u * t * ctrl.X + t * t * lineEnd.X;
                float y = u * u * lineStart.Y + 2 * u * t * ctrl.Y + t * t * lineEnd.Y;
                PointF next = new PointF(x, y);

                foreach (var hit in FindIntersections(entity, new LineF(prev, next)))
                {
                    // Neighbouring chords share an endpoint, so both can report a crossing at that
                    // point. A later hit on the same segment within 0.01 on both axes is dropped.
                    // Hits on different segments are kept even when they coincide, as at a shared
                    // outline vertex.
                    bool duplicate = all.Any(existing =>
                        existing.SegmentIndex == hit.SegmentIndex &&
                        Math.Abs(existing.Position.X - hit.Position.X) < 0.01f &&
                        Math.Abs(existing.Position.Y - hit.Position.Y) < 0.01f);
                    if (!duplicate)
                        all.Add(hit);
                }

                prev = next;
            }

            return all;
        }

        /// <summary>
        /// Calculates the control points needed to split a cubic Bezier curve in two.
        /// Uses De Casteljau subdivision to compute the exact control points for both resulting curves.
        /// </summary>
        private void CalculateCurveControlPoints(IntersectionInfo info, Vertex startVertex, Vertex endVertex, float t)
        {
            try
            {
                // Keeping t away from 0 and 1 stops one half of the subdivided curve from
                // collapsing onto an endpoint.
                t = Math.Max(0.001f, Math.Min(0.999f, t));

                // Splits the cubic P0..P3 into a left curve P0, Q0, R0, S0 and a right curve S0,
                // R1, Q2, P3. Example at t = 0.5 with P0 (0,0), P1 (0,10), P2 (10,10), P3 (10,0):
                // Q0 (0,5), Q1 (5,10), Q2 (10,5), R0 (2.5,7.5), R1 (7.5,7.5), S0 (5,7.5).
                PointF P0 = startVertex.Position;
                PointF P1 = startVertex.EgressControlPoint.Position;
                PointF P2 = endVertex.IngressControlPoint.Position;
                PointF P3 = endVertex.Position;

                // De Casteljau subdivision at parameter t
                PointF Q0 = new PointF((1 - t) * P0.X + t * P1.X, (1 - t) * P0.Y + t * P1.Y);
                PointF Q1 = new PointF((1 - t) * P1.X + t * P2.X, (1 - t) * P1.Y + t * P2.Y);
                PointF Q2 = new PointF((1 - t) * P2.X + t * P3.X, (1 - t) * P2.Y + t * P3.Y);

                PointF R0 = new PointF((1 - t) * Q0.X + t * Q1.X, (1 - t) * Q0.Y + t * Q1.Y);
                PointF R1 = new PointF((1 - t) * Q1.X + t * Q2.X, (1 - t) * Q1.Y + t * Q2.Y);

                PointF S0 = new PointF((1 - t) * R0.X + t * R1.X, (1 - t) * R0.Y + t * R1.Y);

                // The hit position becomes the point on this segment's own curve at t, so vertices
                // built from it lie on the original outline.
                info.Position = S0;
                info.LeftCP1 = Q0;
                info.LeftCP2 = R0;
                info.RightCP1 = R1;
                info.RightCP2 = Q2;
            }
            catch (Exception ex)
            {
                TrackException(ex, "CalculateCurveControlPoints");
                throw;
            }
        }

        /// <summary>
        /// Creates two entities from a multi-intersection split by grouping
        /// the boundary runs above and below the split line.
        /// </summary>
        private void CreateMultiIntersectionSplit(Entity original, List<IntersectionInfo> intersections,
                                                  float splitY)
        {
            try
            {
                int vertexCount = original.VertexCount;

                // Collect all segments above and below split line
                List<(IntersectionInfo Enter, IntersectionInfo Exit, bool AboveSplit, int StartSeg, int EndSeg)> segments =
                    new List<(IntersectionInfo, IntersectionInfo, bool, int, int)>();

                // Pairs each hit with the next one, wrapping from the last back to the first, so n
                // hits give n runs of outline between consecutive crossings. The hits must already
                // be sorted along the outline.
                for (int i = 0; i < intersections.Count; i++)
                {
                    IntersectionInfo enter = intersections[i];
                    IntersectionInfo exit = intersections[(i + 1) % intersections.Count];

                    // Walk segments from enter to exit
                    int currentSeg = (enter.SegmentIndex + 1) % vertexCount;
                    int endSeg = exit.SegmentIndex;
                    bool aboveSplit = false;
                    float yAccumulator = 0f;
                    int totalSamples = 0;

                    // Average the Y positions along the run to determine which side
                    yAccumulator += enter.Position.Y;
                    yAccumulator += exit.Position.Y;
                    totalSamples += 2;

                    int segCheckIdx = currentSeg;
                    // The walk takes at most vertexCount + 1 steps, even if the exit index is
                    // never met.
                    for (int j = 0; j < vertexCount + 1; j++)
                    {
                        yAccumulator += original.myVerticies[segCheckIdx].Position.Y;
                        totalSamples++;
                        if (segCheckIdx == endSeg) break;
                        segCheckIdx = (segCheckIdx + 1) % vertexCount;
                    }

                    // A mean exactly equal to splitY counts as below.
                    aboveSplit = (totalSamples > 0 ? yAccumulator / totalSamples : splitY) > splitY;

                    segments.Add((enter, exit, aboveSplit, currentSeg, endSeg));
                }

                // Group segments by side
                List<(IntersectionInfo Enter, IntersectionInfo Exit, bool AboveSplit, int StartSeg, int EndSeg)> aboveSegments =
                    segments.Where(s => s.AboveSplit).ToList();
                List<(IntersectionInfo Enter, IntersectionInfo Exit, bool AboveSplit, int StartSeg, int EndSeg)> belowSegments =
                    segments.Where(s => !s.AboveSplit).ToList();

                // Create Entity 1 from below segments
                mEntity1 = new Entity(mSettings);
                original.CopySettingsToOtherEntity(mEntity1);
                BuildEntityFromSegments(mEntity1, original, belowSegments);

                // Create Entity 2 from above segments
                mEntity2 = new Entity(mSettings);
                original.CopySettingsToOtherEntity(mEntity2);
                BuildEntityFromSegments(mEntity2, original, aboveSegments);

                // Reset artwork positions
                mEntity1.ResetArtworkPositions();
                mEntity2.ResetArtworkPositions();

                // Set up artwork relationships
                SetupArtworkPositions(original);
            }
            catch (Exception ex)
            {
                TrackException(ex, "CreateMultiIntersectionSplit");
                throw;
            }
        }

        /// <summary>
        /// Builds an entity's vertices from collected segment data.
        /// Carefully handles curve/line transitions to maintain exact geometry.
        /// </summary>
        private void BuildEntityFromSegments(Entity newEntity, Entity original,
            List<(IntersectionInfo Enter, IntersectionInfo Exit, bool AboveSplit, int StartSeg, int EndSeg)> segments)
        {
            // For each run in order, appends the entry crossing, the run's original vertices and
            // the exit crossing. A crossing strictly inside a curve (0.001 < t < 0.999) uses the
            // subdivided control points: the entry side takes the right half and the exit side the
            // left half. The exit crossing leaves in a straight line toward the next run's entry,
            // which forms the cut edge. An empty run list leaves the entity empty.
            try
            {
                if (segments.Count == 0)
                    return;

                int vertexCount = original.VertexCount;

                // For each segment pair, add the closing vertex and first original vertex
                for (int segIdx = 0; segIdx < segments.Count; segIdx++)
                {
                    var seg = segments[segIdx];

                    // Add the enter intersection vertex
                    Vertex enterVert = new Vertex(newEntity, seg.Enter.Position.X, seg.Enter.Position.Y);
                    // The edge arriving at an entry crossing runs along the cut, so it is
                    // straight.
                    enterVert.IngressType = VertexType.Line;

                    // Determine egress type based on whether we're cutting through a curve
                    if (seg.Enter.IsCurve && seg.Enter.ParameterT > 0.001f && seg.Enter.ParameterT < 0.999f)
                    {
                        enterVert.EgressType = VertexType.Curve;
                        enterVert.EgressControlPoint.Position = seg.Enter.RightCP1;
                    }
                    else
                    {
                        // Copy from original segment's start vertex
                        Vertex prevVert = original.myVerticies[seg.Enter.SegmentIndex];
                        // A crossing at a segment end, with t near 0 or 1, keeps the original
                        // segment's own egress type and control point.
                        enterVert.EgressType = prevVert.EgressType ?? VertexType.Line;
                        if (prevVert.EgressType != null && prevVert.EgressType.IsCurve)
                        {
                            enterVert.EgressControlPoint.Position = prevVert.EgressControlPoint.Position;
                        }
                    }

                    newEntity.myVerticies.AddAndPreserve(enterVert);

                    // Add the original vertices in this segment
                    int currentVert = (seg.Enter.SegmentIndex + 1) % vertexCount;
                    // vertexCount + 1 steps are enough to reach every vertex once and stop at the
                    // exit index.
                    int maxSafety = vertexCount + 1;
                    bool isFirst = true;

                    for (int safety = 0; safety < maxSafety; safety++)
                    {
                        Vertex origVert = original.myVerticies[currentVert];
                        Vertex newVert = new Vertex(newEntity, origVert.Position.X, origVert.Position.Y);

                        // Only the first vertex of the run ends the segment cut at the entry, so
                        // only it takes the right-half control point RightCP2.
                        if (isFirst && seg.Enter.IsCurve && seg.Enter.ParameterT > 0.001f && seg.Enter.ParameterT < 0.999f)
                        {
                            newVert.IngressType = VertexType.Curve;
                            newVert.IngressControlPoint.Position = seg.Enter.RightCP2;
                        }
                        else
                        {
                            newVert.IngressType = origVert.IngressType ?? VertexType.Line;
                            if (origVert.IngressType != null && origVert.IngressType.IsCurve)
                            {
                                newVert.IngressControlPoint.Position = origVert.IngressControlPoint.Position;
                            }
                        }

                        // The exit segment's start vertex takes LeftCP1, so its edge ends exactly
                        // at the exit crossing instead of running to the original end vertex.
                        if (currentVert == seg.Exit.SegmentIndex && seg.Exit.IsCurve && seg.Exit.ParameterT > 0.001f && seg.Exit.ParameterT < 0.999f)
                        {
                            newVert.EgressType = VertexType.Curve;
                            newVert.EgressControlPoint.Position = seg.Exit.LeftCP1;
                        }
                        else
                        {
                            newVert.EgressType = origVert.EgressType ?? VertexType.Line;
                            if (origVert.EgressType != null && origVert.EgressType.IsCurve)
                            {
                                newVert.EgressControlPoint.Position = origVert.EgressControlPoint.Position;
                            }
                        }

                        newEntity.myVerticies.AddAndPreserve(newVert);

                        isFirst = false;

                        if (currentVert == seg.Exit.SegmentIndex)
                            break;

                        currentVert = (currentVert + 1) % vertexCount;
                    }

                    // Add the exit intersection vertex
                    Vertex exitVert = new Vertex(newEntity, seg.Exit.Position.X, seg.Exit.Position.Y);

                    // The exit crossing ends the left half of the cut segment, so its ingress uses
                    // LeftCP2.
                    if (seg.Exit.IsCurve && seg.Exit.ParameterT > 0.001f && seg.Exit.ParameterT < 0.999f)
                    {
                        exitVert.IngressType = VertexType.Curve;
                        exitVert.IngressControlPoint.Position = seg.Exit.LeftCP2;
                    }
                    else
                    {
                        exitVert.IngressType = VertexType.Line;
                    }

                    // A straight edge along the cut to the next run's entry, or back to the first
                    // vertex after the last run.
                    exitVert.EgressType = VertexType.Line;
                    newEntity.myVerticies.AddAndPreserve(exitVert);
                }

                // Close the entity
                if (newEntity.myVerticies.Count > 1)
                {
                    Vertex lastVert = newEntity.myVerticies[newEntity.myVerticies.Count - 1];
                    Vertex firstVert = newEntity.myVerticies[0];

                    // Ensures the closing edge from the last vertex to the first has a drawable
                    // type on both ends.
                    if (lastVert.EgressType == null || lastVert.EgressType.Value == VertexType.None.Value)
                    {
                        lastVert.EgressType = VertexType.Line;
                    }

                    if (firstVert.IngressType == null || firstVert.IngressType.Value == VertexType.None.Value)
                    {
                        firstVert.IngressType = VertexType.Line;
                    }
                }
            }
            catch (Exception ex)
            {
                TrackException(ex, "BuildEntityFromSegments");
                throw;
            }
        }

        /// <summary>
        /// Sets up artwork position relationships for multi-intersection splits.
        /// </summary>
        private void SetupArtworkPositions(Entity original)
        {
            // Applies the frame transfer of SetupEntityArtworkFromOriginal to mEntity1 and
            // mEntity2 together. Their offsets from the original EntityPosition are rotated by the
            // artwork angle and added to the original ArtworkPosition, and both vectors keep the
            // original's offsets. Both entities must exist before the call.
            System.Drawing.Drawing2D.Matrix matrix = null;
            try
            {
                ArtworkDeltaCalculator calculator = new ArtworkDeltaCalculator(
                    original.EntityPosition, original.EntityVector,
                    original.ArtworkPosition, original.ArtworkVector);
                calculator.Calculate();

                float rotationAngle = calculator.RotationAngle;

                PointF offset1 = new PointF(
                    mEntity1.EntityPosition.X - original.EntityPosition.X,
                    mEntity1.EntityPosition.Y - original.EntityPosition.Y
                );
                PointF offset2 = new PointF(
                    mEntity2.EntityPosition.X - original.EntityPosition.X,
                    mEntity2.EntityPosition.Y - original.EntityPosition.Y
                );

                matrix = new System.Drawing.Drawing2D.Matrix();
                // Both offsets are rotated in one TransformPoints call, with the angle in degrees.
                matrix.RotateAt(rotationAngle, new PointF(0, 0));
                PointF[] rotatedOffsets = new PointF[] { offset1, offset2 };
                matrix.TransformPoints(rotatedOffsets);

                mEntity1.ArtworkPosition = new PointF(
                    original.ArtworkPosition.X + rotatedOffsets[0].X,
                    original.ArtworkPosition.Y + rotatedOffsets[0].Y
                );
                mEntity2.ArtworkPosition = new PointF(
                    original.ArtworkPosition.X + rotatedOffsets[1].X,
                    original.ArtworkPosition.Y + rotatedOffsets[1].Y
                );

                PointF artworkOffset = new PointF(
                    original.ArtworkVector.X - original.ArtworkPosition.X,
                    original.ArtworkVector.Y - original.ArtworkPosition.Y
                );
                mEntity1.ArtworkVector = new PointF(
                    mEntity1.ArtworkPosition.X + artworkOffset.X,
                    mEntity1.ArtworkPosition.Y + artworkOffset.Y
                );
                mEntity2.ArtworkVector = new PointF(
                    mEntity2.ArtworkPosition.X + artworkOffset.X,
                    mEntity2.ArtworkPosition.Y + artworkOffset.Y
                );

                PointF entityOffset = new PointF(
                    original.EntityVector.X - original.EntityPosition.X,
                    original.EntityVector.Y - original.EntityPosition.Y
                );
                mEntity1.EntityVector = new PointF(
                    mEntity1.EntityPosition.X + entityOffset.X,
                    mEntity1.EntityPosition.Y + entityOffset.Y
                );
                mEntity2.EntityVector = new PointF(
                    mEntity2.EntityPosition.X + entityOffset.X,
                    mEntity2.EntityPosition.Y + entityOffset.Y
                );
            }
            catch (Exception ex)
            {
                TrackException(ex, "SetupArtworkPositions");
                throw;
            }
            finally
            {
                matrix?.Dispose();
            }
        }

        // Creates two new entities from the original entity split by the line
        private void CreateSplitEntities(Entity original, IntersectionInfo int1, IntersectionInfo int2)
        {
            // Builds the two-piece result for exactly two crossings. mEntity1 follows the outline
            // from int1 to int2 and mEntity2 from int2 back to int1, and BuildEntityPath closes
            // each along the cut. The artwork frame is then transferred inline, in the same way as
            // SetupArtworkPositions.
            try
            {
                // Create two new entities
                mEntity1 = new Entity(mSettings);
                original.CopySettingsToOtherEntity(mEntity1);

                mEntity2 = new Entity(mSettings);
                original.CopySettingsToOtherEntity(mEntity2);

                // Entity 1: goes from int1 around to int2
                // Entity 2: goes from int2 around to int1

                // Collect vertices for entity 1 (starting at int1)
                BuildEntityPath(mEntity1, original, int1, int2, true);

                // Collect vertices for entity 2 (starting at int2)
                BuildEntityPath(mEntity2, original, int2, int1, false);

                // Reset artwork positions
                mEntity1.ResetArtworkPositions();
                mEntity2.ResetArtworkPositions();

                // Set up artwork relationships
                ArtworkDeltaCalculator calculator = new ArtworkDeltaCalculator(
                    original.EntityPosition, original.EntityVector,
                    original.ArtworkPosition, original.ArtworkVector);
                calculator.Calculate();

                float rotationAngle = calculator.RotationAngle;

                // Offset from original
                PointF offset1 = new PointF(
                    mEntity1.EntityPosition.X - original.EntityPosition.X,
                    mEntity1.EntityPosition.Y - original.EntityPosition.Y
                );
                PointF offset2 = new PointF(
                    mEntity2.EntityPosition.X - original.EntityPosition.X,
                    mEntity2.EntityPosition.Y - original.EntityPosition.Y
                );

                // Apply rotation
                System.Drawing.Drawing2D.Matrix matrix = new System.Drawing.Drawing2D.Matrix();
                matrix.RotateAt(rotationAngle, new PointF(0, 0));
                PointF[] offsets = new PointF[] { offset1, offset2 };
                matrix.TransformPoints(offsets);

                // Set positions
                mEntity1.ArtworkPosition = new PointF(
                    original.ArtworkPosition.X + offsets[0].X,
                    original.ArtworkPosition.Y + offsets[0].Y
                );
                mEntity2.ArtworkPosition = new PointF(
                    original.ArtworkPosition.X + offsets[1].X,
                    original.ArtworkPosition.Y + offsets[1].Y
                );

                // Artwork vectors
                PointF artworkOffset = new PointF(
                    original.ArtworkVector.X - original.ArtworkPosition.X,
                    original.ArtworkVector.Y - original.ArtworkPosition.Y
                );
                mEntity1.ArtworkVector = new PointF(
                    mEntity1.ArtworkPosition.X + artworkOffset.X,
                    mEntity1.ArtworkPosition.Y + artworkOffset.Y
                );
                mEntity2.ArtworkVector = new PointF(
                    mEntity2.ArtworkPosition.X + artworkOffset.X,
                    mEntity2.ArtworkPosition.Y + artworkOffset.Y
                );

                // Entity vectors
                PointF entityOffset = new PointF(
                    original.EntityVector.X - original.EntityPosition.X,
                    original.EntityVector.Y - original.EntityPosition.Y
                );
                mEntity1.EntityVector = new PointF(
                    mEntity1.EntityPosition.X + entityOffset.X,
                    mEntity1.EntityPosition.Y + entityOffset.Y
                );
                mEntity2.EntityVector = new PointF(
                    mEntity2.EntityPosition.X + entityOffset.X,
                    mEntity2.EntityPosition.Y + entityOffset.Y
                );
            }
            catch (Exception ex)
            {
                TrackException(ex, "CreateSplitEntities");
                throw;
            }
        }

        /// <summary>
        /// Builds an entity by walking from one intersection to another, collecting vertices.
        /// Carefully handles curve/line transitions to maintain exact geometry.
        ///
        /// When the split line cuts through a curve, the control points of the vertices
        /// at the intersection boundaries are replaced by those of the subdivided curve.
        /// </summary>
        private void BuildEntityPath(Entity newEntity, Entity original, IntersectionInfo fromInt,
                                    IntersectionInfo toInt, bool isFirstEntity)
        {
            // Writes the first crossing, then the original vertices from the one after fromInt's
            // segment start up to toInt's segment start, then the closing crossing. Both entities
            // walk forward in index order; they are complementary because fromInt and toInt swap
            // between the two calls. Where a crossing lies inside a curve, the neighbouring
            // vertices take the subdivided control points, so the outline keeps its shape.
            try
            {
                int vertexCount = original.VertexCount;

                // Add first intersection point
                Vertex firstIntPoint = new Vertex(newEntity, fromInt.Position.X, fromInt.Position.Y);
                // The edge arriving at the first crossing is the closing cut edge from the last
                // crossing, so it is straight.
                firstIntPoint.IngressType = VertexType.Line;

                // If the split point lies inside a curve segment, continue with the subdivided curve
                if (fromInt.IsCurve && fromInt.ParameterT < 0.999f)
                {
                    // Leaving a crossing inside a curve follows the right half of the subdivided
                    // segment, starting with RightCP1.
                    firstIntPoint.EgressType = VertexType.Curve;
                    firstIntPoint.EgressControlPoint.Position = fromInt.RightCP1;
                }
                else
                {
                    // For a crossing at the end of a segment, the type comes from the segment's
                    // start vertex. If that is None, it comes from the next vertex's ingress, and
                    // Line is the last fallback.
                    Vertex fromVert = original.myVerticies[fromInt.SegmentIndex];
                    if (fromVert.EgressType != null && fromVert.EgressType != VertexType.None)
                    {
                        firstIntPoint.EgressType = fromVert.EgressType;
                    }
                    else
                    {
                        int nextIdx = (fromInt.SegmentIndex + 1) % vertexCount;
                        Vertex nextVert = original.myVerticies[nextIdx];
                        firstIntPoint.EgressType = nextVert.IngressType != VertexType.None ? nextVert.IngressType : VertexType.Line;
                    }
                }

                newEntity.myVerticies.AddAndPreserve(firstIntPoint);

                // Add vertices from fromInt to toInt
                int currentVert = (fromInt.SegmentIndex + 1) % vertexCount;
                int targetSegmentIdx = toInt.SegmentIndex;

                // Collect indices of vertices to be added
                List<int> vertexIndices = new List<int>();

                if (isFirstEntity)
                {
                    // Entity 1: go from fromInt's segment to toInt's segment
                    int idx = currentVert;
                    // At most vertexCount + 1 indices are collected. When toInt and fromInt are on
                    // the same segment, the walk goes all the way round the outline.
                    for (int safety = 0; safety < vertexCount + 1; safety++)
                    {
                        vertexIndices.Add(idx);
                        if (idx == targetSegmentIdx) break;
                        idx = (idx + 1) % vertexCount;
                    }
                }
                else
                {
                    // Entity 2: also walk forward from fromInt's segment to toInt's segment
                    int idx = currentVert;
                    for (int safety = 0; safety < vertexCount + 1; safety++)
                    {
                        vertexIndices.Add(idx);
                        if (idx == targetSegmentIdx) break;
                        idx = (idx + 1) % vertexCount;
                    }
                }

                // Add vertices with proper curve handling
                for (int idx = 0; idx < vertexIndices.Count; idx++)
                {
                    int origIdx = vertexIndices[idx];
                    // The first collected vertex ends the segment cut at fromInt and the last one
                    // starts the segment cut at toInt; with a single collected vertex, both apply.
                    bool isFromVertex = (idx == 0);
                    bool isToVertex = (idx == vertexIndices.Count - 1);
                    Vertex origVert = original.myVerticies[origIdx];

                    Vertex newVert = new Vertex(newEntity, origVert.Position.X, origVert.Position.Y);

                    // Handle ingress
                    if (isFromVertex && fromInt.IsCurve && fromInt.ParameterT > 0.001f)
                    {
                        // Ingress along the right half of the segment cut at fromInt.
                        newVert.IngressType = VertexType.Curve;
                        newVert.IngressControlPoint.Position = fromInt.RightCP2;
                    }
                    else
                    {
                        newVert.IngressType = origVert.IngressType ?? VertexType.Line;
                    }

                    // Handle egress
                    if (isToVertex && toInt.IsCurve && toInt.ParameterT > 0.001f)
                    {
                        // Egress along the left half of the segment cut at toInt.
                        newVert.EgressType = VertexType.Curve;
                        newVert.EgressControlPoint.Position = toInt.LeftCP1;
                    }
                    else
                    {
                        newVert.EgressType = origVert.EgressType ?? VertexType.Line;
                        if (origVert.EgressType != null && origVert.EgressType.IsCurve)
                        {
                            if (!isToVertex)
                            {
                                newVert.EgressControlPoint.Position = origVert.EgressControlPoint.Position;
                            }
                            else
                            {
                                newVert.EgressControlPoint.Position = origVert.EgressControlPoint.Position;
                            }
                        }
                    }

                    // Preserve the original ingress control point when sharing a vertex edge
                    if (!(isFromVertex && fromInt.IsCurve && fromInt.ParameterT > 0.001f))
                    {
                        // The original ingress control point is copied whenever the right-half
                        // control point was not used above.
                        if (origVert.IngressType != null && origVert.IngressType.IsCurve)
                        {
                            newVert.IngressControlPoint.Position = origVert.IngressControlPoint.Position;
                        }
                    }

                    // Use AddAndPreserve to keep curve tags
                    newEntity.myVerticies.AddAndPreserve(newVert);
                }

                // Add closing intersection point at end
                Vertex closingPoint = new Vertex(newEntity, toInt.Position.X, toInt.Position.Y);

                // The closing crossing ends the left half of the cut segment. Its egress is the
                // straight cut back to the first crossing.
                if (toInt.IsCurve && toInt.ParameterT > 0.001f)
                {
                    closingPoint.IngressType = VertexType.Curve;
                    closingPoint.IngressControlPoint.Position = toInt.LeftCP2;
                }
                else
                {
                    closingPoint.IngressType = VertexType.Line;
                }

                closingPoint.EgressType = VertexType.Line;
                newEntity.myVerticies.AddAndPreserve(closingPoint);

                // Ensure last vertex has a valid egress type to close the path with the first vertex.
                int lastIdx = newEntity.myVerticies.Count - 1;
                // The closing edge back to vertex 0 needs a real type on both ends, so None or
                // null becomes Line.
                if (lastIdx > 0)
                {
                    Vertex lastVert = newEntity.myVerticies[lastIdx];
                    Vertex firstVert = newEntity.myVerticies[0];
                    if (lastVert.EgressType == null || lastVert.EgressType.Value == VertexType.None.Value)
                    {
                        lastVert.EgressType = VertexType.Line;
                    }
                    if (firstVert.IngressType == null || firstVert.IngressType.Value == VertexType.None.Value)
                    {
                        firstVert.IngressType = VertexType.Line;
                    }
                }
            }
            catch (Exception ex)
            {
                TrackException(ex, "BuildEntityPath");
                throw;
            }
        }

        /// <summary>
        /// Applies the prepared split to the drawing, and does nothing if the constructor failed.
        /// The original leaves its group and the drawing first. The pieces then join the group and
        /// the drawing, the group's transformable list is rebuilt once, and the pieces become
        /// editable before being moved by their offsets. Each call moves the pieces again, so
        /// running Execute after Unexecute depends on Unexecute having moved them back.
        /// </summary>
        public void Execute()
        {
            if (!mSplitSuccessful)
                return;

            try
            {
                // Remove original entity from group (if it had one)
                if (mOriginalGroup != null)
                {
                    // The group is updated through the entity's selection item, not the entity
                    // itself.
                    mOriginalGroup.Remove(mEntityToRemove.GetSelectionItem());
                }

                // Remove original entity
                mWorld.Remove(mEntityToRemove);
                mWorld.RemoveEditable(mEntityToRemove);

                if (mIsMultiSplit && mResultEntities != null)
                {
                    // Multi-intersection mode: ResultEntities contains N sub-polygons
                    foreach (Entity resultEntity in mResultEntities)
                    {
                        if (mOriginalGroup != null)
                            mOriginalGroup.Add(resultEntity.GetSelectionItem());
                        mWorld.Add(resultEntity);
                    }

                    // Rebuilt once after all pieces have joined the group, rather than once per
                    // piece.
                    if (mOriginalGroup != null)
                        mOriginalGroup.RegnerateTransformableList();

                    mWorld.AddEditables(mResultEntities.ToArray());

                    // Apply per-entity separation
                    for (int i = 0; i < mResultEntities.Count && i < mSeparationVectors.Count; i++)
                        TranslateEntity(mResultEntities[i], mSeparationVectors[i]);
                }
                else
                {
                    // Binary split mode (original behavior)
                    if (mOriginalGroup != null)
                    {
                        // Two-piece path: the same order of steps as above, for mEntity1 and
                        // mEntity2.
                        mOriginalGroup.Add(mEntity1.GetSelectionItem());
                        mOriginalGroup.Add(mEntity2.GetSelectionItem());
                        mOriginalGroup.RegnerateTransformableList();
                    }

                    // Add new entities to the world
                    mWorld.Add(mEntity1);
                    mWorld.Add(mEntity2);

                    // Add to editables so they can be selected
                    mWorld.AddEditables(new DrawingItem[] { mEntity1, mEntity2 });

                    // Apply separation AFTER split (translate entities away from each other)
                    TranslateEntity(mEntity1, mSeparationVector1);
                    TranslateEntity(mEntity2, mSeparationVector2);
                }

                // Invalidate to refresh display
                mSettings.Invalidate();
            }
            catch (Exception ex)
            {
                TrackException(ex, "Execute");
                throw;
            }
        }

        /// <summary>
        /// Reverses Execute. The pieces move back by their negated offsets first and are then
        /// removed from the group, the drawing and the editables. The original is then restored to
        /// its group and the drawing, and the selection is cleared. Moving back before removal
        /// leaves the pieces at their unseparated positions, so a later Execute can apply the same
        /// offsets again without drift. Fillet changes made in the constructor stay on the pieces.
        /// </summary>
        public void Unexecute()
        {
            if (!mSplitSuccessful)
                return;

            try
            {
                if (mIsMultiSplit && mResultEntities != null)
                {
                    // Reverse separation for each result entity
                    for (int i = 0; i < mResultEntities.Count && i < mSeparationVectors.Count; i++)
                    {
                        // Example: an offset of (0, 0.8) is undone by (0, -0.8).
                        PointF reverseVec = new PointF(-mSeparationVectors[i].X, -mSeparationVectors[i].Y);
                        TranslateEntity(mResultEntities[i], reverseVec);
                    }

                    foreach (Entity resultEntity in mResultEntities)
                    {
                        if (mOriginalGroup != null)
                            mOriginalGroup.Remove(resultEntity.GetSelectionItem());
                        mWorld.Remove(resultEntity);
                        // Removal from the drawing and from the editables are separate calls,
                        // matching the separate Add and AddEditables in Execute.
                        mWorld.RemoveEditable(resultEntity);
                    }
                }
                else
                {
                    // Reverse translations
                    TranslateEntity(mEntity1, new PointF(-mSeparationVector1.X, -mSeparationVector1.Y));
                    TranslateEntity(mEntity2, new PointF(-mSeparationVector2.X, -mSeparationVector2.Y));

                    // Remove new entities from group
                    if (mOriginalGroup != null)
                    {
                        mOriginalGroup.Remove(mEntity1.GetSelectionItem());
                        mOriginalGroup.Remove(mEntity2.GetSelectionItem());
                    }

                    // Remove new entities
                    mWorld.Remove(mEntity1);
                    mWorld.Remove(mEntity2);
                    mWorld.RemoveEditable(mEntity1);
                    mWorld.RemoveEditable(mEntity2);
                }

                // Restore original entity to group if it had one
                if (mOriginalGroup != null)
                {
                    // The original returns to the group it was found in at construction, and the
                    // transformable list is rebuilt to include it.
                    mOriginalGroup.Add(mEntityToRemove.GetSelectionItem());
                    mOriginalGroup.RegnerateTransformableList();
                }

                // Restore original entity
                mWorld.Add(mEntityToRemove);
                // AddEditable makes the restored original selectable again, mirroring
                // RemoveEditable in Execute.
                mWorld.AddEditable(mEntityToRemove);

                // Deselect to avoid showing stale selection outlines
                var sel = mWorld.GetSelection();
                if (sel != null)
                {
                    sel.RemoveAll(true);
                }
            }
            catch (Exception ex)
            {
                TrackException(ex, "Unexecute");
                throw;
            }
        }

        public string GetDescription()
        {
            // A fixed label that does not depend on the outcome or the kind of cut.
            return "Split Entity";
        }

        /// <summary>
        /// Applies fillet to all split result entities, targeting actual split intersection
        /// corners that were tagged as CurveHood. This operates on the post-split entity
        /// where the actual sharp corners exist at the intersection points.
        /// </summary>
        private void ApplyFilletToResultEntities()
        {
            // The passes must run in the order shown, because the CurveHood tags are their only
            // link: tagging must come first and cleanup last. All of this runs before Execute
            // moves the pieces, so the cut line and the stored hit positions still match each
            // piece's coordinates.
            try
            {
                // Fewer than two pieces means there was no split, so nothing is filleted.
                if (mResultEntities == null || mResultEntities.Count < 2) return;

                foreach (Entity entity in mResultEntities)
                {
                    // Pre-fillet: tag split line edges as CurveHood so the
                    // fillet code will find and process both line and arc cuts
                    TagSplitLineVerticesAsCurveHood(entity, mLineStart, mLineEnd, mIsCurve, mCurveDrop, mEntityToRemove);
                    // Pre-fillet: merge near-duplicate vertices at split intersections
                    VariableGeometry.TrailingEdge.TrailingEdgeSubtractionCommand.MergeNearCoincidentCurveHoodVertices(entity, null);
                    // Fillet: arc the split corners
                    FilletSplitCornersValidated(entity, mCornerRadius, mIntersectionPositions, mIsCurve);
                    // Post-fillet: clean up any remaining CurveHood tags
                    CleanupCurveHoodVertices(entity, mIsCurve);
                }
            }
            catch (Exception ex)
            {
                TrackException(ex, "ApplyFilletToResultEntities");
                throw;
            }
        }

        #region Fillet
        /// <summary>
        /// Rounds one corner per hit point, trying vertices within 5 units of the point nearest
        /// first. It skips any vertex with an adjacent edge shorter than 0.001, or whose edge
        /// directions have |cos| &gt;= 0.95, which is within about 18 degrees of straight or of
        /// folded back. Chosen indices go into a set, so two hits that map to the same vertex
        /// fillet it once.
        /// </summary>
        private static void FilletAtIntersectionCorners(Entity entity, float radius,
            List<PointF> intersectionPoints)
        {
            try
            {
                if (entity == null || entity.VertexCount < 3) return;

                // For each intersection point, find the actual split corner vertex
                var targetIndices = new HashSet<int>();
                foreach (PointF ipoint in intersectionPoints)
                {
                    // Collect candidates, sorted by distance, and keep the closest
                    // one that forms a real (non-colinear) corner
                    var candidates = new List<(int idx, float dist)>();
                    for (int i = 0; i < entity.VertexCount; i++)
                    {
                        float dist = FilletDist(entity.myVerticies[i].Position, ipoint);
                        if (dist < 5.0f)
                            candidates.Add((i, dist));
                    }

                    candidates.Sort((a, b) => a.dist.CompareTo(b.dist));

                    foreach (var (idx, _) in candidates)
                    {
                        int n = entity.VertexCount;
                        int prevIdx = (idx - 1 + n) % n;
                        int nextIdx = (idx + 1) % n;
                        PointF pos = entity.myVerticies[idx].Position;
                        PointF prevPos = entity.myVerticies[prevIdx].Position;
                        PointF nextPos = entity.myVerticies[nextIdx].Position;

                        float dx1 = prevPos.X - pos.X, dy1 = prevPos.Y - pos.Y;
                        float dx2 = nextPos.X - pos.X, dy2 = nextPos.Y - pos.Y;
                        float len1 = (float)Math.Sqrt(dx1 * dx1 + dy1 * dy1);
                        float len2 = (float)Math.Sqrt(dx2 * dx2 + dy2 * dy2);

                        if (len1 < 0.001f || len2 < 0.001f) continue;

                        // Keep only if not colinear (dot product near ±1 means colinear)
                        float dot = (dx1 * dx2 + dy1 * dy2) / (len1 * len2);
                        // dot near -1 means the edges continue straight through the vertex, and
                        // near +1 means they fold back. Neither is treated as a corner.
                        if (Math.Abs(dot) >= 0.95f) continue;

                        targetIndices.Add(idx);
                        break; // one corner per intersection
                    }
                }

                if (targetIndices.Count == 0) return;
                // Filleting the highest index first keeps the lower indices valid, because
                // FilletAtVertex inserts a vertex right after the one it rounds. Example: with
                // targets 2 and 7, rounding 7 inserts at 8 and leaves 2 in place, whereas rounding
                // 2 first would shift the old 7 to 8.
                var sorted = targetIndices.ToList().OrderByDescending(i => i).ToList();
                foreach (int idx in sorted)
                {
                    FilletAtVertex(entity, idx, radius);
                }
            }
            catch (Exception ex)
            {
                TrackException(ex, "FilletAtIntersectionCorners");
                throw;
            }
        }

        /// <summary>
        /// Finds split corners as vertices with exactly one CurveHood side, matches each hit point
        /// to its nearest split corner, and fillets the vertex found at that corner's position.
        /// With a null or empty hit list, every split corner is used.
        /// </summary>
        private static void FilletSplitCornersValidated(Entity entity, float radius, List<PointF> intersectionPoints, bool isCurvedCut)
        {
            try
            {
                if (entity == null || entity.VertexCount < 3) return;
                // Collect vertices where CurveHood meets non-CurveHood
                // These are the split corner transitions (where split line meets original edge)
                var splitCornerPositions = new List<PointF>();
                for (int i = 0; i < entity.VertexCount; i++)
                {
                    var v = entity.myVerticies[i];
                    bool ingressHood = v.IngressType == VertexType.CurveHood;
                    bool egressHood = v.EgressType == VertexType.CurveHood;

                    // Split corner: exactly one side is CurveHood
                    if (ingressHood != egressHood)
                    {
                        splitCornerPositions.Add(v.Position);
                    }
                }
                // A piece with no CurveHood transition has no split corner and is left unchanged.
                if (splitCornerPositions.Count == 0) return;
                // Use intersection positions as the targets, they are the actual split corners
                var nearCorners = new List<PointF>();
                if (intersectionPoints != null && intersectionPoints.Count > 0)
                {
                    // For each intersection, keep the nearest split corner
                    foreach (var ip in intersectionPoints)
                    {
                        float d1 = float.MaxValue;
                        PointF c1 = PointF.Empty;
                        foreach (var sp in splitCornerPositions)
                        {
                            float d = FilletDist(sp, ip);
                            if (d < d1) { d1 = d; c1 = sp; }
                        }
                        if (d1 < float.MaxValue) nearCorners.Add(c1);
                    }
                }
                else
                {
                    nearCorners.AddRange(splitCornerPositions);
                }

                foreach (var cornerPos in nearCorners)
                {
                    int bestIdx = -1; float bestD = float.MaxValue;
                    // The vertex index is looked up again by position for each corner, because
                    // every fillet inserts a vertex and shifts the indices after it.
                    for (int i = 0; i < entity.VertexCount; i++)
                    {
                        float d = FilletDist(entity.myVerticies[i].Position, cornerPos);
                        if (d < bestD) { bestD = d; bestIdx = i; }
                    }
                    // A corner is filleted only if some vertex still lies within 0.1 of its
                    // recorded position.
                    if (bestIdx >= 0 && bestD < 0.1f)
                    {
                        FilletSplitCorner(entity, bestIdx, radius, isCurvedCut);
                    }
                }
            }
            catch (Exception ex)
            {
                TrackException(ex, "FilletSplitCornersValidated");
                throw;
            }
        }

        /// <summary>
        /// First merges near-duplicate neighbours around the hit points: pairs closer than
        /// FILLET_NEAR_THRESHOLD with one vertex within 0.5 of a hit. It then rounds the vertex
        /// nearest each hit if that vertex lies within 0.5. Targets are filleted from the highest
        /// index down, for the same index-shift reason as in FilletAtIntersectionCorners.
        /// </summary>
        private static void ApplyFilletAtIntersectionVertices(Entity entity, float radius,
            List<PointF> intersectionPoints)
        {
            try
            {
                if (entity == null || entity.VertexCount < 3) return;

                // Pre-merge near-intersection vertex pairs to prevent 180-degree spikes.
                // Only merge vertices within the intersection search radius, so pairs
                // near distant intersection points are not prematurely removed.
                MergeNearIntersectionVertices(entity, intersectionPoints,
                    FILLET_NEAR_THRESHOLD, 0.5f);

                var targetIndices = new HashSet<int>();
                foreach (PointF ipoint in intersectionPoints)
                {
                    float bestDist = float.MaxValue;
                    int bestIdx = -1;
                    for (int i = 0; i < entity.VertexCount; i++)
                    {
                        float dx = entity.myVerticies[i].Position.X - ipoint.X;
                        float dy = entity.myVerticies[i].Position.Y - ipoint.Y;
                        // Squared distances are enough to pick the nearest vertex; the square root
                        // is taken only for the 0.5 test.
                        float dist = dx * dx + dy * dy;
                        if (dist < bestDist) { bestDist = dist; bestIdx = i; }
                    }
                    if (bestIdx >= 0 && Math.Sqrt(bestDist) < 0.5)
                        targetIndices.Add(bestIdx);
                }
                if (targetIndices.Count == 0) return;
                var sorted = targetIndices.ToList().OrderByDescending(i => i).ToList();
                foreach (int idx in sorted)
                {
                    FilletAtVertex(entity, idx, radius);
                }
            }
            catch (Exception ex)
            {
                TrackException(ex, "ApplyFilletAtIntersectionVertices");
                throw;
            }
        }

        /// <summary>
        /// Remove near-duplicate vertex pairs near intersection points.
        /// A pair is "near duplicate" when adjacent vertices are within mergeThreshold
        /// and one of them is within searchRadius of an intersection point. Only these pairs
        /// get merged — distant pairs are left alone.
        /// For each near-duplicate pair:
        /// - merge by keeping the one closer to an intersection point.
        /// </summary>
        private static void MergeNearIntersectionVertices(Entity entity,
            List<PointF> intersectionPoints, float mergeThreshold, float searchRadius)
        {
            // Walks adjacent pairs (i, i+1), wrapping at the end, from the last index down, so
            // removals only affect indices already visited. The vertex nearer any hit point
            // survives and takes the removed vertex's outer edge type and control point, so the
            // edge to the far neighbour keeps its shape.
            try
            {
                for (int i = entity.VertexCount - 1; i >= 0; i--)
                {
                    int nextIdx = (i + 1) % entity.VertexCount;
                    // Merging stops once fewer than four vertices remain, so a triangle is never
                    // reduced further.
                    if (entity.VertexCount < 4) break;

                    Vertex v1 = entity.myVerticies[i];
                    Vertex v2 = entity.myVerticies[nextIdx];

                    float sep = FilletDist(v1.Position, v2.Position);
                    // Example: with a threshold of 0.15, vertices 0.1 apart qualify and vertices
                    // 0.2 apart do not.
                    if (sep >= mergeThreshold) continue;

                    // Only merge pairs near an intersection point
                    // An intersection point must be within searchRadius of ONE of the two vertices.
                    bool nearIpoint = false;
                    foreach (var ip in intersectionPoints)
                    {
                        float d1 = FilletDist(v1.Position, ip);
                        float d2 = FilletDist(v2.Position, ip);
                        if (d1 < searchRadius || d2 < searchRadius)
                        {
                            nearIpoint = true;
                            break;
                        }
                    }
                    if (!nearIpoint) continue;

                    // Determine which vertex is closer to an intersection point
                    float minV1 = float.MaxValue, minV2 = float.MaxValue;
                    foreach (var ip in intersectionPoints)
                    {
                        minV1 = Math.Min(minV1, FilletDist(v1.Position, ip));
                        minV2 = Math.Min(minV2, FilletDist(v2.Position, ip));
                    }

                    // On a tie, v1 is kept.
                    if (minV1 <= minV2)
                    {
                        // Keep v1 (closer to intersection), remove v2
                        v1.EgressType = v2.EgressType;
                        v1.EgressControlPoint.Position = v2.EgressControlPoint.Position;
                        entity.myVerticies.RemoveAt(nextIdx);
                        // Only the wrap pair (last, 0) has nextIdx < i. Removing vertex 0 shifts
                        // every index down by one, so i is lowered to keep pointing at v1.
                        // Example: with 5 vertices, i = 4 pairs with 0, and after 0 is removed, v1
                        // is at index 3.
                        if (nextIdx < i) i--;
                    }
                    else
                    {
                        // Keep v2 (closer to intersection), remove v1
                        v2.IngressType = v1.IngressType;
                        v2.IngressControlPoint.Position = v1.IngressControlPoint.Position;
                        // Removing v1 at i leaves v2 at index i, so the next pair (i-1, i) joins
                        // v2 with its new predecessor.
                        entity.myVerticies.RemoveAt(i);
                    }
                }
            }
            catch (Exception ex)
            {
                TrackException(ex, "MergeNearIntersectionVertices");
                throw;
            }
        }

        /// <summary>
        /// Replaces a corner with a cubic arc. The vertex moves to a point r back along its
        /// incoming edge, and a new vertex is inserted r along the outgoing edge, where r is the
        /// requested radius capped at 45% of each adjacent chord. Curved edges are cut by
        /// subdivision so they keep their shape. Example: corner (0,0), previous (10,0), next
        /// (0,10) and radius 2 give r = 2; the vertex moves to (2,0) with control (0.895,0), and a
        /// new vertex at (0,2) gets control (0,0.895).
        /// </summary>
        private static void FilletAtVertex(Entity entity, int idx, float radius)
        {
            try
            {
                int n = entity.VertexCount;
                if (n < 3) return;

                Vertex v = entity.myVerticies[idx];
                PointF corner = v.Position;
                int prevIdx = (idx - 1 + n) % n;
                int nextIdx = (idx + 1) % n;
                Vertex prev = entity.myVerticies[prevIdx];
                Vertex next = entity.myVerticies[nextIdx];

                float edAB = FilletDist(corner, prev.Position);
                float edAC = FilletDist(corner, next.Position);
                // A zero-length neighbouring edge gives no direction, so the corner is left alone.
                if (edAB < 0.001f || edAC < 0.001f) return;

                float r = Math.Min(radius, Math.Min(edAB * FILLET_CONTROL_POINT_SCALE, edAC * FILLET_CONTROL_POINT_SCALE));
                if (r < 0.001f) return;

                // Side A (incoming edge): check if coming FROM a curve
                bool aIsCurve = prev.EgressType != null && prev.EgressType.IsCurve;
                PointF leftStart, tangentA, arcStart, modifiedPrevCP;

                if (aIsCurve)
                {
                    PointF p0 = prev.Position;
                    PointF c1 = prev.EgressControlPoint.Position;
                    PointF c2 = v.IngressControlPoint.Position;
                    PointF p3 = corner;
                    // For a curved incoming edge, tAdj is where the arc length remaining to the
                    // corner equals r. The part before it is kept as the left half: Q0 becomes the
                    // previous vertex's control and R0 this vertex's incoming control.
                    float tAdj = FilletFindParamAtDistFromEnd(p0, c1, c2, p3, r);
                    tAdj = Math.Max(0.001f, Math.Min(0.999f, tAdj));
                    PointF Q0 = FilletLerp(p0, c1, tAdj);
                    PointF Q1 = FilletLerp(c1, c2, tAdj);
                    PointF Q2 = FilletLerp(c2, p3, tAdj);
                    PointF R0 = FilletLerp(Q0, Q1, tAdj);
                    PointF R1 = FilletLerp(Q1, Q2, tAdj);
                    leftStart = FilletLerp(R0, R1, tAdj);
                    // The tangent points from the new point back along the curve, away from the
                    // corner, like tA in the straight case.
                    tangentA = FilletNormalize(new PointF(R0.X - leftStart.X, R0.Y - leftStart.Y));
                    arcStart = R0; modifiedPrevCP = Q0;
                }
                else
                {
                    PointF tA = FilletNormalize(new PointF(prev.Position.X - corner.X, prev.Position.Y - corner.Y));
                    // For a straight incoming edge, the arc starts r along the edge from the
                    // corner.
                    leftStart = new PointF(corner.X + tA.X * r, corner.Y + tA.Y * r);
                    tangentA = tA; arcStart = leftStart; modifiedPrevCP = leftStart;
                }

                // Side B (outgoing edge): check if going TO a curve
                bool bIsCurve = v.EgressType != null && v.EgressType.IsCurve;
                PointF rightEnd, tangentB, arcEnd, modifiedNextCP;

                if (bIsCurve)
                {
                    PointF p0 = corner;
                    PointF c1 = v.EgressControlPoint.Position;
                    PointF c2 = next.IngressControlPoint.Position;
                    PointF p3 = next.Position;
                    // On the outgoing side, r is measured as straight-line distance from the
                    // corner, found by bisection, rather than as the arc length used on the
                    // incoming side.
                    float tAdj = FilletFindParamAtDist(p0, c1, c2, p3, r, true);
                    tAdj = Math.Max(0.001f, Math.Min(0.999f, tAdj));
                    PointF Q0 = FilletLerp(p0, c1, tAdj);
                    PointF Q1 = FilletLerp(c1, c2, tAdj);
                    PointF Q2 = FilletLerp(c2, p3, tAdj);
                    PointF R0 = FilletLerp(Q0, Q1, tAdj);
                    PointF R1 = FilletLerp(Q1, Q2, tAdj);
                    rightEnd = FilletLerp(R0, R1, tAdj);
                    tangentB = FilletNormalize(new PointF(R1.X - rightEnd.X, R1.Y - rightEnd.Y));
                    arcEnd = R1; modifiedNextCP = Q2;
                }
                else
                {
                    PointF tB = FilletNormalize(new PointF(next.Position.X - corner.X, next.Position.Y - corner.Y));
                    rightEnd = new PointF(corner.X + tB.X * r, corner.Y + tB.Y * r);
                    tangentB = tB; arcEnd = rightEnd; modifiedNextCP = rightEnd;
                }

                // Both arc handles run from the arc ends toward the corner with length r *
                // FILLET_K_BEZIER. That length is the circular quarter-arc value and is used
                // whatever the actual corner angle is.
                PointF vertex1CP = new PointF(leftStart.X - tangentA.X * r * FILLET_K_BEZIER, leftStart.Y - tangentA.Y * r * FILLET_K_BEZIER);
                PointF vertex2CP = new PointF(rightEnd.X - tangentB.X * r * FILLET_K_BEZIER, rightEnd.Y - tangentB.Y * r * FILLET_K_BEZIER);

                // The old types are saved because the moved vertex becomes the arc's start, and
                // the inserted vertex takes over the original outgoing edge.
                VertexType oldIn = v.IngressType;
                VertexType oldEg = v.EgressType;

                v.Position = leftStart;
                v.IngressType = aIsCurve ? VertexType.Curve : oldIn;
                v.IngressControlPoint.Position = arcStart;
                v.EgressType = VertexType.Curve;
                v.EgressControlPoint.Position = vertex1CP;

                if (aIsCurve) prev.EgressControlPoint.Position = modifiedPrevCP;

                var fillet = new Vertex(entity, rightEnd.X, rightEnd.Y);
                fillet.IngressType = VertexType.Curve;
                fillet.IngressControlPoint.Position = vertex2CP;
                fillet.EgressType = bIsCurve ? VertexType.Curve : oldEg;
                fillet.EgressControlPoint.Position = arcEnd;

                if (bIsCurve) next.IngressControlPoint.Position = modifiedNextCP;

                // Inserting right after idx is why callers fillet from the highest index down.
                entity.myVerticies.Insert(idx + 1, fillet);
            }
            catch (Exception ex)
            {
                TrackException(ex, "FilletAtVertex");
                throw;
            }
        }

        /// <summary>
        /// Finds the parameter where the arc length remaining to p3 equals dist. It sums 100 chord
        /// lengths, then interpolates inside the sample where the running length from p0 reaches
        /// total - dist. Example: control points spaced evenly on a line of length 10 move at
        /// constant speed, so dist 2 gives a target of 8 and t = 0.8. A dist at or beyond the total
        /// returns 0.001, and not reaching the target or an exception returns 0.999.
        /// </summary>
        private static float FilletFindParamAtDistFromEnd(PointF p0, PointF p1, PointF p2, PointF p3, float dist)
        {
            try
            {
                // Sample the Bezier and find t where the arc-length from p3 to P(t) = dist
                // Used for the incoming corner: measure from corner (p3) backward
                const int samples = 100;
                float[] cumDist = new float[samples + 1];
                PointF prevPt = p0;
                cumDist[0] = 0;

                for (int s = 1; s <= samples; s++)
                {
                    float t = s / (float)samples;
                    float u = 1 - t;
                    PointF pt = new PointF(
                        u * u * u * p0.X + 3 * u * u * t * p1.X + 3 * u * t * t * p2.X + t * t * t * p3.X,
                        u * u * u * p0.Y + 3 * u * u * t * p1.Y + 3 * u * t * t * p2.Y + t * t * t * p3.Y);
                    float dx = pt.X - prevPt.X, dy = pt.Y - prevPt.Y;
                    cumDist[s] = cumDist[s - 1] + (float)Math.Sqrt(dx * dx + dy * dy);
                    prevPt = pt;
                }

                // Find t where distance from END (p3) = dist
                // cumDist[samples] = total arc length (from p0 to p3)
                // So distance from p3 = totalLength - cumDist[i]
                float totalLength = cumDist[samples];
                float targetDist = totalLength - dist; // distance FROM beginning
                if (targetDist <= 0) return 0.001f; // clamp: avoid t=0

                for (int i = 1; i <= samples; i++)
                {
                    if (cumDist[i] >= targetDist)
                    {
                        float segFrac = (targetDist - cumDist[i - 1]) / (cumDist[i] - cumDist[i - 1]);
                        return (i - 1 + segFrac) / samples;
                    }
                }
                return 0.999f; // clamp: avoid t=1
            }
            catch (Exception ex)
            {
                TrackException(ex, "FilletFindParamAtDistFromEnd");
                return 0.999f;
            }
        }

        /// <summary>
        /// Fillets every vertex with exactly one CurveHood side without matching hit points. It
        /// visits them from the highest index down so each insertion leaves the pending indices
        /// valid. The cut is treated as straight, because isCurvedCut keeps its default.
        /// </summary>
        private static void FilletSplitCorners(Entity entity, float radius)
        {
            try
            {
                if (entity == null || entity.VertexCount < 3) return;
                var splitCornerIndices = new List<int>();
                for (int i = 0; i < entity.VertexCount; i++)
                {
                    Vertex v = entity.myVerticies[i];
                    bool ingressHood = v.IngressType == VertexType.CurveHood;
                    bool egressHood = v.EgressType == VertexType.CurveHood;
                    if (ingressHood != egressHood)
                        splitCornerIndices.Add(i);
                }
                splitCornerIndices.Reverse();
                foreach (int idx in splitCornerIndices)
                    FilletSplitCorner(entity, idx, radius);
            }
            catch (Exception ex)
            {
                TrackException(ex, "FilletSplitCorners");
                throw;
            }
        }

        /// <summary>
        /// Fillets a single split corner: moves the corner vertex along the split edge
        /// and inserts a new vertex on the original edge, joined by a cubic arc.
        /// </summary>
        private static void FilletSplitCorner(Entity entity, int idx, float radius, bool isCurvedCut = false)
        {
            try
            {
                int n = entity.VertexCount;
                Vertex corner = entity.myVerticies[idx];
                PointF cornerPos = corner.Position;
                // When the ingress is CurveHood, the cut arrives from the previous vertex and the
                // original outline leaves toward the next; otherwise the roles swap. Each branch
                // below mirrors the other.
                bool cornerIsIngressHood = corner.IngressType == VertexType.CurveHood;

                // Find the neighbor on the original geometry and the neighbor on the split line,
                // skipping vertices that lie almost on top of the corner
                Vertex original;
                Vertex hoodVertex;
                int originalIdx;
                var hoodVerticesToRemove = new List<int>();
                if (cornerIsIngressHood)
                {
                    originalIdx = (idx + 1) % n;
                    original = entity.myVerticies[originalIdx];
                    int prevIdx = (idx - 1 + n) % n;
                    hoodVertex = entity.myVerticies[prevIdx];
                    // Vertices on the cut side closer than FILLET_NEAR_THRESHOLD to the corner are
                    // queued for removal, so the arc is measured to the first vertex that is
                    // clearly apart from the corner.
                    while (FilletDist(cornerPos, hoodVertex.Position) < FILLET_NEAR_THRESHOLD && prevIdx != originalIdx)
                    {
                        if (prevIdx == idx) break;
                        hoodVerticesToRemove.Add(prevIdx);
                        prevIdx = (prevIdx - 1 + n) % n;
                        hoodVertex = entity.myVerticies[prevIdx];
                    }
                    // The same skipping on the outline side. The extra index checks stop either
                    // walk from reaching the other side's neighbour or the corner itself.
                    while (FilletDist(cornerPos, original.Position) < FILLET_NEAR_THRESHOLD && originalIdx != prevIdx && originalIdx != idx)
                    {
                        hoodVerticesToRemove.Add(originalIdx);
                        originalIdx = (originalIdx + 1) % n;
                        original = entity.myVerticies[originalIdx];
                    }
                }
                else
                {
                    originalIdx = (idx - 1 + n) % n;
                    original = entity.myVerticies[originalIdx];
                    int nextIdx = (idx + 1) % n;
                    hoodVertex = entity.myVerticies[nextIdx];
                    while (FilletDist(cornerPos, hoodVertex.Position) < FILLET_NEAR_THRESHOLD && nextIdx != originalIdx)
                    {
                        if (nextIdx == idx) break;
                        hoodVerticesToRemove.Add(nextIdx);
                        nextIdx = (nextIdx + 1) % n;
                        hoodVertex = entity.myVerticies[nextIdx];
                    }
                    while (FilletDist(cornerPos, original.Position) < FILLET_NEAR_THRESHOLD && originalIdx != nextIdx && originalIdx != idx)
                    {
                        hoodVerticesToRemove.Add(originalIdx);
                        originalIdx = (originalIdx - 1 + n) % n;
                        original = entity.myVerticies[originalIdx];
                    }
                }

                if (hoodVerticesToRemove.Count > 0)
                {
                    // Removal runs from the highest index down so each RemoveAt leaves the lower
                    // pending indices valid.
                    foreach (int removeIdx in hoodVerticesToRemove.OrderByDescending(x => x))
                    {
                        entity.myVerticies.RemoveAt(removeIdx);
                    }
                    // The corner and its outline neighbour are found again by reference because
                    // the removals shifted indices. If either is no longer found, the corner is
                    // left unfilleted.
                    idx = entity.myVerticies.IndexOf(corner);
                    originalIdx = entity.myVerticies.IndexOf(original);
                    n = entity.VertexCount;
                    if (idx < 0 || originalIdx < 0) return; // safety
                }

                // Is the original edge next to the corner a real curve?
                bool originalIsCurve;
                if (cornerIsIngressHood)
                {
                    // CurveHood edges are excluded explicitly, so only a real curve on the outline
                    // side counts as curved.
                    originalIsCurve = corner.EgressType != null && corner.EgressType.IsCurve && corner.EgressType != VertexType.CurveHood;
                }
                else
                {
                    originalIsCurve = original.EgressType != null && original.EgressType.IsCurve && original.EgressType != VertexType.CurveHood;
                }

                // Original edge as a Bezier in path order
                PointF edgeStart, edgeCP1, edgeCP2, edgeEnd;
                if (cornerIsIngressHood)
                {
                    // The outline edge is taken in path order: it starts at the corner when the
                    // cut arrives there, and ends at the corner when the cut leaves from it.
                    edgeStart = cornerPos;
                    edgeCP1 = corner.EgressControlPoint.Position;
                    edgeCP2 = original.IngressControlPoint.Position;
                    edgeEnd = original.Position;
                }
                else
                {
                    edgeStart = original.Position;
                    edgeCP1 = original.EgressControlPoint.Position;
                    edgeCP2 = corner.IngressControlPoint.Position;
                    edgeEnd = cornerPos;
                }

                float edgeLength = FilletDist(edgeStart, edgeEnd);
                float hoodLength = FilletDist(cornerPos, hoodVertex.Position);
                // r uses the chord lengths of both edges. Example: radius 2 with an outline edge
                // of 3 and a cut edge of 8 gives r = min(2, 1.35, 3.6) = 1.35.
                float r = Math.Min(radius, Math.Min(edgeLength * FILLET_CONTROL_POINT_SCALE, hoodLength * FILLET_CONTROL_POINT_SCALE));
                if (r < 0.001f) return;

                // Point on the original edge at distance r from the corner,
                // with the tangent pointing away from the corner
                PointF originalArcPos, originalTangent, originalCP1, originalCP2;
                if (originalIsCurve)
                {
                    // Splitting at t keeps the outline's curve. When the corner is the start, the
                    // far part S0, R1, Q2, end remains; otherwise start, Q0, R0, S0 remains. Its
                    // inner control points become originalCP1 and originalCP2.
                    float t = FilletFindParamAtDist(edgeStart, edgeCP1, edgeCP2, edgeEnd, r, cornerIsIngressHood);
                    t = Math.Max(0.001f, Math.Min(0.999f, t));
                    PointF Q0 = FilletLerp(edgeStart, edgeCP1, t);
                    PointF Q1 = FilletLerp(edgeCP1, edgeCP2, t);
                    PointF Q2 = FilletLerp(edgeCP2, edgeEnd, t);
                    PointF R0 = FilletLerp(Q0, Q1, t);
                    PointF R1 = FilletLerp(Q1, Q2, t);
                    originalArcPos = FilletLerp(R0, R1, t);
                    if (cornerIsIngressHood)
                    {
                        originalTangent = FilletNormalize(new PointF(R1.X - originalArcPos.X, R1.Y - originalArcPos.Y));
                        originalCP1 = R1;
                        originalCP2 = Q2;
                    }
                    else
                    {
                        originalTangent = FilletNormalize(new PointF(R0.X - originalArcPos.X, R0.Y - originalArcPos.Y));
                        originalCP1 = Q0;
                        originalCP2 = R0;
                    }
                }
                else
                {
                    PointF edgeDir = FilletNormalize(new PointF(edgeEnd.X - edgeStart.X, edgeEnd.Y - edgeStart.Y));
                    if (cornerIsIngressHood)
                    {
                        originalArcPos = new PointF(edgeStart.X + edgeDir.X * r, edgeStart.Y + edgeDir.Y * r);
                        originalTangent = edgeDir;
                    }
                    else
                    {
                        // For a straight outline edge, the arc point sits r from the corner and
                        // both control points collapse onto it.
                        originalArcPos = new PointF(edgeEnd.X - edgeDir.X * r, edgeEnd.Y - edgeDir.Y * r);
                        originalTangent = new PointF(-edgeDir.X, -edgeDir.Y);
                    }
                    originalCP1 = originalArcPos;
                    originalCP2 = originalArcPos;
                }

                // Point on the split edge at distance r from the corner
                VertexType hoodType = cornerIsIngressHood ? hoodVertex.EgressType : corner.EgressType;
                // A CurveHood edge is subdivided as a curve only for a curved cut; for a straight
                // cut, the cut edge is treated as straight.
                bool hoodIsCurve = hoodType != null && hoodType.IsCurve && (hoodType != VertexType.CurveHood || isCurvedCut);
                PointF hoodArcPos, hoodTangent;
                PointF hoodCornerCP = PointF.Empty;
                PointF hoodFarCP = PointF.Empty;
                if (hoodIsCurve)
                {
                    PointF h0 = cornerPos;
                    PointF h1, h2;
                    PointF h3 = hoodVertex.Position;
                    if (cornerIsIngressHood)
                    {
                        // When the cut arrives at the corner, its Bezier is taken backwards, from
                        // the corner to the previous vertex. This keeps the corner at the curve's
                        // start for the distance search.
                        h1 = corner.IngressControlPoint.Position;
                        h2 = hoodVertex.EgressControlPoint.Position;
                    }
                    else
                    {
                        h1 = corner.EgressControlPoint.Position;
                        h2 = hoodVertex.IngressControlPoint.Position;
                    }
                    float t = FilletFindParamAtDist(h0, h1, h2, h3, r, true);
                    // The clamp keeps the cut-side split point strictly inside the curve even when
                    // r reaches past its far end.
                    t = Math.Max(0.001f, Math.Min(0.999f, t));
                    PointF Q0 = FilletLerp(h0, h1, t);
                    PointF Q1 = FilletLerp(h1, h2, t);
                    PointF Q2 = FilletLerp(h2, h3, t);
                    PointF R0 = FilletLerp(Q0, Q1, t);
                    PointF R1 = FilletLerp(Q1, Q2, t);
                    hoodArcPos = FilletLerp(R0, R1, t);
                    hoodTangent = FilletNormalize(new PointF(R1.X - hoodArcPos.X, R1.Y - hoodArcPos.Y));
                    // The remaining part S0, R1, Q2, h3 runs from the new arc end to the
                    // neighbour. R1 becomes the corner's control on that side and Q2 the
                    // neighbour's.
                    hoodCornerCP = R1;
                    hoodFarCP = Q2;
                }
                else
                {
                    hoodTangent = FilletNormalize(new PointF(hoodVertex.Position.X - cornerPos.X, hoodVertex.Position.Y - cornerPos.Y));
                    hoodArcPos = new PointF(cornerPos.X + hoodTangent.X * r, cornerPos.Y + hoodTangent.Y * r);
                }

                // Both tangents point away from the corner, so the angle between them is the
                // corner's interior angle.
                float cosA = hoodTangent.X * originalTangent.X + hoodTangent.Y * originalTangent.Y;
                cosA = Math.Max(-1f, Math.Min(1f, cosA));
                // The skipped range is below 0.087 rad (about 5 degrees) or above 3.054 rad (about
                // 175 degrees).
                float angle = (float)Math.Acos(cosA);
                // Skip nearly straight or nearly folded-back corners
                if (angle < 0.087f || angle > 3.054f) return;

                // Handle length of a cubic arc turning between both tangents
                float handle = 4.0f / 3.0f * (float)(Math.Tan((Math.PI - angle) / 4.0) * Math.Tan(angle / 2.0));

                // The handle factor is 4/3 * tan(turn/4) * tan(angle/2), where turn = pi - angle.
                // This is the circular-arc handle for radius r * tan(angle/2), expressed as a
                // fraction of r. Example: a 90-degree corner gives 4/3 * tan(22.5°) * tan(45°) ≈
                // 0.5523, the same as FILLET_K_BEZIER, and 60 degrees gives 4/3 * tan(30°)^2 ≈
                // 0.444.
                PointF originalArcCP = new PointF(originalArcPos.X - originalTangent.X * r * handle, originalArcPos.Y - originalTangent.Y * r * handle);
                PointF hoodArcCP = new PointF(hoodArcPos.X - hoodTangent.X * r * handle, hoodArcPos.Y - hoodTangent.Y * r * handle);
                if (cornerIsIngressHood)
                {
                    // The corner vertex is reused as the arc's end on the cut side. A new vertex
                    // on the outline side takes over the corner's former outgoing edge type toward
                    // the outline neighbour.
                    VertexType savedEgressType = corner.EgressType;
                    corner.Position = hoodArcPos;
                    corner.EgressType = VertexType.Curve;
                    corner.EgressControlPoint.Position = hoodArcCP;
                    if (hoodIsCurve)
                    {
                        corner.IngressControlPoint.Position = hoodCornerCP;
                        hoodVertex.EgressControlPoint.Position = hoodFarCP;
                        corner.IngressType = VertexType.Curve;
                        hoodVertex.EgressType = VertexType.Curve;
                    }
                    Vertex fillet = new Vertex(entity, originalArcPos.X, originalArcPos.Y);
                    fillet.IngressType = VertexType.Curve;
                    fillet.IngressControlPoint.Position = originalArcCP;
                    fillet.EgressType = savedEgressType;
                    fillet.EgressControlPoint.Position = originalCP1;
                    original.IngressControlPoint.Position = originalCP2;
                    // Inserting at originalIdx puts the new vertex between the corner and its
                    // outline neighbour, including when that neighbour is at index 0 and the
                    // corner is last.
                    entity.myVerticies.Insert(originalIdx, fillet);
                }
                else
                {
                    // Mirror case: the arc now arrives at the moved corner, and the new vertex
                    // takes over the corner's former incoming edge type.
                    VertexType savedIngressType = corner.IngressType;
                    corner.Position = hoodArcPos;
                    corner.IngressType = VertexType.Curve;
                    corner.IngressControlPoint.Position = hoodArcCP;
                    if (hoodIsCurve)
                    {
                        corner.EgressControlPoint.Position = hoodCornerCP;
                        hoodVertex.IngressControlPoint.Position = hoodFarCP;
                        corner.EgressType = VertexType.Curve;
                        hoodVertex.IngressType = VertexType.Curve;
                    }
                    Vertex fillet = new Vertex(entity, originalArcPos.X, originalArcPos.Y);
                    fillet.EgressType = VertexType.Curve;
                    fillet.EgressControlPoint.Position = originalArcCP;
                    fillet.IngressType = savedIngressType;
                    fillet.IngressControlPoint.Position = originalCP2;
                    original.EgressControlPoint.Position = originalCP1;
                    // Inserting at idx puts the new vertex between the outline neighbour and the
                    // corner, which moves the corner up by one index.
                    entity.myVerticies.Insert(idx, fillet);
                }
            }
            catch (Exception ex)
            {
                TrackException(ex, "FilletSplitCorner");
                throw;
            }
        }

        private static PointF FilletLerp(PointF a, PointF b, float t)
        {
            return new PointF(a.X + (b.X - a.X) * t, a.Y + (b.Y - a.Y) * t);
        }

        /// <summary>
        /// Evaluates a cubic Bezier with the same De Casteljau steps used for splitting, so the
        /// point matches the S0 that a split at the same t would produce.
        /// </summary>
        private static PointF FilletEvalBezier(PointF p0, PointF p1, PointF p2, PointF p3, float t)
        {
            PointF Q0 = FilletLerp(p0, p1, t);
            PointF Q1 = FilletLerp(p1, p2, t);
            PointF Q2 = FilletLerp(p2, p3, t);
            PointF R0 = FilletLerp(Q0, Q1, t);
            PointF R1 = FilletLerp(Q1, Q2, t);
            return FilletLerp(R0, R1, t);
        }

        private static float FilletFindParamAtDist(PointF p0, PointF p1, PointF p2, PointF p3,
            float targetDist, bool cornerAtStart)
        {
            // Bisects t for 30 steps to find where the straight-line distance from the corner end
            // equals targetDist, assuming that distance grows steadily away from the corner. With
            // the corner at p0, a point that is too close moves lo up; with the corner at p3, it
            // moves hi down. If the whole curve lies closer than targetDist, the result approaches
            // the far end, and callers clamp it.
            PointF cornerPoint = cornerAtStart ? p0 : p3;
            float lo = 0f, hi = 1f;
            for (int iter = 0; iter < 30; iter++)
            {
                float mid = (lo + hi) * 0.5f;
                PointF pt = FilletEvalBezier(p0, p1, p2, p3, mid);
                float d = FilletDist(pt, cornerPoint);
                if (cornerAtStart)
                {
                    if (d < targetDist) lo = mid; else hi = mid;
                }
                else
                {
                    if (d < targetDist) hi = mid; else lo = mid;
                }
            }
            // After 30 halvings the interval is about 1e-9 wide in t, below float precision near
            // 1.
            return (lo + hi) * 0.5f;
        }

        private static PointF FilletNormalize(PointF v)
        {
            float len = (float)Math.Sqrt(v.X * v.X + v.Y * v.Y);
            // A vector shorter than 0.0001 returns (0,0) rather than dividing by a near-zero
            // length, so an offset built from it collapses onto its base point.
            if (len < 0.0001f) return new PointF(0, 0);
            return new PointF(v.X / len, v.Y / len);
        }

        // Distance between two points
        private static float FilletDist(PointF a, PointF b)
        {
            float dx = b.X - a.X;
            float dy = b.Y - a.Y;
            return (float)Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// Tags the edges that lie along the split line as CurveHood (egress of the first
        /// vertex, ingress of the second), so the fillet pass can find the split corners
        /// for both line and curved cuts. Edges that lie on the original entity outline are skipped.
        /// </summary>
        private static void TagSplitLineVerticesAsCurveHood(Entity entity, PointF lineStart, PointF lineEnd,
            bool isCurve, float curveDrop, Entity originalEntity)
        {
            // Marks an edge as a cut edge when both its vertices and its midpoint lie within 0.02
            // of the cut polyline, and the midpoint is not within 0.02 of any original outline
            // edge. The midpoint test rejects outline edges that only start and end on the cut;
            // the outline test rejects edges that run along the cut. Original edges are compared
            // as straight chords between their vertices.
            try
            {
                int n = entity.VertexCount;
                if (n < 3) return;

                var splitPolyline = BuildSplitLinePolyline(lineStart, lineEnd, isCurve, curveDrop);

                // Edges of the original pre-split entity, used to tell original geometry
                // apart from split-line segments
                List<PointF[]> originalEdges = null;
                // Outline edges are built only when the original has at least two vertices;
                // otherwise no edge is excluded as outline.
                if (originalEntity != null && originalEntity.VertexCount >= 2)
                {
                    originalEdges = new List<PointF[]>();
                    int nOrig = originalEntity.VertexCount;
                    for (int i = 0; i < nOrig; i++)
                    {
                        int nextIdx = (i + 1) % nOrig;
                        originalEdges.Add(new[]
                        {
                            originalEntity.myVerticies[i].Position,
                            originalEntity.myVerticies[nextIdx].Position
                        });
                    }
                }

                bool[] onSplitLine = new bool[n];
                for (int i = 0; i < n; i++)
                {
                    if (IsPointNearPolyline(entity.myVerticies[i].Position, splitPolyline, 0.02f))
                        onSplitLine[i] = true;
                }

                for (int i = 0; i < n; i++)
                {
                    int nextIdx = (i + 1) % n;
                    if (!onSplitLine[i] || !onSplitLine[nextIdx]) continue;
                    var v1 = entity.myVerticies[i];
                    var v2 = entity.myVerticies[nextIdx];

                    PointF edgeCenter;
                    // The midpoint of a curved edge is the Bezier at t = 0.5, with weights 1/8,
                    // 3/8, 3/8, 1/8. Example: (0,0), (0,8), (8,8), (8,0) give (4,6).
                    if (v1.EgressType != null && v1.EgressType.IsCurve)
                    {
                        // Bezier midpoint at t=0.5
                        PointF p0 = v1.Position;
                        PointF p1 = v1.EgressControlPoint.Position;
                        PointF p2 = v2.IngressControlPoint.Position;
                        PointF p3 = v2.Position;
                        edgeCenter = new PointF(
                            0.125f * p0.X + 0.375f * p1.X + 0.375f * p2.X + 0.125f * p3.X,
                            0.125f * p0.Y + 0.375f * p1.Y + 0.375f * p2.Y + 0.125f * p3.Y);
                    }
                    else
                    {
                        edgeCenter = new PointF(
                            (v1.Position.X + v2.Position.X) * 0.5f,
                            (v1.Position.Y + v2.Position.Y) * 0.5f);
                    }

                    if (!IsPointNearPolyline(edgeCenter, splitPolyline, 0.02f)) continue;

                    // Edge lies on the original outline: not a split-line segment
                    if (originalEdges != null && IsPointOnOriginalEdge(edgeCenter, originalEdges, 0.02f)) continue;

                    // Both ends of the edge are tagged, so a split corner can be detected from
                    // either vertex.
                    v1.EgressType = VertexType.CurveHood;
                    v2.IngressType = VertexType.CurveHood;
                }
            }
            catch (Exception ex)
            {
                TrackException(ex, "TagSplitLineVerticesAsCurveHood");
                throw;
            }
        }

        /// <summary>
        /// Builds a polyline representing the split line geometry.
        /// For a straight line, returns just the two endpoints.
        /// For a curved line, returns intermediate points along the parabola for accurate matching.
        /// </summary>
        private static List<PointF> BuildSplitLinePolyline(PointF lineStart, PointF lineEnd, bool isCurve, float curveDrop)
        {
            // Straight cuts, and curves with a drop below 0.001 or a length below 0.001, give the
            // two endpoints. Curved cuts give 21 points on the same quadratic that
            // FindIntersectionsAlongCurve samples with 24 chords.
            try
            {
                var polyline = new List<PointF>();
                if (!isCurve || Math.Abs(curveDrop) < 0.001f)
                {
                    polyline.Add(lineStart);
                    polyline.Add(lineEnd);
                    return polyline;
                }

                float vx = lineEnd.X - lineStart.X;
                float vy = lineEnd.Y - lineStart.Y;
                float mag = (float)Math.Sqrt(vx * vx + vy * vy);
                if (mag < 0.001f)
                {
                    polyline.Add(lineStart);
                    polyline.Add(lineEnd);
                    return polyline;
                }

                float px = -vy / mag;
                float py = vx / mag;
                float midx = (lineStart.X + lineEnd.X) / 2.0f;
                float midy = (lineStart.Y + lineEnd.Y) / 2.0f;
                PointF ctrl = new PointF(midx + px * curveDrop, midy + py * curveDrop);

                // 20 steps give 21 points, so the polyline has 20 chords from lineStart to
                // lineEnd.
                int samples = 20;
                for (int i = 0; i <= samples; i++)
                {
                    float t = i / (float)samples;
                    float u = 1 - t;
                    float x = u * u * lineStart.X + 2 * u * t * ctrl.X + t * t * lineEnd.X;
                    float y = u * u * lineStart.Y + 2 * u * t * ctrl.Y + t * t * lineEnd.Y;
                    polyline.Add(new PointF(x, y));
                }

                return polyline;
            }
            catch (Exception ex)
            {
                TrackException(ex, "BuildSplitLinePolyline");
                return new List<PointF> { lineStart, lineEnd };
            }
        }

        /// <summary>
        /// Checks if a point is within a given tolerance of a polyline.
        /// </summary>
        private static bool IsPointNearPolyline(PointF point, List<PointF> polyline, float tolerance)
        {
            // A polyline with fewer than two points has no segments and matches nothing.
            for (int i = 0; i < polyline.Count - 1; i++)
            {
                if (DistanceToSegment(point, polyline[i], polyline[i + 1]) <= tolerance)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Checks if a point is within tolerance of any original entity edge.
        /// Used to exclude original geometry edges from CurveHood marking.
        /// </summary>
        private static bool IsPointOnOriginalEdge(PointF point, List<PointF[]> originalEdges, float tolerance)
        {
            for (int i = 0; i < originalEdges.Count; i++)
            {
                var edge = originalEdges[i];
                if (DistanceToSegment(point, edge[0], edge[1]) <= tolerance)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Distance from a point to a line segment.
        /// </summary>
        private static float DistanceToSegment(PointF point, PointF segA, PointF segB)
        {
            // Projects the point onto the segment, clamps the projection to the segment's ends and
            // measures from there. Example: (5,3) against (0,0)-(10,0) gives t = 0.5 and distance
            // 3, and (-4,3) clamps to t = 0 and gives 5. A segment shorter than about 0.01 is
            // treated as a point.
            float vx = segB.X - segA.X;
            float vy = segB.Y - segA.Y;
            float lenSq = vx * vx + vy * vy;

            if (lenSq < 0.0001f)
            {
                float dx0 = point.X - segA.X;
                float dy0 = point.Y - segA.Y;
                return (float)Math.Sqrt(dx0 * dx0 + dy0 * dy0);
            }

            float t = ((point.X - segA.X) * vx + (point.Y - segA.Y) * vy) / lenSq;
            t = Math.Max(0.0f, Math.Min(1.0f, t));

            float projX = segA.X + t * vx;
            float projY = segA.Y + t * vy;
            float dx = point.X - projX;
            float dy = point.Y - projY;
            return (float)Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// Reverts the remaining CurveHood tags after filleting:
        /// to Line for straight cuts, to Curve for curved cuts.
        /// </summary>
        private static void CleanupCurveHoodVertices(Entity entity, bool isCurvedCut)
        {
            try
            {
                // Runs after filleting, so no CurveHood tag survives into the drawing. Edges the
                // fillet pass rewrote already carry Curve; the tags left are on cut edges it did
                // not touch.
                if (entity == null) return;

                // Line splits: revert to Line (straight lines only)
                // Curve splits: revert to Curve type
                VertexType replacement = isCurvedCut ? VertexType.Curve : VertexType.Line;

                for (int i = 0; i < entity.VertexCount; i++)
                {
                    var v = entity.myVerticies[i];
                    // Ingress and egress are checked separately because each cut edge was tagged
                    // on both of its end vertices.
                    if (v.IngressType == VertexType.CurveHood)
                    {
                        v.IngressType = replacement;
                    }
                    if (v.EgressType == VertexType.CurveHood)
                    {
                        v.EgressType = replacement;
                    }
                }
            }
            catch (Exception ex)
            {
                TrackException(ex, "CleanupCurveHoodVertices");
                throw;
            }
        }
        #endregion

        #region Helper Class

        /// <summary>
        /// Stores information about an intersection point including details about
        /// the curve segment and where the intersection occurs on it.
        /// </summary>
        public class IntersectionInfo
        {
            /// <summary>The actual intersection point on the curve</summary>
            public PointF Position { get; set; }

            /// <summary>Index of the segment (first control point index) this intersection is on</summary>
            public int SegmentIndex { get; set; }

            /// <summary>Parameter t along the curve segment (0.0 to 1.0)</summary>
            public float ParameterT { get; set; }

            /// <summary>The entity segment this intersection was found on</summary>
            public EntitySegment Segment { get; set; }

            /// <summary>Start vertex of the segment</summary>
            public Vertex StartVertex { get; set; }

            /// <summary>End vertex of the segment</summary>
            public Vertex EndVertex { get; set; }

            /// <summary>True if the segment is a curve, false if it's a line</summary>
            public bool IsCurve { get; set; }

            /// <summary>Left side control point 1 (for the portion before this intersection)</summary>
            public PointF LeftCP1 { get; set; }

            /// <summary>Left side control point 2 (for the portion before this intersection)</summary>
            public PointF LeftCP2 { get; set; }

            /// <summary>Right side control point 1 (for the portion after this intersection)</summary>
            public PointF RightCP1 { get; set; }

            /// <summary>Right side control point 2 (for the portion after this intersection)</summary>
            public PointF RightCP2 { get; set; }
        }

        #endregion
    }
}
