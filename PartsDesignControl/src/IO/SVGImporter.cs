/*
 * Reads an SVG document with XDocument and builds one matrix from its width, height and viewBox
 * into drawing inches with y up. The element tree is then walked depth first, and each element's
 * transform is composed onto its parent's. Each shape element becomes a SkiaSharp path, is moved
 * into drawing space and split into entities by SkiaPathHelper. Entities with at least two
 * vertices are added to the drawing and made editable. The overloads fill in defaults (select all,
 * no text, no mirror) and end at the StreamReader overload.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using PartsDesignControl.DrawingPathLib.Boolean;
using SkiaSharp;

namespace PartsDesignControl.IO
{
    /// <summary>
    /// Imports the outlines of an SVG (.svg) file: its path, line, polyline, polygon, rect, circle and
    /// ellipse elements, through the transforms of their groups. The document's width and height (in, cm,
    /// mm, pt, pc or px, a px being 1/96 inch) over its viewBox give the size of a user unit; the y axis is
    /// turned up, as the drawing has it.
    /// </summary>
    public class SVGImporter : FileImporter
    {
        /// <summary>
        /// 96 user units per inch: px lengths, unitless lengths and documents without a usable
        /// viewBox or width use this scale.
        /// </summary>
        private const float PixelsPerInch = 96f;

        /// <summary>
        /// Matches a signed decimal with an optional exponent; separators are never matched, so a
        /// list such as "1,2 3" yields 1, 2 and 3.
        /// </summary>
        private static readonly Regex Number = new Regex(@"[-+]?(\d+\.?\d*|\.\d+)([eE][-+]?\d+)?");

        /// <summary>
        /// Captures each transform's name and its argument text; anything else in the attribute is
        /// ignored.
        /// </summary>
        private static readonly Regex TransformPart = new Regex(@"(matrix|translate|scale|rotate|skewX|skewY)\s*\(([^)]*)\)");

        /// <summary>Elements whose content is not drawn where it stands.</summary>
        private static readonly string[] NotRendered = { "defs", "clipPath", "mask", "marker", "pattern", "symbol", "metadata", "title", "desc" };

        /// <inheritdoc/>
        public void Open(string filename, Drawing d, DrawingSettings settings)
        {
            Open(filename, d, settings, CancellationToken.None, true, false, false);
        }

        /// <inheritdoc/>
        public void Open(string filename, Drawing d, DrawingSettings settings, CancellationToken ct)
        {
            Open(filename, d, settings, ct, true, false, false);
        }

        /// <inheritdoc/>
        public void Open(string filename, Drawing d, DrawingSettings settings, CancellationToken ct, bool selectAll)
        {
            Open(filename, d, settings, ct, selectAll, false, false);
        }

        /// <inheritdoc/>
        public void Open(string filename, Drawing d, DrawingSettings settings, CancellationToken ct, bool selectAll, bool importText)
        {
            Open(filename, d, settings, ct, selectAll, importText, false);
        }

        /// <inheritdoc/>
        public void Open(string filename, Drawing d, DrawingSettings settings, CancellationToken ct, bool selectAll, bool importText, bool flipHorizontal)
        {
            // FileShare.Read lets others read the file while it is open, and disposing the reader
            // closes the stream.
            using (StreamReader f = new StreamReader(new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read)))
            {
                Open(f, d, settings, ct, selectAll, importText, flipHorizontal);
            }
        }

        /// <inheritdoc/>
        public void Open(StreamReader f, Drawing d, DrawingSettings settings, CancellationToken ct)
        {
            Open(f, d, settings, ct, true, false, false);
        }

        /// <inheritdoc/>
        public void Open(StreamReader f, Drawing d, DrawingSettings settings, CancellationToken ct, bool selectAll, bool importText, bool flipHorizontal)
        {
            XElement root;
            try
            {
                // Only malformed XML is caught and reported here; any other failure passes to the
                // caller.
                root = XDocument.Load(f).Root;
            }
            catch (XmlException ex)
            {
                settings.NotifyUser($"Failed to open SVG file: {ex.Message}", true);
                return;
            }

            // The count is the number of entities added across the whole tree.
            int count = ImportElement(root, DocumentTransform(root, flipHorizontal), d, settings, ct);
            if (count == 0)
            {
                settings.NotifyUser("No vector paths found in this SVG file.", true);
                return;
            }

            // Runs only when at least one entity was added, since an empty import returns above.
            if (selectAll)
                settings.Execute("Select All");
        }

        /// <summary>
        /// From the document's user units (y down) to inches in the drawing (y up), mirrored left to right when asked.
        /// </summary>
        private static SKMatrix DocumentTransform(XElement svg, bool flipHorizontal)
        {
            float[] viewBox = Numbers((string)svg.Attribute("viewBox"));
            float? width = Inches((string)svg.Attribute("width"));
            float? height = Inches((string)svg.Attribute("height"));

            float minX = 0, minY = 0, unitsWide, unitsHigh;
            // The viewBox is used only with four numbers and a positive width and height;
            // otherwise the user space starts at 0,0 and spans the width and height at 96 units
            // per inch.
            if (viewBox.Length == 4 && viewBox[2] > 0 && viewBox[3] > 0)
            {
                minX = viewBox[0];
                minY = viewBox[1];
                unitsWide = viewBox[2];
                unitsHigh = viewBox[3];
            }
            else
            {
                unitsWide = (width ?? 0) * PixelsPerInch;
                unitsHigh = (height ?? 0) * PixelsPerInch;
            }

            // Inches per user unit: a width of 100mm over a viewBox 200 wide gives 3.937 / 200 ≈
            // 0.0197. Without a width the scale is 1/96, and without a height it is the x scale.
            float scaleX = width.HasValue && unitsWide > 0 ? width.Value / unitsWide : 1 / PixelsPerInch;
            float scaleY = height.HasValue && unitsHigh > 0 ? height.Value / unitsHigh : scaleX;

            // Applied to a point: shift the viewBox origin to 0,0, scale with y negated, then lift
            // by the scaled height. With viewBox 0 0 200 100 at 2in by 1in, the point (50, 25)
            // becomes (0.5, -0.25) and then (0.5, 0.75).
            SKMatrix m = SKMatrix.CreateTranslation(-minX, -minY);
            m = SKMatrix.Concat(SKMatrix.CreateScale(scaleX, -scaleY), m);
            m = SKMatrix.Concat(SKMatrix.CreateTranslation(0, unitsHigh * scaleY), m);
            if (flipHorizontal)
                m = SKMatrix.Concat(new SKMatrix(-1, 0, unitsWide * scaleX, 0, 1, 0, 0, 0, 1), m);
            return m;
        }

        private int ImportElement(XElement element, SKMatrix toDrawing, Drawing d, DrawingSettings settings, CancellationToken ct)
        {
            // Checked at each element, so a cancel throws OperationCanceledException mid-walk and
            // entities already added stay in the drawing.
            ct.ThrowIfCancellationRequested();
            // The whole subtree of such an element is skipped, its children included.
            if (NotRendered.Contains(element.Name.LocalName))
                return 0;

            // Concat(parent, own) applies the element's own transform first and then its
            // ancestors', and the result is also passed down to the children.
            SKMatrix m = SKMatrix.Concat(toDrawing, ElementTransform((string)element.Attribute("transform")));
            int count = 0;
            // The path is disposed once its entities are made; the root element and other
            // non-shapes give null, so only their children import.
            using (SKPath path = ShapePath(element))
            {
                if (path != null && !path.IsEmpty)
                {
                    path.Transform(m);
                    foreach (Entity ent in SkiaPathHelper.SkPathToEntities(path, settings, null, 2))
                    {
                        // Nulls and entities with fewer than two vertices are dropped and not
                        // counted.
                        if (ent is not null && ent.VertexCount >= 2)
                        {
                            d.Add(ent);
                            d.AddEditable(ent);
                            count++;
                        }
                    }
                }
            }

            // Children are imported after the element's own shape, in document order.
            foreach (XElement child in element.Elements())
                count += ImportElement(child, m, d, settings, ct);
            return count;
        }

        /// <summary>The outline of a shape element in its own user units, or null for any other element.</summary>
        private static SKPath ShapePath(XElement e)
        {
            // Reads the first number of an attribute, or 0 when it is missing or has no number, so
            // a circle without r gives a zero-size shape.
            float A(string name) => Numbers((string)e.Attribute(name)).FirstOrDefault();

            var path = new SKPath();
            switch (e.Name.LocalName)
            {
                case "path":
                    // The spare path is disposed because path data parses into its own SKPath;
                    // when parsing yields null, an empty path stands in, and the caller skips it.
                    path.Dispose();
                    return SKPath.ParseSvgPathData((string)e.Attribute("d") ?? "") ?? new SKPath();
                case "line":
                    path.MoveTo(A("x1"), A("y1"));
                    path.LineTo(A("x2"), A("y2"));
                    break;
                case "polyline":
                case "polygon":
                    float[] points = Numbers((string)e.Attribute("points"));
                    // Numbers are taken in pairs, and an odd trailing one is ignored: "0 0 10 0
                    // 10" gives two points.
                    for (int i = 0; i + 1 < points.Length; i += 2)
                    {
                        if (i == 0)
                            path.MoveTo(points[0], points[1]);
                        else
                            path.LineTo(points[i], points[i + 1]);
                    }
                    if (e.Name.LocalName == "polygon")
                        path.Close();
                    break;
                case "rect":
                    // rx and ry stand in for each other when one is missing, and each is capped at
                    // half the side, so rx = 30 on a 40-wide rect rounds by 20.
                    float rx = e.Attribute("rx") != null ? A("rx") : A("ry");
                    float ry = e.Attribute("ry") != null ? A("ry") : rx;
                    var rect = SKRect.Create(A("x"), A("y"), A("width"), A("height"));
                    if (rx > 0 || ry > 0)
                        path.AddRoundRect(rect, Math.Min(rx, rect.Width / 2), Math.Min(ry, rect.Height / 2));
                    else
                        path.AddRect(rect);
                    break;
                case "circle":
                    path.AddCircle(A("cx"), A("cy"), A("r"));
                    break;
                case "ellipse":
                    path.AddOval(new SKRect(A("cx") - A("rx"), A("cy") - A("ry"), A("cx") + A("rx"), A("cy") + A("ry")));
                    break;
                default:
                    // Elements that are not shapes give no outline, but their children are still
                    // walked.
                    path.Dispose();
                    return null;
            }
            return path;
        }

        /// <summary>The matrix of an SVG transform list (matrix, translate, scale, rotate, skewX, skewY), first one outermost.</summary>
        private static SKMatrix ElementTransform(string transform)
        {
            SKMatrix m = SKMatrix.Identity;
            if (string.IsNullOrEmpty(transform))
                return m;

            foreach (Match part in TransformPart.Matches(transform))
            {
                float[] v = Numbers(part.Groups[2].Value);
                // Missing arguments take SVG's defaults: scale(2) scales both axes by 2, and
                // rotate(30) turns about the origin.
                float V(int i, float otherwise) => i < v.Length ? v[i] : otherwise;
                SKMatrix t;
                switch (part.Groups[1].Value)
                {
                    case "matrix":
                        // SVG matrix(a b c d e f) maps x' = a x + c y + e and y' = b x + d y + f,
                        // so a, c and e fill the first row and b, d and f the second.
                        t = new SKMatrix(V(0, 1), V(2, 0), V(4, 0), V(1, 0), V(3, 1), V(5, 0), 0, 0, 1);
                        break;
                    case "translate":
                        t = SKMatrix.CreateTranslation(V(0, 0), V(1, 0));
                        break;
                    case "scale":
                        t = SKMatrix.CreateScale(V(0, 1), V(1, V(0, 1)));
                        break;
                    case "rotate":
                        // The optional second and third numbers are the pivot, as in rotate(angle
                        // cx cy).
                        t = SKMatrix.CreateRotationDegrees(V(0, 0), V(1, 0), V(2, 0));
                        break;
                    case "skewX":
                        // Skew angles are given in degrees, and the matrix takes their tangent.
                        t = SKMatrix.CreateSkew((float)Math.Tan(V(0, 0) * Math.PI / 180), 0);
                        break;
                    // Reached only by skewY, since the pattern admits just six names.
                    default:
                        t = SKMatrix.CreateSkew(0, (float)Math.Tan(V(0, 0) * Math.PI / 180));
                        break;
                }
                // Concat(m, t) applies t before what is already in m, so for "translate(10)
                // scale(2)" a point is scaled first and then moved, and the first listed transform
                // is outermost.
                m = SKMatrix.Concat(m, t);
            }
            return m;
        }

        private static float[] Numbers(string text)
        {
            if (string.IsNullOrEmpty(text))
                return new float[0];
            // The invariant culture keeps "." as the decimal point whatever the machine's locale.
            return Number.Matches(text).Cast<Match>()
                .Select(n => float.Parse(n.Value, NumberStyles.Float, CultureInfo.InvariantCulture))
                .ToArray();
        }

        /// <summary>A length in inches (in, cm, mm, pt, pc, px or no unit); null when missing or a percentage.</summary>
        private static float? Inches(string length)
        {
            float[] value = Numbers(length);
            // Missing, numberless or percentage lengths give null, so the caller falls back to the
            // viewBox or 1/96.
            if (value.Length == 0 || length.TrimEnd().EndsWith("%"))
                return null;

            // The unit is the text after the leading number: "210mm" gives "mm" and 210 / 25.4 ≈
            // 8.27 inches.
            string unit = length.Trim().Substring(Number.Match(length.Trim()).Length).Trim().ToLowerInvariant();
            switch (unit)
            {
                case "in": return value[0];
                case "cm": return value[0] / 2.54f;
                case "mm": return value[0] / 25.4f;
                // A point is 1/72 inch and a pica 1/6 inch; any other unit, or none, is read as
                // px.
                case "pt": return value[0] / 72f;
                case "pc": return value[0] / 6f;
                default: return value[0] / PixelsPerInch;
            }
        }
    }
}
