using Clipper2Lib;
using PartsDesignControl.Command;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;

namespace PartsDesignControl.Operation.Font
{
    /// <summary>
    /// Renders text as outline entities. Each entity is added to the world and selected, and the
    /// selection is grouped at the end. Input is either a TextRenderParameters bag or legacy
    /// positional arguments.
    /// </summary>
    public class OperationRenderString : Operation
    {
        public OperationRenderString()
            : base()
        {

        }
        
        public override Operation NewInstance()
        {
            return new OperationRenderString();
        }

        /// <summary>
        /// A parameter bag in args[0] wins over any further arguments. Otherwise at least three
        /// positional arguments are required.
        /// </summary>
        public override Operation.OperationType Execute(params object[] args)
        {
         
            // New path: a TextRenderParameters bag carries every advanced flag.
            if (args.Length >= 1 && args[0] is TextRenderParameters params_)
            {
                return ExecuteWithParameters(params_);
            }

            if (args.Length < 3)
            {
                throw new InvalidOperationParametersException();
            }
            // Legacy path: (string, FontFamily, float, ...) positional args.
            return ExecuteLegacy(args);
        }

        /// <summary>
        /// Renders a text outline from the parameter bag. Builds the raw per-character glyph path,
        /// applies skew and the selected path shape, optionally mirrors and welds it, then hands
        /// the result to the single unified entity builder.
        /// </summary>
        internal Operation.OperationType ExecuteWithParameters(TextRenderParameters p)
        {
            // Blank text or a missing family returns before anything is unselected or grouped.
            if (string.IsNullOrWhiteSpace(p.Text) || p.FontFamily == null)
            {
                return Operation.OperationType.OneTimeOperation;
            }

            Selection textElements = new Selection();
            NestedCommandCommand ncc = new NestedCommandCommand();

            // The selection starts empty here. AddToDrawing selects each new entity, and
            // FinalizeGroup runs last.
            OperationUnSelectAll unSelect = new OperationUnSelectAll();
            unSelect.Initialize(GetMouse(), GetWorld());
            unSelect.Execute();

            // Resolve the requested style against the family; fall back to whatever is available.
            int resolvedStyle = ResolveFontStyle(p.FontFamily, p.Style);
            // -100 means the family offers no usable style, so nothing is drawn or grouped.
            if (resolvedStyle < 0)
            {
                return Operation.OperationType.OneTimeOperation;
            }

            // The em size that yields the requested capital height.
            float emSizeInches = TextPathBuilder.ComputeEmSizeForCapHeight(
                p.FontFamily, resolvedStyle, p.FontHeightInches);

            // Case transform.
            string renderText;
            switch (p.CaseTransform)
            {
                case CaseTransform.Upper: renderText = p.Text.ToUpperInvariant(); break;
                case CaseTransform.Lower: renderText = p.Text.ToLowerInvariant(); break;
                case CaseTransform.Title:
                    // Lower-casing first means all-capital words are title-cased too, since
                    // ToTitleCase leaves those as they are. The current culture is used.
                    renderText = System.Globalization.CultureInfo.CurrentCulture.TextInfo
                        .ToTitleCase(p.Text.ToLowerInvariant());
                    break;
                default: renderText = p.Text; break;
            }

            // Per-character layout: each glyph gets its own position, honoring tracking,
            // line spacing, word spacing, vertical text and character width.
            GraphicsPath rawPath;
            GraphicsPath artworkPath;
            rawPath = TextPathBuilder.BuildPerCharacterPath(
                renderText,
                p.FontFamily,
                resolvedStyle,
                emSizeInches,
                p.Location,
                p.TrackingPercent,
                p.LineSpacingPercent,
                p.WordSpacingPercent,
                p.VerticalText,
                p.CharacterWidthPercent);

            // The using disposes the raw path on every exit. artworkPath is a different path and
            // is disposed on its own.
            using (GraphicsPath ownedRaw = rawPath)
            {
                // An empty layout still reaches FinalizeGroup, unlike the blank-text return above.
                if (ownedRaw == null || ownedRaw.PointCount == 0)
                {
                    FinalizeGroup();
                    return Operation.OperationType.OneTimeOperation;
                }

                // Skew: shear the outline along X so straight text becomes italic. Applied to the
                // raw glyph path before the path shape so the lean compounds with it.
                if (p.SkewAngle != 0f)
                {
                    // The shear gives x' = x + y·tan(a) and y' = y. At 12°, tan is about 0.2126,
                    // so a point 1 inch off y = 0 shifts about 0.21 inch in x.
                    float tanA = (float)Math.Tan((double)p.SkewAngle * Math.PI / 180.0);
                    using (var shear = new Matrix(1f, 0f, tanA, 1f, 0f, 0f))
                    {
                        ownedRaw.Transform(shear);
                    }
                }

                // ArcText is honoured only when PathShape is None.
                if (p.PathShape == TextPathShape.Arc ||
                    (p.PathShape == TextPathShape.None && p.ArcText))
                {
                    artworkPath = ApplyArcTransform(ownedRaw, p.ArcRadiusInches, p.ArcConvexUp, p.VerticalText);
                }
                else if (p.PathShape == TextPathShape.Wave)
                {
                    artworkPath = ApplyWaveTransform(ownedRaw, p.WaveAmplitudeInches, p.WaveLengthInches, p.VerticalText);
                }
                else if (p.PathShape == TextPathShape.Ellipse)
                {
                    artworkPath = ApplyEllipseTransform(ownedRaw, p.EllipseRadiusXInches, p.EllipseRadiusYInches, p.ArcConvexUp, p.VerticalText);
                }
                else if (p.PathShape == TextPathShape.Bridge)
                {
                    artworkPath = ApplyBridgeTransform(ownedRaw, p.BridgeHeightInches, p.ArcConvexUp, p.VerticalText);
                }
                else if (p.PathShape == TextPathShape.Slant)
                {
                    artworkPath = ApplySlantTransform(ownedRaw, p.SlantAngle, p.VerticalText);
                }
                else
                {
                    // No deformation — the per-character layout path IS the artwork path.
                    artworkPath = (GraphicsPath)ownedRaw.Clone();
                }

                // Mirror horizontally about the center of the outline.
                if (p.MirrorHorizontal)
                {
                    // Bounds are taken after shaping, so the shaped outline flips about its own
                    // centre. Example: X = 2 and width 4 give cx = 4, and x = 2 maps to 6.
                    RectangleF mirrorBounds = artworkPath.GetBounds();
                    float mirrorCenterX = mirrorBounds.X + mirrorBounds.Width / 2f;
                    // Matrix(-1, 0, 0, 1, 2*cx, 0): x' = -x + 2cx, y' = y.
                    // Mirrors across the vertical line x = cx.
                    using (var mirrorMatrix = new Matrix(-1f, 0f, 0f, 1f, 2f * mirrorCenterX, 0f))
                    {
                        artworkPath.Transform(mirrorMatrix);
                    }
                }

                // Weld overlapping segments with a Clipper union before decomposing.
                if (p.WeldOverlapping)
                {
                    // WeldPath always returns a new path, even on failure, so the old one can be
                    // disposed and replaced.
                    GraphicsPath welded = WeldPath(artworkPath);
                    artworkPath.Dispose();
                    artworkPath = welded;
                }

                // Decompose the (possibly transformed) outline into editable entities.
                GraphicsPathToEntities(artworkPath, textElements, ncc);

                // Weeding box is computed AFTER the transform so its bounds wrap the warped shape.
                if (p.AddWeedingBox)
                {
                    RectangleF weedBounds = artworkPath.GetBounds();
                    float effectiveMargin = p.WeedingBoxMarginInches;
                    CreateWeedingBox(weedBounds, effectiveMargin, textElements, ncc);
                }

                // Weeding lines at each \n line boundary inside the box.
                if (p.AddWeedingLines)
                {
                    RectangleF weedLinesBounds = artworkPath.GetBounds();
                    // Without a weeding box, the lines extend 0.1 beyond the bounds on each side.
                    float lineMargin = p.AddWeedingBox ? p.WeedingBoxMarginInches : 0.1f;
                    CreateWeedingLines(weedLinesBounds, lineMargin, renderText, emSizeInches, p.LineSpacingPercent, p.Location, p.WeedingLineDir, textElements, ncc);
                }

                if (p.AddStencilBridges)
                {
                    ApplyStencilBridges(textElements, p.BridgeWidthInches);
                }

                // Disposed only after the weeding shapes have read its bounds.
                artworkPath.Dispose();

                FinalizeGroup();

                return Operation.OperationType.OneTimeOperation;
            }
        }

        /// <summary>
        /// Wraps the outline around a circular arc of the given radius. Each point keeps its
        /// offset from the baseline as a radial offset, so glyph thickness is preserved. Vertical
        /// text wraps along Y instead of X.
        /// </summary>
        private GraphicsPath ApplyArcTransform(
            GraphicsPath sourcePath, float arcRadiusInches, bool convexUp, bool isVertical = false)
        {
            if (sourcePath == null || sourcePath.PointCount == 0)
            {
                return new GraphicsPath();
            }

            // The work is done on a flattened clone. Flattening leaves only line points, so each
            // point can be mapped on its own, and the source is left untouched.
            GraphicsPath flat = (GraphicsPath)sourcePath.Clone();
            // Tighter flatness (0.005) so the curved arc positions are denser.
            flat.Flatten(new Matrix(), 0.005f);

            RectangleF bounds = flat.GetBounds();
            // The radius is at least 0.1, so W / R stays finite.
            float R = Math.Max(arcRadiusInches, 0.1f);
            PointF[] src = flat.PathPoints;
            byte[] types = flat.PathTypes;
            PointF[] dest = new PointF[src.Length];

            // Vertical text bends along its height, with the roles of X and Y swapped relative to
            // the horizontal branch.
            if (isVertical)
            {
                // TRUE circular preserving radial thickness
                float H = bounds.Height;
                float cy = bounds.Y + bounds.Height / 2f;
                
                // The circle center lies beyond the text
                float cx = convexUp ? bounds.Right + R : bounds.Left - R;
                
                const float MAX_ANGLE = 6.126106f; // ~351 degrees
                // Same angle rule as the horizontal branch, using the height instead of the width.
                float totalAngle = Math.Min(H / R, MAX_ANGLE);

                for (int i = 0; i < src.Length; i++)
                {
                    float distFromTop = src[i].Y - bounds.Top;
                    // tBlend runs from 0 at the top to 1 at the bottom. The 0.001 floor keeps
                    // zero-height text from dividing by zero.
                    float tBlend = distFromTop / Math.Max(H, 0.001f);
                    
                    float outAngle;
                    if (convexUp)
                    {
                        // Centered at pi (180 deg)
                        outAngle = (float)(Math.PI + totalAngle / 2.0 - tBlend * totalAngle);
                        
                        // The right edge lies on radius R, with the centre to its right, and
                        // points farther left get a larger radius.
                        float rOffset = bounds.Right - src[i].X; 
                        float r = R + rOffset;
                        
                        dest[i] = new PointF(
                            cx + r * (float)Math.Cos(outAngle),
                            cy + r * (float)Math.Sin(outAngle)
                        );
                    }
                    else
                    {
                        // Centered at 0 deg
                        outAngle = (float)(-totalAngle / 2.0 + tBlend * totalAngle);
                        
                        // The left edge lies on radius R, with the centre to its left, and points
                        // farther right get a larger radius.
                        float rOffset = src[i].X - bounds.Left;
                        float r = R + rOffset;
                        
                        dest[i] = new PointF(
                            cx + r * (float)Math.Cos(outAngle),
                            cy + r * (float)Math.Sin(outAngle)
                        );
                    }
                }
            }
            else
            {
                // TRUE circular preserving radial thickness
                float W = bounds.Width;
                float cx = bounds.X + bounds.Width / 2f;
                
                // The circle center lies beyond the text
                float cy = convexUp ? bounds.Bottom + R : bounds.Top - R;
                
                const float MAX_ANGLE = 6.126106f; // ~351 degrees
                // The angle is the width laid along the circle at radius R, capped below a full
                // turn so a gap stays between the ends. Example: W = 3 and R = 2 give 1.5 rad,
                // about 86°.
                float totalAngle = Math.Min(W / R, MAX_ANGLE);

                for (int i = 0; i < src.Length; i++)
                {
                    float distFromLeft = src[i].X - bounds.Left;
                    float tBlend = distFromLeft / Math.Max(W, 0.001f);
                    
                    float outAngle;
                    if (convexUp)
                    {
                        // Centered at -pi/2 (270 deg)
                        outAngle = (float)(-Math.PI / 2.0 - totalAngle / 2.0 + tBlend * totalAngle);
                        
                        // Distance from the bottom edge becomes extra radius. The bottom edge lies
                        // on radius R and the top lies H farther out, so glyph height is kept.
                        float rOffset = bounds.Bottom - src[i].Y; 
                        float r = R + rOffset;
                        
                        dest[i] = new PointF(
                            cx + r * (float)Math.Cos(outAngle),
                            cy + r * (float)Math.Sin(outAngle)
                        );
                    }
                    else
                    {
                        // Centered at pi/2 (90 deg)
                        outAngle = (float)(Math.PI / 2.0 + totalAngle / 2.0 - tBlend * totalAngle);
                        
                        // The top edge lies on radius R, with the centre above the text, and the
                        // bottom lies H farther out.
                        float rOffset = src[i].Y - bounds.Top;
                        float r = R + rOffset;
                        
                        dest[i] = new PointF(
                            cx + r * (float)Math.Cos(outAngle),
                            cy + r * (float)Math.Sin(outAngle)
                        );
                    }
                }
            }

            // The point types are reused as they are, so figure starts and close flags survive the
            // mapping.
            GraphicsPath result = new GraphicsPath(dest, types, FillMode.Winding);
            flat.Dispose();
            return result;
        }

        /// <summary>
        /// Unions every overlapping segment of a text path into one composite shape, so shared
        /// edges dissolve while holes stay holes. The path is flattened and converted to integer
        /// polygons (1e-4 scale) before clipping.
        /// </summary>
        internal GraphicsPath WeldPath(GraphicsPath sourcePath)
        {
            if (sourcePath == null || sourcePath.PointCount == 0)
            {
                return new GraphicsPath();
            }

            try
            {
                GraphicsPath flat = (GraphicsPath)sourcePath.Clone();
                // Flattened with a tolerance of 2e-3, since the union takes polygons only.
                flat.Flatten(new Matrix(), 2e-3f);

                Paths64 subjPaths = new Paths64();
                Path64 currentPath = new Path64();

                var points = flat.PathPoints;
                var types = flat.PathTypes;

                for (int i = 0; i < points.Length; i++)
                {
                    // The low three bits give the point type, and bit 0x80 closes a figure. Each
                    // figure becomes one Path64.
                    byte type = (byte)(types[i] & 0x07);
                    bool closeFlag = (types[i] & 0x80) != 0;

                    // Start of a new figure
                    if (type == (byte)PathPointType.Start && currentPath.Count > 0)
                    {
                        subjPaths.Add(currentPath);
                        currentPath = new Path64();
                    }

                    // Scaled by 10000 to integers, and the cast truncates: 1.23456 becomes 12345.
                    // Detail below 0.0001 is lost.
                    currentPath.Add(new Point64((long)(points[i].X * 10000.0), (long)(points[i].Y * 10000.0)));

                    if (closeFlag && currentPath.Count > 0)
                    {
                        subjPaths.Add(currentPath);
                        currentPath = new Path64();
                    }
                }

                if (currentPath.Count > 0)
                {
                    subjPaths.Add(currentPath);
                }

                flat.Dispose();

                // If there is nothing to clip, or the union yields nothing, a clone of the
                // unwelded path is returned.
                if (subjPaths.Count == 0)
                {
                    return (GraphicsPath)sourcePath.Clone();
                }

                // Non-zero union merges overlapping segments while counters stay distinct.
                Paths64 fused = Clipper.Union(subjPaths, FillRule.NonZero);

                if (fused.Count == 0)
                {
                    return (GraphicsPath)sourcePath.Clone();
                }

                // Winding fill keeps the counter-wound holes from the union as holes.
                GraphicsPath result = new GraphicsPath(FillMode.Winding);
                foreach (Path64 path64 in fused)
                {
                    // Results with fewer than three points enclose no area and are dropped.
                    if (path64.Count >= 3)
                    {
                        PointF[] polyPoints = path64.Select(p =>
                            new PointF((float)(p.X / 10000.0), (float)(p.Y / 10000.0))).ToArray();
                        result.AddPolygon(polyPoints);
                    }
                }

                return result;
            }
            catch
            {
                // On math failure fall back to the unwelded path.
                return (GraphicsPath)sourcePath.Clone();
            }
        }

        /// <summary>
        /// Font style resolution: use the requested style if available, else fall back
        /// through Regular → Bold → Italic and return the first that exists. Returns
        /// a negative sentinel (-100) if the family offers none of them.
        /// </summary>
        private int ResolveFontStyle(FontFamily ff, FontStyle requestedStyle)
        {
            // A requested style the family lacks falls back to Regular first, then Bold, then
            // Italic.
            if (ff.IsStyleAvailable(requestedStyle)) return (int)requestedStyle;
            if (ff.IsStyleAvailable(FontStyle.Regular)) return (int)FontStyle.Regular;
            if (ff.IsStyleAvailable(FontStyle.Bold)) return (int)FontStyle.Bold;
            if (ff.IsStyleAvailable(FontStyle.Italic)) return (int)FontStyle.Italic;
            return -100;
        }

        /// <summary>
        /// Legacy positional-args render path. Preserved so any caller still driving
        /// OperationRenderString with (string, FontFamily, float[, PointF[, …]]) keeps working;
        /// the new parameter-bag path is <see cref="ExecuteWithParameters"/>. Output goes through
        /// the same unified GraphicsPathToEntities builder.
        /// </summary>
        private Operation.OperationType ExecuteLegacy(object[] args)
        {
            Selection textElements = new Selection();
            NestedCommandCommand ncc = new NestedCommandCommand();

            OperationUnSelectAll unSelect = new OperationUnSelectAll();
            unSelect.Initialize(GetMouse(), GetWorld());
            unSelect.Execute();

            // The arguments are [0] text, [1] FontFamily and [2] height as a float. [3] is never
            // read. [4] is read as a PointF pen position only when exactly five arguments are
            // given; otherwise the pen starts at (10, 10).
            string text = (string)args[0];
            // Blank text draws nothing but still reaches FinalizeGroup.
            if (text != null && text.Trim().Length > 0)
            {
                float fontHeight = (float)args[2];
                using (GraphicsPath gp = new GraphicsPath())
                {
                    FontFamily ff = (FontFamily)args[1];
                    // This path never takes a requested style. It uses Regular, then Bold, then
                    // Italic.
                    int fontStyle = GetFontStyle(ff);
                    if (fontStyle < 0)
                    {
                        return Operation.OperationType.OneTimeOperation;
                    }
                    PointF penPosition = args.Length == 5
                        ? (PointF)args[4]
                        : new PointF(10, 10);
                    // The height is scaled by 1.25 to get the em size. A height of 0.8 gives an em
                    // of 1.0.
                    gp.AddString(text, ff, fontStyle, fontHeight * 1.25f, penPosition, StringFormat.GenericDefault);
                    GraphicsPathToEntities(gp, textElements, ncc);
                }
            }

            FinalizeGroup();
            return Operation.OperationType.OneTimeOperation;
        }

        /// <summary>
        /// Unified GraphicsPath decomposition. Walks the path's point-type array, starts a new
        /// Entity on every PathPointType.Start, accumulates lines and Bézier groups, and applies
        /// the "MajY - point.Y" flip so glyphs land right-side-up in Entity space.
        /// </summary>
        internal void GraphicsPathToEntities(GraphicsPath gp, Selection textElements, NestedCommandCommand ncc)
        {
            if (gp == null || gp.PointCount == 0)
            {
                return;
            }

            RectangleF majBounds = gp.GetBounds();
            // MajY = Top + Bottom, so MajY - Y mirrors about the mid-height and keeps the same
            // bounds. Example: Y from 2 to 5 gives MajY 7, so 2 maps to 5 and 5 maps to 2.
            float MajY = majBounds.Y + majBounds.Bottom;
            PointF[] points = gp.PathPoints;
            byte[] types = gp.PathTypes;

            // The path is already placed where it belongs, so the flip uses MajY directly and no
            // scaling/penOffset is required.
            float scalingFactor = 1f;
            float penOffsetX = 0f;
            float penOffsetY = 0f;

            float TX(int idx) { return points[idx].X * scalingFactor + penOffsetX; }
            float TY(int idx) { return (MajY - points[idx].Y) * scalingFactor + penOffsetY; }

            Entity e = new Entity(GetSettings());
            int startVIndex = 0;
            // curveIndex is the last on-curve point, where the next line or curve starts.
            int curveIndex = 0;
            // Counts Bezier points, and every third one completes a cubic.
            int groupCounter = 0;
            // Set at each Start. It is cleared after the first line vertex or the first completed
            // curve.
            bool needsFirstVertex = true;
            bool autoCloseEmitted = false;   // subpath already closed by its CloseSubpath flag

            for (int i = 0; i < points.Length; i++)
            {
                // Start of a new subpath — save any pending entity, begin a fresh one.
                if ((types[i] & (byte)PathPointType.PathTypeMask) == (byte)PathPointType.Start)
                {
                    groupCounter = 0;
                    needsFirstVertex = true;
                    // A later Start closes and stores the previous subpath before a new entity
                    // begins. At i = 0 nothing is pending.
                    if (i > 0)
                    {
                        // A subpath closed by its CloseSubpath flag already has its closing vertex.
                        if (!autoCloseEmitted)
                        {
                            AddClosingVertex(e, TX(startVIndex), TY(startVIndex));
                        }
                        ClosePath(e, textElements, ncc);
                        e = new Entity(GetSettings());
                    }
                    autoCloseEmitted = false;
                    curveIndex = i;
                    startVIndex = i;
                }

                // Line segment.
                if ((types[i] & (byte)PathPointType.PathTypeMask) == (byte)PathPointType.Line)
                {
                    groupCounter = 0;
                    // The Start point is not emitted when met. It is added here, just before the
                    // first line, as a vertex with no ingress.
                    if (needsFirstVertex)
                    {
                        Vertex first = new Vertex(e, TX(curveIndex), TY(curveIndex));
                        first.IngressType = VertexType.None;
                        first.EgressType = VertexType.Line;
                        e.myVerticies.AddAndPreserve(first);
                        needsFirstVertex = false;
                    }
                    Vertex v = new Vertex(e, TX(i), TY(i));
                    v.IngressType = VertexType.Line;
                    v.EgressType = VertexType.Line;
                    e.myVerticies.AddAndPreserve(v);

                    // A close flag adds the return to the start right away. autoCloseEmitted then
                    // stops the next Start or the end from adding a second one.
                    if ((types[i] & (byte)PathPointType.CloseSubpath) == (byte)PathPointType.CloseSubpath)
                    {
                        AddClosingVertex(e, TX(startVIndex), TY(startVIndex));
                        autoCloseEmitted = true;
                    }
                    curveIndex = i;
                }

                // Bézier control point — 3 in a row define one cubic segment.
                if ((types[i] & (byte)PathPointType.PathTypeMask) == (byte)PathPointType.Bezier)
                {
                    groupCounter++;
                    // Points i-2 and i-1 are the control points and i is the end point. The
                    // segment starts at curveIndex.
                    if (groupCounter == 3)
                    {
                        PointF c0 = new PointF(TX(curveIndex), TY(curveIndex));
                        PointF c1 = new PointF(TX(i - 2), TY(i - 2));
                        PointF c2 = new PointF(TX(i - 1), TY(i - 1));
                        PointF c3 = new PointF(TX(i), TY(i));
                        e.AddCurve(c0, c1, c2, c3);
                        curveIndex = i;
                        groupCounter = 0;
                        needsFirstVertex = false;
                    }

                    // A close flag can also sit on the last Bezier point, and the closing vertex
                    // then follows that curve.
                    if ((types[i] & (byte)PathPointType.CloseSubpath) == (byte)PathPointType.CloseSubpath)
                    {
                        AddClosingVertex(e, TX(startVIndex), TY(startVIndex));
                        autoCloseEmitted = true;
                    }
                }
            }

            // The last subpath has no Start after it, so it is closed and stored here.
            if (!autoCloseEmitted)
            {
                AddClosingVertex(e, TX(startVIndex), TY(startVIndex));
            }
            ClosePath(e, textElements, ncc);
        }

        /// <summary>
        /// Appends the subpath's closing vertex. A curved egress of the last vertex is carried
        /// onto the closing vertex so a curved return segment is preserved, and the head vertex
        /// gets a line ingress if it has none.
        /// </summary>
        internal void AddClosingVertex(Entity e, float closeX, float closeY)
        {
            // An entity with no vertices gets no closing vertex.
            if (e.myVerticies.Count == 0)
            {
                return;
            }

            Vertex lastV = e.myVerticies[e.myVerticies.Count - 1];
            if (lastV.EgressType == VertexType.None)
            {
                // Degenerate head vertex (single-vertex subpath): force a closing segment.
                lastV.EgressType = VertexType.Line;
            }

            Vertex closing = new Vertex(e, closeX, closeY);
            closing.IngressType = lastV.EgressType.IsCurve ? lastV.EgressType : VertexType.Line;
            closing.EgressType = VertexType.Line;
            e.myVerticies.AddAndPreserve(closing);

            Vertex startV = e.myVerticies[0];
            if (startV.IngressType == VertexType.None)
            {
                startV.IngressType = VertexType.Line;
            }
        }

        private void AddToDrawing(Entity e, NestedCommandCommand ncc)
        {
            // The add is recorded in ncc, and the entity is then made editable, coloured as
            // selected and selected.
            AddDrawingItemToDrawingCommand aditdc = new AddDrawingItemToDrawingCommand(GetWorld(), e);
            aditdc.Execute();
            ncc.AddCommand(aditdc);

            GetSettings().GetDrawing().AddEditables(new DrawingItem[] { e });
            GetSettings().GetColorizer()?.SetColor(e.GetSelectionItem(), GetSettings().GetColorizer()?.GetSelectedEntityColor() ?? Color.Red);
            GetSettings().GetDrawing().GetSelection().Add(e.GetSelectionItem(), true);
        }

        private void ClosePath(Entity e, Selection textElements, NestedCommandCommand ncc)
        {
            // The artwork layout starts where the entity layout is.
            e.ArtworkPosition = e.EntityPosition;
            textElements.Add(e.GetSelectionItem(), true);
            AddToDrawing(e, ncc);
        }

        private void FinalizeGroup()
        {
            OperationGroup op_Group = new OperationGroup();
            op_Group.Initialize(GetMouse(), GetWorld());
            op_Group.Execute();
        }

        private int GetFontStyle(FontFamily ff)
        {
            // Style mapping used by ExecuteLegacy.
            // Prefer Regular, fall back to Bold then Italic. Sentinel -100 = nothing usable in
            // the family; callers early-return OneTimeOperation when they see it.
            if (ff.IsStyleAvailable(FontStyle.Regular)) return (int)FontStyle.Regular;
            if (ff.IsStyleAvailable(FontStyle.Bold)) return (int)FontStyle.Bold;
            if (ff.IsStyleAvailable(FontStyle.Italic)) return (int)FontStyle.Italic;
            return -100;
        }

        /// <summary>
        /// Wave (sine) deformation: Y displaced by Amplitude×sin(k·x) with k = 2π/Wavelength, and
        /// the glyph's local frame tilts to the wave's slope Atan(A·k·cos(kx)) so the glyph leans
        /// with the tangent. Vertical text deforms along Y instead, displacing X.
        /// </summary>
        private GraphicsPath ApplyWaveTransform(
            GraphicsPath sourcePath, float amplitude, float wavelength, bool isVertical = false)
        {
            if (sourcePath == null || sourcePath.PointCount == 0)
            {
                return new GraphicsPath();
            }

            GraphicsPath flat = (GraphicsPath)sourcePath.Clone();
            flat.Flatten(new Matrix(), 0.002f);

            RectangleF bounds = flat.GetBounds();
            PointF[] srcPoints = flat.PathPoints;
            byte[] srcTypes = flat.PathTypes;
            PointF[] dstPoints = new PointF[srcPoints.Length];

            // k = 2π / wavelength. A wavelength of 2 gives k ≈ 3.14, one full wave every 2 inches.
            float k = (float)(2.0 * Math.PI / wavelength);

            if (isVertical)
            {
                // Deform along Y: offset X sinusoidally, rotate to tangent around Y.
                for (int i = 0; i < srcPoints.Length; i++)
                {
                    float y = srcPoints[i].Y;
                    // The phase is measured from the top edge, so the top row has no offset.
                    float offsetX = amplitude * (float)Math.Sin(k * (y - bounds.Top));
                    float angle = (float)Math.Atan(amplitude * k * Math.Cos(k * (y - bounds.Top)));
                    // endpointT is the distance from the left edge. Each point turns by the angle
                    // about the left-edge point of its row.
                    float endpointT = srcPoints[i].X - bounds.Left;
                    dstPoints[i] = new PointF(
                        srcPoints[i].X + offsetX + endpointT * ((float)Math.Cos(angle) - 1f),
                        y - endpointT * (float)Math.Sin(angle));
                }
            }
            else
            {
                // Deform along X: offset Y sinusoidally, rotate to tangent around X.
                for (int i = 0; i < srcPoints.Length; i++)
                {
                    float x = srcPoints[i].X;
                    // The phase is measured from the left edge, so the leftmost column has no
                    // offset.
                    float offsetY = amplitude * (float)Math.Sin(k * (x - bounds.Left));
                    float angle = (float)Math.Atan(amplitude * k * Math.Cos(k * (x - bounds.Left)));
                    // endpointT is the distance from the top edge. Each point turns by the slope
                    // angle about the top-edge point of its column. Example: amplitude 0.5 and k =
                    // π at the left edge give a slope of about 1.57, an angle of about 57.5°.
                    float endpointT = srcPoints[i].Y - bounds.Top;
                    dstPoints[i] = new PointF(
                        x - endpointT * (float)Math.Sin(angle),
                        srcPoints[i].Y + offsetY + endpointT * ((float)Math.Cos(angle) - 1f));
                }
            }

            // Types and fill mode come from the flattened path, so figures stay separate.
            GraphicsPath result = new GraphicsPath(dstPoints, srcTypes, flat.FillMode);
            flat.Dispose();
            return result;
        }

        /// <summary>
        /// Ellipse deformation: text wraps an ellipse (radius X horizontal, radius Y vertical),
        /// spread over an angle proportional to the text length against the ellipse perimeter.
        /// </summary>
        private GraphicsPath ApplyEllipseTransform(
            GraphicsPath sourcePath, float radiusX, float radiusY, bool convexUp, bool isVertical = false)
        {
            if (sourcePath == null || sourcePath.PointCount == 0)
            {
                return new GraphicsPath();
            }

            GraphicsPath flat = (GraphicsPath)sourcePath.Clone();
            flat.Flatten(new Matrix(), 0.002f);

            RectangleF bounds = flat.GetBounds();
            PointF[] srcPoints = flat.PathPoints;
            byte[] srcTypes = flat.PathTypes;
            PointF[] dstPoints = new PointF[srcPoints.Length];

            if (isVertical)
            {
                float H = bounds.Height;
                float cy = bounds.Top + H / 2f;
                float cx = convexUp ? bounds.Right + radiusX : bounds.Left - radiusX;
                // An approximation of the whole ellipse perimeter; the height's share of it sets
                // the angle.
                float arcLen = (float)(Math.PI * (3f * (radiusX + radiusY)
                    - Math.Sqrt((3f * radiusX + radiusY) * (radiusX + 3f * radiusY))));
                const float MAX_ANGLE = 6.126106f;
                float totalAngle = Math.Min(H / arcLen * (float)(2.0 * Math.PI), MAX_ANGLE);

                for (int i = 0; i < srcPoints.Length; i++)
                {
                    float dist = srcPoints[i].Y - bounds.Top;
                    float t = dist / Math.Max(H, 0.001f);
                    float outAngle;
                    if (convexUp)
                    {
                        outAngle = (float)(Math.PI + totalAngle / 2.0 - t * totalAngle);
                        float rOffset = bounds.Right - srcPoints[i].X;
                        dstPoints[i] = new PointF(
                            cx + (radiusX + rOffset) * (float)Math.Cos(outAngle),
                            cy + (radiusY + rOffset) * (float)Math.Sin(outAngle));
                    }
                    else
                    {
                        outAngle = (float)(-totalAngle / 2.0 + t * totalAngle);
                        float rOffset = srcPoints[i].X - bounds.Left;
                        dstPoints[i] = new PointF(
                            cx + (radiusX + rOffset) * (float)Math.Cos(outAngle),
                            cy + (radiusY + rOffset) * (float)Math.Sin(outAngle));
                    }
                }
            }
            else
            {
                float W = bounds.Width;
                float cx = bounds.Left + W / 2f;
                // The centre lies radiusY beyond the text edge, as in the arc transform.
                float cy = convexUp ? bounds.Bottom + radiusY : bounds.Top - radiusY;
                // An approximation of the whole ellipse perimeter, with the width's share of it
                // giving the angle. Example: both radii 2 give 4π, and W = 3 gives 1.5 rad, the
                // same as the circular arc.
                float arcLen = (float)(Math.PI * (3f * (radiusX + radiusY)
                    - Math.Sqrt((3f * radiusX + radiusY) * (radiusX + 3f * radiusY))));
                const float MAX_ANGLE = 6.126106f;
                float totalAngle = Math.Min(W / arcLen * (float)(2.0 * Math.PI), MAX_ANGLE);

                for (int i = 0; i < srcPoints.Length; i++)
                {
                    float dist = srcPoints[i].X - bounds.Left;
                    float t = dist / Math.Max(W, 0.001f);
                    float outAngle;
                    if (convexUp)
                    {
                        outAngle = (float)(-Math.PI / 2.0 - totalAngle / 2.0 + t * totalAngle);
                        // The same offset is added to both radii, so the baseline lies on the
                        // ellipse itself.
                        float rOffset = bounds.Bottom - srcPoints[i].Y;
                        dstPoints[i] = new PointF(
                            cx + (radiusX + rOffset) * (float)Math.Cos(outAngle),
                            cy + (radiusY + rOffset) * (float)Math.Sin(outAngle));
                    }
                    else
                    {
                        outAngle = (float)(Math.PI / 2.0 + totalAngle / 2.0 - t * totalAngle);
                        float rOffset = srcPoints[i].Y - bounds.Top;
                        dstPoints[i] = new PointF(
                            cx + (radiusX + rOffset) * (float)Math.Cos(outAngle),
                            cy + (radiusY + rOffset) * (float)Math.Sin(outAngle));
                    }
                }
            }

            GraphicsPath result = new GraphicsPath(dstPoints, srcTypes, flat.FillMode);
            flat.Dispose();
            return result;
        }

        /// <summary>
        /// Bridge deformation: text climbs to a peak at the middle and descends (inverse V).
        /// Horizontal: Y displaced by BridgeHeight×(1−|2t−1|) with the glyph frame tilting to the
        /// V-slope. Vertical bridge: text flows top→bottom and arcs through a horizontal peak —
        /// X displaced instead. ConvexUp flips which way the V points.
        /// </summary>
        private GraphicsPath ApplyBridgeTransform(
            GraphicsPath sourcePath, float bridgeHeight, bool convexUp, bool isVertical = false)
        {
            if (sourcePath == null || sourcePath.PointCount == 0)
            {
                return new GraphicsPath();
            }

            GraphicsPath flat = (GraphicsPath)sourcePath.Clone();
            flat.Flatten(new Matrix(), 0.002f);

            RectangleF bounds = flat.GetBounds();
            PointF[] srcPoints = flat.PathPoints;
            byte[] srcTypes = flat.PathTypes;
            PointF[] dstPoints = new PointF[srcPoints.Length];

            if (isVertical)
            {
                // Text flows top→bottom, peak in the middle (X displacement).
                float H = bounds.Height;
                // Same slope rule as the horizontal branch, using half the height.
                float deltaX = (float)Math.Atan2(bridgeHeight, H / 2f);
                for (int i = 0; i < srcPoints.Length; i++)
                {
                    float t = (srcPoints[i].Y - bounds.Top) / Math.Max(H, 0.001f);
                    float v = 1f - Math.Abs(2f * t - 1f);
                    float offsetX = bridgeHeight * v * (convexUp ? 1f : -1f);
                    float sign = (t < 0.5f ? 1f : -1f) * (convexUp ? 1f : -1f);
                    float angle = deltaX * sign;
                    float endpointT = srcPoints[i].X - bounds.Left;
                    dstPoints[i] = new PointF(
                        srcPoints[i].X + offsetX + endpointT * ((float)Math.Cos(angle) - 1f),
                        srcPoints[i].Y - endpointT * (float)Math.Sin(angle));
                }
            }
            else
            {
                // Text flows left→right, peak in the middle (Y displacement).
                float W = bounds.Width;
                // deltaY is the slope of each half of the V: rise bridgeHeight over half the
                // width. Example: height 1 and width 4 give atan(0.5), about 26.6°.
                float deltaY = (float)Math.Atan2(bridgeHeight, W / 2f);
                for (int i = 0; i < srcPoints.Length; i++)
                {
                    float t = (srcPoints[i].X - bounds.Left) / Math.Max(W, 0.001f);
                    // v is 0 at both ends and 1 in the middle. t = 0.25 gives 0.5.
                    float v = 1f - Math.Abs(2f * t - 1f);
                    float offsetY = bridgeHeight * v * (convexUp ? -1f : 1f);
                    // The tilt changes sign at the middle, so each half leans along its own side
                    // of the V.
                    float sign = (t < 0.5f ? 1f : -1f) * (convexUp ? -1f : 1f);
                    float angle = deltaY * sign;
                    float endpointT = srcPoints[i].Y - bounds.Top;
                    dstPoints[i] = new PointF(
                        srcPoints[i].X - endpointT * (float)Math.Sin(angle),
                        srcPoints[i].Y + offsetY + endpointT * ((float)Math.Cos(angle) - 1f));
                }
            }

            GraphicsPath result = new GraphicsPath(dstPoints, srcTypes, flat.FillMode);
            flat.Dispose();
            return result;
        }

        private GraphicsPath ApplySlantTransform(GraphicsPath sourcePath, float slantAngleDegrees, bool isVertical = false)
        {
            if (sourcePath == null || sourcePath.PointCount == 0)
            {
                return new GraphicsPath();
            }

            // Both the offset and the tilt use this angle.
            float rad = slantAngleDegrees * (float)Math.PI / 180.0f;

            GraphicsPath flat = (GraphicsPath)sourcePath.Clone();
            flat.Flatten(new Matrix(), 0.002f);

            RectangleF bounds = flat.GetBounds();
            PointF[] srcPoints = flat.PathPoints;
            byte[] srcTypes = flat.PathTypes;
            PointF[] dstPoints = new PointF[srcPoints.Length];

            if (isVertical)
            {
                float cy = bounds.Top + bounds.Height / 2.0f;
                for (int i = 0; i < srcPoints.Length; i++)
                {
                    float absY = srcPoints[i].Y - cy;
                    // The offset grows from the centre row, so the middle stays put.
                    float offsetX = (float)Math.Tan(rad) * absY;
                    float dx = srcPoints[i].X - bounds.Left;
                    dstPoints[i] = new PointF(
                        srcPoints[i].X + offsetX + dx * ((float)Math.Cos(rad) - 1f),
                        srcPoints[i].Y - dx * (float)Math.Sin(rad));
                }
            }
            else
            {
                float cx = bounds.Left + bounds.Width / 2.0f;
                for (int i = 0; i < srcPoints.Length; i++)
                {
                    float absX = srcPoints[i].X - cx;
                    // The offset grows from the centre column, so the middle stays put. Example:
                    // 30° with width 4 moves the ends by ±1.15.
                    float offsetY = (float)Math.Tan(rad) * absX;
                    // dy is the distance below the top edge. Each point turns by the angle about
                    // the top-edge point of its column.
                    float dy = srcPoints[i].Y - bounds.Top;
                    dstPoints[i] = new PointF(
                        srcPoints[i].X - dy * (float)Math.Sin(rad),
                        srcPoints[i].Y + offsetY + dy * ((float)Math.Cos(rad) - 1f));
                }
            }

            GraphicsPath result = new GraphicsPath(dstPoints, srcTypes, flat.FillMode);
            flat.Dispose();
            return result;
        }



        /// <summary>
        /// Emits a rectangular weeding box around the (post-transform) text bounds, grown by
        /// the given margin on every side.
        /// </summary>
        private void CreateWeedingBox(RectangleF bounds, float margin, Selection textElements, NestedCommandCommand ncc)
        {
            // Same MajY flip as GraphicsPathToEntities over the same bounds, so the box lines up
            // with the flipped text.
            float MajY = bounds.Y + bounds.Bottom;
            float left = bounds.Left - margin;
            float right = bounds.Right + margin;
            float top = bounds.Top - margin;
            float bottom = bounds.Bottom + margin;

            Entity e = new Entity(GetSettings());
            e.AddVertex(new Vertex(e, left, MajY - top));
            e.AddVertex(new Vertex(e, right, MajY - top));
            e.AddVertex(new Vertex(e, right, MajY - bottom));
            e.AddVertex(new Vertex(e, left, MajY - bottom));
            e.AddVertex(new Vertex(e, left, MajY - top));   // back to the first corner

            ClosePath(e, textElements, ncc);
        }

        /// <summary>
        /// Emits one horizontal weeding line per `\n` line boundary inside the bounds, and a
        /// vertical line through the center when requested. Lines span the bounds grown by the
        /// margin.
        /// </summary>
        private void CreateWeedingLines(RectangleF bounds, float margin, string text, float emSize,
            float lineSpacingPercent, PointF location, WeedingLineDirection direction,
            Selection textElements, NestedCommandCommand ncc)
        {
            float MajY = bounds.Y + bounds.Bottom;
            float left = bounds.Left - margin;
            float right = bounds.Right + margin;
            float top = bounds.Top - margin;
            float bottom = bounds.Bottom + margin;
            // Line height = em × 1.2 × spacing. An em of 1.0 at 100% gives 1.2.
            float lineHeightInches = emSize * 1.2f * (lineSpacingPercent / 100f);

            // Counts the '\n' characters: three lines of text give two interior boundaries, and
            // one line gives none.
            int numTextLines = text.Split('\n').Length - 1;

            // Horizontal lines at every interior line boundary.
            if (direction == WeedingLineDirection.Horizontal || direction == WeedingLineDirection.Both)
            {
                for (int lineIdx = 1; lineIdx <= numTextLines; lineIdx++)
                {
                    // Each boundary sits 10% of a line height above the next line's top, measured
                    // from the unshaped location. Example: location Y 0 and line height 1.2 give
                    // 1.08. Lines outside the text bounds are skipped.
                    float lineY = location.Y + lineIdx * lineHeightInches - lineHeightInches * 0.1f;
                    if (lineY > bounds.Top && lineY < bounds.Bottom)
                    {
                        Entity lineEntity = new Entity(GetSettings());
                        lineEntity.AddVertex(new Vertex(lineEntity, left, MajY - lineY));
                        lineEntity.AddVertex(new Vertex(lineEntity, right, MajY - lineY));
                        ClosePath(lineEntity, textElements, ncc);
                    }
                }
            }

            // Vertical separator for Vertical or Both — at the bounds center, spanning them.
            if (direction == WeedingLineDirection.Vertical || direction == WeedingLineDirection.Both)
            {
                // X is the centre of the bounds without margin, while the line spans the
                // margin-grown top and bottom.
                float vertX = (bounds.Left + bounds.Right) / 2f;
                Entity vertEntity = new Entity(GetSettings());
                vertEntity.AddVertex(new Vertex(vertEntity, vertX, MajY - top));
                vertEntity.AddVertex(new Vertex(vertEntity, vertX, MajY - bottom));
                ClosePath(vertEntity, textElements, ncc);
            }
        }

        /// <summary>
        /// Stencil bridges; currently leaves the rendered entities unchanged.
        /// </summary>
        private void ApplyStencilBridges(Selection textElements, float bridgeWidth)
        {
        }

        public override string GetName()
        {
            return "Render String";
        }
    }
}
