using System;
using System.Collections.Generic;
using System.Drawing;
using System.Numerics;
using PartsDesignControl.Command.VariableGeometry.WrapEdge.Offset;
using SkiaSharp;

namespace PartsDesignControl.Command.VariableGeometry.WrapEdge
{
	/// <summary>
	/// Plans and inserts the wrap-and-edge tab splice. Two phases:
	/// <list type="bullet">
	///   <item>
	///     <term><c>PlanSpliceForSpan</c></term>
	///     <description>Pure: no Entity mutation. Wraps the existing
	///     <see cref="TabAssembler"/> + <see cref="CleanOpenChainViaSkia"/>
	///     pipeline. Returns a <see cref="SpliceJob"/> describing what to
	///     splice.</description>
	///   </item>
	///   <item>
	///     <term><c>ExecuteJob</c></term>
	///     <description>Mutation only. Removes each intermediate vertex that was
	///     stored by reference at plan time, locates V_a by reference in the
	///     clone, inserts <c>[V_a?, middles…, V_b?]</c>, then sets the V_a / V_b
	///     handles from the first and last open-chain cubics.</description>
	///   </item>
	/// </list>
	/// Job carries vertex REFERENCES, not indices — upstream passes can shift
	/// indices; references survive that shifting on removal.
	/// </summary>
	internal static class WrapEdgeSpliceBuilder
	{
		/// <summary>
		/// Plan the splice for one outline span without mutating the clone.
		/// </summary>
		public static SpliceJob PlanSpliceForSpan(
			Entity clone,
			OutlineSpan sourceSpan,
			WrapEdgeParams parms,
			float yhTolerance = 0.001f)
		{
			// Planning reads the clone but never changes it, so n and every index below stay valid
			// until ExecuteJob.
			int n = clone.VertexCount;

			// Segment indices come from the span; the clone is unmutated at
			// planning time, so they are valid against it.
			int segA   = sourceSpan.Start.SegmentIndex;
			int segB   = sourceSpan.End.SegmentIndex;
			// A T within 1e-4 of 0 means the endpoint sits on an existing vertex. That vertex is
			// reused and no new V_a / V_b is inserted.
			bool vaEx  = sourceSpan.Start.T <= 1e-4f;
			bool vbEx  = sourceSpan.End.T   <= 1e-4f;

			Vertex anchorA = clone.myVerticies[segA];
			// When V_a is existing, this is the same vertex as anchorA.
			Vertex? existingVA = vaEx ? clone.myVerticies[segA] : null;
			Vertex? existingVB = vbEx ? clone.myVerticies[segB] : null;

			// Position along the outline as segment + T. For example segment 3 at T 0.25 gives
			// 3.25.
			float continuousA = segA + (vaEx ? 0f : sourceSpan.Start.T);
			float continuousB = segB + (vbEx ? 0f : sourceSpan.End.T);

			// Intermediates = vertices strictly inside the outline arc on the
			// CLONE (which is unmutated at planning time, so indices match the
			// source 1:1). V_a / V_b are excluded — they're the anchors we
			// keep.
			var intermediates = new List<Vertex>();
			for (int i = 0; i < n; i++)
			{
				float p = (float)i;
				// When B is not past A, the span wraps past index 0. For example n 10, A 8.0, B
				// 2.0 gives intermediates 9, 0, 1. The 1e-4 margins keep the anchor vertices
				// themselves out.
				bool strictlyInside = continuousB > continuousA + 1e-4f
					? (p > continuousA + 1e-4f && p < continuousB - 1e-4f)
					: (p > continuousA + 1e-4f || p < continuousB - 1e-4f);
				if (strictlyInside)
				{
					intermediates.Add(clone.myVerticies[i]);
				}
			}

			var assembled = TabAssembler.Assemble(
				source:           sourceSpan.Entity,
				span:             sourceSpan,
				extension:        parms.Extension,
				rInner:           parms.EffectiveInnerRadius,
				rOuter:           parms.EffectiveOuterRadius,
				inward:           parms.Inward,
				tolerance:        yhTolerance);

			// The assembled tab can cross the untouched remainder of the
			// source polygon, so it is resolved against the source outline
			// before the open chain is extracted.
			var cleanChain = CleanOpenChainViaSkia(assembled, sourceSpan.Start.Position, sourceSpan.End.Position, sourceSpan.Entity, sourceSpan, parms.Inward, parms.Extension);

			WrapEdgeTrace.Log(
				"Splice",
				$"plan: span seg[{segA}->{segB}] T_a={sourceSpan.Start.T:F3} T_b={sourceSpan.End.T:F3} " +
				$"vaExisting={vaEx} vbExisting={vbEx} " +
				$"intermediates={intermediates.Count} openChainCubics={cleanChain.Length} " +
				$"(cleaned from {assembled.Cubics.Length} raw / {assembled.OutwardCubicCount} outward) " +
				$"converged={assembled.Converged}");

			// Vertex references rather than indices are stored, so ExecuteJob can still find them
			// after other passes insert or remove vertices.
			return new SpliceJob
			{
				AnchorA          = anchorA,
				VAExistingRef    = existingVA,
				VBExistingRef    = existingVB,
				VAIsExisting     = vaEx,
				VBIsExisting     = vbEx,
				VAPos            = sourceSpan.Start.Position,
				VBPos            = sourceSpan.End.Position,
				Intermediates    = intermediates,
				OpenChain        = cleanChain,
				Converged        = assembled.Converged,
				Inward           = parms.Inward,
				CornerPositions  = assembled.CornerPositions ?? Array.Empty<PointF>(),
				SourceSpan       = sourceSpan,
			};
		}

		/// <summary>
		/// Execute a planned splice against the clone. Removes old intermediate
		/// vertices by reference, inserts replacement anchors, sets endpoint handles.
		/// </summary>
		public static void ExecuteJob(Entity clone, SpliceJob job)
		{
			// An empty chain leaves the clone fully untouched; intermediates are not removed
			// either.
			if (job.OpenChain == null || job.OpenChain.Length == 0)
			{
				WrapEdgeTrace.Log("Splice", "ExecuteJob: empty open chain — no-op (tab assembler produced 0 cubics)");
				return;
			}

			// Remove old intermediates by reference, so the removal works even
			// after upstream passes shifted indices.
			foreach (var inter in job.Intermediates)
			{
				// Intermediates must be removed before the anchor is looked up, since removals
				// shift its index.
				clone.myVerticies.Remove(inter);
			}

			int idxA = clone.myVerticies.IndexOf(job.AnchorA);
			if (idxA < 0)
			{
				// Caller's anchor got removed by something we don't expect.
				// Conservative: abort the splice rather than corrupt geometry.
				job.Aborted = true;
				WrapEdgeTrace.Log("Splice", "ExecuteJob: anchor lost after intermediate removal — aborting splice");
				return;
			}

			// Insert V_a + K-2 middle verts + V_b between V_a and what used to
			// follow it. K = openChain.Length; every non-degenerate join between
			// consecutive openChain cubics becomes a middle vertex; V_a / V_b are
			// only inserted when they are new.
			Vertex? vA       = null;
			Vertex? neighbor = null;
			// Curve-continuity preservation for new entry/exit handles —
			// computed from the source cubic split and applied post-insert as
			// overrides on the neighbouring control points.
			(PointF Stub, PointF ReturnTail)? spliceASplit = null;
			(PointF HeadApproach, PointF SourceReturn)? spliceBSplit = null;

			if (!job.VAIsExisting)
			{
				vA = new Vertex(clone, job.VAPos);
				// idxA is in range here, so this is the vertex V_a is inserted after.
				int neighIdx = idxA % clone.VertexCount;
				neighbor = clone.myVerticies[neighIdx];
				// Seed entry type from source neighbor's curve and pre-compute
				// the matching split for the post-insert CP override.
				if (neighbor.EgressType.IsCurve && job.SourceSpan != null)
				{
					var neighSrc = job.SourceSpan.Entity;
					int neighSegIdx = job.SourceSpan.Start.SegmentIndex;
					float neighT = job.SourceSpan.Start.T;
					// The source segment is split at the span's start T so that the curve up to
					// V_a keeps its shape.
					var split = SplitSourceCubicLeftHalf(neighSrc, neighSegIdx, neighT);
					if (split.HasValue)
					{
						spliceASplit = (split.Value.Left, split.Value.ReturnTail);
						// V_a takes the curve type only when the split gave handles to match it;
						// otherwise the entry is a line.
						vA.IngressType = neighbor.EgressType;
					}
					else vA.IngressType = VertexType.Line;
				}
				else vA.IngressType = VertexType.Line;
				vA.EgressType = TabTag;
				// After inserting, idxA points at V_a so the middle vertices follow it.
				clone.myVerticies.InsertAndPreserve(idxA + 1, vA);
				idxA += 1;
				// Override V_a cc2 + neighbour cc1 with the actual split left +
				// return control points (after both vertices exist, CP positions
				// are mutable).
				if (spliceASplit.HasValue && neighbor != null &&
				    neighbor.EgressControlPoint != null &&
				    vA.IngressControlPoint != null)
				{
					neighbor.EgressControlPoint.Position   = spliceASplit.Value.Stub;
					vA.IngressControlPoint.Position        = spliceASplit.Value.ReturnTail;
				}
			}
			else
			{
				vA = job.VAExistingRef;
			}
			// TabVertices is filled in chain order: V_a, then the middles, then V_b.
			job.TabVertices.Add(vA);

			// Insert middle verts (corners). Seed each with its adjacent
			// openChain cubics' handles so every Bezier form is preserved by
			// construction.
			int k = job.OpenChain.Length;
			int insertedMiddle = 0;
			// Trace tracker: previous emitted middle position. We only update it
			// when ACTUALLY emitting a vertex, mirroring the skip below — so the
			// gap measurement matches the inserted vertex's REAL neighbour.
			PointF? prevInsertedPos = vA.Position;
			for (int i = 0; i < k - 1; i++)
			{
				var leftCubic  = job.OpenChain[i];
				var rightCubic = job.OpenChain[i + 1];
				var jp3 = leftCubic.p3;
				var nextP3 = rightCubic.p3;
				float chdx = jp3.X - nextP3.X;
				float chdy = jp3.Y - nextP3.Y;
				// A join is skipped when the next cubic's chord is under 1e-4 (squared 1e-8). That
				// cubic's end would sit on this join, so no vertex or handles come from it.
				if (chdx * chdx + chdy * chdy < 1e-8f)
				{
					string tag = "DupAudit";
					WrapEdgeTrace.Log(tag,
						$"[DEBUG-dup3] splice SKIP degenerate join[{i}] at " +
						$"({jp3.X:F4},{jp3.Y:F4}) " +
						$"(next cubic chord < 0.1 mil)");
					continue;
				}
				var xy = jp3;
				var midCubic = leftCubic;
				var middleVertex = new Vertex(clone, xy.X, xy.Y);
				var inCp  = midCubic.p2;
				var outCp = rightCubic.p1;
				// NaN or infinite handles collapse onto the join point, leaving a zero-length
				// handle.
				if (!IsFiniteV(inCp))
				{
					inCp = jp3;
				}
				if (!IsFiniteV(outCp))
				{
					outCp = jp3;
				}
				middleVertex.IngressControlPoint.Position = new PointF(inCp.X, inCp.Y);
				middleVertex.EgressControlPoint.Position  = new PointF(outCp.X, outCp.Y);
				middleVertex.IngressType = TabTag;
				middleVertex.EgressType  = TabTag;
				// Offsetting by insertedMiddle keeps the middles in chain order; skipped joins do
				// not advance it.
				clone.myVerticies.InsertAndPreserve(idxA + 1 + insertedMiddle, middleVertex);
				job.TabVertices.Add(middleVertex);
				insertedMiddle++;

				if (WrapEdgeTrace.IsEnabled && prevInsertedPos is PointF prevIns)
				{
					float ddx = xy.X - prevIns.X;
					float ddy = xy.Y - prevIns.Y;
					float dist = (float)Math.Sqrt(ddx * ddx + ddy * ddy);
					if (dist < 0.15f)
					{
						string tag = dist < 0.02f ? " STACKED!" : " DUP-RISK";
						string tag2 = "DupAudit";
						WrapEdgeTrace.Log(tag2,
							$"[DEBUG-dup3] splice insert middle[{insertedMiddle - 1}] " +
							$"from openChain join[{i}] at " +
							$"({xy.X:F4},{xy.Y:F4}) dist-from-prev=" +
							$"{dist:F4}{tag}");
					}
					prevInsertedPos = new PointF(xy.X, xy.Y);
				}
			}

			// V_b's predecessor is the last inserted middle (or V_a if there
			// were none).
			int lastInsertedIdx = idxA + insertedMiddle;
			// V_b goes directly after the last inserted vertex.
			int idxBAfter       = lastInsertedIdx + 1;

			Vertex? vB = null;
			if (!job.VBIsExisting)
			{
				vB = new Vertex(clone, job.VBPos);
				// Successor of vB BEFORE insertion (tab-terminus = source-return).
				int oldSuccIdx = idxBAfter % clone.VertexCount;
				var succVertex = clone.myVerticies[oldSuccIdx];
				(PointF HeadApproach, PointF SourceReturn)? _precomputedB = null;
				if (succVertex.IngressType.IsCurve && job.SourceSpan != null)
				{
					var succSrc = job.SourceSpan.Entity;
					int succSegIdx = job.SourceSpan.End.SegmentIndex;
					float succT = job.SourceSpan.End.T;
					// The source segment is split at the span's end T so that the curve from V_b
					// onward keeps its shape.
					var split = SplitSourceCubicRightHalf(succSrc, succSegIdx, succT);
					if (split.HasValue)
					{
						_precomputedB = (split.Value.HeadApproach, split.Value.SourceReturn);
						// V_b takes the curve type only when the split succeeded; otherwise the
						// exit is a line.
						vB.EgressType = succVertex.IngressType;
					}
					else vB.EgressType = VertexType.Line;
				}
				else vB.EgressType = VertexType.Line;
				vB.IngressType = TabTag;
				clone.myVerticies.InsertAndPreserve(idxBAfter, vB);
				spliceBSplit = _precomputedB;
				// Override V_b egress (tab terminus) + successor ingress
				// (source return) with the actual split output.
				if (spliceBSplit.HasValue && succVertex != null &&
				    vB.EgressControlPoint != null &&
				    succVertex.IngressControlPoint != null)
				{
					// Set after insertion, matching the V_a override above.
					vB.EgressControlPoint.Position     = spliceBSplit.Value.HeadApproach;
					succVertex.IngressControlPoint.Position = spliceBSplit.Value.SourceReturn;
				}
			}
			else
			{
				vB = job.VBExistingRef;
			}
			job.TabVertices.Add(vB);

			// Endpoint vertex CP overrides from the first and last openChain
			// cubics.
			var lastRef  = job.OpenChain[k - 1];
			var firstRef = job.OpenChain[0];
			// These overrides apply to existing V_a / V_b too, replacing their tab-side handle and
			// type with the chain's first p1 and last p2.
			vA.EgressControlPoint.Position  = new PointF(firstRef.p1.X, firstRef.p1.Y);
			vA.EgressType                    = TabTag;
			vB.IngressControlPoint.Position = new PointF(lastRef.p2.X, lastRef.p2.Y);
			vB.IngressType                   = TabTag;

			string dp = "Splice";
			WrapEdgeTrace.Log(
				dp,
				$"ExecuteJob: removed {job.Intermediates.Count} intermediates, " +
				$"inserted V_a({(job.VAIsExisting ? "existing" : "new")}) + {k - 1} middle verts + V_b({(job.VBIsExisting ? "existing" : "new")}); " +
				$"clone verts now={clone.VertexCount}");
		}

		/// <summary>
		/// Post-execute pass: straighten REDUNDANT BEZIER HANDLE BARS on tab
		/// vertices whose edges are planar.
		/// <para>A handle bar is only touched when the edge between two tab
		/// vertices is measured to be straight (both control points lie on the
		/// chord); on a genuinely curved edge the handle carries real shape and
		/// is left untouched. A second pass gives collapsed handle stubs a
		/// handle a third of the way towards the neighbouring tab vertex.</para>
		/// </summary>
		public static void StraightenTabHandleBars(Entity clone, HashSet<Vertex> currentTabVerts)
		{
			if (clone == null || currentTabVerts == null) return;
			int n = clone.VertexCount;
			if (n < 2) return;

			// PASS 1 — edge planarity between two neighbouring tab vertices.
			for (int i = 0; i < n; i++)
			{
				var vP = clone.myVerticies[i];
				var vN = clone.myVerticies[(i + 1) % n];
				if (vP == null || vN == null) continue;
				// Only edges with tab vertices at both ends are considered.
				if (!currentTabVerts.Contains(vP) || !currentTabVerts.Contains(vN)) continue;
				if (vP.EgressType == null || !vP.EgressType.IsCurve) continue;
				// Compared by reference, so only edges tagged with TabTag are touched.
				if (!ReferenceEquals(vP.EgressType, TabTag)) continue;
				if (vP.EgressControlPoint == null || vN.IngressControlPoint == null) continue;

				var vPpos = vP.Position;
				var cc2 = vP.EgressControlPoint.Position;
				var cc1 = vN.IngressControlPoint.Position;
				var vNpos = vN.Position;
				float dx = vNpos.X - vPpos.X, dy = vNpos.Y - vPpos.Y;
				float chordLen = (float)Math.Sqrt(dx * dx + dy * dy);
				if (chordLen < 1e-6f) continue;
				// Measured planarity: both handles must lie on the chord.
				const float STRAIGHT_WALL_PERP_TOL = 0.0005f;
				bool edgePlanar = CubicBezierExtensions.PerpDistanceToChord(cc2, vPpos, vNpos, chordLen)
				                    <= STRAIGHT_WALL_PERP_TOL
				               && CubicBezierExtensions.PerpDistanceToChord(cc1, vPpos, vNpos, chordLen)
				                    <= STRAIGHT_WALL_PERP_TOL;
				if (!edgePlanar) continue;

				var vPrev  = clone.myVerticies[(i - 1 + n) % n];
				var vNext2 = clone.myVerticies[(i + 2) % n];
				var chordDir = new PointF(vNpos.X - vPpos.X, vNpos.Y - vPpos.Y);

				// Broken-bar only when handle direction actively disagrees
				// with chord direction (cos < 0.9).
				if (IsBrokenBar(IncomingDir(vP, vPrev), chordDir))
					vP.EgressControlPoint.Position = vPpos;
				if (IsBrokenBar(chordDir, OutgoingDir(vN, vNext2)))
					vN.IngressControlPoint.Position = vNpos;
			}

			// PASS 2 — single-tab-vertex pass (dead handle stubs).
			for (int i = 0; i < n; i++)
			{
				var v = clone.myVerticies[i];
				if (v == null || !currentTabVerts.Contains(v)) continue;
				if (v.IngressControlPoint == null || v.EgressControlPoint == null) continue;
				// Both handles must sit on the vertex (within 1e-4) for the vertex to count as a
				// dead stub.
				if (!CoincidesWith(v.IngressControlPoint.Position, v.Position)) continue;
				if (!CoincidesWith(v.EgressControlPoint.Position, v.Position)) continue;

				var vNext = clone.myVerticies[(i + 1) % n];
				var vPrev = clone.myVerticies[(i - 1 + n) % n];
				bool nextInSet = vNext != null && currentTabVerts.Contains(vNext);
				bool prevInSet = vPrev != null && currentTabVerts.Contains(vPrev);

				// The egress side is tried first, and the continue means a vertex gets at most one
				// restored handle.
				if (v.EgressType != null && v.EgressType.IsCurve && ReferenceEquals(v.EgressType, TabTag) && nextInSet)
				{
					// Egress stub towards the next tab vertex.
					v.EgressControlPoint.Position = Lerp(v.Position, vNext!.Position, 1.0f / 3.0f);
					continue;
				}
				if (v.IngressType != null && v.IngressType.IsCurve && ReferenceEquals(v.IngressType, TabTag) && prevInSet)
				{
					// Ingress stub towards the previous tab vertex.
					v.IngressControlPoint.Position = Lerp(v.Position, vPrev!.Position, 1.0f / 3.0f);
					continue;
				}
			}
		}

		private static bool CoincidesWith(PointF p, PointF q)
		{
			float ex = p.X - q.X, ey = p.Y - q.Y;
			// A squared threshold of 1e-8 means a distance under 1e-4.
			return ex * ex + ey * ey < 1e-8f;
		}

		// Broken-bar test: cos < 0.9 between the two directions. A
		// degenerate zero-length direction is never a broken bar.
		private static bool IsBrokenBar(PointF inDir, PointF outDir)
		{
			float inLen  = (float)Math.Sqrt(inDir.X  * inDir.X  + inDir.Y  * inDir.Y);
			float outLen = (float)Math.Sqrt(outDir.X * outDir.X + outDir.Y * outDir.Y);
			// Near-zero directions return false, so a missing neighbour or collapsed handle never
			// counts as a broken bar.
			if (inLen < 1e-7f || outLen < 1e-7f) return false;
			float cosTheta = (inDir.X * outDir.X + inDir.Y * outDir.Y) / (inLen * outLen);
			return cosTheta < 0.9f;
		}

		// Effective incoming bar direction. Curve → v - ingress CP; plain →
		// v - prev; null prev → zero (degenerate).
		private static PointF IncomingDir(Vertex v, Vertex? prev)
		{
			if (v.IngressType != null && v.IngressType.IsCurve && v.IngressControlPoint != null)
			{
				return new PointF(
					v.Position.X - v.IngressControlPoint.Position.X,
					v.Position.Y - v.IngressControlPoint.Position.Y);
			}
			if (prev != null)
			{
				return new PointF(
					v.Position.X - prev.Position.X,
					v.Position.Y - prev.Position.Y);
			}
			return new PointF(0f, 0f);
		}

		// Effective outgoing bar direction. Curve → egress CP - v; plain →
		// next - v; null next → zero (degenerate).
		private static PointF OutgoingDir(Vertex v, Vertex? next)
		{
			if (v.EgressType != null && v.EgressType.IsCurve && v.EgressControlPoint != null)
			{
				return new PointF(
					v.EgressControlPoint.Position.X - v.Position.X,
					v.EgressControlPoint.Position.Y - v.Position.Y);
			}
			if (next != null)
			{
				return new PointF(
					next.Position.X - v.Position.X,
					next.Position.Y - v.Position.Y);
			}
			return new PointF(0f, 0f);
		}

		/// <summary>
		/// Tab edges are recognised by reference to this one instance; the straightening pass
		/// depends on that.
		/// </summary>
		private static readonly VertexType TabTag = VertexType.PreWrappedCurvedEdge;

		// ---------- private helpers ----------

		/// <summary>
		/// Resolve the assembled tab outline against its source span and
		/// produce the openChain the splice will insert.
		///
		/// <para>When the span has no offset fold, the raw outward cubics
		/// (degenerate ones filtered out) are the wall and are returned
		/// directly.</para>
		///
		/// <para>Otherwise the source outline is combined with the tab by a
		/// Skia path operation (Inward → Difference, Outward → Union), the
		/// contour holding both V_a and V_b is picked, and the V_a→V_b walk
		/// lying off the source outline is returned.</para>
		///
		/// <para>On any failure (Op failure, empty result, no contour matches
		/// both endpoints, walk endpoints off the picks) falls back to the raw
		/// outward cubics so the splice still produces something.</para>
		/// </summary>
		private static burningmime.curves.CubicBezier[] CleanOpenChainViaSkia(
			TabAssembler.TabOutline tab,
			PointF vAExpected,
			PointF vBExpected,
			Entity source,
			OutlineSpan span,
			bool inward,
			float extension)
		{
			// An empty tab yields an empty chain, which ExecuteJob treats as a no-op.
			if (tab.Cubics.Length == 0) return Array.Empty<burningmime.curves.CubicBezier>();

			// Build the tab-side path (Op operand).
			using var tabPath = new SKPath { FillType = SKPathFillType.Winding };
			{
				var first = tab.Cubics[0];
				tabPath.MoveTo(first.p0.X, first.p0.Y);
				foreach (var c in tab.Cubics)
				{
					tabPath.CubicTo(c.p1.X, c.p1.Y, c.p2.X, c.p2.Y, c.p3.X, c.p3.Y);
				}
				tabPath.Close();
			}

			// No-fold path: the walker's engaged path stays clear of the
			// untouched remainder, so the raw walker output IS the wall —
			// bypass Op and return the outward cubics directly.
			if (!TabAssembler.HasOffsetFoldAnywhereInSpan(source, span, extension, inward))
			{
				var raw = BuildRawOpenChainFiltered(tab);
				WrapEdgeTrace.Log(
					"Splice",
					$"CleanOpenChainViaSkia: NO-FOLD path → raw outward chain " +
					$"({tab.OutwardCubicCount} raw → {raw.Length} after degenerate filter)");
				return raw;
			}

			using var sourcePath = WrapEdgePathBuilder.BuildOutline(source);
			if (sourcePath.IsEmpty)
			{
				WrapEdgeTrace.Log("Splice", "CleanOpenChainViaSkia: source outline empty — falling back to raw");
				return FallbackOpenChain(tab);
			}

			// Inward: the tab is cut out of the outline. Outward: the tab is
			// added to the outline.
			var op     = inward ? SKPathOp.Difference : SKPathOp.Union;
			// Disposed by hand on the failure path, because the using declaration below only
			// covers the success path.
			SKPath resultPath = new SKPath { FillType = SKPathFillType.Winding };
			bool opOk = sourcePath.Op(tabPath, op, resultPath);
			WrapEdgeTrace.Log(
				"Splice",
				$"CleanOpenChainViaSkia: FOLD path → outline.Op(tab, {op}) opOk={opOk}");
			if (!opOk || resultPath.IsEmpty)
			{
				WrapEdgeTrace.Log(
					"Splice",
					$"CleanOpenChainViaSkia: outline.Op(tab, {op}) failed " +
					$"(opOk={opOk}, empty={resultPath.IsEmpty}) — falling back to raw");
				resultPath.Dispose();
				return FallbackOpenChain(tab);
			}

			using var _disposeResult = resultPath;

			var contours = ExtractContoursFromSKPath(resultPath);
			int total = 0;
			foreach (var c in contours) total += c.Count;
			WrapEdgeTrace.Log(
				"Splice",
				$"CleanOpenChainViaSkia: Skia produced {contours.Count} contour(s), " +
				$"{total} edges from {tab.Cubics.Length} raw cubics");
			if (total == 0)
			{
				WrapEdgeTrace.Log("Splice", "CleanOpenChainViaSkia: extracted 0 edges from cleaned path — falling back to raw");
				return FallbackOpenChain(tab);
			}

			var vaPos = new Vector2(vAExpected.X, vAExpected.Y);
			var vbPos = new Vector2(vBExpected.X, vBExpected.Y);

			List<burningmime.curves.CubicBezier>? targetContour = null;
			int vaIdx = -1, vbIdx = -1, chosenContourIdx = -1;
			for (int ci = 0; ci < contours.Count; ci++)
			{
				var c = contours[ci];
				// Both picks must match an edge start within 0.01.
				int iA = FindEdgeStartingAt(c, vaPos, 0.01f);
				int iB = FindEdgeStartingAt(c, vbPos, 0.01f);
				// iA must differ from iB, since equal indices would give an empty walk.
				if (iA >= 0 && iB >= 0 && iA != iB)
				{
					targetContour = c;
					vaIdx = iA;
					vbIdx = iB;
					chosenContourIdx = ci;
					break;
				}
			}

			if (targetContour == null)
			{
				WrapEdgeTrace.Log(
					"Splice",
					$"CleanOpenChainViaSkia: no single contour holds both picks " +
					$"(contours={contours.Count}, V_a=({vaPos.X:F4},{vaPos.Y:F4}) " +
					$"V_b=({vbPos.X:F4},{vbPos.Y:F4})) — falling back to raw");
				return FallbackOpenChain(tab);
			}

			WrapEdgeTrace.Log(
				"Splice",
				$"CleanOpenChainViaSkia: chose contour[{chosenContourIdx}] of {contours.Count} " +
				$"({targetContour.Count} edges) vaIdx={vaIdx} vbIdx={vbIdx}");

			// Two walks around the contour: FORWARD (follows stored edge
			// direction) and REVERSE (retreats). Skia normalizes winding, so
			// the stored direction may be opposite to the geometric one.
			// Probe both walks against the source's outline: the new tab wall
			// lies off the source, so prefer the walk with more off-source
			// cubics. Tie-breaker: the longer walk.
			var forward = WalkForward(targetContour, vaIdx, vbIdx);
			var reverse = WalkReverse(targetContour, vaIdx, vbIdx);

			int fwdOnSrc = CountSourceHits(forward, source);
			int revOnSrc = CountSourceHits(reverse, source);
			int fwdOffSrc = forward.Count - fwdOnSrc;
			int revOffSrc = reverse.Count - revOnSrc;
			WrapEdgeTrace.Log(
				"Splice",
				$"CleanOpenChainViaSkia: direction probe — " +
				$"fwd: {forward.Count} cubics, {fwdOnSrc} on-source ({fwdOffSrc} off); " +
				$"rev: {reverse.Count} cubics, {revOnSrc} on-source ({revOffSrc} off)");

			// When the off-source counts tie, the longer walk wins, and forward wins a tie on
			// length too.
			bool useFwd = (fwdOffSrc != revOffSrc)
				? fwdOffSrc > revOffSrc
				: forward.Count >= reverse.Count;

			var chain = useFwd ? forward : reverse;

			WrapEdgeTrace.Log(
				"Splice",
				$"CleanOpenChainViaSkia: chose {(useFwd ? "FORWARD" : "REVERSE")} walk");

			if (chain.Count == 0)
			{
				WrapEdgeTrace.Log("Splice", "CleanOpenChainViaSkia: empty walk — falling back to raw");
				return FallbackOpenChain(tab);
			}

			var startP0 = chain[0].p0;
			var endP3   = chain[chain.Count - 1].p3;
			// Compared with squared lengths, so the allowed drift is 0.01.
			const float snapTol = 0.0001f;
			if ((startP0 - vaPos).LengthSquared() > snapTol ||
				(endP3   - vbPos).LengthSquared() > snapTol)
			{
				WrapEdgeTrace.Log(
					"Splice",
					$"CleanOpenChainViaSkia: walked chain endpoints off picks " +
					$"(start drift={(startP0 - vaPos).Length():F4}, " +
					$"end drift={(endP3 - vbPos).Length():F4}) — falling back to raw");
				return FallbackOpenChain(tab);
			}

			WrapEdgeTrace.Log(
				"Splice",
				$"CleanOpenChainViaSkia: walked V_a[{vaIdx}] -> V_b[{vbIdx}], " +
				$"emitted {chain.Count} cubics from {targetContour.Count} total edges " +
				$"(start=({chain[0].p0.X:F4},{chain[0].p0.Y:F4}) " +
				$"end=({chain[^1].p3.X:F4},{chain[^1].p3.Y:F4}))");

			if (WrapEdgeTrace.IsEnabled)
			{
				int head = Math.Min(3, chain.Count);
				for (int i = 0; i < head; i++)
				{
					var c = chain[i];
					float chord = (float)Math.Sqrt(
						(c.p3.X - c.p0.X) * (c.p3.X - c.p0.X) +
						(c.p3.Y - c.p0.Y) * (c.p3.Y - c.p0.Y));
					WrapEdgeTrace.Log(
						"Splice",
						$"  openChain[{i}] p0=({c.p0.X:F4},{c.p0.Y:F4}) " +
						$"p1=({c.p1.X:F4},{c.p1.Y:F4}) " +
						$"p2=({c.p2.X:F4},{c.p2.Y:F4}) " +
						$"p3=({c.p3.X:F4},{c.p3.Y:F4}) chord={chord:F4}");
				}
				int tailStart = Math.Max(head, chain.Count - 3);
				if (tailStart > head)
					WrapEdgeTrace.Log("Splice", $"  …{tailStart - head} middle cubics elided…");
				for (int i = tailStart; i < chain.Count; i++)
				{
					var c = chain[i];
					float chord = (float)Math.Sqrt(
						(c.p3.X - c.p0.X) * (c.p3.X - c.p0.X) +
						(c.p3.Y - c.p0.Y) * (c.p3.Y - c.p0.Y));
					WrapEdgeTrace.Log(
						"Splice",
						$"  openChain[{i}] p0=({c.p0.X:F4},{c.p0.Y:F4}) " +
						$"p1=({c.p1.X:F4},{c.p1.Y:F4}) " +
						$"p2=({c.p2.X:F4},{c.p2.Y:F4}) " +
						$"p3=({c.p3.X:F4},{c.p3.Y:F4}) chord={chord:F4}");
				}
				var startPt = chain[0].p0;
				var endPt   = chain[chain.Count - 1].p3;
				float startDrift = (float)Math.Sqrt(
					(startPt.X - vAExpected.X) * (startPt.X - vAExpected.X) +
					(startPt.Y - vAExpected.Y) * (startPt.Y - vAExpected.Y));
				float endDrift = (float)Math.Sqrt(
					(endPt.X - vBExpected.X) * (endPt.X - vBExpected.X) +
					(endPt.Y - vBExpected.Y) * (endPt.Y - vBExpected.Y));
				WrapEdgeTrace.Log(
					"Splice",
					$"  endpoint match: chain[0].p0 vs V_a drift={startDrift:F4}, " +
					$"chain[last].p3 vs V_b drift={endDrift:F4}");
			}

			return chain.ToArray();
		}

		/// <summary>
		/// Walk a closed contour FROM V_a TO V_b following EDGE-STORAGE
		/// direction (edge[vaIdx] first, then next index, wrapping), stopping
		/// before edge[vbIdx]. This does NOT necessarily follow the geometric
		/// V_a→V_b direction — Skia normalizes winding, so the
		/// CleanOpenChainViaSkia caller probes BOTH walks against the source's
		/// outline and picks one.
		/// </summary>
		private static List<burningmime.curves.CubicBezier> WalkForward(
			List<burningmime.curves.CubicBezier> edges, int vaIdx, int vbIdx)
		{
			var chain = new List<burningmime.curves.CubicBezier>();
			int idx = vaIdx;
			// The guard stops the walk after at most Count + 1 steps even if vbIdx is never
			// reached.
			int guard = edges.Count + 1;
			while (guard-- > 0 && idx != vbIdx)
			{
				chain.Add(edges[idx]);
				idx = (idx + 1) % edges.Count;
			}
			return chain;
		}

		/// <summary>
		/// Reverse contour walk. Starting at vaIdx, steps to the previous edge,
		/// adds it with its direction reversed (p0↔p3 and p1↔p2), and stops
		/// once vbIdx is reached.
		///
		/// The probe in CleanOpenChainViaSkia decides between this and the
		/// forward walk.
		/// </summary>
		private static List<burningmime.curves.CubicBezier> WalkReverse(
			List<burningmime.curves.CubicBezier> edges, int vaIdx, int vbIdx)
		{
			var chain = new List<burningmime.curves.CubicBezier>();
			int idx = vaIdx;
			int guard = edges.Count + 1;
			while (guard-- > 0 && idx != vbIdx)
			{
				// Each step takes the edge before idx, reversed. The chain starts at
				// edge[vaIdx].p0 (V_a) and ends at edge[vbIdx].p0 (V_b), the same endpoints as the
				// forward walk.
				int nextIdx = (idx - 1 + edges.Count) % edges.Count;
				var rawE = edges[nextIdx];
				chain.Add(new burningmime.curves.CubicBezier(rawE.p3, rawE.p2, rawE.p1, rawE.p0));
				idx = nextIdx;
			}
			return chain;
		}

		/// <summary>
		/// Count how many cubics in <paramref name="chain"/> have their
		/// midpoint near a segment of <paramref name="source"/>'s outline.
		/// Used to disambiguate forward vs reversed contour walks.
		///
		/// The source outline is approximated by a polyline of 32 samples per
		/// source segment.
		/// </summary>
		private static int CountSourceHits(List<burningmime.curves.CubicBezier> chain, Entity source)
		{
			if (chain.Count == 0) return 0;

			// Build a polyline approximation of the source outline at 32
			// samples per source cubic.
			const int samples = 32;
			var polyline = new List<(Vector2 a, Vector2 b)>();
			foreach (EntitySegment s in source.GetSegments())
			{
				var c = SourceSpanOffsetter.EntitySegmentToCubic(s);
				var prev = c.Eval(0f);
				for (int i = 1; i <= samples; i++)
				{
					var p = c.Eval((float)i / samples);
					polyline.Add((prev, p));
					prev = p;
				}
			}

			int onSrc = 0;
			foreach (var chainCubic in chain)
			{
				var mid = chainCubic.Eval(0.5f);
				float minSq = float.MaxValue;
				foreach (var (a, b) in polyline)
				{
					// Segment-to-point distance^2 (cheap formula).
					float d = PointToSegmentDistSq(mid, a, b);
					if (d < minSq) minSq = d;
				}
				// Midpoints within 0.01 units of the source count as
				// on-source.
				if (minSq < 1e-4f) onSrc++;
			}
			return onSrc;
		}

		private static float PointToSegmentDistSq(Vector2 p, Vector2 a, Vector2 b)
		{
			var ab = b - a;
			float lenSq = ab.LengthSquared();
			// A zero-length segment falls back to plain point distance.
			if (lenSq < 1e-12f) return (p - a).LengthSquared();
			// t is clamped to 0..1 so the nearest point stays on the segment, not on its
			// extension.
			float t = Vector2.Dot(p - a, ab) / lenSq;
			if (t < 0f) t = 0f;
			else if (t > 1f) t = 1f;
			var proj = a + t * ab;
			return (p - proj).LengthSquared();
		}

		private static burningmime.curves.CubicBezier[] FallbackOpenChain(TabAssembler.TabOutline tab)
		{
			// The first OutwardCubicCount tab cubics are used as-is, with no degenerate filter.
			int m = tab.OutwardCubicCount;
			if (m <= 0) return Array.Empty<burningmime.curves.CubicBezier>();
			var arr = new burningmime.curves.CubicBezier[m];
			for (int k = 0; k < m; k++) arr[k] = tab.Cubics[k];
			return arr;
		}

		/// <summary>
		/// The outward tab cubics, like <see cref="FallbackOpenChain"/>, but
		/// with degenerate cubics (squared chord &lt; 1e-8) filtered out,
		/// preserving cubic order. Used by the NO-FOLD path in
		/// <see cref="CleanOpenChainViaSkia"/>.
		/// </summary>
		private static burningmime.curves.CubicBezier[] BuildRawOpenChainFiltered(TabAssembler.TabOutline tab)
		{
			int m = tab.OutwardCubicCount;
			if (m <= 0) return Array.Empty<burningmime.curves.CubicBezier>();
			const float tinySq = 1e-8f;
			var filtered = new List<burningmime.curves.CubicBezier>(m);
			for (int k = 0; k < m; k++)
			{
				var c = tab.Cubics[k];
				float dx = c.p3.X - c.p0.X, dy = c.p3.Y - c.p0.Y;
				// Cubics whose chord is under 1e-4 are dropped; this mirrors the skip in
				// ExecuteJob.
				if (dx * dx + dy * dy < tinySq) continue;
				filtered.Add(c);
			}
			return filtered.ToArray();
		}

		private static List<burningmime.curves.CubicBezier> ExtractCubicsFromSKPath(SKPath path)
		{
			// Converts a path-op result into one flat CubicBezier list.
			// Lines, quads and conics are converted to cubics so every
			// yielded edge can be treated uniformly.
			var cubicList = new List<burningmime.curves.CubicBezier>();
			using var iter = path.CreateIterator(false);
			var pts = new SKPoint[4];
			SKPoint contourStart = default;
			bool hasContourStart = false;
			while (true)
			{
				var verb = iter.Next(pts);
				switch (verb)
				{
					case SKPathVerb.Move:
						contourStart = pts[0];
						hasContourStart = true;
						break;
					case SKPathVerb.Line:
						cubicList.Add(CubicBezierExtensions.FromLine(
							new Vector2(pts[0].X, pts[0].Y),
							new Vector2(pts[1].X, pts[1].Y)));
						break;
					case SKPathVerb.Quad:
						cubicList.Add(CubicBezierExtensions.QuadToCubic(
							new Vector2(pts[0].X, pts[0].Y),
							new Vector2(pts[1].X, pts[1].Y),
							new Vector2(pts[2].X, pts[2].Y)));
						break;
					case SKPathVerb.Cubic:
						cubicList.Add(new burningmime.curves.CubicBezier(
							new Vector2(pts[0].X, pts[0].Y),
							new Vector2(pts[1].X, pts[1].Y),
							new Vector2(pts[2].X, pts[2].Y),
							new Vector2(pts[3].X, pts[3].Y)));
						break;
					case SKPathVerb.Conic:
						cubicList.Add(CubicBezierExtensions.QuadToCubic(
							new Vector2(pts[0].X, pts[0].Y),
							new Vector2(pts[1].X, pts[1].Y),
							new Vector2(pts[2].X, pts[2].Y)));
						break;
					case SKPathVerb.Close:
						// Add the closing line only when the last edge does
						// not already end at the contour start point.
						if (hasContourStart && cubicList.Count > 0)
						{
							var lastEnd = cubicList[^1].p3;
							var startV = new Vector2(contourStart.X, contourStart.Y);
							// Closing edges shorter than 1e-6 are not added.
							if ((lastEnd - startV).LengthSquared() > 1e-12f)
							{
								cubicList.Add(CubicBezierExtensions.FromLine(lastEnd, startV));
							}
						}
						break;
					case SKPathVerb.Done:
						return cubicList;
				}
			}
		}

		/// <summary>
		/// Walks a Skia path's verbs into one <b>contour list per Move verb</b>
		/// instead of the single flat list <see cref="ExtractCubicsFromSKPath"/>
		/// returns. A path op can emit several contours; with a flat list
		/// FindEdgeStartingAt could latch onto the wrong contour.
		/// Operating per-contour lets the caller pick the closed contour that
		/// contains both V_a and V_b and walk it end-to-end.
		/// </summary>
		internal static List<List<burningmime.curves.CubicBezier>> ExtractContoursFromSKPath(SKPath path)
		{
			var contours = new List<List<burningmime.curves.CubicBezier>>();
			List<burningmime.curves.CubicBezier>? current = null;
			using var iter = path.CreateIterator(false);
			var pts = new SKPoint[4];
			SKPoint contourStart = default;
			while (true)
			{
				var verb = iter.Next(pts);
				switch (verb)
				{
					case SKPathVerb.Move:
						current = new List<burningmime.curves.CubicBezier>();
						contours.Add(current);
						contourStart = pts[0];
						break;
					case SKPathVerb.Line:
						// Verbs before the first Move have no contour and are dropped.
						if (current == null) break;
						current.Add(CubicBezierExtensions.FromLine(
							new Vector2(pts[0].X, pts[0].Y),
							new Vector2(pts[1].X, pts[1].Y)));
						break;
					case SKPathVerb.Quad:
						if (current == null) break;
						current.Add(CubicBezierExtensions.QuadToCubic(
							new Vector2(pts[0].X, pts[0].Y),
							new Vector2(pts[1].X, pts[1].Y),
							new Vector2(pts[2].X, pts[2].Y)));
						break;
					case SKPathVerb.Cubic:
						if (current == null) break;
						current.Add(new burningmime.curves.CubicBezier(
							new Vector2(pts[0].X, pts[0].Y),
							new Vector2(pts[1].X, pts[1].Y),
							new Vector2(pts[2].X, pts[2].Y),
							new Vector2(pts[3].X, pts[3].Y)));
						break;
					case SKPathVerb.Conic:
						if (current == null) break;
						current.Add(CubicBezierExtensions.QuadToCubic(
							new Vector2(pts[0].X, pts[0].Y),
							new Vector2(pts[1].X, pts[1].Y),
							new Vector2(pts[2].X, pts[2].Y)));
						break;
					case SKPathVerb.Close:
						// Add the closing line only when the last edge does
						// not already end at the contour start point.
						if (current != null && current.Count > 0)
						{
							var lastEnd = current[^1].p3;
							var startV = new Vector2(contourStart.X, contourStart.Y);
							if ((lastEnd - startV).LengthSquared() > 1e-12f)
							{
								current.Add(CubicBezierExtensions.FromLine(lastEnd, startV));
							}
						}
						break;
					case SKPathVerb.Done:
						// Drop empty contours (Move + immediate Done/Close).
						contours.RemoveAll(c => c.Count == 0);
						return contours;
				}
			}
		}

		private static bool IsFiniteV(Vector2 v) =>
			!float.IsNaN(v.X) && !float.IsInfinity(v.X) &&
			!float.IsNaN(v.Y) && !float.IsInfinity(v.Y);

		/// <summary>
		/// De Casteljau lerp helper. Shared between the two
		/// <see cref="SplitSourceCubicLeftHalf"/> /
		/// <see cref="SplitSourceCubicRightHalf"/> helpers.
		/// </summary>
		private static PointF Lerp(PointF a, PointF b, float t)
			=> new PointF(a.X + (b.X - a.X) * t, a.Y + (b.Y - a.Y) * t);

		/// <summary>
		/// Splits the source Bezier cubic between the vertices at
		/// <paramref name="segIdx"/> and the next one at <paramref name="t"/>
		/// and returns the LEFT half's two handles: the new egress handle of
		/// the preceding vertex and the ingress handle of the new V_a. This
		/// preserves the bulge of the original curve up to the split point.
		///
		/// Returns <c>null</c> when t &lt;= 0 or t &gt;= 1, the source has no
		/// vertices, or the segment lacks control points — caller falls back
		/// to a line-style vertex.
		/// </summary>
		private static (PointF Left, PointF ReturnTail)? SplitSourceCubicLeftHalf(
			Entity source, int segIdx, float t)
		{
			// A split at or beyond either end has no interior point, so null is returned and the
			// caller uses a line.
			if (t <= 0f || t >= 1f) return null;
			int n = source.VertexCount;
			if (n == 0) return null;
			// segIdx wraps modulo n, so the last segment of a closed outline pairs its vertex with
			// vertex 0.
			var v0 = source.myVerticies[segIdx % n];
			var v1 = source.myVerticies[(segIdx + 1) % n];
			if (v0.EgressControlPoint == null || v1.IngressControlPoint == null)
				return null;

			var p0  = v0.Position;
			var cp2 = v0.EgressControlPoint.Position;
			var cp1 = v1.IngressControlPoint.Position;

			// De Casteljau first level. For example at t 0.5 with p0 (0,0), cp2 (2,0), cp1 (4,0):
			// q0 (1,0), q1 (3,0), r0 (2,0). p3 is not needed for the left half's handles.
			var q0   = Lerp(p0, cp2, t);
			var q1   = Lerp(cp2, cp1, t);
			var r0   = Lerp(q0, q1, t);

			return (q0, r0);
		}

		/// <summary>
		/// Right-half counterpart of <see cref="SplitSourceCubicLeftHalf"/>.
		/// Returns the egress handle of the new V_b and the new ingress handle
		/// of the following source vertex.
		/// </summary>
		private static (PointF HeadApproach, PointF SourceReturn)? SplitSourceCubicRightHalf(
			Entity source, int segIdx, float t)
		{
			if (t <= 0f || t >= 1f) return null;
			int n = source.VertexCount;
			if (n == 0) return null;
			var v0 = source.myVerticies[segIdx % n];
			var v1 = source.myVerticies[(segIdx + 1) % n];
			if (v0.EgressControlPoint == null || v1.IngressControlPoint == null)
				return null;

			var cp2 = v0.EgressControlPoint.Position;
			var cp1 = v1.IngressControlPoint.Position;
			var p3  = v1.Position;

			var q1   = Lerp(cp2, cp1, t);
			var q2   = Lerp(cp1, p3, t);
			// r1 is the right half's first handle and q2 its second; p0 is not needed.
			var r1   = Lerp(q1, q2, t);

			return (r1, q2);
		}

		/// <summary>
		/// Find the edge in <paramref name="edges"/> whose P0 is nearest to
		/// <paramref name="target"/>. Returns -1 when that nearest P0 is
		/// farther than <paramref name="tolerance"/>.
		/// </summary>
		private static int FindEdgeStartingAt(
			List<burningmime.curves.CubicBezier> edges,
			Vector2 target,
			float tolerance)
		{
			int bestIdx = -1;
			float bestSq = float.MaxValue;
			for (int i = 0; i < edges.Count; i++)
			{
				var diff = edges[i].p0 - target;
				float dSq = diff.LengthSquared();
				if (dSq < bestSq) { bestSq = dSq; bestIdx = i; }
			}
			// The tolerance is compared squared; a nearest start farther than the tolerance gives
			// -1.
			if (bestSq > tolerance * tolerance) return -1;
			return bestIdx;
		}

		/// <summary>
		/// Plan handed by <see cref="PlanSpliceForSpan"/> and consumed by
		/// <see cref="ExecuteJob"/>. References vertices in the Entity rather
		/// than indices because an index-based job would break the moment
		/// another upstream pass shifts vertices.
		/// </summary>
		public sealed class SpliceJob
		{
			public Vertex  AnchorA        { get; init; } = null!;
			public Vertex? VAExistingRef  { get; init; }
			public Vertex? VBExistingRef  { get; init; }
			public bool    VAIsExisting   { get; init; }
			public bool    VBIsExisting   { get; init; }
			public PointF  VAPos          { get; init; }
			public PointF  VBPos          { get; init; }
			public List<Vertex> Intermediates { get; init; } = null!;
			public burningmime.curves.CubicBezier[] OpenChain { get; init; } = null!;
			public bool    Converged      { get; init; }
			public bool    Inward         { get; init; }
			/// <summary>
			/// Mutable, because ExecuteJob sets it when the anchor cannot be found.
			/// </summary>
			public bool    Aborted        { get; set; }
			public OutlineSpan? SourceSpan { get; init; }
			public PointF[] CornerPositions { get; init; } = null!;
			/// <summary>Spliced tab vertices inserted into the clone, in openChain
			/// order: <c>[V_a, mid_1, …, V_b]</c>. Populated by ExecuteJob —
			/// empty until then. Lets callers remove the splice vertices BY
			/// REFERENCE later.</summary>
			public List<Vertex> TabVertices { get; } = new();
		}
	}
}
