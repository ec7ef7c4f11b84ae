using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using PartsDesignControl.DrawingPathLib;
using PartsDesignControl.DrawingPathLib.Boolean;
using SkiaSharp;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Graphics;

namespace PartsDesignControl.IO
{
    /// <summary>
    /// Imports vector artwork from PDF (.pdf) and Adobe Illustrator (.ai) files.
    /// AI files saved with PDF compatibility are in PDF format internally and
    /// are therefore parsed by the same PdfPig-based importer.
    /// </summary>
    public class PDFImporter : FileImporter
    {
        /// <summary>
        /// Scale factor: PDF coordinates are in points (1 pt = 1/72 inch), but our
        /// drawing engine uses inches, so every path coordinate is divided by 72.
        /// </summary>
        private const float PointsToInches = 1f / 72f;

        /// <inheritdoc/>
        public void Open(string filename, Drawing d, DrawingSettings settings)
        {
            // Defaults select everything after import and do not mirror.
            Open(filename, d, settings, CancellationToken.None, true, false, false);
        }

        /// <inheritdoc/>
        public void Open(string filename, Drawing d, DrawingSettings settings, CancellationToken ct)
        {
            Open(filename, d, settings, ct, true, false, false);
        }

        /// <inheritdoc/>
        public void Open(string filename, Drawing d, DrawingSettings settings,
            CancellationToken ct, bool selectAll)
        {
            Open(filename, d, settings, ct, selectAll, false, false);
        }

        /// <inheritdoc/>
        public void Open(string filename, Drawing d, DrawingSettings settings,
            CancellationToken ct, bool selectAll, bool importText)
        {
            Open(filename, d, settings, ct, selectAll, importText, false);
        }

        /// <inheritdoc/>
        public void Open(string filename, Drawing d, DrawingSettings settings,
            CancellationToken ct, bool selectAll, bool importText, bool flipHorizontal)
        {
            try
            {
                using var doc = PdfDocument.Open(filename);
                ImportFromDocument(doc, d, settings, ct, selectAll, flipHorizontal);
            }
            catch (OperationCanceledException)
            {
                throw; // propagate cancellation to the caller unchanged
            }
            catch (Exception ex)
            {
                // PdfPig may throw on malformed or encrypted documents
                if (ex.Message.Contains("password", StringComparison.OrdinalIgnoreCase) ||
                    ex.Message.Contains("encrypt", StringComparison.OrdinalIgnoreCase))
                {
                    // Encrypted files are recognised only by "password" or "encrypt" appearing in
                    // the exception message, case-insensitively. Every other non-cancellation
                    // failure is reported to the user and swallowed, so the caller gets no
                    // exception.
                    settings.NotifyUser("This file is protected. Please remove the password and try again.", true);
                }
                else
                {
                    // Only the file name is shown to the user, not the full path.
                    var fileName = Path.GetFileName(filename);
                    settings.NotifyUser($"Failed to open '{fileName}': {ex.Message}", true);
                }
            }
        }

        /// <inheritdoc/>
        public void Open(StreamReader f, Drawing d, DrawingSettings settings, CancellationToken ct)
        {
            Open(f, d, settings, ct, true, false, false);
        }

        /// <inheritdoc/>
        public void Open(StreamReader f, Drawing d, DrawingSettings settings, CancellationToken ct,
            bool selectAll, bool importText, bool flipHorizontal)
        {
            try
            {
                // PdfPig requires seeking so we copy the stream to a MemoryStream first
                using var ms = new MemoryStream();
                // This copies the raw bytes of the underlying stream from its current position,
                // bypassing the reader's text decoding, because PDF content is binary.
                f.BaseStream.CopyTo(ms);
                // ToArray copies the buffer, so the whole file is held in memory twice while it is
                // parsed.
                using var doc = PdfDocument.Open(ms.ToArray());
                ImportFromDocument(doc, d, settings, ct, selectAll, flipHorizontal);
            }
            catch (OperationCanceledException)
            {
                throw; // propagate cancellation to the caller unchanged
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("password", StringComparison.OrdinalIgnoreCase) ||
                    ex.Message.Contains("encrypt", StringComparison.OrdinalIgnoreCase))
                {
                    settings.NotifyUser("This file is protected. Please remove the password and try again.", true);
                }
                else
                {
                    // A stream has no file name, so a generic message is used.
                    settings.NotifyUser($"Failed to open PDF/AI file: {ex.Message}", true);
                }
            }
        }

        private void ImportFromDocument(PdfDocument document, Drawing d, DrawingSettings settings,
            CancellationToken ct, bool selectAll, bool flipHorizontal)
        {
            // With no pages, the user is told and nothing is added to the drawing.
            if (document.NumberOfPages == 0)
            {
                settings.NotifyUser("The PDF/AI file contains no pages.", true);
                return;
            }

            // Process the first page only
            _ = document.NumberOfPages;
            // PdfPig numbers pages from 1. Only this page is imported, and any others are ignored.
            var page = document.GetPage(1);

            // Cancellation is also checked before each path. Entities added before the token fires
            // stay in the drawing, because nothing is rolled back.
            ct.ThrowIfCancellationRequested();

            var paths = page.Paths;

            int pathCount = 0;
            foreach (var pdfPath in paths)
            {
                ct.ThrowIfCancellationRequested();

                // Each SKPath is disposed at the end of its iteration, after conversion to
                // entities.
                using var skPath = ConvertPdfPathToSkPath(pdfPath, flipHorizontal);

                // A path with no drawable commands produces nothing and is skipped.
                if (skPath.IsEmpty)
                    continue;

                var entities = SkiaPathHelper.SkPathToEntities(skPath, settings, null, 2);
                foreach (Entity ent in entities)
                {
                    // Null entities and entities with fewer than two vertices are dropped and
                    // never reach the drawing.
                    if (ent is not null && ent.VertexCount >= 2)
                    {
                        d.Add(ent);
                        d.AddEditable(ent);
                        // This counts accepted entities, not source PDF paths; one PDF path may
                        // yield several entities.
                        pathCount++;
                    }
                }
            }
            // When nothing was accepted, this returns early, so Select All is skipped.
            if (pathCount == 0)
            {
                settings.NotifyUser("No vector paths found in this PDF/AI file.\n" +
                    "If this is an Adobe Illustrator file, please re-save with\n" +
                    "'Create PDF Compatible File' enabled in Save Options.", true);
                return;
            }

            // This runs by command name, and only after at least one entity was added.
            if (selectAll)
                settings.Execute("Select All");
        }

        /// <summary>
        /// Converts a PdfPig <see cref="PdfPath"/> into a SkiaSharp <see cref="SKPath"/>,
        /// scaling coordinates from PDF points to inches.
        /// </summary>
        private SKPath ConvertPdfPathToSkPath(PdfPath pdfPath, bool flipHorizontal)
        {
            // The caller owns the returned path and must dispose it.
            var skPath = new SKPath();

            // flipX = -1 when mirroring horizontally, 1 otherwise
            float flipX = flipHorizontal ? -1f : 1f;

            // Worked example: (144, 72) pt becomes (2, 1) in, or (-2, 1) with flipHorizontal. The
            // mirror is about x = 0, so flipped art lies at negative X. Y is never changed.
            foreach (var subpath in pdfPath)
            {
                foreach (var cmd in subpath.Commands)
                {
                    // Command types not matched below are skipped without error.
                    switch (cmd)
                    {
                        case PdfSubpath.Move move:
                            skPath.MoveTo(
                                flipX * (float)(move.Location.X * PointsToInches),
                                (float)(move.Location.Y * PointsToInches));
                            break;

                        case PdfSubpath.Line line:
                            skPath.LineTo(
                                flipX * (float)(line.To.X * PointsToInches),
                                (float)(line.To.Y * PointsToInches));
                            break;

                        case PdfSubpath.CubicBezierCurve cubic:
                            skPath.CubicTo(
                                flipX * (float)(cubic.FirstControlPoint.X * PointsToInches),
                                (float)(cubic.FirstControlPoint.Y * PointsToInches),
                                flipX * (float)(cubic.SecondControlPoint.X * PointsToInches),
                                (float)(cubic.SecondControlPoint.Y * PointsToInches),
                                flipX * (float)(cubic.EndPoint.X * PointsToInches),
                                (float)(cubic.EndPoint.Y * PointsToInches));
                            break;

                        case PdfSubpath.QuadraticBezierCurve quad:
                            skPath.QuadTo(
                                flipX * (float)(quad.ControlPoint.X * PointsToInches),
                                (float)(quad.ControlPoint.Y * PointsToInches),
                                flipX * (float)(quad.EndPoint.X * PointsToInches),
                                (float)(quad.EndPoint.Y * PointsToInches));
                            break;

                        case PdfSubpath.Close:
                            skPath.Close();
                            break;
                    }
                }
            }

            return skPath;
        }
    }
}
