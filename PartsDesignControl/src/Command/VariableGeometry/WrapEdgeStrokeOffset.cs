using System;
using PartsDesignControl.Command.VariableGeometry.WrapEdge;
using SkiaSharp;

namespace PartsDesignControl.Command.VariableGeometry;
/// <summary>
/// Whole-outline offset by stroking: the outline is stroked at twice the offset and the stroke is united
/// with the fill (outward) or cut from it (inward). Corners between straight edges keep miter joins up to
/// a miter threshold (sharper corners are beveled); all-curve outlines use round joins without a threshold.
/// </summary>
public static class WrapEdgeStrokeOffset
{
    // Skia's stroker works to a fixed tolerance in path units; outlines in inches are scaled up first.
    private const float SCALE = 1000f;
    /// <summary>
    /// Used as Skia's miter limit: a corner whose miter would run past this multiple is beveled.
    /// Round joins ignore it.
    /// </summary>
    private const float MITER_THRESHOLD = 4f;

    /// <summary>
    /// The entity offset by extension (inward or outward), or null when the offset leaves nothing.
    /// </summary>
    public static Entity ComputeOffsetEntity(Entity source, DrawingSettings settings, float extension, bool inward)
    {
        using SKPath outline = WrapEdgePathBuilder.BuildOutline(source);
        if (outline.IsEmpty)
        {
            return null;
        }
        // With zero or one vertex allCurves starts false, so such outlines always get miter joins.
        bool allCurves = source.VertexCount > 1;
        for (int i = 0; i < source.VertexCount; i++)
        {
            allCurves &= source.GetVertexAtPosition(i).EgressType.IsCurve;
        }
        using SKPath fill = ComputeOffsetFill(outline, inward ? -extension : extension, allCurves);
        // An inward offset can consume the whole outline, leaving an empty fill.
        if (fill == null || fill.IsEmpty)
        {
            return null;
        }
        return WrapEdgeEntityRebuilder.Rebuild(fill, source, settings);
    }

    /// <summary>
    /// The filled outline offset by signedExtension (positive outward, negative inward), or null when the
    /// boolean operation fails.
    /// </summary>
    public static SKPath ComputeOffsetFill(SKPath outline, float signedExtension, bool forceUnthresholded)
    {
        // Works on a copy so the caller's outline is not rescaled.
        SKPath scaled = new SKPath(outline);
        scaled.Transform(SKMatrix.CreateScale(SCALE, SCALE));
        SKPath result = new SKPath { FillType = SKPathFillType.Winding };
        using (scaled)
        using (SKPath stroke = new SKPath())
        using (SKPaint paint = new SKPaint
        {
            Style = SKPaintStyle.Stroke,
            StrokeWidth = 2f * Math.Abs(signedExtension) * SCALE,
            StrokeJoin = forceUnthresholded ? SKStrokeJoin.Round : SKStrokeJoin.Miter,
            StrokeMiter = MITER_THRESHOLD,
            StrokeCap = SKStrokeCap.Round,
        })
        {
            // A zero extension skips stroking and only unions the outline with itself, giving its
            // plain fill in the result's winding form.
            bool ok = signedExtension == 0f
                ? scaled.Op(scaled, SKPathOp.Union, result)
                : paint.GetFillPath(scaled, stroke)
                    && scaled.Op(stroke, signedExtension > 0f ? SKPathOp.Union : SKPathOp.Difference, result);
            if (!ok)
            {
                // The caller gets null, so the unused result is disposed here.
                result.Dispose();
                return null;
            }
        }
        // Scale back to the outline's original units.
        result.Transform(SKMatrix.CreateScale(1f / SCALE, 1f / SCALE));
        return result;
    }
}
