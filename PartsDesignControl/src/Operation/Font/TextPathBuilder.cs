using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace PartsDesignControl.Operation.Font
{
    /// <summary>
    /// Lays a text out glyph by glyph into one outline path (GDI+ glyph outlines), so that tracking, word
    /// and line spacing, character width and vertical text can be applied to each character.
    /// </summary>
    public static class TextPathBuilder
    {
        // Glyphs are laid out at this em size and scaled afterwards, so GDI+ never works with tiny fonts.
        private const float REFERENCE_EM = 100f;

        /// <summary>The em size at which the capital letters of the font are capHeightInches high.</summary>
        public static float ComputeEmSizeForCapHeight(System.Drawing.FontFamily ff, int style, float capHeightInches)
        {
            // The capital height is taken from the outline of "H", measured once at the reference
            // em and then scaled linearly.
            using (GraphicsPath capital = new GraphicsPath())
            {
                capital.AddString("H", ff, style, REFERENCE_EM, PointF.Empty, StringFormat.GenericTypographic);
                float height = capital.GetBounds().Height;
                if (height <= 0f)
                {
                    // A font that draws no outline for "H" gives an empty bound, so the cell
                    // ascent as a share of the em is used instead.
                    height = REFERENCE_EM * ff.GetCellAscent((FontStyle)style) / ff.GetEmHeight((FontStyle)style);
                }
                // Example: an "H" 70 units tall at em 100 and a cap height of 1 inch give an em
                // size of 100 / 70 ≈ 1.43 inches.
                return capHeightInches * REFERENCE_EM / height;
            }
        }

        /// <summary>
        /// The outline of the text with its first line's top left corner at location. Lines (split at '\n')
        /// are 1.2 em apart times lineSpacingPercent; tracking adds a percentage of the em after each
        /// character; spaces are widened by wordSpacingPercent and glyphs by characterWidthPercent. Vertical
        /// text stacks the characters of a line one em apart downward and puts the lines side by side.
        /// </summary>
        public static GraphicsPath BuildPerCharacterPath(string text, System.Drawing.FontFamily ff, int style, float emSize,
            PointF location, float trackingPercent, float lineSpacingPercent, float wordSpacingPercent, bool vertical,
            float characterWidthPercent)
        {
            GraphicsPath result = new GraphicsPath(FillMode.Winding);
            float widthScale = characterWidthPercent / 100f;
            float lineAdvance = REFERENCE_EM * 1.2f * lineSpacingPercent / 100f;
            float tracking = REFERENCE_EM * trackingPercent / 100f;
            // Dropping '\r' makes "\r\n" and "\n" break lines the same way. An empty text yields
            // one empty line and an empty path.
            string[] lines = text.Replace("\r", "").Split('\n');

            using (Bitmap bitmap = new Bitmap(1, 1))
            using (Graphics g = Graphics.FromImage(bitmap))
            using (System.Drawing.Font font = new System.Drawing.Font(ff, REFERENCE_EM, (FontStyle)style, GraphicsUnit.Pixel))
            using (StringFormat format = (StringFormat)StringFormat.GenericTypographic.Clone())
            {
                // Without this flag the typographic format measures a lone space as zero wide, and
                // spaces would not advance the pen.
                format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
                for (int line = 0; line < lines.Length; line++)
                {
                    float pen = 0f;
                    foreach (char ch in lines[line])
                    {
                        string glyphText = ch.ToString();
                        float advance = g.MeasureString(glyphText, font, PointF.Empty, format).Width * widthScale;
                        if (char.IsWhiteSpace(ch))
                        {
                            advance *= wordSpacingPercent / 100f;
                        }
                        else
                        {
                            using (GraphicsPath glyph = new GraphicsPath())
                            using (Matrix place = new Matrix())
                            {
                                glyph.AddString(glyphText, ff, style, REFERENCE_EM, PointF.Empty, format);
                                if (vertical)
                                {
                                    // Centres the glyph across a column one scaled em wide; the
                                    // column's left edge moves one line advance per line.
                                    place.Translate(line * lineAdvance + (REFERENCE_EM * widthScale - advance) / 2f, pen);
                                }
                                else
                                {
                                    place.Translate(pen, line * lineAdvance);
                                }
                                // Matrix calls prepend, so the glyph is stretched by widthScale
                                // first and moved afterwards; the offset itself is not stretched.
                                place.Scale(widthScale, 1f);
                                glyph.Transform(place);
                                result.AddPath(glyph, false);
                            }
                        }
                        // Vertical text steps one em per character whatever its width. Whitespace
                        // moves the pen too, tracking included, though it adds no outline.
                        pen += (vertical ? REFERENCE_EM : advance) + tracking;
                    }
                }
            }

            using (Matrix toInches = new Matrix())
            {
                toInches.Translate(location.X, location.Y);
                // The same prepend order applies: reference units are scaled to emSize first and
                // shifted afterwards, so location is not scaled. Example: emSize 1.43 makes one
                // reference unit 0.0143.
                toInches.Scale(emSize / REFERENCE_EM, emSize / REFERENCE_EM);
                result.Transform(toInches);
            }
            return result;
        }
    }
}
