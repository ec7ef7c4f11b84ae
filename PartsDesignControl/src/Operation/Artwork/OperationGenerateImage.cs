/*
 * Renders the whole drawing into a bitmap described by an ImageSpecification and saves it to a
 * caller's MemoryStream. It first moves items into the layout the specification asks for, sizes
 * the bitmap, and builds a flip, translate and scale transform that maps world coordinates to
 * pixels. It then overrides the colour and several drawing modes, draws, moves the items back and
 * restores the saved modes. Because it changes shared settings and item positions, the restore
 * steps after Draw must stay paired with the setup steps before it.
 */
namespace PartsDesignControl.Operation.Artwork;

using global::PartsDesignControl.Command;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using global::PartsDesignControl;
using global::PartsDesignControl.Operation;

public class OperationGenerateImage : Operation
{
    public OperationGenerateImage ()
    {
    }

    public override Operation NewInstance ()
    {
        OperationGenerateImage op = new OperationGenerateImage ();
        return op;
    }

    public override string GetName () => "Generate Image";

    public override OperationType Execute (params object[] args)
    {
        Trace.Assert (args.Length >= 1, "BitMapContainer required");

        // Index 0 is the output stream and index 1 the specification; index 1 is read without a
        // check, so callers must pass both.
        MemoryStream resultBytes = (MemoryStream)args [0];
        ImageSpecification spec = (ImageSpecification)args [1];

        //Cache the artwork mode and switch to the layout requested by the
        //specification for the imaging
        var artMode = GetWorld ().DrawingSettings.GetArtworkLayoutMode ();

        // Switches only when the current layout differs from the requested one; the mode is None
        // while the move runs and is set to the target mode afterwards.
        if (spec.UseArtworkLayout && artMode != PositionTransformMode.Artwork)
        {
            GetWorld ().DrawingSettings.SetArtworkLayoutMode (PositionTransformMode.None);
            OperationMoveToArtworkPosition op1 = new OperationMoveToArtworkPosition ();
            op1.Initialize (GetMouse (), GetWorld ());
            op1.Execute ();
            GetWorld ().DrawingSettings.SetArtworkLayoutMode (PositionTransformMode.Artwork);
        }
        else if (!spec.UseArtworkLayout && artMode == PositionTransformMode.Artwork)
        {
            GetWorld ().DrawingSettings.SetArtworkLayoutMode (PositionTransformMode.None);
            OperationMoveToEntityPosition op1 = new OperationMoveToEntityPosition ();
            op1.Initialize (GetMouse (), GetWorld ());
            op1.Execute ();
            GetWorld ().DrawingSettings.SetArtworkLayoutMode (PositionTransformMode.Entity);
        }

        int cx;
        // A fixed width yields a bitmap exactly spec.Width wide, because the bitmap is cx + 2:
        // Width 200 gives cx 198.
        if (spec.Width > 0)
        {
            cx = spec.Width - 2;
        }
        else
        {
            // Auto width adds an 8 pixel margin: a drawing 2 units wide at scaling 1 and
            // resolution 100 gives cx 208 and a 210 pixel bitmap.
            cx = 8 + (int)(GetWorld ().GetBoundingRectangle ().Width * spec.ScalingFactorX * spec.XResolution);
        }

        int cy;
        if (spec.Height > 0)
        {
            cy = spec.Height;
        }
        else
        {
            cy = 8 + (int)(GetWorld ().GetBoundingRectangle ().Height * spec.ScalingFactorY * spec.YResolution);
        }

        Bitmap img = new Bitmap (cx + 2, cy);
        Graphics g = Graphics.FromImage (img);

        // Everything is drawn black until RemoveOverride at the end; this is skipped when there is
        // no colorizer.
        GetSettings ().GetColorizer ()?.OverrideColor (Color.Black);

        g.FillRectangle (spec.BackgroundColor, 0, 0, cx + 2, cy);
        g.SmoothingMode = spec.SmoothMode;

        RectangleF srcRect = GetWorld ().GetBoundingRectangle (true);

        // Transforms added later apply to points first, so a world point is scaled, then
        // translated, then has Y negated; with the tran_y formulas below, the source's Bottom
        // value lands on row off_y.
        g.ScaleTransform (1f, -1f); // make image up-right

        float scale_x = (cx * spec.ScalingFactorX); // horizontal scale factor
        float scale_y = (cy * spec.ScalingFactorY); // vertical scale factor
        float off_x = 0f; // horizontal offset
        float off_y = 0f; // vertical offset
        float tran_x = 0f;
        float tran_y = 0f; // translate origin

        // The aspect-preserving paths use one scale for both axes, taken from the material size,
        // else the fixed output size, else the source extent.
        if (spec.MaintainAspectRatio)
        {
            if ((spec.MaterialWidth > 0f) && (spec.MaterialHeight > 0f))
            {
                // The scale becomes pixels per material unit along the longer material side: cx
                // 198 across a material 50 wide at scaling 1 gives 3.96.
                if (spec.MaterialWidth >= spec.MaterialHeight)
                {
                    scale_x /= spec.MaterialWidth; // reset horizontal scale factor
                    scale_y = scale_x; // vertical scale factor
                }
                else if (spec.MaterialHeight > spec.MaterialWidth)
                {
                    scale_y /= spec.MaterialHeight; // reset vertical scale factor
                    scale_x = scale_y; // horizontal scale factor
                }

                if (spec.Center)
                {
                    // Centring splits the spare pixels evenly: a 200 pixel image and a source 40
                    // units wide at scale 4 leave 40 spare, so off_x is 20.
                    off_x = ((cx + 2) - srcRect.Width * scale_x) / 2; // horizontal offset
                    off_y = (cy - srcRect.Height * scale_y) / 2; // vertical offset
                    tran_x = (-srcRect.Left * scale_x) + off_x; // translate origin
                    tran_y = ((-srcRect.Bottom) * scale_y) - off_y;
                }
                else
                {
                    // Without centring, the offsets stay 0, so world x = 0 sits on the left edge
                    // and y = MaterialHeight on the top row.
                    tran_x = off_x; // translate origin
                    tran_y = ((-spec.MaterialHeight) * scale_y) - off_y;
                }
            }
            else if ((spec.Width > 0) && (spec.Height > 0))
            {
                // scale the image to center it in the specified size
                if (srcRect.Width > srcRect.Height)
                {
                    // Fits the longer source side: cx 98 (Width 100) and a 10 by 5 source give
                    // scale 9.8; with Height 100, centring gives off_x 1 and off_y 25.5.
                    scale_x /= srcRect.Width; // reset horizontal scale factor
                    scale_y = scale_x; // vertical scale factor
                }
                else if (srcRect.Height > srcRect.Width)
                {
                    scale_y /= srcRect.Height; // reset vertical scale factor
                    scale_x = scale_y; // horizontal scale factor
                }
                else
                {
                    scale_x /= srcRect.Width; // reset horizontal scale factor
                    scale_y = scale_x; // vertical scale factor
                }

                if (spec.Center)
                {
                    off_x = (spec.Width - srcRect.Width * scale_x) / 2; // horizontal offset
                    off_y = (spec.Height - srcRect.Height * scale_y) / 2; // vertical offset
                }

                tran_x = (-srcRect.Left * scale_x) + off_x; // translate origin
                tran_y = ((-srcRect.Bottom) * scale_y) - off_y;
            }
            else
            {
                if (scale_x > scale_y)
                {
                    // The resolution cancels out, leaving cx / srcRect.Width: cx 208 over 2 units
                    // gives 104.
                    scale_x = srcRect.Width * spec.XResolution;
                    scale_x = cx * spec.XResolution / scale_x;
                    scale_y = scale_x;
                }
                else
                {
                    scale_y = srcRect.Height * spec.YResolution;
                    scale_y = cy * spec.YResolution / scale_y;
                    scale_x = scale_y;
                }

                tran_x = (-srcRect.Left * scale_x) + off_x; // translate origin
                tran_y = ((-srcRect.Bottom) * scale_y) - off_y;
            }
        }
        else
        {
            if ((spec.MaterialWidth > 0f) && (spec.MaterialHeight > 0f))
            {
                // Without aspect preservation, each axis is scaled on its own, which can stretch
                // the drawing.
                scale_x /= spec.MaterialWidth;
                scale_y /= spec.MaterialHeight;
                tran_y = -spec.MaterialHeight * scale_y;
            }
            else
            {
                scale_x = cx / srcRect.Width;
                scale_y = cy / srcRect.Height;
                tran_y = (-srcRect.Height * scale_y) + 6;
            }
        }

        // A zero scale would collapse the drawing, so it is replaced with 1.
        if (scale_x == 0)
        {
            scale_x = 1;
        }

        if (scale_y == 0)
        {
            scale_y = 1;
        }

        g.TranslateTransform (tran_x, tran_y);

        // A zero-width or zero-height source can make the divisions above infinite; scaling is
        // then skipped and only the translation applies.
        if (!float.IsInfinity (scale_x) && !float.IsInfinity (scale_y))
        {
            g.ScaleTransform (scale_x, scale_y);
        }

        // Each drawing mode changed below has its prior state saved first so it can be restored
        // after drawing.
        bool modeFill = GetSettings ().IsDrawingMode (DrawingModes.FillEntities);
        if (spec.FilledEntities)
        {
            GetSettings ().SetDrawingMode (DrawingModes.FillEntities);
        }
        else
        {
            GetSettings ().UnSetDrawingMode (DrawingModes.FillEntities);
        }

        bool modeUnScaled = GetSettings ().IsDrawingMode (DrawingModes.UnScaledFonts);

        GetSettings ().SetDrawingMode (DrawingModes.UnScaledFonts);
        // DisplayNDE is turned off for the render and turned back on afterwards, whatever its
        // earlier state.
        GetSettings ().UnSetDrawingMode (DrawingModes.DisplayNDE);

        var _old = GetSettings ().IsDrawingMode (DrawingModes.DisplayHiddenEntities);
        GetSettings ().ChangeDrawingModeState (DrawingModes.DisplayHiddenEntities, spec.DisplayHiddenEntities);

        var _old1 = GetSettings ().IsDrawingMode (DrawingModes.DisplayCoverageLabels);
        GetSettings ().ChangeDrawingModeState (DrawingModes.DisplayCoverageLabels, spec.ShowCoverageLabels);

        // We draw at whatever the internal artwork mode is.  This allows for
        // entity or artwork mode artwork previews
        GetWorld ().Draw (GetSettings (), g);

        // Moves the items back by the inverse of the earlier switch; the first branch ends in
        // Entity mode and the second in Artwork mode.
        if (spec.UseArtworkLayout && artMode != PositionTransformMode.Artwork)
        {
            GetWorld ().DrawingSettings.SetArtworkLayoutMode (PositionTransformMode.None);
            OperationMoveToEntityPosition op1 = new OperationMoveToEntityPosition ();
            op1.Initialize (GetMouse (), GetWorld ());
            op1.Execute ();
            GetWorld ().DrawingSettings.SetArtworkLayoutMode (PositionTransformMode.Entity);
        }
        else if (!spec.UseArtworkLayout && artMode == PositionTransformMode.Artwork)
        {
            GetWorld ().DrawingSettings.SetArtworkLayoutMode (PositionTransformMode.None);
            OperationMoveToArtworkPosition op1 = new OperationMoveToArtworkPosition ();
            op1.Initialize (GetMouse (), GetWorld ());
            op1.Execute ();
            GetWorld ().DrawingSettings.SetArtworkLayoutMode (PositionTransformMode.Artwork);
        }

        GetSettings ().ChangeDrawingModeState (DrawingModes.DisplayHiddenEntities, _old);
        GetSettings ().ChangeDrawingModeState (DrawingModes.DisplayCoverageLabels, _old1);

        GetSettings ().ChangeDrawingModeState (DrawingModes.UnScaledFonts, modeUnScaled);
        if (spec.FilledEntities)
        {
            GetSettings ().UnSetDrawingMode (DrawingModes.FillEntities);
        }

        GetSettings ().SetDrawingMode (DrawingModes.DisplayNDE);
        img.SetResolution ((float)spec.XResolution, (float)spec.YResolution);
        GetSettings ().ChangeDrawingModeState (DrawingModes.FillEntities, modeFill);

        // The bitmap is saved before it is disposed, and the colour override is lifted only after
        // saving.
        img.Save (resultBytes, spec.ImageFormat);
        GetSettings ().GetColorizer ()?.RemoveOverride ();
        img.Dispose ();
        g.Dispose ();

        return Operation.OperationType.OneTimeOperation;
    }
}
