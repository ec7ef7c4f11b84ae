/*
 * Imports EPS (PostScript) vector data into a Drawing as Entity paths built from line and curve
 * vertices. Every Open overload ends in ProcessFile, either directly with a caller's StreamReader
 * or through OpenWithBinaryDetection. That method checks the first four bytes of the file and then
 * extracts the embedded PostScript section, refuses PDF-format content, or reads the file as plain
 * text. ProcessFile reads the text line by line, finds the data sections, and sends each
 * recognised command token through EPSCommandCheck to the Translate*, ProcessArc and
 * ProcessTangentArc helpers. Those helpers pass the current entity, previous vertex and closed
 * flag by ref, so each one continues the path the last one left. Coordinates are converted from
 * points, multiplied by a setup scale and run through a transformation matrix that gsave/grestore
 * save and restore on a stack, while grouping, text, selection and flipping are run as named
 * commands through DrawingSettings.Execute.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Text.RegularExpressions;

namespace PartsDesignControl.IO
{
    /// <summary>
    /// Importer for EPS (Encapsulated PostScript) files.
    /// Supports both standard PostScript EPS and binary EPS with PS/EPS headers.
    /// </summary>
    public class EPSImporter : FileImporter
    {
        /// <summary>
        /// Installed font families, read once when the class is first used and shared by every
        /// instance. ExtractFont searches this array by exact family name to choose the font for
        /// imported text.
        /// </summary>
        private static readonly FontFamily[] sFontFamilies = LoadFontFamilies();
        private CancellationToken mCT;
        
        // Binary EPS detection: starts with bytes C5 D0 D3 C6
        private static readonly byte[] BinaryEpsMagic = { 0xC5, 0xD0, 0xD3, 0xC6 };

        /// <summary>
        /// Asks GDI+ for the installed font families to fill the static cache above.
        /// </summary>
        private static FontFamily[] LoadFontFamilies()
        {
            using (InstalledFontCollection installedFontCollection = new InstalledFontCollection())
            {
                return installedFontCollection.Families;
            }
        }

        /// <summary>
        /// Opens an EPS file with automatic binary detection
        /// </summary>
        public void Open(string filename, Drawing d, DrawingSettings settings)
        {
            // The simplest overload imports text, does not select all or flip, and cannot be
            // cancelled.
            OpenWithBinaryDetection(filename, d, settings, CancellationToken.None, false, true, false);
        }

        /// <summary>
        /// Same as the overload above but honours the caller's cancellation token; text import
        /// stays on.
        /// </summary>
        public void Open(string filename, Drawing d, DrawingSettings settings, CancellationToken ct)
        {
            OpenWithBinaryDetection(filename, d, settings, ct, false, true, false);
        }

        /// <summary>
        /// This overload passes false for text import, unlike the two shorter overloads, so a
        /// caller that wants selection and text together has to use the next overload.
        /// </summary>
        public void Open(string filename, Drawing d, DrawingSettings settings, CancellationToken ct, bool selectAll)
        {
            OpenWithBinaryDetection(filename, d, settings, ct, selectAll, false, false);
        }

        public void Open(string filename, Drawing d, DrawingSettings settings, CancellationToken ct, bool selectAll, bool importText)
        {
            OpenWithBinaryDetection(filename, d, settings, ct, selectAll, importText, false);
        }

        /// <summary>
        /// Full file overload; every flag goes through unchanged.
        /// </summary>
        public void Open(string filename, Drawing d, DrawingSettings settings, CancellationToken ct, bool selectAll, bool importText, bool flipHorizontal)
        {
            OpenWithBinaryDetection(filename, d, settings, ct, selectAll, importText, flipHorizontal);
        }

        /// <summary>
        /// Opens an EPS file with automatic binary detection
        /// </summary>
        private void OpenWithBinaryDetection(string filename, Drawing d, DrawingSettings settings,
            CancellationToken ct, bool selectAll, bool importText, bool flipHorizontal)
        {
            // A cancellation is rethrown to the caller. Every other failure, including a missing
            // file or an exception from ProcessFile, is reported through NotifyUser and swallowed,
            // so the method returns normally.
            try
            {
                using (var fs = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    // Detect binary EPS by checking magic bytes
                    byte[] header = new byte[4];
                    // A file shorter than four bytes matches neither signature and goes to the
                    // ASCII branch below.
                    int readCount = fs.Read(header, 0, 4);
                    
                    // Check for binary EPS header (C5 D0 D3 C6)
                    if (readCount >= 4 && header[0] == BinaryEpsMagic[0] && header[1] == BinaryEpsMagic[1] &&
                        header[2] == BinaryEpsMagic[2] && header[3] == BinaryEpsMagic[3])
                    {
                        // Read the EPS binary header
                        byte[] epsHeader = new byte[32];
                        // The 32-byte binary header is read again from the start so that its
                        // fields can be taken at fixed byte offsets.
                        fs.Seek(0, SeekOrigin.Begin);
                        // A truncated header imports nothing and shows the user no message.
                        if (fs.Read(epsHeader, 0, 32) < 32)
                        {
                            return; // Invalid header
                        }

                        // Offset to PostScript data is at bytes 4-7
                        int psOffset = BitConverter.ToInt32(epsHeader, 4);
                        // Length of PostScript data is at bytes 8-11
                        int psLength = BitConverter.ToInt32(epsHeader, 8);

                        // Validate offset and length
                        if (psOffset < 0 || psLength <= 0 || psOffset + psLength > fs.Length)
                        {
                            // BitConverter reads the two fields in the platform's byte order. A
                            // section reaching past the end of the file is rejected without a
                            // message: offset 32 with length 1000 passes in a 1032-byte file,
                            // because the sum only has to equal the length, but fails in a
                            // 1031-byte file.
                            return;
                        }

                        // Seek to PostScript data
                        fs.Seek(psOffset, SeekOrigin.Begin);
                        
                        // Read the PostScript data
                        byte[] psData = new byte[psLength];
                        // Only the PostScript section is copied into memory; any other sections
                        // described in the binary header are ignored.
                        fs.Read(psData, 0, psLength);

                        // Convert to string and process
                        using (var ms = new MemoryStream(psData))
                        using (var sr = new StreamReader(ms))
                        {
                            // The extracted bytes are decoded by a StreamReader with its default
                            // encoding detection and then parsed exactly like an ASCII file.
                            ProcessFile(sr, d, settings, ct, selectAll, importText, flipHorizontal);
                        }
                    }
                    else if (readCount >= 4 && header[0] == 0x25 && header[1] == 0x50 && header[2] == 0x44 && header[3] == 0x46)
                    {
                        // This is AI9+ PDF-compatible EPS - notify user
                        settings.NotifyUser("This file is in PDF format (Adobe Illustrator v9+ or later).\nIt should be handled by the PDF importer.", true);
                        // Content with this second signature is not parsed here; the user is told,
                        // and the drawing is left unchanged.
                        return;
                    }
                    else
                    {
                        // Regular ASCII EPS - process as text
                        fs.Seek(0, SeekOrigin.Begin);
                        // Rewinding is needed because the four signature bytes were already
                        // consumed. Without the seek, the header line would lose its first
                        // characters and the header regex would not match it. Disposing this
                        // reader also closes the FileStream.
                        using (var sr = new StreamReader(fs))
                        {
                            ProcessFile(sr, d, settings, ct, selectAll, importText, flipHorizontal);
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // Rethrowing keeps cancellation visible to callers; the general catch below would
                // otherwise turn it into a user message.
                throw;
            }
            catch (Exception ex)
            {
                // The exception message is appended for the user, and the exception itself goes no
                // further.
                settings.NotifyUser("Unable to import the EPS file.\n" + ex.Message, true);
            }
        }

        /// <summary>
        /// Stream overload that selects everything afterwards but skips text and flipping. It has
        /// no catch, so exceptions not handled inside ProcessFile reach the caller, and the
        /// caller's reader is not disposed here.
        /// </summary>
        public void Open(StreamReader f, Drawing d, DrawingSettings settings, CancellationToken ct)
        {
            ProcessFile(f, d, settings, ct, true, false, false);
        }

        /// <summary>
        /// Full stream overload; the flags go through unchanged.
        /// </summary>
        public void Open(StreamReader f, Drawing d, DrawingSettings settings, CancellationToken ct, bool selectAll, bool importText, bool flipHorizontal)
        {
            ProcessFile(f, d, settings, ct, selectAll, importText, flipHorizontal);
        }

        /// <summary>
        /// Single pass over the reader. It finds the header, tracks whether the current line is in
        /// a data section, and sends each command token to a helper, taking that command's operands
        /// from the tokens just before it on the same line. Operands split across lines are never
        /// combined. The drawing is changed as the commands are read, so a cancellation partway
        /// through leaves the entities already added in place.
        /// </summary>
        private void ProcessFile(StreamReader f, Drawing d, DrawingSettings settings, CancellationToken ct, 
            bool selectAll, bool importText, bool flipHorizontal)
        {
            // Path currently being built. It is null between paths, so the next drawing command
            // starts a new Entity. Helpers receive it by ref and set it back to null on close or
            // end.
            Entity entity = null;
            // Declared but never consulted by the parsing below.
            bool isReading = false;
            // True while lines are treated as drawing data. Begin markers switch it off; End
            // markers and any line holding a recognised command token switch it back on.
            bool isDataLine = false;
            // Set by the close and end helpers and cleared by each drawing helper. CLOSE and
            // END_PATH act only while it is false and an entity is open, so a second terminator
            // after a close does nothing.
            bool justClosed = false;
            // True while a text block marked by a line ending in "tp" is being skipped.
            bool skipText = false;
            string line = "";
            // Last vertex added to the current path. Curve and line helpers set its egress type
            // and control point before adding the next vertex.
            Vertex prevVertex = null;

            // Read in line-by-line
            float scale = 1;

            // Line counter; it is also advanced for lines consumed by the header scan and the text
            // block reader.
            int lno = 0;
            // Set once a PostScript header line is found. Until then no line is parsed, and if no
            // header is found the loop ends with nothing imported.
            bool bbFlag = false;
            // Set at %%BeginSetup. From then on the " sc" scale detection stops, and %%EndSetup is
            // allowed to reopen data parsing.
            bool setupFlag = false;
            // While true, each path closed or ended outside a compound is collected for grouping
            // at the next group-end token.
            bool isGroupingOn = false;
            // While true, closed or ended paths go to the compound set instead of the group set,
            // because the helpers get isGroupingOn && !isCompoundOn as their grouping flag.
            bool isCompoundOn = false;
            HashSet<Entity> entitiesToGroup = new HashSet<Entity>();
            HashSet<Entity> compoundEntities = new HashSet<Entity>();
            // Counts commands whose operands threw during parsing; each such command is skipped
            // and parsing goes on with the next token.
            int parseErrorCount = 0;
            // Last point in user space, after unit conversion but before the matrix. Relative
            // commands add their offsets to it and then transform, so rotations and translations
            // apply to the sum and not to the offset alone.
            PointF currentPoint = PointF.Empty;

            // Transformation matrix stack for EPS coordinate transformations (gsave/grestore/concat)
            var ctmStack = new Stack<Matrix>();
            // Each TRANSLATE, ROTATE, SCALE and CONCAT changes this matrix in place, and
            // GSAVE/GRESTORE swap copies in and out. Translation parts are stored in converted
            // units so they combine correctly with converted coordinates.
            Matrix currentCTM = new Matrix(); // identity

            // Matches a version header such as %!PS-Adobe-3.0 anywhere in the line, so a doubled
            // leading % or trailing EPSF text is still accepted.
            System.Text.RegularExpressions.Regex regex1 = new Regex(@"%!PS-Adobe-\d+\.\d+");

            // The finally below disposes every matrix, including those left on the stack by
            // unbalanced gsave, even when parsing is cancelled or throws.
            try
            {

            while ((line = f.ReadLine()) != null)
            {
                lno++;

                if (ct.IsCancellationRequested)
                {
                    // Throws OperationCanceledException; the finally still runs, and the select
                    // and flip steps after it are skipped.
                    ct.ThrowIfCancellationRequested();
                }

                // The match is on a substring, so any line containing %%EOF ends the import, even
                // if drawing data follows.
                if (line.Contains("%%EOF"))
                {
                    break;
                }

                // Header detection runs only until a header is found; after that this block is
                // skipped for every later line.
                if (!bbFlag)
                { 
                    if (!regex1.Match(line).Success)
                    {
                        // When the current line is not the header, lines are consumed here until
                        // one is. Those lines are never parsed as commands, and %%EOF is not
                        // checked while scanning. Once a header is found, the rest of the loop
                        // body continues with that header line.
                        while ((line = f.ReadLine()) != null)
                        {
                            lno++;

                            //File Type & Version can be represented in %! , %!PS-Adobe-3.1 EPSF... , %%!PS-Adobe-3.1 EPSF...
                            if (line.IndexOf("%!") != -1)
                            {
                                // Only lines containing %! are tested. A %! line without an Adobe
                                // version, such as a bare %!PS, keeps the scan going.
                                if (regex1.Match(line).Success)
                                {
                                    bbFlag = true;
                                    break;
                                }
                                else
                                {
                                    bbFlag = false;
                                    continue;
                                }
                            }
                        }
                    }
                    else
                    {
                        bbFlag = true;
                    }

                    // Reaching the end of the reader without a header leaves bbFlag false, and the
                    // import ends with no entities added.
                    if (!bbFlag)
                    {
                        break;
                    }
                }

                // Before %%BeginSetup, lines are checked for a uniform scale operator whose value
                // multiplies every converted coordinate from then on.
                if (bbFlag && !setupFlag)
                {
                    // Lines containing " scale" are excluded here; the matrix SCALE command deals
                    // with those. The token searched for is "sc" unless "scale" appears without a
                    // leading space.
                    if (line.Contains(" sc") && !line.Contains(" scale"))
                    {
                        // For example "2 0 sc" splits into three tokens, "sc" is found at index 2,
                        // and the token two places before it, "2", becomes the scale.
                        string[] elements = line.Split(' ');
                        string pred = line.Contains("scale") ? "scale" : "sc";

                        try
                        {
                            int index = Array.FindIndex(elements, x => x == pred);
                            // At least two tokens must come before the operator; with fewer, the
                            // scale stays as it was.
                            if (index > 1)
                            {
                                if (float.TryParse(elements[index - 2], NumberStyles.Any, CultureInfo.InvariantCulture, out float temp))
                                {
                                    scale = temp;
                                }
                            }
                        }
                        catch
                        {
                            // Failed to parse scale, continue
                        }
                    }
                }

                // Entering setup marks the following lines as non-data until %%EndSetup reopens
                // parsing.
                if (bbFlag && line.Contains("%%BeginSetup"))
                {
                    setupFlag = true;
                    isDataLine = false;
                }
                
                // Prolog lines usually hold procedure definitions, not drawing, so parsing pauses
                // until %%EndProlog.
                if (bbFlag && line.Contains("%%BeginProlog"))
                {
                    isDataLine = false;
                }

                if (bbFlag)
                {
                    // %%EndSetup reopens data only if %%BeginSetup was seen, while %%EndProlog
                    // always reopens it.
                    if ((line.StartsWith("%%EndSetup") && setupFlag) || line.StartsWith("%%EndProlog"))
                    {
                        isDataLine = true;
                    }
                }

                // Outside a marked data section, any non-comment line that contains a recognised
                // command token switches data parsing on for that line and every line after it.
                // Because short tokens such as "m", "l", "f" or "n" count as commands, this can
                // start parsing early.
                if (bbFlag && !isDataLine)
                {
                    // Lines starting with % are comments or DSC markers and never start data
                    // parsing.
                    if (!line.StartsWith("%%") && !line.StartsWith("%") && line.Trim().Length > 0)
                    {
                        string[] elements = line.Trim().Split(' ');
                        foreach (string element in elements)
                        {
                            if (EPSCommandCheck(element) != EPSCommandType.UNDEFINED)
                            {
                                isDataLine = true;
                                break;
                            }
                        }
                    }
                }

                // Process data lines
                if (isDataLine)
                {
                    // Check for text start/end markers
                    if (bbFlag)
                    {
                        // A line ending in "tp", in any case, starts skipping, and that line
                        // itself is skipped.
                        if (line.ToLowerInvariant().EndsWith("tp"))
                        {
                            skipText = true;
                        }
                        // A line starting with "n" ends the skip. The check comes after the "tp"
                        // check, so a line that both starts with "n" and ends with "tp" is still
                        // processed.
                        if (line.ToLowerInvariant().StartsWith("n"))
                        {
                            skipText = false;
                        }
                    }

                    // Skipped lines change neither the path nor the transformation matrix.
                    if (!skipText)
                    {
                        // Handle "h" command after curve
                        if (bbFlag && line.Trim().ToLowerInvariant() == "h")
                        {
                            // A line holding only "h" first makes the closing link straight by
                            // setting the last vertex's egress and the first vertex's ingress to
                            // Line. The same "h" is then dispatched below as CLOSE, which sets
                            // these types again when it runs.
                            if (entity != null && entity.VertexCount > 0 && entity.VertexCount > 0)
                            {
                                entity.GetVertexAtPosition(entity.VertexCount - 1).EgressType = VertexType.Line;
                                entity.GetVertexAtPosition(0).IngressType = VertexType.Line;
                            }
                        }

                        // Repeated spaces produce empty tokens, which are removed so that operand
                        // offsets such as i - 2 point at real values.
                        string[] elements = line.Trim().Split(' ').Where(x => !string.IsNullOrEmpty(x)).ToArray();
                        // Each token is tested as a possible command, so one line can carry
                        // several commands, each using the tokens just before it.
                        for (int i = 0; i < elements.Length; i++)
                        {
                            EPSCommandType cmd = EPSCommandCheck(elements[i]);
                            if (cmd != EPSCommandType.UNDEFINED)
                            {
                                // Any exception while one command is handled is counted and
                                // swallowed, and the loop moves on to the next token.
                                try
                                {
                                    switch (cmd)
                                    {
                                        case EPSCommandType.MOVE:
                                            // x y MOVE: move to point - start new path
                                            if (elements.Length > 2 && i >= 2)
                                            {
                                                // Operands that do not parse as numbers, such as
                                                // names or procedure calls, make the command do
                                                // nothing.
                                                if (TryParseFloat(elements[i - 2], out float moveX) &&
                                                    TryParseFloat(elements[i - 1], out float moveY))
                                                {
                                                    // Converts points to inches (72 per inch) and
                                                    // applies the setup scale. For example 144 72 m with
                                                    // scale 1 gives (2, 1), and with scale 2 gives (4,
                                                    // 2).
                                                    moveX = moveX / 72f * scale;
                                                    moveY = moveY / 72f * scale;
                                                    var moveTransformed = ApplyTransform(currentCTM, moveX, moveY);
                                                    // A move while a path is still open adds the point
                                                    // to that same entity rather than starting a new
                                                    // one.
                                                    TranslateMove(ref d, ref entity, ref prevVertex,
                                                        ref justClosed, settings, moveTransformed.X, moveTransformed.Y);
                                                    // The untransformed point is stored so that later
                                                    // relative commands stay in user space.
                                                    currentPoint = new PointF(moveX, moveY);
                                                }
                                            }
                                            break;

                                        case EPSCommandType.RMOVE:
                                            // dx dy RMOVE: relative move
                                            if (elements.Length > 2 && i >= 2)
                                            {
                                                if (TryParseFloat(elements[i - 2], out float rmX) &&
                                                    TryParseFloat(elements[i - 1], out float rmY))
                                                {
                                                    rmX = rmX / 72f * scale;
                                                    rmY = rmY / 72f * scale;
                                                    // The offset is added to the last user-space point.
                                                    // For example, from (2, 1) the tokens 36 0 rmoveto
                                                    // give (2.5, 1) before the matrix is applied.
                                                    float newX = currentPoint.X + rmX;
                                                    float newY = currentPoint.Y + rmY;
                                                    var rmTransformed = ApplyTransform(currentCTM, newX, newY);
                                                    TranslateMove(ref d, ref entity, ref prevVertex,
                                                        ref justClosed, settings, rmTransformed.X, rmTransformed.Y);
                                                    currentPoint = new PointF(newX, newY);
                                                }
                                            }
                                            break;

                                        case EPSCommandType.LINE:
                                            // x y LINE: straight line to point
                                            if (i >= 2)
                                            {
                                                // Unlike MOVE, only the token index is checked,
                                                // which gives the same result since i >= 2 implies
                                                // at least three tokens.
                                                if (TryParseFloat(elements[i - 2], out float lineX) &&
                                                    TryParseFloat(elements[i - 1], out float lineY))
                                                {
                                                    lineX = lineX / 72f * scale;
                                                    lineY = lineY / 72f * scale;
                                                    var lineTransformed = ApplyTransform(currentCTM, lineX, lineY);
                                                    TranslateLine(ref d, ref entity, ref prevVertex, 
                                                        ref justClosed, settings, lineTransformed.X, lineTransformed.Y);
                                                    // Keeps the pre-transform point as the base for the
                                                    // next relative command.
                                                    currentPoint = new PointF(lineX, lineY);
                                                }
                                            }
                                            break;

                                        case EPSCommandType.RLINE:
                                            // dx dy RLINE: relative line
                                            if (i >= 2)
                                            {
                                                if (TryParseFloat(elements[i - 2], out float rlX) &&
                                                    TryParseFloat(elements[i - 1], out float rlY))
                                                {
                                                    rlX = rlX / 72f * scale;
                                                    rlY = rlY / 72f * scale;
                                                    float newX = currentPoint.X + rlX;
                                                    float newY = currentPoint.Y + rlY;
                                                    var rlTransformed = ApplyTransform(currentCTM, newX, newY);
                                                    TranslateLine(ref d, ref entity, ref prevVertex,
                                                        ref justClosed, settings, rlTransformed.X, rlTransformed.Y);
                                                    currentPoint = new PointF(newX, newY);
                                                }
                                            }
                                            break;

                                        case EPSCommandType.CURVE:
                                            // x1 y1 x2 y2 x3 y3 CURVE: cubic Bezier
                                            if (i >= 6)
                                            {
                                                // The six operands are the first control point, the
                                                // second control point and the end point of a cubic
                                                // Bezier.
                                                if (TryParseFloat(elements[i - 6], out float cx1) && 
                                                    TryParseFloat(elements[i - 5], out float cy1) &&
                                                    TryParseFloat(elements[i - 4], out float cx2) && 
                                                    TryParseFloat(elements[i - 3], out float cy2) &&
                                                    TryParseFloat(elements[i - 2], out float cx3) && 
                                                    TryParseFloat(elements[i - 1], out float cy3))
                                                {
                                                    // Convert points
                                                    cx1 = cx1 / 72f * scale;
                                                    // Each coordinate gets the same point-to-inch
                                                    // conversion and setup scale as the straight-line
                                                    // commands.
                                                    cy1 = cy1 / 72f * scale;
                                                    cx2 = cx2 / 72f * scale;
                                                    cy2 = cy2 / 72f * scale;
                                                    cx3 = cx3 / 72f * scale;
                                                    cy3 = cy3 / 72f * scale;

                                                    // Apply transformation matrix
                                                    var cvT1 = ApplyTransform(currentCTM, cx1, cy1);
                                                    var cvT2 = ApplyTransform(currentCTM, cx2, cy2);
                                                    var cvT3 = ApplyTransform(currentCTM, cx3, cy3);

                                                    // The first control point becomes the previous
                                                    // vertex's egress control, and the second becomes
                                                    // the ingress control of the new end vertex.
                                                    TranslateCurve(ref d, ref entity, ref prevVertex, ref justClosed,
                                                        settings, cvT1.X, cvT1.Y, cvT2.X, cvT2.Y, cvT3.X, cvT3.Y);
                                                    // The current point moves to the curve's end in user
                                                    // space.
                                                    currentPoint = new PointF(cx3, cy3);
                                                }
                                            }
                                            break;

                                        case EPSCommandType.RCURVE:
                                            // dx1 dy1 dx2 dy2 dx3 dy3 RCURVE: relative cubic Bezier
                                            if (i >= 6)
                                            {
                                                // Each relative pair is measured from the same
                                                // starting point, not chained from the previous
                                                // control point.
                                                if (TryParseFloat(elements[i - 6], out float rdx1) && 
                                                    TryParseFloat(elements[i - 5], out float rdy1) &&
                                                    TryParseFloat(elements[i - 4], out float rdx2) && 
                                                    TryParseFloat(elements[i - 3], out float rdy2) &&
                                                    TryParseFloat(elements[i - 2], out float rdx3) && 
                                                    TryParseFloat(elements[i - 1], out float rdy3))
                                                {
                                                    rdx1 = rdx1 / 72f * scale;
                                                    rdy1 = rdy1 / 72f * scale;
                                                    rdx2 = rdx2 / 72f * scale;
                                                    rdy2 = rdy2 / 72f * scale;
                                                    rdx3 = rdx3 / 72f * scale;
                                                    rdy3 = rdy3 / 72f * scale;
                                                    
                                                    // Convert relative coordinates to absolute
                                                    float absX1 = currentPoint.X + rdx1;
                                                    float absY1 = currentPoint.Y + rdy1;
                                                    float absX2 = currentPoint.X + rdx2;
                                                    float absY2 = currentPoint.Y + rdy2;
                                                    float absX3 = currentPoint.X + rdx3;
                                                    float absY3 = currentPoint.Y + rdy3;
                                                    
                                                    // The absolute control and end points are
                                                    // transformed only after the offsets have been
                                                    // added.
                                                    var rcT1 = ApplyTransform(currentCTM, absX1, absY1);
                                                    var rcT2 = ApplyTransform(currentCTM, absX2, absY2);
                                                    var rcT3 = ApplyTransform(currentCTM, absX3, absY3);

                                                    TranslateCurve(ref d, ref entity, ref prevVertex, ref justClosed,
                                                        settings, rcT1.X, rcT1.Y, rcT2.X, rcT2.Y, rcT3.X, rcT3.Y);
                                                    // The end point in user space becomes the base for
                                                    // the next relative command.
                                                    currentPoint = new PointF(absX3, absY3);
                                                }
                                            }
                                            break;

                                        case EPSCommandType.GROUPSTART:
                                            // Opens a group; paths closed or ended from here on
                                            // are collected until the matching group-end token.
                                            isGroupingOn = true;
                                            break;

                                        case EPSCommandType.GROUPEND:
                                            isGroupingOn = false;
                                            // Selects the collected paths, runs the Group command
                                            // on them and empties the set. An end with nothing
                                            // collected changes nothing.
                                            SelectAndGroupEntities(ref d, settings, entitiesToGroup);
                                            break;

                                        case EPSCommandType.COMPOUND_START:
                                            isCompoundOn = true;
                                            break;

                                        case EPSCommandType.COMPOUND_END:
                                            isCompoundOn = false;
                                            // Compound paths are grouped the same way as ordinary
                                            // groups, but from their own set.
                                            SelectAndGroupEntities(ref d, settings, compoundEntities);
                                            break;

                                        case EPSCommandType.CLOSE:
                                            // Close path and create entity
                                            if (!justClosed && entity != null)
                                            {
                                                // The grouping flag passed excludes compound paths,
                                                // so a path inside a compound is added only to the
                                                // compound set.
                                                TranslateClosePath(ref d, ref entity, ref justClosed,
                                                    isGroupingOn && !isCompoundOn, ref entitiesToGroup,
                                                    ref compoundEntities, isCompoundOn, settings);
                                            }
                                            break;

                                        case EPSCommandType.END_PATH:
                                            // End path without closing, create entity
                                            if (!justClosed && entity != null)
                                            {
                                                // Finishes an open path without linking its last
                                                // vertex back to its first.
                                                TranslateEndPath(ref d, ref entity, ref justClosed,
                                                    isGroupingOn && !isCompoundOn, ref entitiesToGroup,
                                                    ref compoundEntities, isCompoundOn);
                                            }
                                            break;

                                        case EPSCommandType.NEWVERTEX:
                                            // cp1x cp1y ex ey v - explicit control points
                                            if (i >= 4)
                                            {
                                                // The four operands are an ingress control point and
                                                // an end point; the outgoing control of the previous
                                                // vertex is taken as that vertex's own position.
                                                if (TryParseFloat(elements[i - 4], out float nvCpIx) &&
                                                    TryParseFloat(elements[i - 3], out float nvCpIy) &&
                                                    TryParseFloat(elements[i - 2], out float nvEx) &&
                                                    TryParseFloat(elements[i - 1], out float nvEy))
                                                {
                                                    nvCpIx = nvCpIx / 72f * scale;
                                                    nvCpIy = nvCpIy / 72f * scale;
                                                    nvEx = nvEx / 72f * scale;
                                                    nvEy = nvEy / 72f * scale;
                                                    var nvT1 = ApplyTransform(currentCTM, nvCpIx, nvCpIy);
                                                    var nvT2 = ApplyTransform(currentCTM, nvEx, nvEy);
                                                    // With no open path or previous vertex, the helper
                                                    // ignores the command.
                                                    TranslateNewVertex(ref entity, ref prevVertex, ref justClosed,
                                                        nvT1.X, nvT1.Y, nvT2.X, nvT2.Y);
                                                    currentPoint = new PointF(nvEx, nvEy);
                                                }
                                            }
                                            break;

                                        case EPSCommandType.NEWVERTEX_Y:
                                            // c1x c1y c2x c2y y - Y modifier
                                            if (i >= 4)
                                            {
                                                // The variable names aside, the first pair is used
                                                // as the previous vertex's egress control and the
                                                // second pair as the end point.
                                                if (TryParseFloat(elements[i - 4], out float nvyC1X) &&
                                                    TryParseFloat(elements[i - 3], out float nvyC1Y) &&
                                                    TryParseFloat(elements[i - 2], out float nvyC2X) &&
                                                    TryParseFloat(elements[i - 1], out float nvyC2Y))
                                                {
                                                    nvyC1X = nvyC1X / 72f * scale;
                                                    nvyC1Y = nvyC1Y / 72f * scale;
                                                    nvyC2X = nvyC2X / 72f * scale;
                                                    nvyC2Y = nvyC2Y / 72f * scale;
                                                    var nvyT1 = ApplyTransform(currentCTM, nvyC1X, nvyC1Y);
                                                    var nvyT2 = ApplyTransform(currentCTM, nvyC2X, nvyC2Y);
                                                    TranslateNewVertex_Y(ref entity, ref prevVertex, ref justClosed,
                                                        nvyT1.X, nvyT1.Y, nvyT2.X, nvyT2.Y);
                                                    // The second pair, in user space, is the end point
                                                    // and becomes the current point.
                                                    currentPoint = new PointF(nvyC2X, nvyC2Y);
                                                }
                                            }
                                            break;

                                        case EPSCommandType.TEXT:
                                            // Text is read only when text import is on and the
                                            // line ends with "@E"; otherwise the token has no
                                            // effect.
                                            if (importText && line.EndsWith("@E"))
                                            {
                                                List<string> textBlock = new List<string>();
                                                textBlock.Add(line);
                                                string textLine;
                                                // Following lines are consumed from the reader until
                                                // a line exactly equal to "T", or the end. They are
                                                // never parsed as drawing commands, and the "T" line
                                                // itself is dropped.
                                                while ((textLine = f.ReadLine()) != null && textLine != "T")
                                                {
                                                    lno++;
                                                    textBlock.Add(textLine);
                                                }
                                                // Text is rendered with the setup scale only; the
                                                // transformation matrix is not applied to it.
                                                TranslateText(textBlock, settings, scale);
                                            }
                                            break;

                                        case EPSCommandType.TRANSLATE:
                                            // x y TRANSLATE
                                            if (i >= 2)
                                            {
                                                if (TryParseFloat(elements[i - 2], out float trTx) &&
                                                    TryParseFloat(elements[i - 1], out float trTy))
                                                {
                                                    // Translation is converted to inches and scaled like
                                                    // coordinates. GDI+ Matrix.Translate prepends by
                                                    // default, so the offset acts in the current user
                                                    // space, as a PostScript translate does.
                                                    currentCTM.Translate(trTx / 72f * scale, trTy / 72f * scale);
                                                }
                                            }
                                            break;

                                        case EPSCommandType.ROTATE:
                                            // angle ROTATE
                                            if (i >= 1)
                                            {
                                                if (TryParseFloat(elements[i - 1], out float rotAngle))
                                                {
                                                    // The angle is used as given, in degrees, which is
                                                    // the unit GDI+ Matrix.Rotate expects.
                                                    currentCTM.Rotate(rotAngle);
                                                }
                                            }
                                            break;

                                        case EPSCommandType.SCALE:
                                            // sx sy scale
                                            if (i >= 2)
                                            {
                                                if (TryParseFloat(elements[i - 2], out float scSx) &&
                                                    TryParseFloat(elements[i - 1], out float scSy))
                                                {
                                                    // Scale factors have no units, so they skip the
                                                    // point conversion. For example 2 2 scale doubles
                                                    // later coordinates on top of the setup scale.
                                                    currentCTM.Scale(scSx, scSy);
                                                }
                                            }
                                            break;

                                        case EPSCommandType.GSAVE:
                                            // A clone is pushed so that later changes to the
                                            // current matrix do not alter the saved state. Only
                                            // the matrix is saved; the path state is not.
                                            ctmStack.Push(currentCTM.Clone());
                                            break;

                                        case EPSCommandType.GRESTORE:
                                            // A restore with nothing saved is ignored and keeps
                                            // the current matrix.
                                            if (ctmStack.Count > 0)
                                            {
                                                // The replaced matrix is disposed before the saved
                                                // one takes its place, because GDI+ matrices hold
                                                // native resources.
                                                currentCTM.Dispose();
                                                currentCTM = ctmStack.Pop();
                                            }
                                            break;

                                        case EPSCommandType.CONCAT:
                                            // m11 m12 m21 m22 tx ty concat: concatenate 2x3 matrix
                                            if (i >= 6)
                                            {
                                                if (TryParseFloat(elements[i - 6], out float cM11) &&
                                                    TryParseFloat(elements[i - 5], out float cM12) &&
                                                    TryParseFloat(elements[i - 4], out float cM21) &&
                                                    TryParseFloat(elements[i - 3], out float cM22) &&
                                                    TryParseFloat(elements[i - 2], out float cTx) &&
                                                    TryParseFloat(elements[i - 1], out float cTy))
                                                {
                                                    // Only the translation part goes through unit
                                                    // conversion; the linear part has no units. The
                                                    // temporary matrix is disposed once it has been
                                                    // multiplied in.
                                                    using (var m = new Matrix(cM11, cM12, cM21, cM22, cTx / 72f * scale, cTy / 72f * scale))
                                                    {
                                                        currentCTM.Multiply(m);
                                                    }
                                                }
                                            }
                                            break;

                                        case EPSCommandType.ARC:
                                            // cx cy r angle1 angle2 arc (counter-clockwise)
                                            if (i >= 5)
                                            {
                                                if (TryParseFloat(elements[i - 5], out float arcCx) &&
                                                    TryParseFloat(elements[i - 4], out float arcCy) &&
                                                    TryParseFloat(elements[i - 3], out float arcR) &&
                                                    TryParseFloat(elements[i - 2], out float arcA1) &&
                                                    TryParseFloat(elements[i - 1], out float arcA2))
                                                {
                                                    // Centre and radius are converted like coordinates,
                                                    // while the two angles stay in degrees. For example
                                                    // 72 72 36 0 90 arc with scale 1 gives centre (1, 1)
                                                    // and radius 0.5.
                                                    arcCx = arcCx / 72f * scale;
                                                    arcCy = arcCy / 72f * scale;
                                                    arcR = arcR / 72f * scale;
                                                    // True marks the counter-clockwise direction of arc.
                                                    // The matrix goes to the helper, which transforms
                                                    // each generated Bezier point.
                                                    ProcessArc(ref d, ref entity, ref prevVertex, ref justClosed,
                                                        settings, arcCx, arcCy, arcR, arcA1, arcA2, true, currentCTM, ref currentPoint);
                                                }
                                            }
                                            break;

                                        case EPSCommandType.ARCN:
                                            // cx cy r angle1 angle2 arcn (clockwise)
                                            if (i >= 5)
                                            {
                                                if (TryParseFloat(elements[i - 5], out float arcnCx) &&
                                                    TryParseFloat(elements[i - 4], out float arcnCy) &&
                                                    TryParseFloat(elements[i - 3], out float arcnR) &&
                                                    TryParseFloat(elements[i - 2], out float arcnA1) &&
                                                    TryParseFloat(elements[i - 1], out float arcnA2))
                                                {
                                                    arcnCx = arcnCx / 72f * scale;
                                                    arcnCy = arcnCy / 72f * scale;
                                                    arcnR = arcnR / 72f * scale;
                                                    // False gives the clockwise sweep of arcn; the rest
                                                    // is handled the same way as arc.
                                                    ProcessArc(ref d, ref entity, ref prevVertex, ref justClosed,
                                                        settings, arcnCx, arcnCy, arcnR, arcnA1, arcnA2, false, currentCTM, ref currentPoint);
                                                }
                                            }
                                            break;

                                        case EPSCommandType.ARCT:
                                            // x1 y1 x2 y2 r arcto (tangent arc)
                                            if (i >= 5)
                                            {
                                                if (TryParseFloat(elements[i - 5], out float arctX1) &&
                                                    TryParseFloat(elements[i - 4], out float arctY1) &&
                                                    TryParseFloat(elements[i - 3], out float arctX2) &&
                                                    TryParseFloat(elements[i - 2], out float arctY2) &&
                                                    TryParseFloat(elements[i - 1], out float arctR))
                                                {
                                                    // The two points and the radius are converted. The
                                                    // corner formed with the current point is resolved
                                                    // in the helper.
                                                    arctX1 = arctX1 / 72f * scale;
                                                    arctY1 = arctY1 / 72f * scale;
                                                    arctX2 = arctX2 / 72f * scale;
                                                    arctY2 = arctY2 / 72f * scale;
                                                    arctR = arctR / 72f * scale;
                                                    // The helper does nothing if the radius is not
                                                    // positive or there is no previous vertex.
                                                    ProcessTangentArc(ref d, ref entity, ref prevVertex, ref justClosed,
                                                        settings, arctX1, arctY1, arctX2, arctY2, arctR, currentCTM, ref currentPoint);
                                                }
                                            }
                                            break;

                                        case EPSCommandType.NEWPOINT:
                                            // This command creates its own entity if no path is
                                            // open, but it leaves the closed flag as it was.
                                            if (entity == null)
                                            {
                                                entity = new Entity(settings);
                                                d.Add(entity);
                                            }
                                            try
                                            {
                                                if (elements.Length > 2)
                                                {
                                                    // Unlike the other commands, the operands are read
                                                    // from the two tokens after the command. If fewer
                                                    // follow, the indexing throws and the catch counts a
                                                    // parse error.
                                                    if (TryParseFloat(elements[i + 1], out float x) &&
                                                        TryParseFloat(elements[i + 2], out float y))
                                                    {
                                                        x = x / 72f * scale;
                                                        y = y / 72f * scale;
                                                        var npTransformed = ApplyTransform(currentCTM, x, y);
                                                        prevVertex = new Vertex(entity, npTransformed.X, npTransformed.Y);
                                                        entity.AddVertex(prevVertex);
                                                        currentPoint = new PointF(x, y);
                                                    }
                                                }
                                            }
                                            catch (Exception)
                                            {
                                                // The inner catch counts the failure without
                                                // affecting the outer one, so the count goes up only
                                                // once.
                                                parseErrorCount++;
                                            }
                                            break;
                                    }
                                }
                                catch (Exception)
                                {
                                    parseErrorCount++;
                                }
                            }
                        }
                    }
                }
            }
            } // end try
            finally
            {
                // Cleanup: dispose matrices
                if (currentCTM != null)
                    currentCTM.Dispose();
                // Pops and disposes any saved matrices left over when gsave and grestore were
                // unbalanced.
                while (ctmStack.Count > 0)
                    ctmStack.Pop()?.Dispose();
            }

            // Runs after the whole file, including files where no header was found, so whatever is
            // in the drawing gets selected.
            if (selectAll)
            {
                settings.Execute("Select All");
            }

            if (flipHorizontal)
            {
                // Both flips run in order when the flag is set.
                settings.Execute("Flip Vertical");
                settings.Execute("Flip Horizontal");
            }
        }

        #region Coordinate Transformation Helper Methods

        /// <summary>
        /// Tries to parse a string to float with invariant culture
        /// </summary>
        private static bool TryParseFloat(string s, out float value)
        {
            // Parses with the invariant culture so the decimal separator is always '.' whatever
            // the machine's locale. NumberStyles.Any also accepts signs, exponents such as 1e2 and
            // surrounding whitespace.
            return float.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out value);
        }

        /// <summary>
        /// Applies transformation matrix to a point
        /// </summary>
        private static PointF ApplyTransform(Matrix ctm, float x, float y)
        {
            // A null or identity matrix returns the point unchanged and avoids allocating an
            // array.
            if (ctm == null || ctm.IsIdentity)
                return new PointF(x, y);

            PointF[] pts = { new PointF(x, y) };
            // TransformPoints writes the result back into the array in place, so the first element
            // holds the transformed point.
            ctm.TransformPoints(pts);
            return pts[0];
        }

        /// <summary>
        /// Processes an arc command (arc, arcn) by converting to Bezier approximation
        /// </summary>
        private void ProcessArc(ref Drawing d, ref Entity c, ref Vertex prev, ref bool justClosed,
            DrawingSettings settings, float cx, float cy, float r, float startAngleDeg, float endAngleDeg,
            bool ccw, Matrix ctm, ref PointF currentPoint)
        {
            // Each segment is used as a start point, two control points and an end point. An empty
            // list, for example from a degenerate arc, adds nothing and leaves the current point
            // where it was.
            List<(PointF cp1, PointF cp2, PointF cp3, PointF endPoint)> arcSegments = GeometryConversion.ArcToBezier(cx, cy, r, startAngleDeg, endAngleDeg, ccw);
            
            if (arcSegments.Count == 0)
                return;

            // Move to the arc start point
            var first = arcSegments[0];
            // The first segment's first point is taken as the arc's start on the page.
            var arcStart = ApplyTransform(ctm, first.cp1.X, first.cp1.Y);
            // When a path is open, a straight line joins its last vertex to the arc start, unless
            // the two lie within 0.001 on both axes, which avoids a zero-length link.
            if (c != null && prev != null)
            {
                // Draw a line from the current point to the arc start
                if (Math.Abs(prev.Position.X - arcStart.X) > 0.001f || Math.Abs(prev.Position.Y - arcStart.Y) > 0.001f)
                {
                    TranslateLine(ref d, ref c, ref prev, ref justClosed, settings, arcStart.X, arcStart.Y);
                }
            }

            // Process each Bezier segment
            foreach (var seg in arcSegments)
            {
                var cp1T = ApplyTransform(ctm, seg.cp1.X, seg.cp1.Y);
                var cp2T = ApplyTransform(ctm, seg.cp2.X, seg.cp2.Y);
                var cp3T = ApplyTransform(ctm, seg.cp3.X, seg.cp3.Y);
                var endPointT = ApplyTransform(ctm, seg.endPoint.X, seg.endPoint.Y);
                
                // With no open path, the arc starts a new entity whose first vertex is this
                // segment's start point.
                if (c == null)
                {
                    c = new Entity(settings);
                    d.Add(c);
                    
                    // Create starting vertex if needed
                    prev = new Vertex(c, cp1T.X, cp1T.Y);
                    c.AddVertex(prev);
                }

                // Update the previous vertex's egress control point
                if (prev != null)
                {
                    // The segment's first control point becomes the egress control of the vertex
                    // before it.
                    prev.EgressType = VertexType.Curve;
                    prev.EgressControlPoint.Position = cp2T;
                }

                // Create the new vertex at the end of the curve
                Vertex newVertex = new Vertex(c, endPointT.X, endPointT.Y);
                newVertex.IngressControlPoint.Position = cp3T;
                newVertex.IngressType = VertexType.Curve;
                newVertex.EgressType = VertexType.None;
                // The end vertex takes the segment's last control point as its ingress control and
                // becomes the previous vertex for the next segment.
                prev = c.AddVertexAndPreserve(newVertex);

                justClosed = false;
            }

            // Update current point
            if (arcSegments.Count > 0)
            {
                var lastSeg = arcSegments[arcSegments.Count - 1];
                // The current point is stored untransformed, in user space, like the current point
                // of the drawing commands.
                currentPoint = new PointF(lastSeg.endPoint.X, lastSeg.endPoint.Y);
            }
        }

        /// <summary>
        /// Processes tangent arc commands (arct, arcto) - fillet/tangent arcs
        /// </summary>
        private void ProcessTangentArc(ref Drawing d, ref Entity c, ref Vertex prev, ref bool justClosed,
            DrawingSettings settings, float x1, float y1, float x2, float y2, float r,
            Matrix ctm, ref PointF currentPoint)
        {
            // A tangent arc needs a positive radius and a path already in progress; otherwise it
            // is ignored and the current point stays where it was.
            if (r <= 0 || prev == null)
                return;

            // currentPoint is P0, (x1,y1) is P1 (vertex), (x2,y2) is P2
            PointF p0 = currentPoint;
            // The corner point P1 and the direction point P2 are passed with the current point P0
            // to find where a circle of radius r touches both edges.
            PointF p1 = new PointF(x1, y1);
            PointF p2 = new PointF(x2, y2);
            
            // Get the tangent points and arc segments
            (List<(PointF cp1, PointF cp2, PointF cp3, PointF endPoint)> arcSegments, PointF p1, PointF p2) result = GeometryConversion.TangentArcToBezier(p0, p1, p2, r);
            
            // When no arc can be fitted, for example when the three points lie on one line, a
            // plain line is drawn to the corner point instead.
            if (result.arcSegments.Count == 0)
            {
                // Couldn't create arc, just draw line to p1
                var p1T = ApplyTransform(ctm, x1, y1);
                TranslateLine(ref d, ref c, ref prev, ref justClosed, settings, p1T.X, p1T.Y);
                currentPoint = new PointF(x1, y1);
                return;
            }

            // Draw line from current point to tangent point
            var t1T = ApplyTransform(ctm, result.p1.X, result.p1.Y);
            // First a straight line is drawn to the first tangent point, and then the arc segments
            // continue from it.
            TranslateLine(ref d, ref c, ref prev, ref justClosed, settings, t1T.X, t1T.Y);

            // Process each Bezier segment of the arc
            foreach (var seg in result.arcSegments)
            {
                // Each segment's control points and end point are transformed one at a time, in
                // the same way as in ProcessArc.
                var cp1T = ApplyTransform(ctm, seg.cp1.X, seg.cp1.Y);
                var cp2T = ApplyTransform(ctm, seg.cp2.X, seg.cp2.Y);
                var cp3T = ApplyTransform(ctm, seg.cp3.X, seg.cp3.Y);
                var endPointT = ApplyTransform(ctm, seg.endPoint.X, seg.endPoint.Y);

                // Update the previous vertex's egress control point
                if (prev != null)
                {
                    prev.EgressType = VertexType.Curve;
                    prev.EgressControlPoint.Position = cp2T;
                }

                // Create the new vertex at the end of the curve
                Vertex newVertex = new Vertex(c, endPointT.X, endPointT.Y);
                newVertex.IngressControlPoint.Position = cp3T;
                newVertex.IngressType = VertexType.Curve;
                newVertex.EgressType = VertexType.None;
                // Each end vertex becomes the previous vertex, so the next segment continues from
                // it.
                prev = c.AddVertexAndPreserve(newVertex);
            }

            justClosed = false;
            // The second tangent point returned by the geometry helper, in user space, becomes the
            // current point.
            currentPoint = result.p2;
        }

        #endregion

        private void TranslateText(List<string> txtBlock, DrawingSettings settings, float factor)
        {
            try
            {
                // Tokens at indices 1 to 4 of the first line are read as x, y, w and h; index 0 is
                // not used.
                string[] itms = txtBlock.First().Trim().Split(' ').Where(x => !string.IsNullOrEmpty(x)).ToArray();
                float x, y, w, h;

                if (!TryParseFloat(itms[1], out x) || !TryParseFloat(itms[2], out y) || 
                    !TryParseFloat(itms[3], out w) || !TryParseFloat(itms[4], out h))
                {
                    return;
                }

                // The position is converted from points only; the setup scale is applied after the
                // offsets are added.
                x = x / 72;
                y = y / 72;
                w = w / 72;
                h = h / 72;

                // Only lines ending in "@t" carry the text. Without any, nothing is rendered.
                List<string> textLine = txtBlock.Where(x => x.EndsWith("@t")).ToList();
                if (textLine.Count == 0)
                    return;

                var text = ExtractText(textLine);
                // The integer offsets taken from the first "@t" line are divided down and added to
                // the position before scaling.
                x += text.Item2 / 2900.00f / 72f;
                y += text.Item3 / 3000.00f / 72f;
                x *= factor;
                y *= factor;
                w *= factor;
                h *= factor;

                // With no line ending in "z", ExtractFont gets null and falls back to Arial at
                // size 12.
                var fnt = ExtractFont(txtBlock.FirstOrDefault(x => x.EndsWith("z")));
                FontFamily fontFamily;

                try
                {
                    // The FontFamily constructor throws when the name is not an installed family,
                    // which leads to the fallback below.
                    fontFamily = new FontFamily(fnt.Item1);
                }
                catch
                {
                    fontFamily = FontFamily.GenericSansSerif;
                }

                // The final flag and the anchor point are handed to the "Render String" command,
                // which creates the text geometry.
                settings.Execute("Render String", text.Item1, fontFamily, fnt.Item2, true, new PointF(x, y));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns a family name and size taken from a font line. The family is matched against the
        /// installed fonts, with Arial when nothing matches, and any exception gives Arial at 12.
        /// </summary>
        private (string, float) ExtractFont(string line)
        {
            try
            {
                // This fallback size of 12 is returned as it is, while a parsed size goes through
                // the division below.
                if (string.IsNullOrEmpty(line))
                    return ("Arial", 12);

                var itms = line.Split(' ');
                string fnt = string.Empty;
                float fontSize;

                for (int i = 0; i < sFontFamilies.Length; i++)
                {
                    // The first token is split on '-' and only the part after the first hyphen is
                    // compared. For example "X-Arial" is compared as "Arial", and the comparison
                    // is exact and case-sensitive.
                    var temp = itms[0].Split('-');
                    if (temp.Length > 1 && sFontFamilies[i].Name == temp[1])
                    {
                        fnt = sFontFamilies[i].Name;
                        break;
                    }
                }

                // An unmatched or missing name falls back to Arial.
                fnt = string.IsNullOrWhiteSpace(fnt) ? "Arial" : fnt;

                // A missing size token is read as "0". A failed parse also leaves 0, so the size
                // comes out as 0.
                TryParseFloat(itms.Length > 1 ? itms[1] : "0", out fontSize);
                // The raw size is divided by two fixed factors to reach the units the Render
                // String command takes.
                float fSize = fontSize / 3527.77f / 72.0f;

                return (fnt, fSize);
            }
            catch
            {
                // Any exception while reading the line gives the same Arial 12 default as an empty
                // line.
                return ("Arial", 12);
            }
        }

        /// <summary>
        /// Returns the text together with two integer offsets read from the first line of the
        /// block. Offsets that do not parse become 0, because int.TryParse sets its output to 0 on
        /// failure.
        /// </summary>
        private (string, int, int) ExtractText(List<string> textBlock)
        {
            // The first line's first two space-separated tokens are the offsets.
            string[] metadata = textBlock.First().Split(' ');

            int x = 0;
            int y = 0;
            int.TryParse(metadata[0], NumberStyles.Any, CultureInfo.InvariantCulture, out x);
            int.TryParse(metadata.Length > 1 ? metadata[1] : "0", NumberStyles.Any, CultureInfo.InvariantCulture, out y);

            string t = string.Empty;
            for (int i = 0; i < textBlock.Count; i++)
            {
                // For each line, the text between its first '(' and the next ')' is appended. For
                // example "(Hello) @t" gives "Hello", and a second bracketed string on the same
                // line is ignored.
                string[] temp = textBlock[i].Split('(');
                if (temp.Length > 1)
                {
                    // Text with no closing bracket keeps everything after the '(', because Split
                    // then returns the whole remainder.
                    var temp1 = temp[1].Split(')');
                    if (temp1.Length > 0)
                    {
                        t = t + temp1[0];
                    }
                }
            }

            // Pieces from several lines are joined with no separator between them.
            return (t, x, y);
        }

        /// <summary>
        /// Replaces the drawing's selection with the given entities and runs the Group command on
        /// them. The caller's set is emptied afterwards, so the next group starts fresh.
        /// </summary>
        private void SelectAndGroupEntities(ref Drawing d, DrawingSettings settings, HashSet<Entity> entitiesToGroup)
        {
            // An empty set leaves the current selection untouched and creates no group.
            if (entitiesToGroup.Count == 0)
                return;

            // The existing selection is cleared first, so the group contains only these entities.
            d.GetSelection().RemoveAll(true);
            Selection sel = new Selection();
            foreach (Entity es in entitiesToGroup)
            {
                EntitySelectionItem esi = new EntitySelectionItem(es);
                sel.Add(esi, true);
            }
            d.SetSelection(sel);
            // Group acts on the selection just set, which is why SetSelection has to come first.
            settings.Execute("Group");
            // The set is cleared through the shared reference, so the caller's variable sees the
            // empty set.
            entitiesToGroup.Clear();
        }

        /// <summary>
        /// Adds a curve whose first control point coincides with the start vertex, as the v
        /// operator expects; only the second control point is given.
        /// </summary>
        private void TranslateNewVertex(ref Entity c, ref Vertex prev, ref bool justClosed,
            float cpIx, float cpIy, float endX, float endY)
        {
            // Without an open path and a previous vertex there is nothing to extend, so the
            // command is ignored.
            if (c == null || prev == null)
                return;

            Vertex newVertex = new Vertex(c, endX, endY);
            // Placing the egress control on the vertex itself gives the curve no outgoing handle
            // from its start.
            prev.EgressControlPoint.Position = prev.Position;
            prev.EgressType = VertexType.Curve;
            newVertex.IngressControlPoint.Position = new PointF(cpIx, cpIy);
            newVertex.IngressType = VertexType.Curve;
            newVertex.EgressType = VertexType.None;
            // The returned vertex becomes the previous vertex, so the next command continues from
            // this end point.
            prev = c.AddVertexAndPreserve(newVertex);
            justClosed = false;
        }

        /// <summary>
        /// Mirror of TranslateNewVertex for the y operator: the first control point is given and
        /// the second coincides with the end point.
        /// </summary>
        private void TranslateNewVertex_Y(ref Entity c, ref Vertex prev, ref bool justClosed,
            float cpEx, float cpEy, float endX, float endY)
        {
            if (c == null || prev == null)
                return;

            Vertex newVertex = new Vertex(c, endX, endY);
            prev.EgressControlPoint.Position = new PointF(cpEx, cpEy);
            prev.EgressType = VertexType.Curve;
            // The end vertex's ingress control sits on its own position, so the curve arrives
            // without a handle.
            newVertex.IngressControlPoint.Position = newVertex.Position;
            newVertex.IngressType = VertexType.Curve;
            newVertex.EgressType = VertexType.None;
            prev = c.AddVertexAndPreserve(newVertex);
            justClosed = false;
        }

        /// <summary>
        /// Starts or continues a path at the given point. A new entity is created only when none is
        /// open, so a move inside an open path adds to the same entity.
        /// </summary>
        private void TranslateMove(ref Drawing d, ref Entity c, ref Vertex prev, ref bool justClosed,
            DrawingSettings settings, float p1, float p2)
        {
            if (c == null)
            {
                c = new Entity(settings);
                d.Add(c);
            }
            // The point is added as a plain vertex without setting link types, and that vertex
            // becomes the previous vertex.
            prev = c.AddVertex(p1, p2);
            justClosed = false;
        }

        /// <summary>
        /// Adds a straight segment to the given point, creating an entity first if none is open.
        /// </summary>
        private void TranslateLine(ref Drawing d, ref Entity c, ref Vertex prev, ref bool justClosed,
            DrawingSettings settings, float p1, float p2)
        {
            if (c == null)
            {
                c = new Entity(settings);
                d.Add(c);
            }

            // A point exactly equal to the previous vertex adds nothing, which avoids zero-length
            // segments. The closed flag is still cleared.
            if (!((prev != null && prev.Position.X == p1 && prev.Position.Y == p2)))
            {
                if (prev != null)
                {
                    // The outgoing link of the previous vertex becomes straight to match the new
                    // vertex's incoming link.
                    prev.EgressType = VertexType.Line;
                }
                Vertex newVertex = new Vertex(c, p1, p2);
                newVertex.IngressType = VertexType.Line;
                newVertex.EgressType = VertexType.None;
                // The new vertex has no outgoing link until a later command gives it one.
                prev = c.AddVertexAndPreserve(newVertex);
            }
            justClosed = false;
        }

        /// <summary>
        /// Adds a cubic segment: the first control point goes on the previous vertex and the second
        /// on the new end vertex.
        /// </summary>
        private void TranslateCurve(ref Drawing d, ref Entity c, ref Vertex prev, ref bool justClosed,
            DrawingSettings settings, float cpEx, float cpEy, float cpIx, float cpIy, float endX, float endY)
        {
            if (c == null)
            {
                c = new Entity(settings);
                d.Add(c);
            }

            if (prev != null)
            {
                prev.EgressType = VertexType.Curve;
                // Without a previous vertex, for example on a fresh entity, the first control
                // point is dropped.
                prev.EgressControlPoint.Position = new PointF(cpEx, cpEy);
            }
            Vertex newVertex = new Vertex(c, endX, endY);
            newVertex.IngressControlPoint.Position = new PointF(cpIx, cpIy);
            newVertex.IngressType = VertexType.Curve;
            newVertex.EgressType = VertexType.None;
            // The returned vertex becomes the previous vertex for the next command.
            prev = c.AddVertexAndPreserve(newVertex);
            justClosed = false;
        }

        /// <summary>
        /// Closes the current path by linking its last vertex back to the first, registers it for
        /// grouping or compounding, and always ends it so the next command starts a new entity.
        /// </summary>
        private void TranslateClosePath(ref Drawing d, ref Entity c, ref bool justClosed,
            bool isGroupingOn, ref HashSet<Entity> entitiesToGroup, ref HashSet<Entity> compoundEntities,
            bool isCompoundOn, DrawingSettings settings)
        {
            // With no open path, only the closed flag is set.
            if (c == null)
            {
                justClosed = true;
                return;
            }

            // A path with fewer than two vertices stays as it is in the drawing but is no longer
            // the current path.
            if (c.VertexCount >= 2)
            {
                Vertex first = c.GetVertexAtPosition(0);
                Vertex last = c.GetVertexAtPosition(c.VertexCount - 1);

                // If the first vertex leaves on a curve, the closing link copies that curve type
                // and the first vertex's egress control point; otherwise the closing link is
                // straight.
                if (first.EgressType != null && first.EgressType.IsCurve)
                {
                    last.EgressType = first.EgressType;
                    last.EgressControlPoint.Position = first.EgressControlPoint.Position;
                }
                else
                {
                    last.EgressType = VertexType.Line;
                }

                // The first vertex's incoming type is made to match the closing link so that both
                // ends agree.
                first.IngressType = last.EgressType;

                // Check if first and last vertices are overlapping
                Vertex f = c.GetVertexAtPosition(0);
                Vertex l = c.GetVertexAtPosition(c.VertexCount - 1);
                // When the path already returned to its start point, the duplicate first vertex is
                // removed. For example, a square drawn with five points ending at its origin keeps
                // four.
                if (f.Position.X == l.Position.X && f.Position.Y == l.Position.Y)
                {
                    c.RemoveFirst();
                }
                c.Normalize();

                // Entities are normally added to the drawing when they are created; this adds one
                // that is missing.
                if (!d.DrawingItemsList.Contains(c))
                {
                    d.Add(c);
                    justClosed = true;
                }

                // Set membership is checked first, so a path is never added twice.
                if (isGroupingOn && !entitiesToGroup.Contains(c))
                {
                    entitiesToGroup.Add(c);
                }

                if (isCompoundOn && !compoundEntities.Contains(c))
                {
                    compoundEntities.Add(c);
                }
            }
            // Resetting the entity makes the next drawing command start a new path.
            c = null;
            justClosed = true;
        }

        /// <summary>
        /// Ends the current path without joining its ends, registers it for grouping or
        /// compounding, and clears it so the next command starts a new entity.
        /// </summary>
        private void TranslateEndPath(ref Drawing d, ref Entity c, ref bool justClosed,
            bool isGroupingOn, ref HashSet<Entity> entitiesToGroup, ref HashSet<Entity> compoundEntities,
            bool isCompoundOn)
        {
            if (c == null)
            {
                justClosed = true;
                return;
            }

            // As with closing, a path with fewer than two vertices is left in the drawing
            // untouched but is no longer the current path.
            if (c.VertexCount >= 2)
            {
                c.Normalize();

                // A missing entity is added here, but unlike closing, the closed flag is set only
                // by the common reset below.
                if (!d.DrawingItemsList.Contains(c))
                {
                    d.Add(c);
                }

                if (isGroupingOn && !entitiesToGroup.Contains(c))
                {
                    entitiesToGroup.Add(c);
                }

                if (isCompoundOn && !compoundEntities.Contains(c))
                {
                    compoundEntities.Add(c);
                }
            }
            // Both the entity and the closed flag are reset on every call.
            c = null;
            justClosed = true;
        }

        /// <summary>
        /// Maps one token to a command kind. Exact, case-sensitive matches come first, so tokens
        /// that differ only in case can mean different commands; everything else is compared in
        /// lower case.
        /// </summary>
        private EPSCommandType EPSCommandCheck(string elem)
        {
            // Upper-case U ends a group, while lower-case u, handled in the switch, starts one.
            if (elem == "U") return EPSCommandType.GROUPEND;
            if (elem == "H") return EPSCommandType.CLOSE;          // PostScript H (close subpath)
            if (elem == "N") return EPSCommandType.END_PATH;       // PostScript N (end path without stroke)
            // Upper-case Q restores the matrix, while lower-case q saves it; checking Q first
            // keeps the two apart.
            if (elem == "Q") return EPSCommandType.GRESTORE;       // PostScript Q (restore graphics state)
            // Clip tokens are recognised, which lets a line count as data, but ProcessFile has no
            // case for them, so they change nothing.
            if (elem == "W") return EPSCommandType.CLIP;           // PostScript W (set clip region)
            if (elem == "*u") return EPSCommandType.COMPOUND_START;
            if (elem == "*U") return EPSCommandType.COMPOUND_END;
            
            // After lower-casing, tokens such as "M" and "m" or "L" and "l" mean the same command.
            switch (elem.ToLowerInvariant())
            {
                case "mo":
                case "moveto":
                case "m":
                    return EPSCommandType.MOVE;
                case "rmoveto":
                    return EPSCommandType.RMOVE;
                case "li":
                case "lineto":
                case "l":
                    return EPSCommandType.LINE;
                case "rlineto":
                    return EPSCommandType.RLINE;
                case "cv":
                case "curveto":
                case "c":
                    return EPSCommandType.CURVE;
                case "rcurveto":
                    return EPSCommandType.RCURVE;
                case "tr":
                case "translate":
                    return EPSCommandType.TRANSLATE;
                case "rotate":
                    return EPSCommandType.ROTATE;
                case "concat":
                    return EPSCommandType.CONCAT;
                case "gsave":
                // The lower-case q reaches this point only after the exact Q check above has
                // failed.
                case "q":
                    return EPSCommandType.GSAVE;
                case "grestore":
                    return EPSCommandType.GRESTORE;
                // Every one of these tokens closes the current path the same way, whether it would
                // fill, stroke or only close.
                case "cp":
                case "@c":
                case "closepath":
                case "@":
                case "b":
                case "h":
                    return EPSCommandType.CLOSE;
                // These tokens finish the path without linking it back to its start; the filling
                // or stroking they name is not reproduced.
                case "stroke":
                case "eofill":
                case "fill":
                case "f":
                case "n":
                case "s":
                    return EPSCommandType.END_PATH;
                case "cl":
                case "fi":
                case "clip":
                    return EPSCommandType.CLIP;
                // np is the one command whose operands come after it on the line.
                case "np":
                    return EPSCommandType.NEWPOINT;
                case "v":
                    return EPSCommandType.NEWVERTEX;
                case "y":
                    return EPSCommandType.NEWVERTEX_Y;
                // @rax marks a text block, which is read only when its line ends with "@E" and
                // text import is on.
                case "@rax":
                    return EPSCommandType.TEXT;
                case "u":
                    return EPSCommandType.GROUPSTART;
                case "arc":
                    return EPSCommandType.ARC;
                case "arcn":
                    return EPSCommandType.ARCN;
                case "arcto":
                case "arct":
                    return EPSCommandType.ARCT;
                // The scale token is returned only when it is exactly "scale" ignoring case, which
                // every token reaching this case already is.
                case "scale":
                    if (elem.ToLowerInvariant() == "scale")
                        return EPSCommandType.SCALE;
                    break;
            }

            return EPSCommandType.UNDEFINED;
        }

        /// <summary>
        /// Command kinds produced by EPSCommandCheck; UNDEFINED marks any token that is an operand
        /// or an operator this importer does not know.
        /// </summary>
        private enum EPSCommandType
        {
            MOVE, RMOVE, LINE, RLINE, NEWPOINT, NEWVERTEX, NEWVERTEX_Y,
            CURVE, RCURVE, CLOSE, END_PATH, CLIP, TRANSLATE, ROTATE, SCALE, CONCAT,
            GSAVE, GRESTORE, GROUPSTART, GROUPEND, COMPOUND_START, COMPOUND_END, TEXT,
            ARC, ARCN, ARCT, UNDEFINED
        }
    }
}
