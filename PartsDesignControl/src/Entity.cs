using System;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Drawing;
using System.Linq;

namespace PartsDesignControl
{
    public partial class Entity : DrawingItem, VertexParent, ICloneable
    {
        #region fields/props

        /// <summary>
        /// Constructed with mControlPoints, so this list shares the control-point registry.
        /// </summary>
        public VertexList myVerticies;
        protected VertexList mControlPoints;

        public Entity EntityToBeRemoved;
        protected EntitySelectionItem mSelectionItem;
        protected DrawingSettings mSettings;
        private EntitySegmentCache mCache;
        /// <summary>
        /// Lengths below this value are treated as degenerate.
        /// </summary>
        private const float DegenerateHandleEpsilon = 1e-6f;
        /// <summary>
        /// Default minimum gap between segment handles, as a fraction of the chord length.
        /// </summary>
        public const float DefaultHandleGapFraction = 0.2f;
        private static readonly bool FILLET_TRACE;
        private const float MERGE_TOLERANCE = 0.005f;


        public Entity ParentEntity { get; set; } = null;

        #region routing-placeholders

        public byte AppByte1 { get; set; }
        public byte AppByte2 { get; set; }
        public byte AppByte3 { get; set; }
        public uint AppVal1 { get; set; }
        public uint AppVal2 { get; set; }
        public uint AppVal3 { get; set; }

        #endregion

        #region Artwork process

        public bool DisplayInArtwork { get; set; }

        #endregion
        #endregion

        #region Area Stuff
        /// <summary>
        /// Recomputed on every read, including flattening the path.
        /// </summary>
        public decimal Area { get { return CalculateAreaShoelace(); } }

        #endregion

        public int CoverageId { get; set; }

        public DrawingSettings GetDrawingSettings()
        {
            return mSettings;
        }
        /// <summary>
        /// Calculates the area of the polygon using the Gaussian shoelace formula.
        /// This method flattens any curved segments into a polygon approximation
        /// and performs the shoelace summation.
        /// </summary>
        /// <returns>The area in square inches.</returns>
        private decimal CalculateAreaShoelace()
        {
            if (myVerticies == null || myVerticies.Count < 3)
                return 0m;

            using (var path = GetCompleteEntityPath())
            {
                // Flatten curves into a polygon approximation
                path.Flatten(null, 0.01f);
                // Flattening at 0.01 turns curved segments into short lines, so the shoelace sum
                // sees their shape.
                var points = path.PathPoints;
                if (points.Length < 3)
                    return 0m;

                // Shoelace summation
                double total = 0;
                // The last point wraps to the first through the modulo. Abs makes orientation
                // irrelevant. Example: a 12x12 square gives total 288, half is 144, and 144 / 144
                // = 1 square inch.
                for (int i = 0; i < points.Length; i++)
                {
                    var p1 = points[i];
                    var p2 = points[(i + 1) % points.Length];
                    total += (p1.X * p2.Y) - (p2.X * p1.Y);
                }

                // Return absolute half-sum converted to square inches
                return (decimal)(Math.Abs(total) / 2.0 / 144.0);
            }
        }
        #region CTOR

        /// <summary>
        /// The control-point list is created first because the vertex list is constructed with it.
        /// </summary>
        public Entity(DrawingSettings settings, short zOrder)
        {
            mControlPoints = new VertexList(settings);
            myVerticies = new VertexList(settings, mControlPoints);

            DisplayInArtwork = true;
            mSelectionItem = new EntitySelectionItem(this);
            mSettings = settings;
            mCache = new EntitySegmentCache();
            setZorder(zOrder);
        }

        /// <summary>
        /// By default the entity goes one level above the drawing's back z-order.
        /// </summary>
        public Entity(DrawingSettings settings) : this(settings, (short)(settings.GetDrawing().BackZorder + 1))
        {
        }
        #endregion

        private Vertex GetNextVertex(Vertex current)
        {
            int pos = myVerticies.IndexOf(current);
            // The index wraps from the last vertex to the first.
            return myVerticies[(pos + 1) % myVerticies.Count];
        }

        private Vertex GetPreviousVertex(Vertex current)
        {
            int pos = myVerticies.IndexOf(current);
            // Returns null when current is not in the list; the first vertex wraps to the last.
            if (pos == -1)
                return null;
            return myVerticies[pos > 0 ? pos - 1 : myVerticies.Count - 1];
        }

        public void RegisterCP(ControlVertex c)
        {
            // Registering the same control point twice has no effect.
            if (!mControlPoints.Contains(c))
                mControlPoints.Add(c);
        }

        public void UnregisterCP(ControlVertex c)
        {
            mControlPoints.Remove(c);
        }

        public bool IsRegisteredCP(ControlVertex c)
        {
            return mControlPoints.Contains(c);
        }

        /// <summary>
        /// Computes the entity's perimeter and the portion of that perimeter that lies on
        /// segments starting with an outward-wrap curve. Shape: (total length, wrap length).
        /// </summary>
        public (decimal, decimal) PerimeterLength()
        {
            decimal totalLength = 0m;
            decimal wrapLength = 0m;
            foreach (EntitySegment s in GetSegments())
            {
                decimal segLen = s.GetSegmentLength();
                totalLength += segLen;
                // Only CurveWrapOutward counts toward the wrap length; LineOutward segments do
                // not.
                if (s.StartVertex.EgressType == VertexType.CurveWrapOutward)
                    wrapLength += segLen;
            }
            return (totalLength, wrapLength);
        }

        /// <summary>
        /// Creates curve from p1 to p2 with two control points (bezier curve).
        /// The curve is tagged as a plain Curve.
        /// </summary>
        public void AddCurve(PointF p1, PointF cpE, PointF cpI, PointF p2)
        {
            AddCurve(p1, cpE, cpI, p2, VertexType.Curve);
        }

        /// <summary>
        /// Creates curve from p1 to p2 with two control points (bezier curve).
        /// <paramref name="curveType"/> selects the egress tag applied to p1 and the ingress tag applied to p2.
        /// </summary>
        public void AddCurve(PointF p1, PointF cpE, PointF cpI, PointF p2, VertexType curveType)
        {
            // On an empty entity p1 becomes the first vertex, with no ingress. Otherwise p1 is
            // ignored and the curve starts at the current last vertex, whose egress type and
            // handle are overwritten.
            if (myVerticies.Count == 0)
            {
                Vertex v1 = new Vertex(this, p1);
                v1.EgressType = curveType;
                v1.IngressType = VertexType.None;
                v1.EgressControlPoint.Position = cpE;
                myVerticies.AddAndPreserve(v1);
            }
            else
            {
                Vertex v1 = myVerticies[myVerticies.Count - 1];
                v1.EgressControlPoint.Position = cpE;
                v1.EgressType = curveType;
            }

            Vertex v2 = new Vertex(this, p2);
            v2.IngressType = curveType;
            // The new last vertex has no egress, so the entity stays open until the next add or
            // Close.
            v2.EgressType = VertexType.None;
            v2.IngressControlPoint.Position = cpI;

            myVerticies.AddAndPreserve(v2);
        }

        public Vertex AddVertexAndPreserve(Vertex v)
        {
            // Unlike AddVertex, this does not recompute the entity position or artwork positions.
            myVerticies.AddAndPreserve(v);
            return v;
        }

        public Vertex AddVertex(Vertex v)
        {
            myVerticies.Add(v);
            SetEntityPosition();
            ResetArtworkPositions();
            return v;
        }

        public Vertex AddVertex(float x, float y)
        {
            return AddVertex(new Vertex(this, x, y));
        }

        public void InsertEndPivotVertex(Vertex vertex)
        {
            // Splits the vertex into two at the same position. The new vertex takes the outgoing
            // side, and the zero-length span between the two is a Line.
            Vertex newVertex = new Vertex(this, vertex.Position.X, vertex.Position.Y);
            newVertex.EgressType = vertex.EgressType;
            newVertex.IngressType = VertexType.Line;
            newVertex.EgressControlPoint.Position = vertex.EgressControlPoint.Position;

            vertex.EgressType = VertexType.Line;
            InsertVertexAndPreserve(vertex, newVertex);

        }
        public void InsertStartPivotVertex(Vertex vertex)
        {
            // The new vertex goes after the previous vertex, that is, just before vertex, and
            // takes the incoming side. Example: [A, V, B] becomes [A, N, V, B] with N to V as a
            // Line. For the first vertex the previous one wraps, so N is appended at the end.
            Vertex oldVertex = GetPreviousVertex(vertex);
            Vertex newVertex = new Vertex(this, vertex.Position.X, vertex.Position.Y);
            newVertex.IngressType = vertex.IngressType;
            newVertex.EgressType = VertexType.Line;
            newVertex.IngressControlPoint.Position = vertex.IngressControlPoint.Position;

            vertex.IngressType = VertexType.Line;
            InsertVertexAndPreserve(oldVertex, newVertex);

        }

        public void InsertVertexAndPreserve(int pos, Vertex current)
        {
            // pos is the index of the preceding vertex, so the new one lands right after it.
            myVerticies.InsertAndPreserve(pos + 1, current);
        }

        public void InsertVertexAndPreserve(Vertex previous, Vertex current)
        {
            int pos = myVerticies.IndexOf(previous);
            // Trace.Assert reports but does not stop execution; a missing previous vertex simply
            // results in no insert.
            Trace.Assert(pos != -1, "Previous vertex must exist!");
            if (pos != -1)
                myVerticies.InsertAndPreserve(pos + 1, current);
        }

        public void InsertVertex(int previous, Vertex current)
        {
            myVerticies.Insert(previous + 1, current);
        }
        public void InsertVertex(Vertex previous, Vertex current)
        {
            int pos = myVerticies.IndexOf(previous);
            Trace.Assert(pos != -1, "Previous vertex must exist!");
            if (pos != -1)
                InsertVertex(pos, current);
        }

        public void UpdateVertex(int position, VertexSettings settings)
        {
            // The position wraps; for example, with 5 vertices position 7 selects index 2.
            Vertex vertex = myVerticies[position % myVerticies.Count];
            Trace.Assert(vertex != null, "vertex not found by id");
            if (settings != null)
                settings.Apply(vertex);
        }

        /// <summary>
        /// Returns PointF.Empty unless the ingress is a Line. X is v minus the previous vertex, Y
        /// is the previous vertex minus v. Example: previous (0,0) and v (3,4) give (3,-4). The
        /// first vertex uses the last vertex as its previous one.
        /// </summary>
        public PointF GetIncomingSlope(Vertex v)
        {
            int pos = myVerticies.IndexOf(v);

            if (v.IngressType == VertexType.Line)
            {
                if (pos > 0)
                    return new PointF(v.Position.X - myVerticies[(pos - 1) % myVerticies.Count].Position.X, myVerticies[(pos - 1) % myVerticies.Count].Position.Y - v.Position.Y);
                else
                    return new PointF(v.Position.X - myVerticies[myVerticies.Count - 1].Position.X, myVerticies[myVerticies.Count - 1].Position.Y - v.Position.Y);
            }
            else
                return PointF.Empty;
        }
        /// <summary>
        /// X is v minus the next vertex, Y is the next vertex minus v. Example: v (0,0) and next
        /// (3,4) give (-3,4). The last vertex wraps to the first.
        /// </summary>
        public PointF GetOutgoingSlope(Vertex v)
        {
            int pos = myVerticies.IndexOf(v);
            if (v.EgressType == VertexType.Line)
                return new PointF(v.Position.X - myVerticies[(pos + 1) % myVerticies.Count].Position.X, myVerticies[(pos + 1) % myVerticies.Count].Position.Y - v.Position.Y);
            else
                return PointF.Empty;
        }

        /// <summary>
        /// Returns the vertex before v, or null when v is first or not present.
        /// </summary>
        public Vertex DeleteVertex(Vertex v)
        {
            int pos = myVerticies.IndexOf(v);
            Vertex vout = pos > 0 ? myVerticies[pos - 1] : null;
            myVerticies.Remove(v);
            return vout;
        }

        public Vertex DeleteVertexWithoutRecalculating(Vertex v)
        {
            int pos = myVerticies.IndexOf(v);
            Vertex vout = pos > 0 ? myVerticies[pos - 1] : null;
            myVerticies.RemoveWithoutRecalculating(v);
            return vout;
        }

        public Vertex DeleteVertex(Vertex v, bool isFirstOrLast)
        {
            int pos = myVerticies.IndexOf(v);
            Vertex vout = pos > 0 ? myVerticies[pos - 1] : null;
            myVerticies.Remove(v, isFirstOrLast);
            return vout;
        }

        /// <summary>
        /// Moves every vertex after existingStart, in order, to newEntity and reparents it;
        /// existingStart itself stays. Example: [A,B,C,D] with start B leaves [A,B] and gives C, D
        /// to newEntity.
        /// </summary>
        public void TransferVerticies(Entity newEntity, Vertex existingStart)
        {
            Trace.Assert(!IsClosed(), "Src entity must not be closed");
            //should not contain start at this point!
            int pos = myVerticies.IndexOf(existingStart);
            pos++;
            Trace.Assert(pos >= 0, "existing vertex must be found in entity");
            int num = myVerticies.Count - pos;
            while (num > 0)
            {
                Vertex v = myVerticies[pos];
                // pos never changes, because each RemoveAt shifts the next vertex down into it.
                newEntity.AddVertexAndPreserve(myVerticies[pos]);

                myVerticies.RemoveAt(pos);
                v.ChangeParentEntity(newEntity);
                num--;

            }
            SetEntityPosition();
            ResetArtworkPositions();
        }
        /// <summary>
        /// Remove the verticies in the pending list, this is the undo for Add
        /// </summary>
        /// <param name="pending">List of PendingAdd used to remove the verticies</param>
        public virtual void DeleteVerticies(IList pending)
        {
            foreach (PendingAdd pa in pending)
            {
                pa.RevertControlPointInfo();
                int pos = myVerticies.IndexOf(pa.start);

                // Removes the vertex inserted after pa.start; a start at the last index has
                // nothing after it.
                if (pos >= 0 && pos + 1 <= myVerticies.Count - 1)
                    myVerticies.RemoveWithoutRecalculating(myVerticies[pos + 1]);
                else
                    Trace.Assert(false, "start shouldn't be at end!");
            }
        }
        /// <summary>
        /// Add back in the verticies, this is the undo for DeleteVerticies
        /// </summary>
        /// <param name="pending">List of PendingAdd to add these vertex to the list</param>
        public void AddVerticies(IList pending)
        {
            // The nth entry goes at pa.pos + n, which allows for the vertices already inserted
            // ahead of it. For example, positions 2 and 5 are inserted at 3 and 7.
            int xtra = 1;
            foreach (PendingAdd pa in pending)
            {
                myVerticies.Insert(pa.pos + xtra, pa.current);
                pa.ApplyControlPointInfo();
                xtra++;
            }
        }
        /// <summary>
        /// Each call creates a new enumerator, but all of them share the same segment cache.
        /// </summary>
        public EntitySegments GetSegments() => new EntitySegments(myVerticies, this, mCache);

        /// <summary>
        /// Only builds PendingAdd entries; the vertex list is not changed here.
        /// </summary>
        public override IList GetEntityBisection(PointF Q1, PointF Q2, bool openEntity)
        {
            List<PendingAdd> pending = new List<PendingAdd>();
            LineF path = new LineF(Q1, Q2);
            foreach (EntitySegment seg in new EntitySegments(myVerticies, this, mCache))
            {
                //find hit location (f(t)) of each segment
                EntitySegment.SegmentHitLocation hit = seg.GetHitLocation(path, 0.01F);
                //if we have a hit remove, clone and then insert verticies (Q3,Q4)
                if (hit != null)
                {
                    PointF intLocation = hit.Position;
                    if (intLocation != PointF.Empty)
                    {
                        if (openEntity)
                        {
                            //if we have an open entity then we can't split any verticies without creating a gap in the verticies.
                            Vertex Vf1 = new Vertex(this, intLocation.X, intLocation.Y + 0.001f);
                            Vf1.EgressType = VertexType.None;
                            Vf1.IngressType = myVerticies[seg.GetStartVertexPosition()].EgressType;
                            Vertex Vf2 = new Vertex(this, intLocation.X, intLocation.Y - 0.001f);
                            Vf2.IngressType = VertexType.None;
                            Vf2.EgressType = myVerticies[seg.GetEndVertexPosition()].IngressType;

                            pending.Add(new PendingAdd(Vf2,
                                                        seg.GetStartVertexPosition(),
                                                        Vf1,
                                                        myVerticies[seg.GetEndVertexPosition()],
                                                        intLocation.X,
                                                        intLocation.Y - 0.001f)
                                                        );
                            pending.Add(new PendingAdd(Vf1,
                                                        seg.GetStartVertexPosition() - 1,
                                                        myVerticies[seg.GetStartVertexPosition()],
                                                        Vf2,
                                                        intLocation.X,
                                                        intLocation.Y + 0.001f)
                                                        );
                        }
                        else
                        {
                            //if this is a closed entity then we try to cut and put in a vertex, but if we have a straight line
                            //which has none as the start or end vertex types, it is as if we are cutting through a compounded vertex segment boundary
                            //the HitTest will see the whole segment and return the hit location, but adding the verticies later
                            //causes a crash, instead we simply do nothing

                            Vertex vStart = myVerticies[seg.GetStartVertexPosition()];
                            Vertex vEnd = myVerticies[seg.GetEndVertexPosition()];
                            //if the verticies types say outbound flowing into inbound, we are ok to cut.
                            if (!(vStart.EgressType == VertexType.None || vEnd.IngressType == VertexType.None))
                            {
                                // Mixed line/curve segments fall through both branches and are not
                                // split.
                                if (vStart.EgressType.IsCurve && vEnd.IngressType.IsCurve)
                                {
                                    // The hit's parameter on the curve, where it crosses the cut line
                                    float t = Math.Max(0.001f, Math.Min(0.999f, hit.RelativeT));

                                    // Split curve at parameter t using De Casteljau's algorithm
                                    PointF p0 = vStart.Position;
                                    PointF p1 = vStart.EgressControlPoint.Position;
                                    PointF p2 = vEnd.IngressControlPoint.Position;
                                    PointF p3 = vEnd.Position;

                                    // De Casteljau subdivision at parameter t
                                    PointF p01 = new PointF((1 - t) * p0.X + t * p1.X, (1 - t) * p0.Y + t * p1.Y);
                                    PointF p12 = new PointF((1 - t) * p1.X + t * p2.X, (1 - t) * p1.Y + t * p2.Y);
                                    PointF p23 = new PointF((1 - t) * p2.X + t * p3.X, (1 - t) * p2.Y + t * p3.Y);
                                    PointF p012 = new PointF((1 - t) * p01.X + t * p12.X, (1 - t) * p01.Y + t * p12.Y);
                                    PointF p123 = new PointF((1 - t) * p12.X + t * p23.X, (1 - t) * p12.Y + t * p23.Y);
                                    // pSplit lies on the curve at t. The halves are [p0, p01,
                                    // p012, pSplit] and [pSplit, p123, p23, p3], so the shape is
                                    // unchanged. The clamp above keeps pSplit off the endpoints;
                                    // for example, t = 0 becomes 0.001.
                                    PointF pSplit = new PointF((1 - t) * p012.X + t * p123.X, (1 - t) * p012.Y + t * p123.Y);

                                    // Create split point
                                    Vertex Vsplit = new Vertex(this, pSplit.X, pSplit.Y);
                                    pending.Add(new PendingAdd(Vsplit,
                                                               seg.GetStartVertexPosition(),
                                                               vStart,
                                                               vEnd,
                                                               Vsplit.Position.X,
                                                               Vsplit.Position.Y,
                                                               p01,    // Start vertex egress
                                                               p012,   // New vertex ingress (entry handle)
                                                               p123,   // New vertex egress (exit handle)
                                                               p23));  // End vertex ingress
                                }
                                else if (vStart.EgressType == VertexType.Line && vEnd.IngressType == VertexType.Line)
                                {
                                    LineF line = new LineF(vStart.Position, vEnd.Position);
                                    IntersectionPointF Intersect = line.Intersect(path);
                                    // Uses the exact line intersection rather than the hit
                                    // position. If there is no intersection, nothing is added.
                                    if (Intersect.Exists)
                                        pending.Add(new PendingAdd(
                                            new Vertex(this,
                                                        Intersect.PointF.X,
                                                        Intersect.PointF.Y),
                                            seg.GetStartVertexPosition(),
                                            vStart,
                                            vEnd,
                                            Intersect.PointF.X,
                                            Intersect.PointF.Y)
                                            );
                                }
                            }

                        }
                    }
                }
            }
            // The caller applies these entries with AddVerticies and reverts them with
            // DeleteVerticies.
            return pending;
        }
        public int VertexCount => myVerticies.Count;

        public void Loop()
        {
            myVerticies.Loop();
        }

        public void Close()
        {
            if (myVerticies == null)
                return;

            Trace.Assert(myVerticies[0]?.IngressType == VertexType.None, "Cannot close when first vertex ingress is not none");
            Trace.Assert(myVerticies[myVerticies.Count - 1]?.EgressType == VertexType.None, "Cannot close when last vertex egress is not none");

            if (myVerticies?.Count > 2)
            {
                // The last vertex is dropped and its incoming side moves to the first vertex, so
                // the closing span now ends at the first vertex. Lists of two or fewer vertices
                // are left as they are.
                myVerticies[0].IngressType = myVerticies[myVerticies.Count - 1].IngressType;
                myVerticies[0].IngressControlPoint.Position = myVerticies[myVerticies.Count - 1].IngressControlPoint.Position;
                myVerticies.RemoveAt(myVerticies.Count - 1);
            }
        }
        public bool IsClosed()
        {
            // An empty list counts as closed, since no vertex has a None egress.
            foreach (Vertex v in myVerticies)
                if (v.EgressType == VertexType.None)
                    return false;

            return true;
        }
        /// <summary>
        /// returns true if we have a looped entity, that is the last entity egress is a valid vertex.
        /// a looped entitiy has 1 more vertex then vertex segments
        /// </summary>
        /// <returns></returns>
        public bool IsEndLooped()
        {
            // A single vertex never counts as looped.
            return myVerticies.Count > 1 && myVerticies[myVerticies.Count - 1].EgressType != VertexType.None;
        }

        public virtual bool IsEntityStrucutureModifyable()
        {
            return true;
        }

        public Vertex GetVertexAtPosition(int pos)
        {
            return myVerticies[pos];
        }
        /// <summary>
        /// Uses vertex positions only; curve handles are ignored. Example: (0,0), (0,1), (1,1),
        /// (1,0) sums to 2, which is positive, so the result is true.
        /// </summary>
        public bool IsClockwise()
        {
            double s = 0;
            //get last point 
            PointF pLast = myVerticies[myVerticies.Count - 1].Position;
            //loop through, add (x2 - x1)(y2 + y1) to the running sum
            for (int cnt = 0; cnt < myVerticies.Count; cnt++)
            {
                PointF pThis = myVerticies[cnt].Position;
                s += (pThis.X - pLast.X) * (pThis.Y + pLast.Y);
                pLast = pThis;
            }
            return (s > 0);
        }
        /// <summary>
        /// Remove all the verticies from StartVertex to EndVertex inclusive but keep the StartVertex.
        /// If StartVertex = 0 and EndVertex = 0 this special case will convert the entire entity to a curve.
        /// If EndVertex is less then StartVertex the the removal is circular, hence if
        /// StartVertex = 2 and EndVertex = 1 then all verticies are removed but 2
        /// </summary>
        /// <param name="StartVertex">This is the vertex to remove converted to a curve</param>
        /// <param name="EndVertex">This is the vertex to remove until</param>
        public CurveChanges ConvertToCurve(int StartVertex, int EndVertex)
        {
            // An EndVertex of 0 means "up to the end and wrap to the first vertex".
            if (StartVertex == EndVertex)
                return null;
            //compensate for flip
            if (EndVertex == 0)
                EndVertex = myVerticies.Count;

            //range check
            if (myVerticies.Count < 2 || StartVertex < 0 || StartVertex >= myVerticies.Count ||
                EndVertex < 0 || EndVertex > myVerticies.Count ||
                (EndVertex > StartVertex && EndVertex - StartVertex > myVerticies.Count - 1))
                return null;

            CurveChanges cc;
            Vertex vStart, vEnd;
            if (EndVertex < StartVertex)
            {
                //start small remove entity after start
                cc = new CurveChanges(myVerticies[StartVertex], myVerticies[EndVertex]);
                int total = myVerticies.Count;
                // Removes everything after StartVertex, then the first EndVertex vertices,
                // decrementing StartVertex so it still points at the same vertex. Example: 6
                // vertices with Start 4 and End 1 remove indices 5 and 0; the original vertex 4
                // then ends the list and the original vertex 1 starts it.
                for (int cnt = 0; cnt < total - StartVertex - 1; cnt++)
                {
                    cc.AddRemovedVertex(myVerticies[StartVertex + 1]);
                    myVerticies.RemoveAt(StartVertex + 1);
                }
                //remove from beginning to end, remember to correct the offset
                for (int cnt = 0; cnt < EndVertex; cnt++)
                {
                    cc.AddRemovedVertex(myVerticies[0]);
                    myVerticies.RemoveAt(0);
                    StartVertex--;
                }
                vStart = myVerticies[myVerticies.Count - 1];
                vEnd = myVerticies[0];
            }
            else
            {
                // The modulo maps EndVertex == Count to the first vertex.
                cc = new CurveChanges(myVerticies[StartVertex % myVerticies.Count], myVerticies[EndVertex % myVerticies.Count]);
                // Removes the End - Start - 1 vertices between them. For example, Start 1 and End
                // 4 remove the original vertices 2 and 3.
                for (int cnt = 0; cnt < EndVertex - StartVertex - 1; cnt++)
                {
                    cc.AddRemovedVertex(myVerticies[StartVertex + 1]);
                    myVerticies.RemoveAt(StartVertex + 1);
                }
                vStart = myVerticies[StartVertex % myVerticies.Count];
                vEnd = myVerticies[(StartVertex + 1) % myVerticies.Count];
            }
            vStart.EgressType = VertexType.Curve;
            vEnd.IngressType = VertexType.Curve;

            // Synthesize egress handle (on vStart) and ingress handle (on vEnd) so the converted
            // span lands on a real cubic Bezier instead of coincident control points.
            PointF startPt = vStart.Position;
            PointF nextPt = vEnd.Position;
            float chordDx = nextPt.X - startPt.X;
            float chordDy = nextPt.Y - startPt.Y;
            float dist = (float)Math.Sqrt(chordDx * chordDx + chordDy * chordDy);
            // A zero-length chord is treated as length 1, so the handles sit 0.5 from their
            // anchors instead of collapsing onto them.
            if (dist == 0) dist = 1;

            // Index -1 counts as a real neighbour only when the entity is end-looped.
            bool hasPrev = StartVertex - 1 >= 0 || (StartVertex - 1 == -1 && IsEndLooped());
            PointF prevPt = hasPrev
                ? myVerticies[(StartVertex == 0 ? myVerticies.Count - 1 : (StartVertex - 1) % myVerticies.Count)].Position
                : startPt;
            vStart.EgressControlPoint.Position = PlaceConvertedSpanHandle(
                startPt, prevPt, vStart.IngressType, vStart.IngressControlPoint.Position,
                chordDx, chordDy, dist, hasPrev);

            bool hasNext = StartVertex + 2 <= myVerticies.Count - 1 || IsEndLooped();
            PointF farPt = hasNext
                ? myVerticies[(StartVertex + 2) % myVerticies.Count].Position
                : nextPt;
            // The chord is negated so the fallback direction points from vEnd back toward vStart.
            vEnd.IngressControlPoint.Position = PlaceConvertedSpanHandle(
                nextPt, farPt, vEnd.EgressType, vEnd.EgressControlPoint.Position,
                -chordDx, -chordDy, dist, hasNext);

            // Refit both CPs to what the removed verticies were actually shaped like.
            FitHandleLengthsToRemovedPoints(cc, vStart, vEnd, startPt, nextPt);

            return cc; //only virtually used for undo.
        }

        /// <summary>
        /// Choose a unit direction for a converted-span handle and return the position
        /// that places the handle <c>dist/2</c> away from <paramref name="anchorPt"/>.
        /// </summary>
        /// <param name="anchorPt">Endpoint the handle is being placed on (vStart or vEnd).</param>
        /// <param name="neighborPt">The vertex on the far side of the anchor (the previous vertex for vStart, the vertex after vEnd for vEnd).</param>
        /// <param name="otherSideType">The vertex's type on the side opposite the new handle (vStart.IngressType for vStart, vEnd.EgressType for vEnd).</param>
        /// <param name="otherSideHandle">The handle position on the side opposite the new handle.</param>
        /// <param name="chordFbX">Chord X component, used as the fallback direction.</param>
        /// <param name="chordFbY">Chord Y component, used as the fallback direction.</param>
        /// <param name="dist">Chord length; the handle is placed at half this distance and it is the fallback length.</param>
        /// <param name="hasNeighbor">Whether <paramref name="neighborPt"/> is a real neighbouring vertex.</param>
        /// <returns>The handle position <c>dist/2</c> away from the anchor along the chosen unit direction.</returns>
        private static PointF PlaceConvertedSpanHandle(
            PointF anchorPt, PointF neighborPt,
            VertexType otherSideType, PointF otherSideHandle,
            float chordFbX, float chordFbY, float dist, bool hasNeighbor)
        {
            float fbx, fby, fbLen;
            if (!hasNeighbor)
            {
                // No neighbour: use the chord direction.
                fbx = chordFbX; fby = chordFbY; fbLen = dist;
            }
            else if (otherSideType.IsCurve)
            {
                // Mirror the opposite curve handle so the tangent stays continuous.
                fbx = anchorPt.X - otherSideHandle.X; fby = anchorPt.Y - otherSideHandle.Y;
                fbLen = (float)Math.Sqrt(fbx * fbx + fby * fby);
                if (fbLen < DegenerateHandleEpsilon)
                {
                    // Coincident with anchor -> fall back to anchor-to-neighbor.
                    fbx = anchorPt.X - neighborPt.X; fby = anchorPt.Y - neighborPt.Y;
                    fbLen = (float)Math.Sqrt(fbx * fbx + fby * fby);
                    if (fbLen < DegenerateHandleEpsilon) { fbx = chordFbX; fby = chordFbY; fbLen = dist; }   // both degenerate
                }
            }
            else
            {
                // Opposite side is not a curve: point away from the neighbour.
                fbx = anchorPt.X - neighborPt.X; fby = anchorPt.Y - neighborPt.Y;
                fbLen = (float)Math.Sqrt(fbx * fbx + fby * fby);
                // With the neighbour on the anchor, the direction is zero and the handle lands on
                // the anchor itself.
                if (fbLen == 0f) fbLen = 1f;
            }
            // Example: anchor (0,0), chord (4,0) and no neighbour give a handle at (2,0). A curved
            // opposite handle at (-1,0) also gives (2,0).
            float half = dist / 2f;
            return new PointF(
                anchorPt.X + half * (fbx / fbLen),
                anchorPt.Y + half * (fby / fbLen));
        }

        /// <summary>
        /// Refits the handle lengths of a converted span to the verticies it replaced. The handle
        /// directions are kept; the fitted handles are applied only if they follow the removed
        /// points more closely than the current ones.
        /// </summary>
        private static void FitHandleLengthsToRemovedPoints(CurveChanges c, Vertex curveStart, Vertex curveEnd, PointF startPt, PointF nextPt)
        {
            // With nothing removed, there is nothing to fit and the handles stay as placed.
            if (c == null || c.RemovedVerticies.Count == 0)
                return;

            PointF origEgress  = curveStart.EgressControlPoint.Position;
            PointF origIngress = curveEnd.IngressControlPoint.Position;
            float t0dxUnit = origEgress.X  - startPt.X;
            float t0dyUnit = origEgress.Y  - startPt.Y;
            float t3dxUnit = origIngress.X - nextPt .X;
            float t3dyUnit = origIngress.Y - nextPt .Y;
            // Unit handle directions; give up when either handle is degenerate.
            float t0len = (float)Math.Sqrt(t0dxUnit * t0dxUnit + t0dyUnit * t0dyUnit);
            float t3len = (float)Math.Sqrt(t3dxUnit * t3dxUnit + t3dyUnit * t3dyUnit);
            if (t0len < DegenerateHandleEpsilon || t3len < DegenerateHandleEpsilon)
                return;
            t0dxUnit /= t0len; t0dyUnit /= t0len;
            t3dxUnit /= t3len; t3dyUnit /= t3len;

            // Collect the removed verticies plus three samples on every curved span between them.
            int n = c.RemovedVerticies.Count;
            const int path_capacity_per_removed = 3;
            // Sized for n removed points plus 3 samples on each of the n + 1 spans; for example, n
            // = 2 gives 11.
            var pts = new List<PointF>(n + path_capacity_per_removed * (n + 1));
            PointF tPrev = startPt;
            VertexType tPrevEgress = c.StartVertex.EgressType;
            PointF tPrevCp = c.StartVertex.EgressControlPointPosition;
            for (int i = 0; i <= n; i++)
            {
                // The final pass covers the span from the last removed vertex to nextPt. Straight
                // spans contribute only their endpoints, not samples.
                Vertex rm = (i < n) ? (Vertex)c.RemovedVerticies[i] : null;
                PointF tNext = (rm != null) ? rm.Position : nextPt;
                PointF tNextCpI = (rm != null) ? rm.IngressControlPoint.Position : c.EndVertex.IngressControlPointPosition;
                if (tPrevEgress != null && tPrevEgress.IsCurve)
                {
                    pts.Add(EvaluateSpanCubic(tPrev, tPrevCp, tNextCpI, tNext, 0.25f));
                    pts.Add(EvaluateSpanCubic(tPrev, tPrevCp, tNextCpI, tNext, 0.50f));
                    pts.Add(EvaluateSpanCubic(tPrev, tPrevCp, tNextCpI, tNext, 0.75f));
                }
                if (rm != null) pts.Add(rm.Position);
                if (rm != null) { tPrev = rm.Position; tPrevEgress = rm.EgressType; tPrevCp = rm.EgressControlPoint.Position; }
            }

            // Convert buffer to array for the math helpers.
            var ptsArr = pts.ToArray();

            // Initial parameter assignment u_i proportional to arc length from startPt.
            var u = new float[ptsArr.Length];
            // Each parameter is the cumulative polyline distance divided by the total. Example:
            // start (0,0), points (1,0) and (2,0), end (4,0) give 0.25 and 0.5.
            float arcAcc = 0f;
            PointF arcPrev = startPt;
            for (int i = 0; i < ptsArr.Length; i++)
            {
                float edx = ptsArr[i].X - arcPrev.X;
                float edy = ptsArr[i].Y - arcPrev.Y;
                arcAcc += (float)Math.Sqrt(edx * edx + edy * edy);
                u[i] = arcAcc;
                arcPrev = ptsArr[i];
            }
            // Add the final stretch to nextPt so the parameters normalize into 0..1.
            float extrDx = nextPt.X - arcPrev.X;
            float extrDy = nextPt.Y - arcPrev.Y;
            arcAcc += (float)Math.Sqrt(extrDx * extrDx + extrDy * extrDy);
            if (arcAcc < DegenerateHandleEpsilon) return;

            for (int i = 0; i < ptsArr.Length; i++) u[i] /= arcAcc;

            // Solve tangent lengths for the current parameters, Newton-reparameterize, then re-solve.
            if (!SolveTangentLengths(ptsArr, u, startPt, nextPt,
                t0dxUnit, t0dyUnit, t3dxUnit, t3dyUnit,
                out double tL, out double tR)) return;
            PointF fitEg = new PointF(startPt.X + (float)(tL * t0dxUnit), startPt.Y + (float)(tL * t0dyUnit));
            PointF fitIn = new PointF(nextPt .X + (float)(tR * t3dxUnit), nextPt .Y + (float)(tR * t3dyUnit));
            ReparameterizeNewton(ptsArr, u, startPt, fitEg, fitIn, nextPt);
            // The second solve replaces the first only if it succeeds.
            if (SolveTangentLengths(ptsArr, u, startPt, nextPt,
                t0dxUnit, t0dyUnit, t3dxUnit, t3dyUnit, out double tL2, out double tR2)) { tL = tL2; tR = tR2; }

            // Reject non-finite or near-zero lengths and cap both at the sampled arc length.
            double minLen = 1e-6 * arcAcc;
            // Negative lengths also fail this test, so a fitted handle can never point backwards
            // along its direction.
            if (!double.IsFinite(tL) || !double.IsFinite(tR) || tL < minLen || tR < minLen)
                return;
            tL = Math.Min(tL, arcAcc);
            tR = Math.Min(tR, arcAcc);

            PointF fitT0InDir  = new PointF(startPt.X + (float)(tL * t0dxUnit), startPt.Y + (float)(tL * t0dyUnit));
            PointF fitT3InDir  = new PointF(nextPt .X + (float)(tR * t3dxUnit), nextPt .Y + (float)(tR * t3dyUnit));

            // Keep the fitted handles only if they follow the removed points more closely.
            double fitErr = MinDistanceFitError(startPt, fitT0InDir, fitT3InDir, nextPt, ptsArr);
            // The fit is adopted only on strict improvement over the handles placed earlier.
            if (fitErr < MinDistanceFitError(startPt, origEgress, origIngress, nextPt, ptsArr))
            {
                curveStart.EgressControlPoint.Position = fitT0InDir;
                curveEnd.IngressControlPoint.Position = fitT3InDir;
            }
        }

        /// <summary>
        /// Sum of squared closest-point distances from <paramref name="pts"/> to the cubic bezier
        /// <c>(p0, p1, p2, p3)</c> sampled at <c>steps</c> evenly spaced parameters.
        /// </summary>
        internal static double MinDistanceFitError(
            PointF p0, PointF p1, PointF p2, PointF p3,
            PointF[] pts)
        {
            // 129 samples; each point's error is its squared distance to the nearest sample, not
            // to the exact curve.
            const int steps = 128;
            var curvePts = new PointF[steps + 1];
            for (int s = 0; s <= steps; s++)
                curvePts[s] = EvaluateSpanCubic(p0, p1, p2, p3, s / (float)steps);

            double total = 0;
            for (int i = 0; i < pts.Length; i++)
            {
                double bestD2 = double.MaxValue;
                for (int j = 0; j <= steps; j++)
                {
                    double dx = curvePts[j].X - pts[i].X;
                    double dy = curvePts[j].Y - pts[i].Y;
                    bestD2 = Math.Min(bestD2, dx * dx + dy * dy);
                }
                total += bestD2;
            }
            return total;
        }

        /// <summary>
        /// Solves the 2x2 least-squares normal system for the handle lengths (alphaL, alphaR) of the
        /// cubic Bezier with fixed endpoints startPt/nextPt and fixed unit handle directions
        /// (t0x, t0y) and (t3x, t3y), evaluated at the parameters <paramref name="u"/>.
        /// Returns false when the system is singular or the result is not finite.
        /// </summary>
        private static bool SolveTangentLengths(
            PointF[] pts, float[] u,
            PointF startPt, PointF nextPt,
            float t0x, float t0y, float t3x, float t3y,
            out double alphaL, out double alphaR)
        {
            double cXX = 0, cXY = 0, cYY = 0, bX = 0, bY = 0;
            for (int i = 0; i < pts.Length; i++)
            {
                double t = u[i];
                double mt = 1 - t;
                double bx0 = mt * mt * mt, bx1 = 3 * t * mt * mt, bx2 = 3 * t * t * mt, bx3 = t * t * t;

                double K0 = bx1;          // coefficient multiplying tHat0 in Bezier(t)
                double K1 = bx2;          // coefficient multiplying tHat3 in Bezier(t)
                double ax  = K0 * t0x;
                double ay  = K0 * t0y;
                double bxK = K1 * t3x;
                double byK = K1 * t3y;
                // The handles are start + alphaL * tHat0 and end + alphaR * tHat3, so the anchors
                // also appear in the bx1 and bx2 terms. Removing them leaves a system that is
                // linear in the two lengths.
                double dRx = pts[i].X - (bx0 + bx1) * startPt.X - (bx2 + bx3) * nextPt.X;
                double dRy = pts[i].Y - (bx0 + bx1) * startPt.Y - (bx2 + bx3) * nextPt.Y;

                cXX += ax * ax + ay * ay;         // c00 of the 2x2 normal system
                cXY += ax * bxK + ay * byK;       // c01 = c10
                cYY += bxK * bxK + byK * byK;     // c11
                bX  += ax * dRx + ay * dRy;       // b0
                bY  += bxK * dRx + byK * dRy;     // b1
            }
            double det = cXX * cYY - cXY * cXY;
            alphaL = 0; alphaR = 0;
            // Singular, for example, when every u is 0 or 1, because then bx1 and bx2 are zero for
            // all points.
            if (Math.Abs(det) < 1e-12) return false;
            alphaL = (bX * cYY - bY * cXY) / det;   // Cramer's rule
            alphaR = (cXX * bY - cXY * bX) / det;
            return !(double.IsNaN(alphaL) || double.IsNaN(alphaR) || double.IsInfinity(alphaL) || double.IsInfinity(alphaR));
        }

        /// <summary>
        /// One Newton-Raphson step per point that moves each parameter u_i toward the closest point
        /// on the Bezier (p0, p1, p2, p3):
        ///   chord:   (x - x0) * x' + (y - y0) * y'
        ///   tangent: x'^2 + y'^2 + (x - x0) * x'' + (y - y0) * y''
        ///   u_new = u_i - chord / tangent, clamped to 0..1
        /// </summary>
        private static void ReparameterizeNewton(
            PointF[] pts, float[] u,
            PointF p0, PointF p1, PointF p2, PointF p3)
        {
            for (int i = 0; i < pts.Length; i++)
            {
                double t = u[i], mt = 1 - t;
                double bx0 = mt * mt * mt, bx1 = 3 * t * mt * mt, bx2 = 3 * t * t * mt, bx3 = t * t * t;

                // Bx(t) - pX = (1-t)^3 p0.X + 3t(1-t)^2 p1.X + 3t^2(1-t) p2.X + t^3 p3.X - pX
                double bxVal = bx0 * p0.X + bx1 * p1.X + bx2 * p2.X + bx3 * p3.X - pts[i].X;
                // By(t) - pY = (1-t)^3 p0.Y + 3t(1-t)^2 p1.Y + 3t^2(1-t) p2.Y + t^3 p3.Y - pY
                double byVal = bx0 * p0.Y + bx1 * p1.Y + bx2 * p2.Y + bx3 * p3.Y - pts[i].Y;

                // d/dt of Bezier point = B'(t) = 3(1-t)^2(p1-p0) + 6t(1-t)(p2-p1) + 3t^2(p3-p2)
                double bxDx = 3 * mt * mt * (p1.X - p0.X) + 6 * t * mt * (p2.X - p1.X) + 3 * t * t * (p3.X - p2.X);
                double byDy = 3 * mt * mt * (p1.Y - p0.Y) + 6 * t * mt * (p2.Y - p1.Y) + 3 * t * t * (p3.Y - p2.Y);
                // d^2/dt^2 of Bezier point = B''(t) = 6(1-t)(p2-2p1+p0) + 6t(p3-2p2+p1)
                double bxDDx = 6 * mt * (p2.X - 2 * p1.X + p0.X) + 6 * t * (p3.X - 2 * p2.X + p1.X);
                double byDDy = 6 * mt * (p2.Y - 2 * p1.Y + p0.Y) + 6 * t * (p3.Y - 2 * p2.Y + p1.Y);

                // (B - p) . B' is half the derivative of the squared distance; Newton drives it to
                // zero.
                double chord   = bxVal * bxDx + byVal * byDy;
                double tangent = bxDx * bxDx + byDy * byDy + bxVal * bxDDx + byVal * byDDy;
                if (Math.Abs(tangent) < 1e-12) continue;            // straight-line degenerate
                double newT = t - chord / tangent;                  // u_new = u_i - chord / tangent
                if (double.IsNaN(newT) || double.IsInfinity(newT)) continue;
                u[i] = (float)Math.Clamp(newT, 0, 1);
            }
        }

        /// <summary>Evaluates a cubic Bezier at parameter <paramref name="t"/> (0..1).</summary>
        private static PointF EvaluateSpanCubic(PointF p0, PointF p1, PointF p2, PointF p3, float t)
        {
            float mt = 1 - t;
            // t = 0 gives p0 and t = 1 gives p3.
            return new PointF(
                mt * mt * mt * p0.X + 3 * t * mt * mt * p1.X + 3 * t * t * mt * p2.X + t * t * t * p3.X,
                mt * mt * mt * p0.Y + 3 * t * mt * mt * p1.Y + 3 * t * t * mt * p2.Y + t * t * t * p3.Y);
        }

        /// <summary>
        /// Separate the egress handle of <paramref name="segStart"/> and the ingress handle of
        /// <paramref name="segEnd"/> when they lie closer together than
        /// <paramref name="minGapFraction"/> of the chord between the two anchors. Both handles
        /// are shortened along their own directions by the same factor.
        /// </summary>
        /// <param name="segStart">Vertex whose egress handle should be moved along its own direction.</param>
        /// <param name="segEnd">Vertex whose ingress handle should be moved along its own direction.</param>
        /// <param name="minGapFraction">Minimum gap between handles as a fraction of chord length.</param>
        public static void SeparateSegmentHandles(Vertex segStart, Vertex segEnd, float minGapFraction = DefaultHandleGapFraction)
        {
            if (segStart == null || segEnd == null)
                return;
            // Straight segments are left alone.
            if (segStart.EgressType == null || !segStart.EgressType.IsCurve)
                return;
            if (segStart.EgressControlPoint == null || segEnd.IngressControlPoint == null)
                return;

            // Chord vector and its squared length between the two anchors.
            float chordDX = segStart.Position.X - segEnd.Position.X;
            float chordDY = segStart.Position.Y - segEnd.Position.Y;
            float chordLen2 = chordDX * chordDX + chordDY * chordDY;
            if (chordLen2 < 1e-12f)
                return;

            float chordLen = (float)Math.Sqrt(chordLen2);
            float minSep = minGapFraction * chordLen;

            // Current handle positions; nothing to do when they are already far enough apart.
            PointF eCP = segStart.EgressControlPoint.Position;
            PointF iCP = segEnd.IngressControlPoint.Position;
            if (((eCP.X - iCP.X) * (eCP.X - iCP.X) + (eCP.Y - iCP.Y) * (eCP.Y - iCP.Y)) >= minSep * minSep)
                return;

            float eDX = eCP.X - segStart.Position.X, eDY = eCP.Y - segStart.Position.Y;
            float iDX = iCP.X - segEnd.Position.X, iDY = iCP.Y - segEnd.Position.Y;
            // After scaling both handles by t, their gap is chord + t * (e - i), where chord runs
            // from segEnd to segStart.
            float sumDelta = eDX - iDX, sumDeltaY = eDY - iDY;
            float deltaNorm2 = sumDelta * sumDelta + sumDeltaY * sumDeltaY;
            if (deltaNorm2 < 1e-12f)
                return;

            // Quadratic in t: t^2 * |delta|^2 + 2 * (chord . delta) * t + (chordLen^2 - minSep^2) = 0.
            float bTerm = 2f * (chordDX * sumDelta + chordDY * sumDeltaY);
            float cTerm = chordLen2 * (1f - minGapFraction * minGapFraction);
            float discriminant = bTerm * bTerm - 4f * deltaNorm2 * cTerm;
            if (discriminant < 0f)
                return; // no scale factor gives the required gap

            // The smaller root is taken; it must lie strictly between 0 and 1, so handles only
            // shrink and never flip. Example: anchors (0,0) and (10,0), handles at (6,0) and
            // (5,0), fraction 0.2: bTerm -220, cTerm 96, discriminant 1936, t = 176 / 242 = 0.727.
            // The handles move to 4.36 and 6.36, a gap of 2.
            float t = (-bTerm - (float)Math.Sqrt(discriminant)) / (2f * deltaNorm2);
            if (t <= 0f || t >= 1f)
                return;

            segStart.EgressControlPoint.Position = new PointF(
                segStart.Position.X + eDX * t,
                segStart.Position.Y + eDY * t);
            segEnd.IngressControlPoint.Position = new PointF(
                segEnd.Position.X + iDX * t,
                segEnd.Position.Y + iDY * t);
        }


        #region Rectangle Intersection Methods
        /// <summary>
        /// Unlike the point test, this returns every vertex inside rect. RectangleF.Contains
        /// includes the left and top edges but excludes the right and bottom.
        /// </summary>
        private SelectionItemList VertexHitTest(VertexList v1, RectangleF rect)
        {
            SelectionItemList hits = new SelectionItemList();
            foreach (Vertex v in v1)
            {
                if (rect.Contains(v.Position))
                {
                    hits.Add(v.GetSelectionItem());
                }

            }
            return hits;
        }
        #endregion
    }
}
