using System.Drawing;

namespace PartsDesignControl.Operation.Font
{
    /// <summary>
    /// Everything "Render String" needs to turn a text into outline entities. Lengths are in inches,
    /// angles in degrees, percentages of the font's normal value (100 = normal).
    /// </summary>
    public class TextRenderParameters
    {
        public string Text { get; set; } = "";
        /// <summary>
        /// There is no default, so this stays null until it is set.
        /// </summary>
        public System.Drawing.FontFamily FontFamily { get; set; }
        public FontStyle Style { get; set; } = FontStyle.Regular;
        /// <summary>Height of the capital letters.</summary>
        public float FontHeightInches { get; set; } = 1f;
        public CaseTransform CaseTransform { get; set; } = CaseTransform.None;
        /// <summary>Top left corner of the first line.</summary>
        public PointF Location { get; set; } = new PointF(10, 10);

        /// <summary>Extra space after each character, in percent of the em size.</summary>
        public float TrackingPercent { get; set; } = 0f;
        /// <summary>
        /// At 100, lines are 1.2 em apart; 50 halves that distance.
        /// </summary>
        public float LineSpacingPercent { get; set; } = 100f;
        /// <summary>
        /// Scales only the width of whitespace characters. At 0 the word gaps disappear, but
        /// tracking still applies.
        /// </summary>
        public float WordSpacingPercent { get; set; } = 100f;
        /// <summary>
        /// Stretches both the glyph outlines and their advance horizontally. Line spacing is not
        /// affected.
        /// </summary>
        public float CharacterWidthPercent { get; set; } = 100f;
        /// <summary>Characters run top to bottom, lines left to right.</summary>
        public bool VerticalText { get; set; }
        /// <summary>Italic-like shear of the glyphs.</summary>
        public float SkewAngle { get; set; } = 0f;

        public TextPathShape PathShape { get; set; } = TextPathShape.None;
        /// <summary>Older switch for the arc shape, honoured when PathShape is None.</summary>
        public bool ArcText { get; set; }
        public float ArcRadiusInches { get; set; } = 5f;
        /// <summary>Arc, ellipse and bridge bulge upward (or, for vertical text, to the left).</summary>
        public bool ArcConvexUp { get; set; } = true;
        public float WaveAmplitudeInches { get; set; } = 0.25f;
        public float WaveLengthInches { get; set; } = 2f;
        public float EllipseRadiusXInches { get; set; } = 5f;
        public float EllipseRadiusYInches { get; set; } = 3f;
        public float BridgeHeightInches { get; set; } = 0.5f;
        public float SlantAngle { get; set; } = 15f;

        public bool MirrorHorizontal { get; set; }
        /// <summary>Unite overlapping glyph outlines into one outline.</summary>
        public bool WeldOverlapping { get; set; }
        public bool AddWeedingBox { get; set; }
        public float WeedingBoxMarginInches { get; set; } = 0.25f;
        public bool AddWeedingLines { get; set; }
        public WeedingLineDirection WeedingLineDir { get; set; } = WeedingLineDirection.Horizontal;
        public bool AddStencilBridges { get; set; }
        public float BridgeWidthInches { get; set; } = 0.05f;
    }
}
