/*
 * Hit-tests, draws and measures an entity whose outline is a vertex list, and rounds its sharp
 * corners. Each outline pass walks a fresh EntitySegments built from myVerticies, this and mCache,
 * so segments follow vertex order. A point hit test checks control points (when shown), then
 * vertices, then the nearest segment, then the filled interior. Draw runs per DrawMode and does
 * the fill, the coverage label or the outline, with colours from the settings' colorizer.
 * GetCompleteEntityPath supplies the GraphicsPath used for drawing, bounds and interior tests.
 * RadiusEdges splits curves around acute curve-to-curve corners, and FilletCorners hands listed
 * corners to FilletCornersCore.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using static PartsDesignControl.DrawingItems.DirectionArrow;
using PartsDesignControl.Tessellation;


namespace PartsDesignControl
{
	public partial class Entity : DrawingItem, VertexParent, ICloneable
	{
		/// <summary>
		/// Returns a list with at most one item: the selection item of the first vertex, in list
		/// order, whose own HitTest is non-null. The returned hit object is only used as a null
		/// check.
		/// </summary>
		private SelectionItemList VertexHitTest(VertexList vl, float x, float y)
		{
			SelectionItemList hits = new SelectionItemList();
			foreach (Vertex v in vl)
			{
				SelectionItem s;
				if ((s=v.HitTest(x,y))!=null)
				{
					hits.Add(v.GetSelectionItem());
					// Stopping at the first hit means an earlier vertex wins over a later one that
					// overlaps it.
					break;
				}
			}
			return hits;
		}

		/// <summary>
		/// A segment is selected only when both its start and end vertex positions lie inside r.
		/// Control points and the drawn path are not tested.
		/// </summary>
		private SelectionItemList SegmentHitTest(System.Drawing.RectangleF r)
		{
			SelectionItemList hits = new SelectionItemList();
			foreach (EntitySegment es in new EntitySegments(myVerticies, this, mCache))
			{
				if ((r.Contains(es.StartVertex.Position) == true) &&(r.Contains(es.EndVertex.Position) == true))
				{
					hits.Add(es.GetSelectionItem());
				}
			}
			return hits;
		}

		/// <summary>
		/// Among the segments whose HitTest accepts the point, keeps the one with the smallest
		/// squared distance. Because the comparison is strict, the earlier segment wins a tie, and
		/// the list is empty when no segment accepts the point.
		/// </summary>
		private SelectionItemList SegmentHitTest(float x, float y)
		{
			SelectionItemList hits = new SelectionItemList();
			float closestDistance = float.MaxValue;
			EntitySegment closest = null;
			foreach (EntitySegment es in new EntitySegments(myVerticies, this, mCache))
			{
				SelectionItem s;
				if ((s=es.HitTest(mSettings, x,y))!=null)
				{
					float distance = es.GetDistanceSquaredToPoint(x,y, mSettings);

					if (distance < closestDistance)
					{
						closestDistance = distance;
						closest = es;
					}
				}
			}
			if (closest != null)
			{
				hits.Add(closest.GetSelectionItem());
			}
			return hits;
		}

		/// <summary>
		/// The outline counts as hit only when the entity's whole bounding rectangle lies inside r.
		/// Partial overlap is a miss.
		/// </summary>
		public override bool HitTestOutLine(RectangleF r)
		{
			return r.Contains(GetBoundingRectangle());
		}

        /// <summary>
        /// Calculates the shortest distance from a point to a line segment.
        /// </summary>
        /// <param name="point">The point to measure from</param>
        /// <param name="lineStart">Start of the line segment</param>
        /// <param name="lineEnd">End of the line segment</param>
        /// <returns>The squared distance from the point to the nearest point on the line segment</returns>
        private float DistanceSquaredToLineSegment(PointF point, PointF lineStart, PointF lineEnd)
        {
            float dx = lineEnd.X - lineStart.X;
            float dy = lineEnd.Y - lineStart.Y;

            // Working with the squared length avoids a square root, and it is the divisor that
            // turns the dot product into the fraction t along the segment.
            float lenSq = dx * dx + dy * dy;

            // If line segment is actually a point, return distance to that point
            if (lenSq < 0.0001f)
            {
                float ddx = point.X - lineStart.X;
                float ddy = point.Y - lineStart.Y;
                // Near-zero-length segments are treated as a point, which also avoids dividing by
                // a tiny lenSq.
                return ddx * ddx + ddy * ddy;
            }

            // Calculate the projection of the point onto the line
            float t = ((point.X - lineStart.X) * dx + (point.Y - lineStart.Y) * dy) / lenSq;

            // Clamp t to [0, 1] to stay within line segment
            t = Math.Max(0f, Math.Min(1f, t));

            // Calculate the closest point on the line segment
            float closestX = lineStart.X + t * dx;
            float closestY = lineStart.Y + t * dy;

            // Return squared distance to closest point
            float distX = point.X - closestX;
            float distY = point.Y - closestY;

            // Example with segment (0,0)-(10,0): point (5,3) gives t = 50/100 = 0.5, closest
            // (5,0), result 9. Point (-4,3) gives t = -0.4, which clamps to 0, closest (0,0),
            // result 16 + 9 = 25.
            return distX * distX + distY * distY;
        }

        /// <summary>
        /// Returns true on the first segment that passes, not on the nearest one. A point is tested
        /// first against a padded box and only then against the exact distance or the segment's own
        /// HitTest.
        /// </summary>
        public override bool HitTestOutLine(float x, float y)
		{
			// Calculate petal thickness (10 pixels) in entity coordinates
			// This will remain 10 pixels at any zoom level
			const int petalThicknessPixels = 10;
			// Dividing the pixel count by zoom times ScreenToWorldFactor gives the tolerance in
			// entity units. For example, if that product is 5, the tolerance is 10 / 5 = 2 units
			// and its square is 4.
			float petalThickness = petalThicknessPixels / (mSettings.GetZoom() * PartsDesignControl.ScreenToWorldFactor);
			float petalThicknessSquared = petalThickness * petalThickness;

			PointF hitPoint = new PointF(x, y);

			foreach (EntitySegment es in new EntitySegments(myVerticies, this, mCache))
			{
				PointF p1 = es.StartVertex.Position;
				PointF p2 = es.EndVertex.Position;

				// Calculate bounding box padded by petal thickness
				float minX, maxX, minY, maxY;

				// The wider box is used only when both control points exist. A curve egress type
				// without them falls back to the endpoint-only box.
				if (es.StartVertex.EgressType.IsCurve && es.StartVertex.EgressControlPoint != null &&
					es.EndVertex.IngressControlPoint != null)
				{
					PointF cp1 = es.StartVertex.EgressControlPoint.Position;
					PointF cp2 = es.EndVertex.IngressControlPoint.Position;

					// For curves, include the control points, since the curve lies within its control polygon.
					minX = Math.Min(Math.Min(p1.X, p2.X), Math.Min(cp1.X, cp2.X)) - petalThickness;
					maxX = Math.Max(Math.Max(p1.X, p2.X), Math.Max(cp1.X, cp2.X)) + petalThickness;
					minY = Math.Min(Math.Min(p1.Y, p2.Y), Math.Min(cp1.Y, cp2.Y)) - petalThickness;
					maxY = Math.Max(Math.Max(p1.Y, p2.Y), Math.Max(cp1.Y, cp2.Y)) + petalThickness;
				}
				else
				{
					// Make sure we don't miss segment slightly above or below dependent on
					// drawn width of outline on left or right.
					minX = Math.Min(p1.X, p2.X) - petalThickness;
					maxX = Math.Max(p1.X, p2.X) + petalThickness;
					minY = Math.Min(p1.Y, p2.Y) - petalThickness;
					maxY = Math.Max(p1.Y, p2.Y) + petalThickness;
				}

				// Check if point is within the padded bounding box
				if (hitPoint.X < minX || hitPoint.X > maxX || hitPoint.Y < minY || hitPoint.Y > maxY)
					continue;

				// For lines: use the distance to the line segment
				if (es.StartVertex.EgressType == VertexType.Line)
				{
					// Calculate distance from point to line segment (not infinite line)
					float distSquared = DistanceSquaredToLineSegment(hitPoint, p1, p2);

					// Only VertexType.Line uses this geometric distance, with the boundary counted
					// as a hit. Every other egress type goes to es.HitTest and its own tolerance.
					if (distSquared <= petalThicknessSquared)
						return true;
				}
				else
				{
					// For curved segments, use the original HitTest
					if (es.HitTest(mSettings, x, y) != null)
						return true;
				}
			}
			// Also returned when the entity has no segments.
			return false;
		}

		/// <summary>
		/// Returns float.MaxValue when there are no segments, so callers comparing distances never
		/// pick an empty entity.
		/// </summary>
		public float GetMinDistanceSquaredToOutline(float x, float y)
		{
			float closestDistance = float.MaxValue;
			foreach (EntitySegment es in new EntitySegments(myVerticies, this, mCache))
			{
				float curDistance = es.GetDistanceSquaredToPoint(x, y, mSettings);
				if (curDistance < closestDistance) closestDistance = curDistance;
			}
			return closestDistance;
		}

		public bool DEBUG_HitTest(float x, float y)
		{
			using Pen pen = new Pen(Color.Black, Math.Max(20f / mSettings.GetZoom(), 10f));
			using GraphicsPath path = GetCompleteEntityPath();

			using Matrix scaleMatrix = new Matrix(PartsDesignControl.ScreenToWorldFactor, 0, 0, PartsDesignControl.ScreenToWorldFactor, 0, 0);
			// The path and the test point are scaled by the same factor, so the interior test is
			// equivalent to testing in entity coordinates.
			path.Transform(scaleMatrix);
			return path.IsVisible(x * PartsDesignControl.ScreenToWorldFactor, y * PartsDesignControl.ScreenToWorldFactor);
		}

		/// <summary>
		/// Vertices come first, then segments lying fully inside rect. Control points are not
		/// included in a rectangle selection.
		/// </summary>
		public override SelectionItemList HitTest(RectangleF rect)
		{
			SelectionItemList results = new SelectionItemList();
			SelectionItemList curhits = VertexHitTest(myVerticies, rect);
			results.AddRange(curhits);

			curhits = SegmentHitTest(rect);
			results.AddRange(curhits);

			return results;
		}

		/// <summary>
		/// The first stage that finds anything wins: control points, then vertices, then the
		/// nearest segment, then the interior. So a vertex sitting on a segment is selected rather
		/// than the segment.
		/// </summary>
		public override SelectionItem HitTest(float x, float y)
		{
			SelectionItemList curhits = null;
			// Control points can only be picked while they are being displayed.
			if (mSettings.IsDrawingMode(DrawingModes.DisplayControlPoints))
			{
				curhits = VertexHitTest(mControlPoints,x,y);
				if (curhits.Count > 0) return curhits[0];
			}

			curhits = VertexHitTest(myVerticies,x,y);
			if (curhits.Count > 0) return curhits[0];

			curhits = SegmentHitTest(x,y);
			if (curhits.Count > 0) return curhits[0];

			using GraphicsPath clonedpath = GetCompleteEntityPath();
			using Matrix scaleMatrix = new Matrix(PartsDesignControl.ScreenToWorldFactor, 0, 0, PartsDesignControl.ScreenToWorldFactor, 0, 0);
			clonedpath.Transform(scaleMatrix);

			// A click inside the closed path selects the whole entity. The path and point are
			// scaled alike, as in DEBUG_HitTest.
			return clonedpath.IsVisible(x * PartsDesignControl.ScreenToWorldFactor, y * PartsDesignControl.ScreenToWorldFactor) ? GetSelectionItem() : null;
		}

		/// <summary>
		/// Returns the first segment whose hit test accepts both given vertex positions, or null if
		/// none does.
		/// </summary>
		public SelectionItem SegmentHitTest(Vertex vStart, Vertex vEnd)
		{
			foreach (EntitySegment es in new EntitySegments(myVerticies, this, mCache))
			{
				if (es.HitTest(mSettings, vStart.Position.X, vStart.Position.Y) != null)
				{
					if (es.HitTest(mSettings, vEnd.Position.X, vEnd.Position.Y) != null)
					{
						return es.GetSelectionItem();
					}
				}
			}
			return null;
		}

		public override void Draw(DrawingSettings d, Graphics g, DrawMode drawMode)
		{
			// A label pass with both coverage-label modes off has nothing to draw.
			if (drawMode == DrawMode.LabelOnly
				&& !d.IsDrawingMode(DrawingModes.DisplayCoverageLabels)
				&& !d.IsDrawingMode(DrawingModes.DisplayCoverageAbbreviations))
			{
				return;
			}

			using GraphicsPath path = GetCompleteEntityPath();

			// Culling: the path bounds are inflated by twice the vertex size so vertex markers
			// near the edge are not cut. For example, a vertex size of 3 widens each side by 6. An
			// empty clip rectangle skips culling.
			RectangleF clipBounds = g.ClipBounds;
			if (!clipBounds.IsEmpty)
			{
				RectangleF pathBounds = path.GetBounds();
				float inflateAmount = d.GetVertexSize() * 2;
				pathBounds.Inflate(inflateAmount, inflateAmount);
				if (!clipBounds.IntersectsWith(pathBounds))
					return;
			}

			float lineWidth = d.GetLineWidth();
			// Entities not shown in artwork are drawn only when hidden entities are displayed.
			if (DisplayInArtwork || d.IsDrawingMode(DrawingModes.DisplayHiddenEntities))
			{
				//draw fill
				if (drawMode == DrawMode.PhysicalOnly)
				{
					// With no colorizer, both sides of the colour comparison are null and compare
					// equal. Such an entity therefore takes this first branch and is filled with
					// white.
					if (d.IsDrawingMode(DrawingModes.FillEntities)
						|| d.GetColorizer()?.GetColor(GetSelectionItem()) == d.GetColorizer()?.GetCanvasBackgroundColor())
					{
						// Winding fills overlapping subpaths instead of leaving alternate regions
						// as holes.
						path.FillMode = FillMode.Winding;
						using SolidBrush myBrush = new SolidBrush(d.GetColorizer()?.GetEntityFillColor() ?? Color.White);
						g.FillPath(myBrush, path);
					}
					else if (AppByte3 == (byte)1)
					{
						// This branch reads the colorizer from mSettings, not from d.
						path.FillMode = FillMode.Winding;
						using SolidBrush myBrush = new SolidBrush(mSettings.GetColorizer()
							?.GetColor(GetSelectionItem()) ?? Color.Black);
						g.FillPath(myBrush, path);
					}
					else
					{
						//artwork mode
						if (d.GetArtworkLayoutMode() == PositionTransformMode.Artwork)
						{
							path.FillMode = FillMode.Winding;
							using SolidBrush myBrush = new SolidBrush(d.GetColorizer()?.GetCanvasBackgroundColor() ?? Color.White);
							g.FillPath(myBrush, path);
						}
					}
				}

				// The label is drawn only in the LabelOnly pass.
				if (drawMode == DrawMode.LabelOnly
					&& (d.IsDrawingMode(DrawingModes.DisplayCoverageLabels)
					|| d.IsDrawingMode(DrawingModes.DisplayCoverageAbbreviations)))
				{
					//draw this entity's coverage label
					float fontSize = (d.GetColorizer()?.GetCoverageLabelFontSize() ?? 10) * (1f / d.GetZoom());
					// Dividing by zoom keeps the on-screen size constant; a size of 10 at zoom 2
					// gives 5. UnScaledFonts overrides this with 1.
					if (mSettings.IsDrawingMode(DrawingModes.UnScaledFonts))
					{
						fontSize = 1;
					}
					// A zero zoom makes the size infinite, and Font rejects sizes that are not
					// positive finite numbers, so 1 is used instead.
					if (fontSize <= 0 || float.IsInfinity(fontSize) || float.IsNaN(fontSize))
					{
						fontSize = 1;
					}

					using Font font = new("Arial", fontSize);
					string label = d.GetDrawing().GetLabel(this);
					if (!string.IsNullOrEmpty(label))
					{
						using Matrix m = new();
						// The transform is saved so it can be restored after the flip. Otherwise
						// everything drawn afterwards would stay mirrored.
						Matrix originalTransform = g.Transform;

						// Flipping Y means every label coordinate must be negated, as
						// labelLocation does.
						m.Scale(1, -1);
						g.MultiplyTransform(m);

						RectangleF boundingBox = path.GetBounds();
						// The location is the centre of the bounds with Y negated. For example,
						// Left 0, Width 4, Bottom 8, Height 6 gives (2, -5).
						PointF labelLocation = new(boundingBox.Left + boundingBox.Width / 2,
							-(boundingBox.Bottom - boundingBox.Height / 2));
						string fallbackString = d.GetEntityFallbackLabel(this);
						// A label counts as the automatic fallback only when it equals the
						// fallback string after trailing whitespace is trimmed.
						bool labelIsAutoFallback = fallbackString != null
							&& label.TrimEnd() == fallbackString;

						using StringFormat sf = new();
						if (labelIsAutoFallback)
						{
							// Program-generated fallback labels anchor to the polygon's top-left corner.
							sf.Alignment = StringAlignment.Near;
							sf.LineAlignment = StringAlignment.Near;
							labelLocation = new PointF(boundingBox.Left, -boundingBox.Bottom);
						}
						else
						{
							sf.Alignment = StringAlignment.Center;
							sf.LineAlignment = StringAlignment.Center;
						}

						using SolidBrush textfill = new(d.GetColorizer()?.GetCoverageLabelColor() ?? Color.Blue);
						g.DrawString(label, font, textfill, labelLocation.X, labelLocation.Y, sf);

						// Restores the saved transform so later drawing is not mirrored.
						g.Transform = originalTransform;
					}
				}

				if (drawMode == DrawMode.PhysicalOnly)
				{
					//draw outline
					using Pen normalpen = new(d.GetColorizer()?.GetEntityOutlineColor() ?? Color.Black, lineWidth);
					normalpen.StartCap = LineCap.Round;
					normalpen.EndCap = LineCap.Round;
					normalpen.LineJoin = LineJoin.Round;

					Colorizer colorizer = mSettings.GetColorizer();
					bool guideLayoutMode = GuideEntity;
					bool artworkModeVisibility = !DisplayInArtwork;
					// Guide entities get no outline, vertices or control points in Artwork layout
					// mode. This return ends Draw after any fill already done.
					if (guideLayoutMode == true && d.GetArtworkLayoutMode() == PositionTransformMode.Artwork)
						return;
					Color entityColor = colorizer?.GetColor(GetSelectionItem()) ?? Color.Black;
					Color canvasBackgroundColor = colorizer?.GetBasicColor() ?? Color.Black;
					Color vertexColor = colorizer?.GetVertexColor() ?? Color.Black;
					// sameBasicColor means the entity's colour cannot be told apart from the basic
					// or vertex colour, which switches on the hidden colour and segment marking
					// below.
					bool sameBasicColor = (entityColor == canvasBackgroundColor || entityColor == vertexColor);

					// Check if segment markings feature is enabled
					bool displaySegmentMarkings = d.IsDrawingMode(DrawingModes.DisplaySegmentMarkings);

					bool drawverts = mSettings.IsDrawingMode(DrawingModes.DisplayVerticies);
					bool drawcontrolpoints = mSettings.IsDrawingMode(DrawingModes.DisplayControlPoints);
					bool drawpasteback = mSettings.IsDrawingMode(DrawingModes.DisplayPasteBackVertices);

					// Guide entities show vertices and control points under the paste-back mode
					// instead of the normal display modes.
					bool showverticies = guideLayoutMode == true ? drawpasteback : drawverts;
					bool showcontrolpoints = guideLayoutMode == true ? drawpasteback : drawcontrolpoints;

					Color basecolororiginal = guideLayoutMode == true
						? colorizer?.GetGuideEntityColor() ?? Color.Green
						: Color.Green;

					Color basecolor = sameBasicColor && artworkModeVisibility
						? colorizer?.GetHiddenColor() ?? Color.LightGray
						: Color.LightGray;

					Color hood = Color.Green;
					Color wrapoutward = Color.Blue;
					Color wrapinward = Color.Red;
					Color prewrapped = Color.Purple;
					Color buttseam = Color.FromArgb(194, 66, 245);

					// The colorizer's marking palette replaces the defaults only when markings are
					// enabled and the entity colour is indistinguishable.
					bool isSegmentMarking = displaySegmentMarkings && sameBasicColor;
					if (isSegmentMarking)
					{
						hood = colorizer?.GetHoodMarkColor() ?? Color.Green;
						wrapoutward = colorizer?.GetOutwardEdgeMarkColor() ?? Color.Blue;
						wrapinward = colorizer?.GetInwardEdgeMarkColor() ?? Color.Red;
						prewrapped = colorizer?.GetPrewrappedEdgeColor() ?? Color.Purple;
						buttseam = colorizer?.GetButtSeamEdgeMarkColor() ?? Color.FromArgb(194, 66, 245);
					}

					// Priority: guide colour, then the hidden colour for indistinguishable
					// entities not in artwork, then the entity's own colour.
					Color workingColor;
					if (guideLayoutMode == true)
					{
						workingColor = basecolororiginal;
					}
					else if (sameBasicColor == true & artworkModeVisibility)
					{
						workingColor = basecolor;
					}
					else
					{
						workingColor = entityColor;
					}
					foreach (EntitySegment es in new EntitySegments(myVerticies, this, mCache))
					{
						// Reset on every segment because the previous segment may have changed the
						// pen colour.
						normalpen.Color = workingColor;

						if (guideLayoutMode == false)
						{
							Color segmentcolor = colorizer?.GetColor(es.GetSelectionItem()) ?? Color.Black;
							// A segment with its own distinct colour overrides the marking
							// colours.
							if (segmentcolor != entityColor & sameBasicColor == true)
							{
								normalpen.Color = segmentcolor;
							}
							// Use vertex types to determine segment type and color (when feature is enabled)
							else if (isSegmentMarking)
							{
								// A segment is classed by the egress type of its start vertex.
								// Types not listed keep workingColor.
								VertexType segmentType = es.GetStartVertex().EgressType;
								if (segmentType == VertexType.CurveHood)
								{
									normalpen.Color = hood;
								}
								else if (segmentType == VertexType.CurveWrapOutward || segmentType == VertexType.LineOutward)
								{
									normalpen.Color = wrapoutward;
								}
								else if (segmentType == VertexType.CurveWrapInward)
								{
									normalpen.Color = wrapinward;
								}
								else if (segmentType == VertexType.PreWrappedCurvedEdge)
								{
									normalpen.Color = prewrapped;
								}
								else if (segmentType == VertexType.ButtSeam)
								{
									normalpen.Color = buttseam;
								}
							}
						}

						es.Draw(g, normalpen);
					}

					if (guideLayoutMode == true)
					{
						// Segment colouring may have changed the pen, so guide entities reset it
						// before drawing vertices.
						normalpen.Color = basecolororiginal;
					}
					foreach (Vertex v in myVerticies)
					{
						// Arrow end vertices are drawn even when vertex display is off.
						if (v is ArrowEndVertex || showverticies == true)
						{
							if (guideLayoutMode == false)
							{
								normalpen.Color = colorizer?.GetColor(v.GetSelectionItem()) ?? Color.Black;
							}
							v.Draw(d, g, normalpen);
						}
					}

					if (showcontrolpoints == true)
					{
						if (mControlPoints.Count > 0)
						{
							if (guideLayoutMode == true)
							{
								normalpen.Color = basecolororiginal;
							}

							foreach (Vertex v in mControlPoints)
							{
								if (guideLayoutMode == false)
								{
									normalpen.Color = colorizer?.GetColor(v.GetSelectionItem()) ?? Color.Black;
								}
								v.Draw(d, g, normalpen);
							}
						}
					}
				}
			}
		}

		public bool GuideEntity { get; set; }

		public int? GuideSourceUniqueId { get; set; }

		/// <summary>
		/// Flattening with the tolerance turns the curves into line segments, so the bounds come
		/// from points on the outline. ultraPrecise halves the tolerance.
		/// </summary>
		public override RectangleF GetBoundingRectangle(bool ultraPrecise)
		{
			using GraphicsPath path = GetCompleteEntityPath();
			using (Matrix m = new Matrix())
			{
				float tolerance = ultraPrecise ? 5e-4f : 1e-3f;
				path.Flatten(m, tolerance);
				return path.GetBounds(m);
			}
		}

		/// <summary>
		/// The path is scaled by 100 and the point by the matching factor from ScalePointF, so the
		/// containment result is unchanged.
		/// </summary>
		public bool IsInComplexPolygon(PointF testPoint)
		{
			using GraphicsPath path = GetCompleteEntityPath();
			using Matrix m = new Matrix();
			m.Scale(100, 100);
			path.Transform(m);
			return path.IsVisible(ScalePointF(testPoint, 1));
		}

		private PointF ScalePointF(PointF point, int decimalPlaces)
		{
			// The factor is 10 raised to twice decimalPlaces. With 1 it is 100, so (0.5, 0.25)
			// becomes (50, 25), matching the path's Scale(100, 100).
			float ten = (float)Math.Pow(10, decimalPlaces * 2);
			return new PointF(point.X * ten, point.Y * ten);
		}

		/// <summary>
		/// Builds a new path on each call by having every segment append itself. Callers own the
		/// result and must dispose it.
		/// </summary>
		public GraphicsPath GetCompleteEntityPath()
		{
			GraphicsPath path = new GraphicsPath();
			foreach (EntitySegment es in new EntitySegments(myVerticies, this, mCache))
			{
				es.Draw(path);
			}
			return path;
		}

		public ICollection GetTransformablePoints()
		{
			// Returns the live vertex list itself, so transforming these points moves the entity.
			return myVerticies;
		}

		public override bool IsEntity()
		{
			return true;
		}

		public Vertex GetVertexByCoordinates(float x, float y)
		{
			// Uses exact float equality and returns the first vertex that matches. A position off
			// by any rounding is not found.
			foreach (Vertex v in myVerticies)
			{
				if (v.Position.X == x)
				{
					if (v.Position.Y == y)
					{
						return v;
					}
				}
			}
			return null;
		}

		public int GetVertexPhysicalPosition(Vertex v)
		{
			 return myVerticies.IndexOf(v);
		}

		public void RemoveFirst()
		{
			myVerticies.RemoveAt(0);
		}

		public void RemoveLast()
		{
			myVerticies.RemoveAt(myVerticies.Count - 1);
		}

        /// <summary>
        /// Splits the curve at t and measures from the split point (the end of the first piece) to
        /// comparison. It moves t by 0.001 in TSign's direction until that distance is at most
        /// 0.25. For example, baseT 0.95 with TSign 1 tries 0.95, then 0.951, and so on.
        /// </summary>
        private Curve[] FindAcceptablySmallCurves(Curve originalCurve, PointF comparison, float baseT, int TSign)
        {
            float distance = 0;
            float curPoint = baseT; // this is the proportion of t that will be sought at.
            Curve[] results = null;
            do
            {
                results = originalCurve.Split(curPoint);
                distance = (float)Math.Sqrt((Math.Pow(comparison.X - results[0].X4, 2) + (Math.Pow(comparison.Y - results[0].Y4, 2))));
                curPoint = curPoint + (TSign * 0.001f); // this is the amount to increase/decrease t by incase the distance falls outside of acceptable boundaries
            } while (distance > 0.25f); //exit loop when the new edge starting vertex is within x distance from the actual vertex.
            return results;
        }

		private List<Vertex> GetVerticiesToRadius()
		{
            List<Vertex> result = new List<Vertex>();

            foreach (Vertex v in myVerticies)
            {
                // Only vertices with curves on both sides are checked. The corner angle is taken
                // at the vertex between its two control points, using the law of cosines.
                if (v.IngressType.IsCurve && v.EgressType.IsCurve)
                {
                    double a = Distance(v.Position, v.EgressControlPoint.Position);
                    double b = Distance(v.Position, v.IngressControlPoint.Position);
                    double c = Distance(v.EgressControlPoint.Position, v.IngressControlPoint.Position);

                    double denominator = 2 * b * a;
                    // A control point sitting on the vertex gives a zero side, which would divide
                    // by zero, so such vertices are skipped.
                    if (denominator < 1e-10) continue;

                    double cosineV = (((b * b + a * a) - c * c) / denominator);
                    cosineV = Math.Max(-1, Math.Min(1, cosineV));   // guard NaN against float imprecision

                    double vertASin = Math.Acos(cosineV);

                    // convert to degrees
                    vertASin = (vertASin * (180 / Math.PI));

                    // Example of the test: a = b = 1 and c = √2 give cos 0, which is 90°, so the
                    // vertex is selected. c = 2 gives cos -1, which is 180°, so it is not.
                    if (vertASin < 120)
                    {
                        result.Add(v);
                    }
                }
            }
            return result;
		}

	// for the radius feature
	public void RadiusEdges()
		{
			// create a list of edges that fit the criteria
			List<Vertex> radiusVerticies = GetVerticiesToRadius();

			int edgessuccessfullyradiused = 0;

			// foreach element in the list look for v-1 and v+1 to see if there are any edges near them
			foreach (Vertex v in radiusVerticies)
			{
				Vertex prevVert = GetPreviousVertex(v);
				Vertex nextVert = GetNextVertex(v);

				Vertex prevNew = null, nextNew = null;

				// Neighbours within 0.25 of the corner are already close enough, so no split is
				// made on that side.
				if (Distance(v.Position, prevVert.Position) > 0.25f)
				{
					var curve = new Curve(prevVert.Position, prevVert.EgressControlPoint.Position, v.IngressControlPoint.Position, v.Position);

					// Searching upward from t = 0.95 places the new vertex on the curve just
					// before the corner, within 0.25 of it.
					Curve[] curveLHS = FindAcceptablySmallCurves(curve, v.Position, 0.95f, 1);
					// create a new edge by creating a new vertex before v
					prevNew = new Vertex(this, curveLHS[0].X4, curveLHS[0].Y4); //dest
					prevNew.IngressType = prevVert.EgressType;
					prevNew.EgressType = v.IngressType;
					prevNew.IngressControlPoint.Position = new PointF(curveLHS[0].X3, curveLHS[0].Y3);
					prevNew.EgressControlPoint.Position = new PointF(curveLHS[1].X2, curveLHS[1].Y2);

					//need to update prev's egress control point so that the new v will be properly rad'ed
					prevVert.EgressControlPoint.Position = new PointF(curveLHS[0].X2, curveLHS[0].Y2);

					InsertVertexAndPreserve(prevVert, prevNew);
				}

				// find a similar edge after v
				if (Distance(v.Position, nextVert.Position) > 0.25f)
				{
					var curve = new Curve(v.Position, v.EgressControlPoint.Position, nextVert.IngressControlPoint.Position, nextVert.Position);

					// On this side t starts at 0.1 and decreases, so the split point moves back
					// toward v until it is within 0.25 of it.
					Curve[] curveRHS = FindAcceptablySmallCurves(curve, v.Position, 0.1f, -1);
					// create a new edge by creating a new vertex after v
					nextNew = new Vertex(this, curveRHS[0].X4, curveRHS[0].Y4); //dest
					nextNew.IngressType = v.EgressType;
					nextNew.EgressType = nextVert.IngressType;
					nextNew.IngressControlPoint.Position = new PointF(curveRHS[0].X3, curveRHS[0].Y3);
					nextNew.EgressControlPoint.Position = new PointF(curveRHS[1].X2, curveRHS[1].Y2);

					//need to update next's ingress control point so that the new v will be properly rad'ed
					nextVert.IngressControlPoint.Position = new PointF(curveRHS[1].X3, curveRHS[1].Y3);

					InsertVertexAndPreserve(v, nextNew);
				}

				// if prev or next is a hood, set necessary points for proper seam detection.
				if (v.EgressType == VertexType.CurveHood || v.IngressType == VertexType.CurveHood)
				{
					// Carrying the hood type onto the new vertices keeps hood segments marked once
					// v is removed.
					if (nextNew != null)
					{
						nextNew.IngressType = VertexType.CurveHood;
						if (v.EgressType == VertexType.CurveHood) nextNew.EgressType = VertexType.CurveHood;
					}
					if (prevNew != null) prevNew.EgressType = VertexType.CurveHood;
				}

				// set the control points in a rational thought out way.
				Vertex setCPprev = prevNew == null ? prevVert : prevNew;
				Vertex setCPnext = nextNew == null ? nextVert : nextNew;

				// Both control points are limited to three times the gap between the new
				// endpoints, with a minimum of 5. For example, a 0.4 gap gives max(1.2, 5) = 5.
				float max = Math.Max(Distance(setCPprev.Position, setCPnext.Position) * 3, 5);

				ConstrainControlPointDistance(setCPprev.EgressControlPoint, setCPprev.Position, max);
				ConstrainControlPointDistance(setCPnext.IngressControlPoint, setCPnext.Position, max);

				// delete the radiused corner vertex
				if (PDCDebugConditions.IsConditionSet("DoNotDeleteRadiusVerticies") == false)
				{
					// Removing v joins the two new vertices, or the original neighbours where no
					// split was made, by one segment, which forms the rounded corner.
					DeleteVertexWithoutRecalculating(v);
				}

				edgessuccessfullyradiused++;
			}
		}

		// Diagnostic trace used by FilletCorners. Conditional method — the call
		// sites compile to nothing in Release builds.
		[System.Diagnostics.Conditional("DEBUG")]
		private static void FilletTrace(string message)
		{
			// A second gate: even in debug builds, the FILLET_TRACE flag must be on for anything
			// to be written.
			if (!FILLET_TRACE) return;
			System.Diagnostics.Debug.WriteLine(message);
		}

		public List<(int, string)> FilletCorners(float radiusInches, List<int> vertexIndices = null, bool isAuto = false)
		{
			// Applies one radius to the given corners. vertexIndices and isAuto are passed
			// through, with no per-corner radii.
			return FilletCornersCore(radiusInches, vertexIndices, isAuto, null);
		}

		// Fillets each listed corner with its own radius; indices outside the vertex list are ignored.
		public List<(int, string)> FilletCorners(List<(int, float)> corners)
		{
			if (corners == null || corners.Count == 0)
			{
				return new List<(int, string)>();
			}

			List<int> indices = new List<int>();
			Dictionary<Vertex, float> radii = new Dictionary<Vertex, float>();
			// Out-of-range indices are dropped. Radii are keyed by the Vertex object, and a
			// repeated index adds another index entry while the last radius listed wins.
			foreach ((int vertexIndex, float radius) in corners)
			{
				if (vertexIndex >= 0 && vertexIndex < myVerticies.Count)
				{
					indices.Add(vertexIndex);
					radii[myVerticies[vertexIndex]] = radius;
				}
			}

			if (indices.Count == 0)
			{
				return new List<(int, string)>();
			}
			// The uniform radius is passed as 0, and the per-vertex values travel in radii.
			return FilletCornersCore(0f, indices, false, radii);
		}
	}
}
