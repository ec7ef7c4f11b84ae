namespace PartsDesignControl.Operation.Artwork;

using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

/// <summary>
/// What "Generate Image" draws the drawing into: the bitmap's size and resolution, how the drawing is
/// scaled and placed in it, which layout and display modes it is drawn in, and the image format.
/// </summary>
public class ImageSpecification
{
    /// <summary>Bitmap width in pixels; 0 sizes it from the drawing's width, the scaling factor and the resolution.</summary>
    public int Width { get; set; }

    /// <summary>Bitmap height in pixels; 0 sizes it from the drawing's height, the scaling factor and the resolution.</summary>
    public int Height { get; set; }

    /// <summary>Pixels per inch across, also stored in the image.</summary>
    public float XResolution { get; set; } = 96f;

    /// <summary>Pixels per inch down, also stored in the image.</summary>
    public float YResolution { get; set; } = 96f;

    /// <summary>
    /// Multiplies the drawing's size when the bitmap size is derived, and the pixel extent that
    /// scaling starts from.
    /// </summary>
    public float ScalingFactorX { get; set; } = 1f;

    public float ScalingFactorY { get; set; } = 1f;

    /// <summary>Scale both axes alike.</summary>
    public bool MaintainAspectRatio { get; set; }

    /// <summary>Centre the drawing in the bitmap (with <see cref="MaintainAspectRatio"/>).</summary>
    public bool Center { get; set; }

    /// <summary>Size of the material sheet the bitmap stands for, in drawing units; 0 for none.</summary>
    public float MaterialWidth { get; set; }

    /// <summary>
    /// MaterialWidth and MaterialHeight are used only when both are greater than 0.
    /// </summary>
    public float MaterialHeight { get; set; }

    /// <summary>Draw the entities at their artwork positions rather than their entity positions.</summary>
    public bool UseArtworkLayout { get; set; }

    /// <summary>
    /// Like the next two flags, this is applied only while the image is drawn. The earlier mode is
    /// set back afterwards.
    /// </summary>
    public bool FilledEntities { get; set; }

    public bool DisplayHiddenEntities { get; set; }

    public bool ShowCoverageLabels { get; set; }

    /// <summary>
    /// Brushes.White is a shared brush, so it must not be disposed.
    /// </summary>
    public Brush BackgroundColor { get; set; } = Brushes.White;

    public SmoothingMode SmoothMode { get; set; } = SmoothingMode.AntiAlias;

    public ImageFormat ImageFormat { get; set; } = ImageFormat.Png;
}
