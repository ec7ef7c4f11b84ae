using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using BitmapToVector;
using BitmapToVector.SkiaSharp;
using PartsDesignControl.DrawingPathLib;
using PartsDesignControl.DrawingPathLib.Boolean;
using SkiaSharp;
using Clipper2Lib;

namespace PartsDesignControl.IO
{
    /// <summary>
    /// Imports raster images (PNG, JPEG, BMP, GIF) into the drawing by
    /// preprocessing with SkiaSharp and running BitmapToVector Potrace to extract
    /// vector contours.  The resulting SKPaths are converted to drawing entities
    /// via SkiaPathHelper.
    /// </summary>
    public class ImageImporter : FileImporter, IDisposable
    {
        /// <summary>DPI used to translate pixel coordinates into world units.  Default 96.</summary>
        public float Dpi
        {
            get => mDpi;
            set => mDpi = value;
        }

        /// <summary>Turd size passed to Potrace – suppresses tiny noise paths.</summary>
        public int TurdSize
        {
            get => mTurdSize;
            set => mTurdSize = value;
        }

        /// <summary>Alpha-max passed to Potrace (corner sensitivity, 0–1.3333).</summary>
        public double AlphaMax
        {
            get => mAlphaMax;
            set => mAlphaMax = value;
        }

        /// <summary>Whether Potrace optimises the resulting curves.</summary>
        public bool OptCurve
        {
            get => mOptCurve;
            set => mOptCurve = value;
        }

        /// <summary>Tolerance for Potrace curve optimisation.</summary>
        public double OptTolerance
        {
            get => mOptTolerance;
            set => mOptTolerance = value;
        }

        /// <summary>
        /// Pixel-to-world scale is 1/mDpi. At 96, a 96-pixel span becomes 1 world unit.
        /// </summary>
        private float mDpi = 96f;
        private int mTurdSize = 2;
        private double mAlphaMax = 1.0;
        private bool mOptCurve = true;
        private double mOptTolerance = 0.2;
        private bool mFlipHorizontal;
        private float mBlurRadius = 0.8f;
        private bool mInvertColors;
        private bool mEdgeDetection;
        private float mCannyLowRatio = 0.4f;
        private float mContrast;
        private int mThreshold = 128;
        private float mRotationDegrees;
        private SKRectI? mCropRect;
        private SKBitmap? mPreprocessedBitmap;
        private Action<string>? mProgressCallback;

        /// <summary>
        /// True when the image is being imported into a mirrored (right-handed) device layer.
        /// Flips the X axis when reading so the loaded shape matches
        /// the source image orientation in the final device output.
        /// </summary>
        public bool FlipHorizontal
        {
            // This is write-only. The value is also overwritten by every Open overload that takes
            // a flipHorizontal argument, and it persists into later calls.
            set => mFlipHorizontal = value;
        }

        /// <summary>Gaussian blur radius applied before thresholding (pixels, default 0.8).</summary>
        public float BlurRadius
        {
            get => mBlurRadius;
            set => mBlurRadius = Math.Max(0f, value);
        }

        /// <summary>When true, invert black/white so dark content becomes white and vice versa.</summary>
        public bool InvertColors
        {
            get => mInvertColors;
            set => mInvertColors = value;
        }

        /// <summary>
        /// When true, apply an edge-detection filter after thresholding to produce
        /// an outline of shapes rather than a filled silhouette.
        /// When false, the filled shape is traced (default behaviour).
        /// </summary>
        public bool EdgeDetection
        {
            get => mEdgeDetection;
            set => mEdgeDetection = value;
        }

        /// <summary>
        /// Low threshold for Canny edge detection hysteresis, expressed as a ratio of the high threshold.
        /// Default is 0.4 (40% of the high threshold — catches soft edges).
        /// </summary>
        public float CannyLowRatio
        {
            get => mCannyLowRatio;
            // The ratio is clamped so the low hysteresis threshold always stays strictly between 0
            // and the high threshold.
            set => mCannyLowRatio = Math.Clamp(value, 0.1f, 0.9f);
        }

        /// <summary>Contrast adjustment in the range [-100, 100]. Positive increases contrast, negative decreases.</summary>
        public float Contrast
        {
            get => mContrast;
            set => mContrast = Math.Clamp(value, -100f, 100f);
        }

        /// <summary>Luminance threshold in the range [0, 255]. Pixels with grayscale &lt; this value become black (vectorised).</summary>
        public int Threshold
        {
            get => mThreshold;
            set => mThreshold = Math.Clamp(value, 0, 255);
        }

        /// <summary>Arbitrary clockwise rotation in degrees. 0 = no change.</summary>
        public float RotationDegrees
        {
            get => mRotationDegrees;
            set => mRotationDegrees = value;
        }

        /// <summary>
        /// Optional crop rectangle in source-image pixel coordinates.
        /// When set, the bitmap is cropped to this region before preprocessing.
        /// </summary>
        public SKRectI? CropRect
        {
            get => mCropRect;
            set => mCropRect = value;
        }

        /// <summary>Optional callback invoked with progress label strings during import stages.</summary>
        public Action<string>? ProgressCallback
        {
            get => mProgressCallback;
            set => mProgressCallback = value;
        }

        /// <summary>
        /// The preprocessed binary bitmap produced during the most recent import.
        /// Useful for diagnostics and the image-preview dialog.
        /// </summary>
        public SKBitmap? PreprocessedBitmap => mPreprocessedBitmap;

        public void Dispose()
        {
            mPreprocessedBitmap?.Dispose();
            mPreprocessedBitmap = null;
        }

        // --- Open overloads ---

        /// <inheritdoc/>
        public void Open(string filename, Drawing d, DrawingSettings settings)
        {
            Open(filename, d, settings, CancellationToken.None);
        }

        /// <inheritdoc/>
        public void Open(string filename, Drawing d, DrawingSettings settings, CancellationToken ct)
        {
            // The shorter overloads forward the current field value, so FlipHorizontal set earlier
            // still applies.
            Open(filename, d, settings, ct, true, false, mFlipHorizontal);
        }

        /// <inheritdoc/>
        public void Open(string filename, Drawing d, DrawingSettings settings,
            CancellationToken ct, bool selectAll)
        {
            Open(filename, d, settings, ct, selectAll, false, mFlipHorizontal);
        }

        /// <inheritdoc/>
        public void Open(string filename, Drawing d, DrawingSettings settings,
            CancellationToken ct, bool selectAll, bool importText)
        {
            Open(filename, d, settings, ct, selectAll, importText, mFlipHorizontal);
        }

        /// <inheritdoc/>
        public void Open(string filename, Drawing d, DrawingSettings settings,
            CancellationToken ct, bool selectAll, bool importText, bool flipHorizontal)
        {
            // This is stored before decoding because BuildTransformMatrix reads the field rather
            // than a parameter.
            mFlipHorizontal = flipHorizontal;
            try
            {
                using var fs = File.OpenRead(filename);
                ImportFromStream(fs, d, settings, ct);
            }
            catch (OperationCanceledException)
            {
                // Cancellation is the only exception that escapes. Any other failure returns
                // normally, and entities already added to the drawing before the failure stay
                // there.
                throw;
            }
            catch (Exception)
            {
                // Decoding or vectorization failures are ignored.
            }
        }

        /// <inheritdoc/>
        public void Open(StreamReader f, Drawing d, DrawingSettings settings, CancellationToken ct)
        {
            Open(f, d, settings, ct, true, false, mFlipHorizontal);
        }

        /// <inheritdoc/>
        public void Open(StreamReader f, Drawing d, DrawingSettings settings,
            CancellationToken ct, bool selectAll, bool importText, bool flipHorizontal)
        {
            mFlipHorizontal = flipHorizontal;
            try
            {
                // Decoding reads the underlying stream directly, so the reader's text decoding
                // plays no part.
                ImportFromStream(f.BaseStream, d, settings, ct);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception)
            {
                // Decoding or vectorization failures are ignored.
            }
        }

        // --- Core implementation ---

        private void ReportProgress(string message)
        {
            mProgressCallback?.Invoke(message);
        }

        private void ImportFromStream(Stream stream, Drawing d, DrawingSettings settings,
            CancellationToken ct = default)
        {
            ReportProgress("Decoding image…");

            // SKBitmap.Decode yields null for unrecognised data, and the import then adds nothing.
            using var original = SKBitmap.Decode(stream);
            if (original is null)
                return;

            if (ct.IsCancellationRequested) return;

            // --- Rotate ---
            SKBitmap rotatedBitmap = original;
            // rotatedOwned tracks whether rotatedBitmap was created here and must be disposed. The
            // decoded original is disposed by its using declaration.
            bool rotatedOwned = false;
            float worldOffsetX = 0f;
            float worldOffsetY = 0f;

            // Rotations under 0.01° are skipped to avoid resampling the image for a no-op.
            if (Math.Abs(mRotationDegrees) > 0.01f)
            {
                ReportProgress("Rotating…");
                rotatedBitmap = RotateBitmap(original, mRotationDegrees);
                rotatedOwned = true;
            }

            // --- Crop ---
            if (mCropRect.HasValue && !mCropRect.Value.IsEmpty)
            {
                ReportProgress("Cropping region…");
                // Rotation runs first, so CropRect is intersected with, and taken in, the rotated
                // bitmap's pixel space.
                var src = new SKRectI(0, 0, rotatedBitmap.Width, rotatedBitmap.Height);
                var cropBounds = SKRectI.Intersect(mCropRect.Value, src);

                // A crop that lies entirely outside the bitmap intersects to nothing and is
                // ignored, and the whole bitmap is traced.
                if (cropBounds.Width > 0 && cropBounds.Height > 0)
                {
                    var cropped = new SKBitmap();
                    if (rotatedBitmap.ExtractSubset(cropped, cropBounds))
                    {
                        // The previous intermediate bitmap is released only when it was created
                        // here, never the decoded original.
                        if (rotatedOwned) rotatedBitmap.Dispose();
                        rotatedBitmap = cropped;
                        rotatedOwned = true;

                        // Compute world offset so the cropped outlines are
                        // relatively placed to reflect their position in the source image
                        float invDpi = 1f / mDpi;
                        // Example: at 96 DPI, a crop starting at pixel (192, 96) shifts the
                        // outlines by (2, -1) world units. Y is negated to match the
                        // downward-to-upward flip in BuildTransformMatrix.
                        worldOffsetX = cropBounds.Left * invDpi;
                        worldOffsetY = -cropBounds.Top * invDpi;
                    }
                    else
                    {
                        cropped.Dispose();
                    }
                }
            }

            try
            {
                // --- Preprocess ---
                ReportProgress("Preprocessing…");
                using var preprocessed = PreprocessBitmap(rotatedBitmap);

                // Cancellation here returns before the preview bitmap is replaced, so
                // PreprocessedBitmap still holds the previous import's result.
                if (ct.IsCancellationRequested) return;

                // Store a copy for external access (e.g. image preview dialog)
                mPreprocessedBitmap?.Dispose();
                // A copy is kept because preprocessed is disposed when this scope ends. The old
                // preview is disposed first to avoid holding two.
                mPreprocessedBitmap = preprocessed.Copy();

                var param = new PotraceParam
                {
                    TurdSize = mTurdSize,
                    AlphaMax = mAlphaMax,
                    OptiCurve = mOptCurve,
                    OptTolerance = mOptTolerance
                };

                // --- Trace ---
                ReportProgress("Tracing outlines…");
                var paths = PotraceSkiaSharp.Trace(param, preprocessed);

                float scale = 1f / mDpi;
                // The matrix is built from the (possibly cropped) bitmap width, because the
                // horizontal flip mirrors around that width.
                var transform = BuildTransformMatrix(rotatedBitmap.Width, scale);

                if (worldOffsetX != 0f || worldOffsetY != 0f)
                {
                    var translate = SKMatrix.CreateTranslation(worldOffsetX, worldOffsetY);
                    // In the Concat(translate, transform) product, transform is applied to points
                    // first. The crop offset is therefore added in world units after scaling and
                    // flipping.
                    transform = SKMatrix.Concat(translate, transform);
                }

                int entityCount = 0;
                int rejectedCount = 0;
                ReportProgress("Building entities…");

                foreach (var path in paths)
                {
                    if (ct.IsCancellationRequested) return;

                    // Each traced SKPath is disposed after conversion, including when the loop
                    // returns early on cancellation.
                    using (path)
                    using (var worldPath = new SKPath())
                    {
                        path.Transform(transform, worldPath);

                        var entities = SkiaPathHelper.SkPathToEntities(
                            worldPath, settings, null);

                        int added = 0;
                        foreach (Entity ent in entities)
                        {
                            // Entities with fewer than three vertices cannot enclose an area and
                            // are dropped.
                            if (ent is null || ent.VertexCount < 3) continue;
                            added++;

                            var bounds = ent.GetBoundingRectangle(false);
                            // Slivers with an aspect ratio above 20 are rejected. For example,
                            // 0.05 by 2 units gives 40. The test only runs when both sides exceed
                            // 0.001, which also avoids dividing by zero.
                            if (bounds.Width > 0.001f && bounds.Height > 0.001f
                                && Math.Max(bounds.Width / bounds.Height,
                                            bounds.Height / bounds.Width) > 20f)
                            {
                                rejectedCount++;
                                continue;
                            }

                            d.Add(ent);
                            d.AddEditable(ent);
                            entityCount++;
                            // The callback runs once per accepted entity, so it must be cheap.
                            ReportProgress($"Building entities… ({entityCount} found)");
                        }
                    }
                }
            }
            finally
            {
                // The rotated or cropped intermediate is disposed even if preprocessing, tracing
                // or cancellation leaves the block early.
                if (rotatedOwned) rotatedBitmap.Dispose();
            }
        }

        /// <summary>
        /// The returned bitmap is owned by the caller. Every intermediate bitmap and filter created
        /// here is disposed before returning.
        /// </summary>
        private SKBitmap PreprocessBitmap(SKBitmap source)
        {
            int width = source.Width;
            int height = source.Height;

            SKColorFilter? contrastFilter = null;
            if (Math.Abs(mContrast) > 0.1f)
            {
                // Map contrast [-100, 100] to a scale factor [0.25, 4]
                float contrastScale = (float)Math.Pow(2.0, mContrast / 50.0);
                // contrastScale = 2^(contrast/50), so 100 gives 4, 50 gives 2 and -100 gives 0.25.
                // The offset (1 - scale)/2 keeps a mid value of 0.5 fixed.
                float offset = (1f - contrastScale) * 0.5f;

                // Apply contrast as a color matrix: output = input * scale + offset
                float[] matrix = new float[]
                {
                    contrastScale, 0f, 0f, 0f, offset,
                    0f, contrastScale, 0f, 0f, offset,
                    0f, 0f, contrastScale, 0f, offset,
                    0f, 0f, 0f, 1f, 0f
                };
                contrastFilter = SKColorFilter.CreateColorMatrix(matrix);
            }

            // Luminance  – convert to grayscale  (BT.601 coefficients)
            float[] grayscaleMatrix = new float[]
            {
                0.299f, 0.587f, 0.114f, 0f, 0f,
                0.299f, 0.587f, 0.114f, 0f, 0f,
                0.299f, 0.587f, 0.114f, 0f, 0f,
                0f,     0f,     0f,     1f, 0f
            };
            var grayscaleFilter = SKColorFilter.CreateColorMatrix(grayscaleMatrix);

            // Threshold: use a lookup-table filter (faster than per-pixel shader math).
            byte[] thresholdTable = new byte[256];

            for (int i = 0; i < 256; i++)
            {
                // By default, grey levels below Threshold become black. With InvertColors, levels
                // at or above it become black. Example: Threshold 128 turns 127 black and 128
                // white.
                bool isBlack = mInvertColors
                    ? (i >= mThreshold)
                    : (i < mThreshold);
                thresholdTable[i] = isBlack ? (byte)0x00 : (byte)0xFF;
            }
            // The identity alpha table leaves alpha untouched, and the same table is used for R, G
            // and B.
            var thresholdFilter = SKColorFilter.CreateTable(AlphaIdentityTable, thresholdTable, thresholdTable, thresholdTable);

            // Compose: contrast (optional) → grayscale → threshold
            SKColorFilter compositeFilter;
            if (contrastFilter is not null)
            {
                // CreateCompose(outer, inner) applies inner first, so the chain is contrast, then
                // grayscale, then threshold.
                var gray = SKColorFilter.CreateCompose(grayscaleFilter, contrastFilter);
                compositeFilter = SKColorFilter.CreateCompose(thresholdFilter, gray);
                gray.Dispose();
            }
            else
            {
                compositeFilter = SKColorFilter.CreateCompose(thresholdFilter, grayscaleFilter);
            }

            // Draw: fill with white, then apply the composite filter
            var binary = new SKBitmap(
                width, height,
                SKColorType.Bgra8888,
                SKAlphaType.Opaque);

            using (var canvas = new SKCanvas(binary))
            using (var paint = new SKPaint())
            {
                // The white background means fully transparent source areas end up white and
                // produce no outlines.
                canvas.Clear(SKColors.White);
                paint.ColorFilter = compositeFilter;
                canvas.DrawBitmap(source, 0, 0, paint);
            }

            contrastFilter?.Dispose();
            grayscaleFilter.Dispose();
            thresholdFilter.Dispose();
            compositeFilter.Dispose();

            // --- Blur step ---
            if (mBlurRadius > 0f)
            {
                // Blurring the already binary image and re-thresholding it smooths staircase edges
                // and drops specks narrower than the blur.
                using var blurred = new SKBitmap(width, height, SKColorType.Bgra8888, SKAlphaType.Opaque);
                using (var canvas = new SKCanvas(blurred))
                using (var paint = new SKPaint())
                using (var imageFilter = SKImageFilter.CreateBlur(mBlurRadius, mBlurRadius))
                {
                    canvas.Clear(SKColors.White);
                    paint.ImageFilter = imageFilter;
                    canvas.DrawBitmap(binary, 0, 0, paint);
                }
                binary.Dispose();

                // Re-threshold at 50 % to restore crisp binary edges
                var postTable = new byte[256];
                // The re-threshold is a fixed 128 and does not depend on Threshold or
                // InvertColors.
                for (int i = 0; i < 256; i++)
                    postTable[i] = i < 128 ? (byte)0x00 : (byte)0xFF;
                var postFilter = SKColorFilter.CreateTable(AlphaIdentityTable, postTable, postTable, postTable);

                try
                {
                    // cleaned is not cleared first, because the opaque blurred bitmap covers every
                    // pixel.
                    var cleaned = new SKBitmap(width, height, SKColorType.Bgra8888, SKAlphaType.Opaque);
                    using (var canvas = new SKCanvas(cleaned))
                    using (var paint = new SKPaint())
                    {
                        paint.ColorFilter = postFilter;
                        canvas.DrawBitmap(blurred, 0, 0, paint);
                    }

                    if (mEdgeDetection)
                    {
                        // --- Edge-detection (outline) step ---
                        try
                        {
                            using var edges = ApplyEdgeDetection(cleaned);
                            using var dilated = ApplyMorphology(edges, dilate: true, radius: 2);
                            var eroded = ApplyMorphology(dilated, dilate: false, radius: 2);

                            // With InvertColors the outline image is inverted here as well, on top
                            // of the already inverted threshold table.
                            if (mInvertColors)
                            {
                                InvertBitmapInPlace(eroded);
                            }

                            return eroded;
                        }
                        finally
                        {
                            // cleaned is disposed on this path because only the eroded result is
                            // returned.
                            cleaned.Dispose();
                        }
                    }

                    return cleaned;
                }
                finally
                {
                    postFilter?.Dispose();
                }
            }

            // No blur — go directly to edge detection if requested
            if (mEdgeDetection)
            {
                var edges = ApplyEdgeDetection(binary);
                binary.Dispose();

                using var dilated = ApplyMorphology(edges, dilate: true, radius: 2);
                edges.Dispose();
                var eroded = ApplyMorphology(dilated, dilate: false, radius: 2);

                if (mInvertColors)
                {
                    InvertBitmapInPlace(eroded);
                }

                return eroded;
            }

            // With no blur and no edge detection, the thresholded bitmap is returned as is.
            return binary;
        }

        // --- Edge / outline helpers ---

        /// <summary>
        /// Applies a single dilation or erosion image filter and returns the result.
        /// </summary>
        private static SKBitmap ApplyMorphology(SKBitmap source, bool dilate, int radius)
        {
            // The result keeps the source's size, color type and alpha type, so it can be fed into
            // the next morphology pass.
            var result = new SKBitmap(source.Width, source.Height, source.ColorType, source.AlphaType);
            using (var canvas = new SKCanvas(result))
            using (var paint = new SKPaint())
            using (var imageFilter = dilate
                ? SKImageFilter.CreateDilate(radius, radius)
                : SKImageFilter.CreateErode(radius, radius))
            {
                paint.ImageFilter = imageFilter;
                canvas.DrawBitmap(source, 0, 0, paint);
            }
            return result;
        }

        /// <summary>
        /// Inverts an image in-place (black becomes white, white becomes black) by directly
        /// manipulating the memory buffer of the SKBitmap.
        /// </summary>
        private static unsafe void InvertBitmapInPlace(SKBitmap bitmap)
        {
            var ptr = bitmap.GetPixels();
            // This assumes 4 bytes per pixel and rows with no padding beyond Width·4. The three
            // colour bytes are inverted equally, so their order within the pixel does not matter.
            int length = bitmap.Width * bitmap.Height * 4;
            byte* pixels = (byte*)ptr.ToPointer();

            for (int i = 0; i < length; i += 4)
            {
                pixels[i]     = (byte)(255 - pixels[i]);     // R
                pixels[i + 1] = (byte)(255 - pixels[i + 1]); // G
                pixels[i + 2] = (byte)(255 - pixels[i + 2]); // B
                // ignore alpha
            }
        }

        /// <summary>
        /// Applies the Canny edge detection algorithm to a bitmap and returns an image of the
        /// detected edges.
        /// </summary>
        private unsafe SKBitmap ApplyEdgeDetection(SKBitmap source)
        {
            int w = source.Width;
            int h = source.Height;

            // Sobel kernel constants wrapped for SkiaSharp
            float[] kernelX = new float[] { -1f, 0f, 1f, -2f, 0f, 2f, -1f, 0f, 1f };
            // The standard Sobel kernels are given row by row. kernelX responds to horizontal
            // change and kernelY to vertical change.
            float[] kernelY = new float[] { -1f, -2f, -1f, 0f, 0f, 0f, 1f, 2f, 1f };
            var kernelSize = new SKSizeI(3, 3);
            var anchor = new SKPointI(1, 1);

            // Step 1: Compute Sobel gradients Gx and Gy using SkiaSharp's highly optimized filtering
            float[] magnitude = new float[w * h];
            float[] angle = new float[w * h];

            using (var bmpX = new SKBitmap(w, h, SKColorType.Rgba8888, SKAlphaType.Premul))
            using (var bmpY = new SKBitmap(w, h, SKColorType.Rgba8888, SKAlphaType.Premul))
            {
                // Convolve the source with the kernels, clamping at the image edges
                using (var canvas = new SKCanvas(bmpX))
                using (var paint = new SKPaint())
                using (var filter = SKImageFilter.CreateMatrixConvolution(
                    kernelSize, kernelX, 1f, 128f, anchor, SKShaderTileMode.Clamp, false))
                {
                    paint.ImageFilter = filter;
                    canvas.DrawBitmap(source, 0, 0, paint);
                }

                using (var canvas = new SKCanvas(bmpY))
                using (var paint = new SKPaint())
                using (var filter = SKImageFilter.CreateMatrixConvolution(
                    kernelSize, kernelY, 1f, 128f, anchor, SKShaderTileMode.Clamp, false))
                {
                    paint.ImageFilter = filter;
                    canvas.DrawBitmap(source, 0, 0, paint);
                }

                // Read memory pixels directly to prevent GetPixel overhead
                var spanX = bmpX.GetPixelSpan();
                // Only the first byte of each pixel is read. The source is grayscale, so all
                // colour channels carry the same value.
                var spanY = bmpY.GetPixelSpan();

                for (int y = 0; y < h; y++)
                {
                    for (int x = 0; x < w; x++)
                    {
                        int pixelIndex = y * w + x;
                        int spanIndex = pixelIndex * 4; // RGBA structure

                        // Convolution outputs carry a bias of 128, which is subtracted to get the signed gradient
                        float gxVal = (spanX[spanIndex] - 128f);
                        float gyVal = (spanY[spanIndex] - 128f);

                        // Each biased component lands in about [-128, 127], so the magnitude stays
                        // below about 181.
                        magnitude[pixelIndex] = (float)Math.Sqrt(gxVal * gxVal + gyVal * gyVal);
                        angle[pixelIndex] = (float)Math.Atan2(gyVal, gxVal);
                    }
                }
            }

            // Step 2: Non-Maximum Suppression (NMS)
            // Thin the gradients by preserving only local peaks along the gradient axis
            float[] suppressed = new float[w * h];
            // Border pixels are skipped, so they keep a suppressed value of 0 and never become
            // edges. This also keeps the neighbour indices in range.
            for (int y = 1; y < h - 1; y++)
            {
                for (int x = 1; x < w - 1; x++)
                {
                    int idx = y * w + x;
                    float angVal = angle[idx];
                    // The angle is folded into [0, π) because a gradient and its opposite describe
                    // the same edge axis.
                    if (angVal < 0f) angVal += (float)Math.PI;

                    float val1, val2;

                    // Identify cross-section direction and compare with adjacents along the gradient line
                    if (angVal < (float)Math.PI / 8f || angVal >= 7f * (float)Math.PI / 8f)
                    {
                        // Horizontal direction
                        val1 = magnitude[idx - 1];
                        val2 = magnitude[idx + 1];
                    }
                    else if (angVal >= (float)Math.PI / 8f && angVal < 3f * (float)Math.PI / 8f)
                    {
                        // Diagonal top-right to bottom-left
                        val1 = magnitude[(y - 1) * w + (x + 1)];
                        val2 = magnitude[(y + 1) * w + (x - 1)];
                    }
                    else if (angVal >= 3f * (float)Math.PI / 8f && angVal < 5f * (float)Math.PI / 8f)
                    {
                        // Vertical direction
                        val1 = magnitude[(y - 1) * w + x];
                        val2 = magnitude[(y + 1) * w + x];
                    }
                    else
                    {
                        // Diagonal top-left to bottom-right
                        val1 = magnitude[(y - 1) * w + (x - 1)];
                        val2 = magnitude[(y + 1) * w + (x + 1)];
                    }

                    // The >= comparison keeps both pixels of an equal-magnitude plateau rather
                    // than dropping both.
                    suppressed[idx] = (magnitude[idx] >= val1 && magnitude[idx] >= val2) ? magnitude[idx] : 0f;
                }
            }

            // Step 3: Double Thresholding and Hysteresis Tracking
            float highThreshold = Math.Min(this.mThreshold * 1.5f, 255f - 128f); // Upper hysteresis edge point
            // Example: Threshold 60 gives high 90 and, at ratio 0.4, low 36. Threshold 128 gives
            // 192, which is capped to high 127. Threshold 0 makes every pixel a strong edge.
            float lowThreshold = highThreshold * this.mCannyLowRatio;    // Lower continuous edge point

            byte[] state = new byte[w * h]; // 0: unvisited/none, 1: weak candidate, 2: strong edge
            var queue = new Queue<int>();

            // Strong pixels seed the queue. Weak pixels survive only if the search below reaches
            // them.
            for (int i = 0; i < w * h; i++)
            {
                if (suppressed[i] >= highThreshold)
                {
                    state[i] = 2;
                    queue.Enqueue(i);
                }
                else if (suppressed[i] >= lowThreshold)
                {
                    state[i] = 1;
                }
            }

            // Step 4: Connectivity search (8-neighborhood propagation)
            // Upgrade weak candidate pixels connected to high-confidence edges
            while (queue.Count > 0)
            {
                int curIdx = queue.Dequeue();
                int cx = curIdx % w;
                int cy = curIdx / w;

                for (int dy = -1; dy <= 1; dy++)
                {
                    for (int dx = -1; dx <= 1; dx++)
                    {
                        if (dx == 0 && dy == 0) continue;

                        int nx = cx + dx;
                        int ny = cy + dy;
                        if (nx >= 0 && nx < w && ny >= 0 && ny < h)
                        {
                            int nIdx = ny * w + nx;
                            // A pixel is marked strong before it is enqueued, so each pixel is
                            // queued at most once and the search is linear in the pixel count.
                            if (state[nIdx] == 1)
                            {
                                state[nIdx] = 2;
                                queue.Enqueue(nIdx);
                            }
                        }
                    }
                }
            }

            // Step 5: Convert classified edges to standard black outlines on a white backdrop
            var result = new SKBitmap(w, h, SKColorType.Rgba8888, SKAlphaType.Premul);
            nint resPtr = result.GetPixels();
            {
                byte* resPixels = (byte*)resPtr.ToPointer();
                for (int i = 0; i < w * h; i++)
                {
                    // Strong edges become black on white, which is the foreground polarity the
                    // tracer receives.
                    byte val = (state[i] == 2) ? (byte)0x00 : (byte)0xFF;
                    int pIdx = i * 4;
                    resPixels[pIdx]     = val; // R
                    resPixels[pIdx + 1] = val; // G
                    resPixels[pIdx + 2] = val; // B
                    // Alpha is 255 everywhere, so premultiplied and straight values coincide.
                    resPixels[pIdx + 3] = 0xFF; // Alpha (opaque)
                }
                return result;
            }
        }

        private SKMatrix BuildTransformMatrix(int bitmapWidth, float scale)
        {
            if (mFlipHorizontal)
            {
                // The mirror puts pixel x at (width - x)·scale. Example: for a 960-pixel width at
                // 96 DPI, x = 0 maps to 10 and x = 960 maps to 0. Y is negated as in the unflipped
                // case.
                return new SKMatrix(
                    -scale, 0f, bitmapWidth * scale,
                    0f, -scale, 0f,
                    0f, 0f, 1f);
            }

            // Y is negated because pixel rows grow downward while world Y grows upward.
            return SKMatrix.CreateScale(scale, -scale);
        }

        // --- Rotation helper ---

        private static SKBitmap RotateBitmap(SKBitmap source, float degrees)
        {
            // Compute bounding box of rotated image
            double rad = degrees * Math.PI / 180.0;
            float cos = (float)Math.Abs(Math.Cos(rad));
            float sin = (float)Math.Abs(Math.Sin(rad));
            // This is the bounding box of the rotated image. Example: 100×50 pixels at 45° becomes
            // ceil(106.07) = 107 pixels square.
            int newW = (int)Math.Ceiling(source.Width * cos + source.Height * sin);
            int newH = (int)Math.Ceiling(source.Width * sin + source.Height * cos);

            var result = new SKBitmap(newW, newH, source.ColorType, source.AlphaType);
            using (var canvas = new SKCanvas(result))
            {
                // Corners not covered by the rotated image stay white, so they threshold to
                // background.
                canvas.Clear(SKColors.White);
                // Rotation happens about the centers of both the source and the enlarged target,
                // so the image stays centred.
                canvas.Translate(newW / 2f, newH / 2f);
                canvas.RotateDegrees(degrees);
                canvas.Translate(-source.Width / 2f, -source.Height / 2f);
                canvas.DrawBitmap(source, 0, 0);
            }
            return result;
        }

        private static byte[] CreateIdentityTable()
        {
            var t = new byte[256];

            for (int i = 0; i < 256; i++)
            {
                t[i] = (byte)i;
            }

            return t;
        }

        // Shared identity table so we don't allocate a new 256-byte array on every preprocess + blur pass.
        private static readonly byte[] AlphaIdentityTable = CreateIdentityTable();
    }
}
