using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using PartsDesignControl.DrawingPathLib.Boolean;

namespace PartsDesignControl.Command.VariableGeometry;

/// <summary>
/// SkiaSharp-based contour subtractor.
/// Uses SkiaSharp's native path difference operation for entity subtraction.
/// </summary>
public class SkiaContourSubtractor
{
	private readonly Entity mMainEntity;
	private readonly DrawingSettings mSettings;
	private readonly ArrayList mAdditionalEntities = new ArrayList();
	private readonly ArrayList mModifiedEntities = new ArrayList();

	private Entity mSubtractionEntity;

	/// <summary>
	/// Creates a new SkiaContourSubtractor.
	/// </summary>
	/// <param name="mainDrawing">The drawing containing the entities.</param>
	/// <param name="main">The main entity to subtract from.</param>
	public SkiaContourSubtractor(Drawing mainDrawing, Entity main)
	{
		mMainEntity = main;
		// A null main entity leaves settings null, and SubtractEntity then returns without doing
		// anything.
		mSettings = main?.GetDrawingSettings();
	}

	/// <summary>
	/// Gets the list of modified entities after subtraction.
	/// </summary>
	public ArrayList ModifiedEntities => mModifiedEntities;

	/// <summary>
	/// Adds an additional entity that the subtraction is also applied to.
	/// </summary>
	/// <param name="e">The additional entity.</param>
	public void AddAdditionalEntity(Entity e) => mAdditionalEntities.Add(e);

	/// <summary>
	/// Sets the entity to subtract from the main entity.
	/// </summary>
	/// <param name="toSubtract">The entity to subtract.</param>
	public void AddSubtractionEntity(Entity toSubtract) => mSubtractionEntity = toSubtract;

	/// <summary>
	/// Performs the subtraction operation.
	/// If additional entities were added, they are subtracted individually.
	/// </summary>
	public void SubtractEntity()
	{
		// With either entity missing, ModifiedEntities stays empty.
		if (mMainEntity == null || mSubtractionEntity == null)
		{
			return;
		}

		// Subtract from main entity
		SubtractFrom(mMainEntity, "MAIN");

		// If we have additional entities, subtract from them too
		for (int i = 0; i < mAdditionalEntities.Count; i++)
		{
			Entity additional = (Entity)mAdditionalEntities[i];
			// Each additional entity is cut by the same subtraction entity. Its results are
			// appended after the main entity's results, in the order the entities were added.
			SubtractFrom(additional, $"ADDITIONAL[{i}]");
		}
	}

	private void SubtractFrom(Entity source, string entityLabel)
	{
		ArrayList modified = SkiaPathHelper.Difference(source, mSubtractionEntity, mSettings);

		for (int i = 0; i < modified.Count; i++)
		{
			if (modified[i] is Entity entity)
			{
				// Types are copied from the entity this result came from, not from the main
				// entity.
				PreserveSpecialVertexTypes(entity, source);
				mModifiedEntities.Add(entity);
			}
		}
	}

	/// <summary>
	/// Preserves special vertex types (Hood, Flat, etc.) from the original entity
	/// to the subtraction result entity through multi-step matching.
	/// </summary>
	public static void PreserveSpecialVertexTypes(Entity resultEntity, Entity originalEntity)
	{
		if (resultEntity == null || originalEntity == null)
		{
			return;
		}

		// A negative product of the two signed areas means opposite windings. Example: result -40
		// and original 40 give -1600, which counts as reversed. A zero area in either one counts
		// as not reversed.
		int resultCount = resultEntity.VertexCount;
		int origCount = originalEntity.VertexCount;

		// Detect winding direction reversal between result and original.
		// SkiaSharp reconstruction can reverse vertex order, so a vertex's Ingress/Egress
		// semantics may be swapped in the result relative to the original.
		bool windingReversed = SignedArea(resultEntity, resultCount) * SignedArea(originalEntity, origCount) < 0;

		// --- Stage 1: Multi-tolerance matching ---
		// Track which result vertices have been matched and to which original index
		bool[] matched = new bool[resultCount];
		int[] matchedOrigIdx = new int[resultCount];
		// -1 marks a result vertex with no original partner. The 0.03 pass runs before the 0.5
		// pass, so only vertices the tight pass missed get loose matches. Two result vertices may
		// map to the same original.
		for (int i = 0; i < resultCount; i++) matchedOrigIdx[i] = -1;

		// Pass 1: tight tolerance — bit-exact vertices (common case)
		MatchVertices(resultEntity, originalEntity, matched, matchedOrigIdx, windingReversed, 0.03f);

		// Pass 2: loose tolerance — slightly moved vertices
		MatchVertices(resultEntity, originalEntity, matched, matchedOrigIdx, windingReversed, 0.5f);

		// Build set of matched original indices for O(1) lookup
		bool[] origUsed = new bool[origCount];
		for (int i = 0; i < resultCount; i++)
		{
			// An original is marked used if any result vertex matched it. Unused originals are
			// those the subtraction removed or moved too far.
			if (matchedOrigIdx[i] >= 0) origUsed[matchedOrigIdx[i]] = true;
		}

		// --- Stage 2: Bulk neighbor inheritance ---
		// For unmatched vertices, inherit Ingress/Egress special types from neighbors,
		// and promote to CurveHood when both neighbors are special.
		bool[] hoodCandidate = new bool[resultCount];

		for (int i = 0; i < resultCount; i++)
		{
			if (matched[i]) continue;

			// Skip backwards over consecutive unmatched vertices to find nearest matched neighbor
			int prevIdx = (i - 1 + resultCount) % resultCount;
			int prevSkips = 0;
			// The skip counters stop both walks after one full lap when no vertex is matched, so
			// the loop always ends.
			while (!matched[prevIdx] && prevSkips < resultCount) { prevIdx = (prevIdx - 1 + resultCount) % resultCount; prevSkips++; }

			int nextIdx = (i + 1) % resultCount;
			int nextSkips = 0;
			while (!matched[nextIdx] && nextSkips < resultCount) { nextIdx = (nextIdx + 1) % resultCount; nextSkips++; }

			// Only promote to CurveHood if matched neighbors were found on both sides
			if (prevSkips < resultCount && nextSkips < resultCount && matched[prevIdx] && matched[nextIdx])
			{
				// The types read here are those already set by the matching passes.
				bool prevEgressSpecial = resultEntity.myVerticies[prevIdx].EgressType == VertexType.CurveHood;
				bool nextIngressSpecial = resultEntity.myVerticies[nextIdx].IngressType == VertexType.CurveHood;

				// If the neighbors are not both hood, look at the unmatched original vertices
				// between them: any CurveHood vertex there allows the promotion.
				if (!(prevEgressSpecial && nextIngressSpecial))
				{
					int origPrev = matchedOrigIdx[prevIdx];
					int origNext = matchedOrigIdx[nextIdx];
					if (origPrev >= 0 && origNext >= 0)
					{
						// The shorter way around the original contour is taken, and a tie goes
						// forward. Example: origCount 10, origPrev 8, origNext 1 gives stepsCCW 3
						// and stepsCW 7, so indices 9 and 0 are checked.
						int stepsCCW = (origNext - origPrev + origCount) % origCount;
						int stepsCW = (origPrev - origNext + origCount) % origCount;
						int dir = (stepsCCW <= stepsCW) ? 1 : -1;
						int steps = (dir == 1) ? stepsCCW : stepsCW;

						// s starts at 1 and stops before steps, so both matched endpoints are
						// excluded.
						for (int s = 1; s < steps; s++)
						{
							int checkIdx = (origPrev + dir * s + origCount) % origCount;
							// Only originals with no result partner are checked, so vertices that
							// survived the cut never trigger promotion.
							if (!origUsed[checkIdx])
							{
								Vertex ov = originalEntity.myVerticies[checkIdx];
								if (ov.IngressType == VertexType.CurveHood || ov.EgressType == VertexType.CurveHood)
								{
									prevEgressSpecial = true;
									nextIngressSpecial = true;
									break;
								}
							}
						}
					}
				}

				if (prevEgressSpecial && nextIngressSpecial)
				{
					hoodCandidate[i] = true;
				}
			}
		}

		// Apply inheritance and hood promotion
		for (int i = 0; i < resultCount; i++)
		{
			if (matched[i]) continue;
			Vertex v = resultEntity.myVerticies[i];

			int prev = (i - 1 + resultCount) % resultCount;
			int next = (i + 1) % resultCount;

			// Types are inherited only from a directly adjacent matched vertex. A vertex with
			// unmatched vertices on both sides gets nothing from this step.
			if (matched[prev])
			{
				VertexType prevEgress = resultEntity.myVerticies[prev].EgressType;
				if (IsSpecialVertexType(prevEgress))
					v.IngressType = prevEgress;
			}
			if (matched[next])
			{
				VertexType nextIngress = resultEntity.myVerticies[next].IngressType;
				if (IsSpecialVertexType(nextIngress))
					v.EgressType = nextIngress;
			}
			// Hood promotion fills only sides that are not yet special, so inherited types win.
			if (hoodCandidate[i])
			{
				if (!IsSpecialVertexType(v.IngressType)) v.IngressType = VertexType.CurveHood;
				if (!IsSpecialVertexType(v.EgressType)) v.EgressType = VertexType.CurveHood;
			}
			else
			{
				// Horizontal line neighbor detection for non-hood vertices
				if (!IsSpecialVertexType(v.IngressType))
				{
					Vertex p = resultEntity.myVerticies[prev];
					float dxx = System.Math.Abs(v.Position.X - p.Position.X);
					float dyx = System.Math.Abs(v.Position.Y - p.Position.Y);
					// The same horizontal test as elsewhere. Example: dx 20 with dy 2.9 becomes
					// CurveHood, while dy 3 does not.
					if (dxx > 1.0f && dyx < dxx * 0.15f)
						v.IngressType = VertexType.CurveHood;
				}
				if (!IsSpecialVertexType(v.EgressType))
				{
					Vertex nxt = resultEntity.myVerticies[next];
					float dxx = System.Math.Abs(nxt.Position.X - v.Position.X);
					float dyx = System.Math.Abs(nxt.Position.Y - v.Position.Y);
					if (dxx > 1.0f && dyx < dxx * 0.15f)
						v.EgressType = VertexType.CurveHood;
				}
			}
		}

		// --- Stage 3: Cross-segment propagation ---
		// Mark horizontal segments between matched vertices as hood edges, unless the
		// segment joins adjacent original vertices that already formed a horizontal edge.
		for (int i = 0; i < resultCount; i++)
		{
			int next = (i + 1) % resultCount;
			Vertex a = resultEntity.myVerticies[i];
			Vertex b = resultEntity.myVerticies[next];
			float dx = System.Math.Abs(b.Position.X - a.Position.X);
			float dy = System.Math.Abs(b.Position.Y - a.Position.Y);

			// Non-horizontal segments, and segments whose ends are already typed, are left
			// unchanged.
			if (dx <= 1.0f || dy >= dx * 0.15f) continue;
			if (IsSpecialVertexType(a.EgressType) || IsSpecialVertexType(b.IngressType)) continue;

			int origI = matchedOrigIdx[i];
			int origNext = matchedOrigIdx[next];
			// Both ends must have original partners, or adjacency in the original cannot be
			// checked.
			if (origI < 0 || origNext < 0) continue;

			bool propagate = true;
			// Adjacency includes the wrap-around. Example: with 8 originals, indices 0 and 7 are
			// adjacent.
			int origDistance = System.Math.Abs(origI - origNext);
			if (origDistance == 1 || origDistance == origCount - 1)
			{
				Vertex oi = originalEntity.myVerticies[origI];
				Vertex onNext = originalEntity.myVerticies[origNext];
				float odx = System.Math.Abs(onNext.Position.X - oi.Position.X);
				float ody = System.Math.Abs(onNext.Position.Y - oi.Position.Y);
				if (odx > 1.0f && ody < odx * 0.15f)
				{
					// Adjacent horizontal in original — no propagation
					propagate = false;
				}
			}

			if (propagate)
			{
				if (!IsSpecialVertexType(a.EgressType)) a.EgressType = VertexType.CurveHood;
				if (!IsSpecialVertexType(b.IngressType)) b.IngressType = VertexType.CurveHood;
			}
		}

		// --- Stage 4: Downgrade one-sided "CurveHood" edges to "Curve" ---
		for (int i = 0; i < resultCount; i++)
		{
			int next = (i + 1) % resultCount;
			Vertex a = resultEntity.myVerticies[i];
			Vertex b = resultEntity.myVerticies[next];
			// A CurveHood side survives only if the other end of the same edge is also CurveHood;
			// otherwise it becomes Curve. Other special types are not touched, and this can undo
			// promotions made above.
			if (a.EgressType == VertexType.CurveHood && b.IngressType != VertexType.CurveHood)
				a.EgressType = VertexType.Curve;
			if (b.IngressType == VertexType.CurveHood && a.EgressType != VertexType.CurveHood)
				b.IngressType = VertexType.Curve;
		}
	}

	/// <summary>
	/// Matches result vertices to original vertices at the given position tolerance.
	/// Only processes unmatched result vertices. Marks matches and returns count matched.
	/// </summary>
	private static int MatchVertices(Entity resultEntity, Entity originalEntity, bool[] matched, int[] matchedOrigIdx, bool windingReversed, float tolerance)
	{
		int resultCount = resultEntity.VertexCount;
		int origCount = originalEntity.VertexCount;
		int matchCount = 0;

		for (int i = 0; i < resultCount; i++)
		{
			if (matched[i]) continue;

			Vertex resV = resultEntity.myVerticies[i];
			float bestDist = float.MaxValue;
			int bestOrigIdx = -1;

			for (int j = 0; j < origCount; j++)
			{
				Vertex origV = originalEntity.myVerticies[j];
				float dx = System.Math.Abs(resV.Position.X - origV.Position.X);
				float dy = System.Math.Abs(resV.Position.Y - origV.Position.Y);
				// This is a per-axis box test with strict bounds, and the winner has the smallest
				// dx + dy. Example: at tolerance 0.5, offsets (0.1, 0.3) match, but (0.5, 0) do
				// not.
				if (dx < tolerance && dy < tolerance)
				{
					float dist = dx + dy;
					// Strict less-than keeps the lowest original index on a tie.
					if (dist < bestDist)
					{
						bestDist = dist;
						bestOrigIdx = j;
					}
				}
			}

			if (bestOrigIdx >= 0)
			{
				matched[i] = true;
				matchedOrigIdx[i] = bestOrigIdx;
				matchCount++;

				Vertex origV = originalEntity.myVerticies[bestOrigIdx];

				// When winding is reversed, flip Ingress/Egress to compensate.
				// SkiaSharp reconstruction reverses vertex order, so the "ingress" from the
				// result's perspective became "egress" in the original, and vice versa.
				VertexType transferredIngress = windingReversed ? origV.EgressType : origV.IngressType;
				VertexType transferredEgress = windingReversed ? origV.IngressType : origV.EgressType;

				// Only special types are copied, so None, Line or Curve on the original never
				// overwrite the result's types.
				if (IsSpecialVertexType(transferredIngress))
					resV.IngressType = transferredIngress;
				if (IsSpecialVertexType(transferredEgress))
					resV.EgressType = transferredEgress;
			}
		}

		return matchCount;
	}

	/// <summary>
	/// Signed area via the shoelace formula.
	/// Positive = CCW winding, negative = CW winding.
	/// Used to detect winding direction reversal between result and original entities.
	/// </summary>
	private static float SignedArea(Entity entity, int count)
	{
		float area = 0;
		for (int i = 0; i < count; i++)
		{
			PointF p1 = entity.myVerticies[i].Position;
			PointF p2 = entity.myVerticies[(i + 1) % count].Position;
			// The returned sum is twice the area, since only its sign is used. Example: unit
			// square (0,0),(1,0),(1,1),(0,1) sums to 2.
			area += (p1.X * p2.Y) - (p2.X * p1.Y);
		}
		return area;
	}

	/// <summary>
	/// Checks if a VertexType is a special type that survives subtraction.
	/// None, Line, and Curve are ephemeral render-only types that should not be preserved.
	/// </summary>
	public static bool IsSpecialVertexType(VertexType vt)
	{
		return vt != null &&
			   vt != VertexType.None &&
			   vt != VertexType.Line &&
			   vt != VertexType.Curve;
	}
}

/// <summary>
/// Lightweight diagnostic switch for the WrapEdge subsystem.
/// The logging methods are currently no-ops.
/// </summary>
public static class WrapEdgeTrace
{
	/// <summary>Output prefix for trace lines.</summary>
	public const string Prefix = "[WrapEdge]";

	/// <summary>
	/// Live trace gate. Can be changed at runtime.
	///
	/// Initial value is resolved at type initialization from the
	/// <c>DAP_WRAPEDGE_TRACE</c> env var (<c>"1"</c> / <c>"true"</c> → on, otherwise
	/// off).
	/// </summary>
	public static bool IsEnabled { get; set; } = ResolveDefault();

	/// <summary>Reads the <c>DAP_WRAPEDGE_TRACE</c> env var.</summary>
	private static bool ResolveDefault()
	{
		// Any failure while reading the variable leaves tracing off.
		try
		{
			string env = System.Environment.GetEnvironmentVariable("DAP_WRAPEDGE_TRACE");
			// Only exactly "1" or "true" in any case turns it on. " 1" or "yes" leaves it off.
			if (!string.IsNullOrEmpty(env) &&
			    (env == "1" || env.Equals("true", System.StringComparison.OrdinalIgnoreCase)))
			{
				return true;
			}
		}
		catch
		{
			// swallow — env access failures should not break product path.
		}
		return false;
	}

	/// <summary>
	/// No-op placeholder retained for source compatibility.
	/// </summary>
	public static void Log(string message)
	{
		if (!IsEnabled)
		{
			return;
		}
	}

	/// <inheritdoc cref="Log(string)"/>
	public static void Log(string scope, string message)
	{
		if (!IsEnabled)
		{
			return;
		}
	}

	/// <inheritdoc cref="Log(string)"/>
	public static void Log(string scope, System.Func<string> messageFactory)
	{
		if (!IsEnabled)
		{
			return;
		}
	}
}

/// <summary>
/// One endpoint of a wrap-edge bottomization chord. A point on the main outer
/// contour, identified by parent-param segment index <see cref="SegmentIndex"/>
/// in <c>[0, parentVertexCount)</c> and fractional position <see cref="T"/> in
/// <c>[0, 1]</c> along that segment.
/// </summary>
public readonly struct SpanEndpoint
{
	/// <summary>Segment index on the main outer contour (0..parentVertexCount-1).</summary>
	public int SegmentIndex { get; }

	/// <summary>Fractional position along the segment chord in [0, 1].</summary>
	public float T { get; }

	/// <summary>Resolved 2D point at (SegmentIndex, T). Set at construction.</summary>
	public PointF Position { get; }

	/// <summary>Builds a span endpoint at the given main-contour segment position.</summary>
	/// <param name="segmentIndex">Parent-param segment index in <c>[0, parentVertexCount)</c>.</param>
	/// <param name="t">Fractional position along segment, clamped to [0, 1].</param>
	/// <param name="position">Resolved 2D position at (<paramref name="segmentIndex"/>, <paramref name="t"/>).</param>
	public SpanEndpoint(int segmentIndex, float t, PointF position)
	{
		SegmentIndex = segmentIndex;
		// Example: 1.3 becomes 1 and -0.2 becomes 0. NaN passes both comparisons unchanged.
		// Position is stored as given and is not recomputed from the clamped T.
		T = t < 0f ? 0f : (t > 1f ? 1f : t);
		Position = position;
	}
}

/// <summary>
/// One arc/split stop on the upper side of a wrap-edge chord.
/// Either an existing wrap vertex projected onto the main contour or a
/// synthesized break point.
/// </summary>
public readonly struct SpanStop
{
	/// <summary>
	/// Existing wrap vertex projected onto the main contour. Null for
	/// synthesized stops.
	/// </summary>
	public Vertex ExistingVertex { get; }

	/// <summary>Parent-param segment index of this stop in the main contour.</summary>
	public int SegmentIndex { get; }

	/// <summary>Fractional position along the segment in [0, 1].</summary>
	public float T { get; }

	/// <summary>Resolved 2D position of the stop.</summary>
	public PointF Position { get; }

	/// <summary>
	/// True iff this stop wraps an existing wrap vertex. False for
	/// synthesized break stops.
	/// </summary>
	public bool IsExistingVertex => ExistingVertex != null;

	/// <summary>Builds a stop, optionally wrapping an existing wrap vertex.</summary>
	/// <param name="existingVertex">Optional existing wrap vertex.</param>
	/// <param name="segmentIndex">Parent-param segment index on the main contour.</param>
	/// <param name="t">Fractional position along the segment in [0, 1].</param>
	/// <param name="position">Resolved 2D position of the stop.</param>
	public SpanStop(Vertex existingVertex, int segmentIndex, float t, PointF position)
	{
		ExistingVertex = existingVertex;
		SegmentIndex = segmentIndex;
		// Unlike SpanEndpoint, T is stored without clamping.
		T = t;
		Position = position;
	}
}
