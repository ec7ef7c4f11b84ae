/*
 * Reads an ASCII DXF stream as alternating group-code and value lines and turns its 2D geometry
 * into Entity paths added to a Drawing. Open(StreamReader) walks the sections in file order:
 * HEADER yields the unit factor, TABLES fills the layer-visibility map, BLOCKS fills block
 * definitions, and ENTITIES runs one state machine that finalizes the previous entity each time a
 * new 0 record arrives. Block definitions, layer visibility and the set of expanded block names
 * live in fields shared by these steps, so BLOCKS must be parsed before the INSERT entities that
 * use them. After ENTITIES, xref blocks that no INSERT reached are expanded at the origin.
 * Failures inside the finalizers are counted rather than thrown, and only cancellation escapes the
 * stream parse.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using PartsDesignControl.DrawingPathLib.Boolean;
using SkiaSharp;

namespace PartsDesignControl.IO;

/// <summary>
/// Importer for DXF (Drawing Exchange Format) files used in CAD software.
/// Parses sections (HEADER, TABLES, BLOCKS, ENTITIES) and converts geometric elements (lines, arcs, polylines, splines)
/// into PartsDesign paths with units scaling and coordinate transformations.
/// </summary>
public class DXFImporter : FileImporter
{
    /// <summary>
    /// Block definitions keyed by block name, compared case-sensitively, so an INSERT must match
    /// the name's case exactly. ParseBlocksSection fills it and FinalizeInsertEntity reads it. A
    /// later BLOCK with the same name replaces the earlier one, and the dictionary is cleared once
    /// the import finishes.
    /// </summary>
    private Dictionary<string, BlockDef> mBlockDefs;
    /// <summary>
    /// Visibility per layer name, compared case-insensitively, filled only from the TABLES section.
    /// A layer that is missing from it counts as visible in ShouldSkipEntity, so a file without
    /// TABLES never has an entity skipped because of its layer.
    /// </summary>
    private Dictionary<string, bool> mLayerVisible;
    /// <summary>
    /// When false, TEXT and MTEXT records set no state and their groups are ignored. Only the
    /// overloads that take importText assign it, and the value stays on the instance, so a later
    /// call through another overload reuses the last setting (false if it was never set).
    /// </summary>
    private bool mImportText;
    /// <summary>
    /// Names of every block FinalizeInsertEntity was asked to expand, including nested blocks and
    /// names with no definition. ExpandUnreferencedXrefBlocks checks it so a block is not expanded
    /// a second time.
    /// </summary>
    private HashSet<string> mReferencedBlocks;

    public DXFImporter()
    {
    }

    /// <summary>
    /// Opens and parses a DXF file into the drawing
    /// </summary>
    /// <param name="filename">Path to DXF file</param>
    /// <param name="d">Target drawing to import paths into</param>
    /// <param name="settings">Import settings (coordinate system, scaling, etc.)</param>
    public void Open(string filename, Drawing d, DrawingSettings settings)
    {
        // Passes CancellationToken.None, so the parse cannot be stopped early and runs to the end
        // of the ENTITIES section or of the file.
        Open(filename, d, settings, CancellationToken.None);
    }

    /// <summary>
    /// Probes the first bytes for a binary DXF signature, then reopens the file as text for the
    /// group-code parser. Errors raised while opening the text stream are not caught here and reach
    /// the caller, while errors during parsing are swallowed by the StreamReader overload.
    /// </summary>
    public void Open(string filename, Drawing d, DrawingSettings settings, CancellationToken ct)
    {
        //Check for binary DXF before attempting ASCII parsing
        try
        {
            // The probe stream is disposed before the text reader opens the file a second time.
            // FileShare.Read on both opens lets other readers keep the file open meanwhile.
            using (var bfs = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                byte[] hdr = new byte[22];
                // Reads at most 22 bytes. A file shorter than 18 bytes cannot hold the signature,
                // so it falls through to ASCII parsing.
                int hdrLen = bfs.Read(hdr, 0, Math.Min(22, (int)bfs.Length));
                if (hdrLen >= 18 && IsBinaryDxf(hdr))
                {
                    // A binary DXF imports nothing: the method returns without touching the
                    // drawing and without raising an error.
                    return;
                }
            }
        }
        catch (Exception)
        {
        }

        // Any exception from the binary probe was swallowed above, so parsing continues as text.
        // The StreamReader disposes the FileStream it wraps when this using block ends.
        using (StreamReader f = new StreamReader(new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read)))
        {
            Open(f, d, settings, ct);
        }
    }

    /// <summary>
    /// Forwards to the four-argument overload without touching mImportText, so text import follows
    /// whatever an earlier call on this instance set.
    /// </summary>
    public void Open(string filename, Drawing d, DrawingSettings settings, CancellationToken ct, bool selectAll)
    {
        Open(filename, d, settings, ct);
    }

    public void Open(string filename, Drawing d, DrawingSettings settings, CancellationToken ct, bool selectAll, bool importText)
    {
        // Stored on the instance before parsing because ParseEntities reads the field, not a
        // parameter.
        this.mImportText = importText;
        Open(filename, d, settings, ct);
    }

    public void Open(string filename, Drawing d, DrawingSettings settings, CancellationToken ct, bool selectAll, bool importText, bool flipHorizontal)
    {
        // Sets the text flag and then opens the file. The flag is set before the open, so it stays
        // changed even when the file cannot be opened.
        this.mImportText = importText;
        Open(filename, d, settings, ct);
    }

    public void Open(StreamReader f, Drawing d, DrawingSettings settings, CancellationToken ct, bool selectAll, bool importText, bool flipHorizontal)
    {
        // Sets the text flag and parses the reader the caller already opened. The caller keeps
        // ownership of f, which this path does not dispose.
        this.mImportText = importText;
        Open(f, d, settings, ct);
    }

    /// <summary>
    /// DXF binary files begin with "AutoCAD Binary DXF\r\n\x1a\0"
    /// </summary>
    private static bool IsBinaryDxf(byte[] header)
    {
        // Guards the loop below, which indexes header up to the length of the 18-byte ASCII
        // signature.
        if (header.Length < 18) return false;
        // Compares byte by byte against BinaryDxfSignature only. Bytes after the signature in the
        // 22-byte buffer are not checked.
        for (int i = 0; i < BinaryDxfSignature.Length; i++)
        {
            if (header[i] != BinaryDxfSignature[i]) return false;
        }
        return true;
    }

    #region Helper methods

    /// <summary>
    /// Returns null at end of stream. It strips surrounding whitespace, including the leading
    /// spaces of right-aligned group codes such as "  0".
    /// </summary>
    static string ReadLine(StreamReader f) => f.ReadLine()?.Trim();

    /// <summary>
    /// NumberStyles.Any with the invariant culture always reads "." as the decimal point. It also
    /// accepts exponents, surrounding spaces and "," thousands separators, so "1,000" parses as
    /// 1000. On failure the out value becomes 0, which overwrites any earlier value of the field it
    /// targets.
    /// </summary>
    static bool TryParseFloat(string s, out float value) => float.TryParse(s, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out value);

    /// <summary>
    /// Same rules for integers. A failed parse yields 0, so a malformed flag or count reads as 0.
    /// </summary>
    static bool TryParseInt(string s, out int value) => int.TryParse(s, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out value);

    /// <summary>
    /// Reads one code line and then its value line. It returns false at end of stream, when the
    /// code line is not an integer, or when the value line is missing, and in each of those cases
    /// value stays null.
    /// </summary>
    static bool ReadGroupCode(StreamReader f, out int code, out string value)
    {
        code = -1; value = null;
        var codeStr = ReadLine(f);
        if (codeStr == null) return false;
        if (!TryParseInt(codeStr, out code)) return false;
        value = ReadLine(f);
        return value != null;
    }

    /// <summary>
    /// Drives the whole import over an open reader. It scans top-level lines for SECTION markers,
    /// hands TABLES and BLOCKS to their parsers, collects header units, and stops after ENTITIES.
    /// The reader is not disposed here. Every exception other than cancellation is swallowed, so a
    /// malformed file leaves in d whatever was added before the failure.
    /// </summary>
    public void Open(StreamReader f, Drawing d, DrawingSettings settings, CancellationToken ct)
    {
        // Unit factor used when ENTITIES is reached without a completed HEADER.
        // CalculateUnitFactor returns the same value for its own unresolved case.
        float factor = 0.9955f;
        // Passed by reference as the errorCount counter to ParseEntities and the xref expansion.
        // Each finalizer that catches an exception increments it.
        int numberOfDrawingsInFile = 0;
        // Counts physical lines read so far. Every direct ReadLine here and in the section parsers
        // increments it, and the count is passed through to the finalizers.
        int currentLineNumber = 0;

        // Initialize block storage
        mBlockDefs = new Dictionary<string, BlockDef>();
        // Case-insensitive, so an entity on layer "Walls" finds a table entry named "WALLS".
        mLayerVisible = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
        // All three collections are recreated on each call, so state from an earlier import on the
        // same instance does not reach this one.
        mReferencedBlocks = new HashSet<string>();

        try
        {
            string nextLine;
            bool inHeaderSection = false;
            bool inEntitiesSection = false;
            int lastUnits = -1;      // $INSUNITS
            int lastMeasurement = -1; // $MEASUREMENT

            // Outside the section parsers this loop matches raw trimmed lines, not code/value
            // pairs. It ends when ENTITIES has been parsed or when the stream runs out.
            while (!inEntitiesSection && (nextLine = f.ReadLine()) != null)
            {
                currentLineNumber++;
                // Cancellation is checked once per line here and again per line inside
                // ParseEntities, and it surfaces as OperationCanceledException. The TABLES and
                // BLOCKS parsers do not check it.
                if (ct.IsCancellationRequested)
                {
                    ct.ThrowIfCancellationRequested();
                }
                var trimmed = nextLine.Trim();
                if (trimmed == "SECTION")
                {
                    // After a SECTION value, the next line is the group code 2 and the line after
                    // that is the section name. Both are consumed here so the name can be
                    // compared.
                    _ = f.ReadLine()?.Trim(); // Read "2"
                    currentLineNumber++;

                    string sectionName = f.ReadLine()?.Trim();
                    currentLineNumber++;

                    // HEADER gets no separate parser. The flag makes the following iterations of
                    // this loop watch for variable names until ENDSEC.
                    if (sectionName == "HEADER")
                    {
                        inHeaderSection = true;
                    }
                    else if (sectionName == "TABLES")
                    {
                        // The TABLES and BLOCKS parsers consume lines up to and including their
                        // ENDSEC value, so control returns here at the next top-level group.
                        ParseTablesSection(f, ref currentLineNumber);
                    }
                    else if (sectionName == "BLOCKS")
                    {
                        ParseBlocksSection(f, ref currentLineNumber);
                    }
                    else if (sectionName == "ENTITIES")
                    {
                        inEntitiesSection = true;
                        // ParseEntities returns on an ENDSEC or EOF value, or at end of stream.
                        // The break then ends the scan, so any section after ENTITIES is never
                        // read.
                        ParseEntities(f, d, settings, ct, factor, ref numberOfDrawingsInFile, ref currentLineNumber);
                        break; // All done
                    }
                }
                else if (inHeaderSection)
                {
                    // The factor is computed only here. Header units therefore affect the result
                    // only when the header's ENDSEC is reached before ENTITIES.
                    if (trimmed == "ENDSEC")
                    {
                        inHeaderSection = false;
                        // Recalculate factor using header metadata
                        factor = CalculateUnitFactor(lastUnits, lastMeasurement);
                    }
                    else if (trimmed == "$ACADVER")
                    {
                        // Both lines after $ACADVER are consumed so the loop resumes at the next
                        // group code.
                        _ = f.ReadLine(); // Skip "1"
                        currentLineNumber++;

                        string val = f.ReadLine()?.Trim();
                        currentLineNumber++;

                        // ACADVER doesn't tell us dimensioning units.
                    }
                    else if (trimmed == "$INSUNITS")
                    {
                        // $INSUNITS is followed by its group-code line and then the value. A
                        // missing value line reads as "0", the unitless code.
                        _ = f.ReadLine(); // Skip "70"
                        currentLineNumber++;

                        string valStr = f.ReadLine()?.Trim() ?? "0";
                        currentLineNumber++;

                        // A non-numeric value makes TryParseInt store 0, which CalculateUnitFactor
                        // treats as unitless and resolves through $MEASUREMENT.
                        TryParseInt(valStr, out lastUnits);
                    }
                    else if (trimmed == "$MEASUREMENT")
                    {
                        _ = f.ReadLine(); // Skip "70"
                        currentLineNumber++;

                        string valStr = f.ReadLine()?.Trim() ?? "0";
                        currentLineNumber++;
                        // When $INSUNITS is absent or 0, a value of 0 here selects inches and 1
                        // selects millimetres in CalculateUnitFactor. The initial -1 stands for a
                        // variable that was never seen.
                        TryParseInt(valStr, out lastMeasurement);
                    }
                }

                // Fallback: if file lacks SECTION structure (legacy/test data), detect ENTITIES inline
                if (!inHeaderSection && !inEntitiesSection && trimmed == "ENTITIES")
                {
                    // Catches a bare ENTITIES line with no SECTION in front of it. After
                    // ParseEntities returns, inEntitiesSection ends the while loop.
                    inEntitiesSection = true;
                    ParseEntities(f, d, settings, ct, factor, ref numberOfDrawingsInFile, ref currentLineNumber);
                }
            }

            // Post-ENTITIES pass: import any block defs (like xref) that weren't referenced by INSERT entities
            ExpandUnreferencedXrefBlocks(d, settings, factor, ref numberOfDrawingsInFile);

            //Clean up
            mBlockDefs?.Clear();
            // Only block definitions and layer visibility are cleared. mReferencedBlocks keeps its
            // names until the next call recreates it.
            mLayerVisible?.Clear();
        }
        catch (OperationCanceledException)
        {
            // Cancellation is rethrown so callers can tell it apart. Any other exception ends the
            // import silently and keeps the entities already added to d.
            throw;
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Maps the header's $INSUNITS code to a multiplier into inches, the unit every coordinate is
    /// scaled to. Code 4 returns 1/25.4, so a 50.8 mm line becomes 2.0. Code 2 returns 12, so 0.5
    /// ft becomes 6.
    /// </summary>
    private float CalculateUnitFactor(int insUnits, int measurement)
    {
        switch (insUnits)
        {
            case 1: return 1.0f;                 // Inches -> Inches
            case 2: return 12.0f;                // Feet -> Inches
            case 3: return 63360.0f;             // Miles -> Inches
            case 4: return 1 / 25.4f;            // Millimeters -> Inches
            case 5: return 1 / 2.54f;            // Centimeters -> Inches
            case 6: return 39.3701f;             // Meters -> Inches
            case 7: return 39370.1f;             // Kilometers -> Inches
            case 8: return 1e-06f;               // Microinches -> Inches
            case 9: return 0.001f;               // Mils -> Inches
            case 10: return 36.0f;               // Yards -> Inches
            case 11: return 3.937e-09f;          // Angstroms -> Inches
            case 12: return 3.937e-08f;          // Nanometers -> Inches
            case 13: return 3.937e-05f;          // Microns -> Inches
            case 14: return 3.93701f;            // Decimeters -> Inches
            case 15: return 393.701f;            // Decameters -> Inches
            case 16: return 3937.01f;            // Hectometers -> Inches
            case 17: return 3.937e+10f;          // Gigameters -> Inches
            case 18: return 5.879e+12f;          // Astronomical Units -> Inches
            case 19: return 3.724e+17f;          // Lightyears -> Inches
            case 20: return 1.214e+18f;          // Parsecs -> Inches
            // Code 0, negative values (including -1 when $INSUNITS was never read) and codes above
            // 20 all land here and fall back to $MEASUREMENT.
            case 0:
            default:
                // Fallback to Measurement if unitless
                if (measurement == 0) return 1.0f; // Imperial -> assume inches like we do legacy for no units
                if (measurement == 1) return 1 / 25.4f; // Metric -> assume millimeters
                // Reached when $MEASUREMENT is missing (-1) or holds any value other than 0 or 1.
                // It returns the same factor that Open starts with.
                return 0.9955f; // Legacy fallback
        }
    }

    // --- Layer visibility ---
    private bool ShouldSkipEntity(bool isPaperSpace, bool isInvisible, string layer)
    {
        // Returns true for an entity in paper space (group 67 = 1) or marked invisible (group 60 =
        // 1) before the layer is even looked up.
        if (isPaperSpace) return true;
        if (isInvisible) return true;
        // Check layer visibility (only skip if we parsed the TABLES section)
        if (!string.IsNullOrEmpty(layer) && mLayerVisible.TryGetValue(layer, out bool visible) && !visible)
            return true;
        // An empty layer name, or one not listed in TABLES, keeps the entity. Only a layer
        // recorded as frozen or off drops it.
        return false;
    }

    // --- OCS to WCS coordinate transform ---
    private void OcsToWcs(ref float x, ref float y, float extX, float extY, float extZ)
    {
        // Common case: Z-axis extrusion = (0,0,1) means identity
        if (Math.Abs(extX) < 1e-6f && Math.Abs(extY) < 1e-6f && extZ > 0) return;
        // For an extrusion straight down the negative Z axis, the general formula below reduces to
        // x -> -x, y -> y. For (0,0,-1) it picks Ax = (-1,0,0) and Ay = (0,1,0), so this shortcut
        // gives the same answer without the square roots.
        if (Math.Abs(extX) < 1e-6f && Math.Abs(extY) < 1e-6f && extZ < 0)
        {
            // Reversed Z axis: X flips sign, Y stays
            x = -x;
            return;
        }
        // General case: full OCS to WCS transform
        double ex = extX, ey = extY, ez = extZ;
        double mag = Math.Sqrt(ex * ex + ey * ey + ez * ez);
        // A zero-length extrusion vector would divide by zero in the normalization, so the point
        // is left unchanged.
        if (mag < 1e-10) return; // Zero extrusion, no transform
        ex /= mag; ey /= mag; ez /= mag;
        // Arbitrary Axis Algorithm: compute the OCS X axis
        // If extrusion is near the world Z axis, use cross(world Y, extrusion); else cross(world Z, extrusion)
        double wx, wy, wz;
        // The 1/64 threshold decides which world axis is crossed with the extrusion N. Near the Z
        // pole it is world Y, giving Ax = (ez, 0, -ex). Otherwise it is world Z, giving Ax = (-ey,
        // ex, 0).
        if (Math.Abs(ex) < 1.0 / 64.0 && Math.Abs(ey) < 1.0 / 64.0)
        {
            wx = ez; wy = 0; wz = -ex;
        }
        else
        {
            wx = -ey; wy = ex; wz = 0;
        }
        mag = Math.Sqrt(wx * wx + wy * wy + wz * wz);
        // Guards the normalization of the OCS X axis against a zero-length vector.
        if (mag < 1e-10) return;
        wx /= mag; wy /= mag; wz /= mag;
        // N = cross(extrusion, W)
        double nx = ey * wz - ez * wy;
        double ny = ez * wx - ex * wz;
        // Only the X and Y world components are kept: the OCS point's elevation is taken as 0 and
        // the world Z result is dropped, so the entity is projected onto the XY plane. For
        // extrusion (1,0,0), Ax = (0,1,0) and Ay = (0,0,1), so OCS (2,3) maps to world (0,2).
        float newX = (float)(wx * x + nx * y);
        float newY = (float)(wy * x + ny * y);
        x = newX; y = newY;
    }

    private static bool NeedsOcsTransform(float extX, float extY, float extZ)
    {
        // False only for an extrusion pointing along +Z at any positive length, which every entity
        // gets by default after the per-entity reset. Callers use it to skip the per-point work.
        return !(Math.Abs(extX) < 1e-6f && Math.Abs(extY) < 1e-6f && extZ > 0);
    }

    private static void MirrorArcAngles(ref float startAngle, ref float endAngle, float extX, float extY, float extZ)
    {
        // Only the reversed-Z case changes angles. Every other extrusion keeps the OCS angles as
        // read.
        if (!(Math.Abs(extX) < 1e-6f && Math.Abs(extY) < 1e-6f && extZ < 0)) return;
        float s = startAngle;
        // Mirroring x turns an angle a into 180 - a, and swapping start with end keeps the sweep
        // counterclockwise. For example, an arc from 0 to 90 becomes 90 to 180: the same quarter
        // circle reflected into the second quadrant.
        startAngle = 180f - endAngle;
        endAngle = 180f - s;
    }

    private void OcsToWcsVertices(List<PointF> vertices, float extX, float extY, float extZ)
    {
        // Returns early for +Z so the list is not rewritten. Otherwise each PointF is replaced,
        // because a struct element of a List cannot be changed in place.
        if (!NeedsOcsTransform(extX, extY, extZ)) return;
        for (int i = 0; i < vertices.Count; i++)
        {
            var vx = vertices[i].X;
            var vy = vertices[i].Y;
            OcsToWcs(ref vx, ref vy, extX, extY, extZ);
            vertices[i] = new PointF(vx, vy);
        }
    }

    private void OcsToWcsEntity(Entity entity, float extX, float extY, float extZ)
    {
        // Moves each vertex's Position in myVerticies. A null entity or a +Z extrusion leaves it
        // untouched.
        if (!NeedsOcsTransform(extX, extY, extZ) || entity == null) return;
        foreach (var v in entity.myVerticies)
        {
            var vx = v.Position.X;
            var vy = v.Position.Y;
            OcsToWcs(ref vx, ref vy, extX, extY, extZ);
            v.Position = new PointF(vx, vy);
        }
    }

    private void ParseTablesSection(StreamReader f, ref int lineNumber)
    {
        // Tracks whether the current table is LAYER and whether a LAYER record is open. It also
        // holds the flags and color collected for that record until the next 0 record closes it.
        bool inLayerTable = false;
        bool inLayerEntry = false;
        string currentLayerName = null;
        int currentLayerFlags = 0;
        int currentLayerColor = 0;

        while (true)
        {
            var nextLine = f.ReadLine();
            if (nextLine == null) break;
            lineNumber++;

            // A line that is not an integer is skipped by itself, so the reader realigns on the
            // next numeric line.
            if (TryParseInt(nextLine, out var code))
            {
                var valStr = f.ReadLine();
                if (valStr == null) break;
                lineNumber++;
                var val = valStr.Trim();

                if (code == 0)
                {
                    // Finish previous layer entry
                    if (inLayerEntry && !string.IsNullOrEmpty(currentLayerName))
                    {
                        // Group 70 bit 1 marks a frozen layer, and a negative group 62 color marks
                        // a layer switched off; either one hides the layer. Flags 1 with color 7
                        // is hidden, flags 0 with color -7 is hidden, and flags 4 with color 3 is
                        // visible.
                        bool isFrozen = (currentLayerFlags & 1) != 0;
                        bool isOff = currentLayerColor < 0;
                        // Indexer assignment, so a duplicate layer name takes the state of its
                        // last record.
                        mLayerVisible[currentLayerName] = !isFrozen && !isOff;
                    }

                    // The pending layer was stored above before ENDSEC or ENDTAB is handled, so
                    // the last layer of the table is not lost.
                    if (val == "ENDSEC") break;
                    if (val == "ENDTAB") { inLayerTable = false; inLayerEntry = false; continue; }
                    if (val == "TABLE") continue;
                    // Only a 0 LAYER record inside the LAYER table opens an entry. Any other
                    // record type closes it, so the groups that follow are ignored.
                    if (val == "LAYER" && inLayerTable)
                    {
                        inLayerEntry = true;
                        currentLayerName = null;
                        currentLayerFlags = 0;
                        currentLayerColor = 0;
                    }
                    else
                    {
                        inLayerEntry = false;
                    }
                }
                else if (code == 2)
                {
                    // The table's own name arrives as group 2 after 0 TABLE. The first "2 LAYER"
                    // flips the table flag, and later group 2 values inside an open entry are
                    // layer names.
                    if (!inLayerTable && val == "LAYER") inLayerTable = true;
                    else if (inLayerEntry) currentLayerName = val;
                }
                else if (inLayerEntry)
                {
                    // Flags and color are read only while a layer entry is open. Other layer
                    // groups, such as the line type, are ignored.
                    if (code == 70) TryParseInt(val, out currentLayerFlags);
                    else if (code == 62) TryParseInt(val, out currentLayerColor);
                }
            }
        }
    }

    private void ParseBlocksSection(StreamReader f, ref int lineNumber)
    {
        // The block being built and the sub-entity type inside it. A null type means the incoming
        // groups still belong to the BLOCK header.
        BlockDef currentBlockDef = null;
        string currentSubEntityType = null;
        string currentBlockName = null;
        // Scratch values for each supported sub-entity type. They are reset when a new sub-entity
        // record starts and copied into a BlockEntityDef when the next 0 record arrives.
        float curLineX1 = 0, curLineY1 = 0, curLineX2 = 0, curLineY2 = 0;
        float curCircleCx = 0, curCircleCy = 0, curCircleR = 0;
        float curArcCx = 0, curArcCy = 0, curArcR = 0, curArcStart = 0, curArcEnd = 0;
        float curEllipseCx = 0, curEllipseCy = 0, curEllipseMajorX = 0, curEllipseMajorY = 0, curEllipseRatio = 0, curEllipseStart = 0, curEllipseEnd = 0;
        float curSolid1X = 0, curSolid1Y = 0, curSolid2X = 0, curSolid2Y = 0;
        float curSolid3X = 0, curSolid3Y = 0, curSolid4X = 0, curSolid4Y = 0;
        // LWPOLYLINE vertices are buffered one behind. A vertex is pushed with its bulge only when
        // the next 10 group or the end of the entity arrives, so a 42 group that follows its
        // vertex's 20 still lands on that vertex.
        List<PointF> curLwpVertices = null;
        List<float> curLwpBulges = null;
        bool curLwpClosed = false;
        float curLwpPendingBulge = 0;
        float curLwpPendingX = 0, curLwpPendingY = 0;
        bool curLwpPendingVertex = false;
        string insertBlockName = null;
        float insertX = 0, insertY = 0;
        // INSERT defaults: unit scale, no rotation and a 1 x 1 array, used when a group is absent.
        float insertScaleX = 1.0f, insertScaleY = 1.0f;
        float insertRotation = 0;
        int insertColumns = 1, insertRows = 1;
        float insertColSpacing = 0, insertRowSpacing = 0;

        while (true)
        {
            var nextLine = f.ReadLine();
            if (nextLine == null) break;
            lineNumber++;

            if (TryParseInt(nextLine, out var code))
            {
                var valStr = f.ReadLine();
                if (valStr == null) break;
                lineNumber++;
                var val = valStr.Trim();

                // A 0 record ends whatever sub-entity was being read, so its buffered values are
                // committed before the new record is interpreted.
                if (code == 0)
                {
                    // Save pending entity from previous subentity
                    if (currentBlockDef != null && currentSubEntityType != null)
                    {
                        var beDef = new BlockEntityDef { Type = currentSubEntityType };
                        // Only the listed types are committed. Any other sub-entity type falls
                        // through the switch and is dropped.
                        switch (currentSubEntityType)
                        {
                            case "LINE":
                                beDef.X1 = curLineX1; beDef.Y1 = curLineY1;
                                beDef.X2 = curLineX2; beDef.Y2 = curLineY2;
                                currentBlockDef.Entities.Add(beDef);
                                break;
                            case "CIRCLE":
                                beDef.Cx = curCircleCx; beDef.Cy = curCircleCy; beDef.Radius = curCircleR;
                                currentBlockDef.Entities.Add(beDef);
                                break;
                            case "ARC":
                                beDef.Cx = curArcCx; beDef.Cy = curArcCy; beDef.Radius = curArcR;
                                beDef.StartAngle = curArcStart; beDef.EndAngle = curArcEnd;
                                currentBlockDef.Entities.Add(beDef);
                                break;
                            case "LWPOLYLINE":
                                // Flushes the last buffered vertex, which no following 10 group
                                // pushed.
                                if (curLwpVertices != null && curLwpPendingVertex)
                                {
                                    curLwpVertices.Add(new PointF(curLwpPendingX, curLwpPendingY));
                                    curLwpBulges.Add(curLwpPendingBulge);
                                    curLwpPendingBulge = 0;
                                }
                                // A polyline with fewer than two vertices is dropped. Bulges[i]
                                // belongs to vertex i, so LastBulge is 0: the last vertex's bulge
                                // is already in the list.
                                if (curLwpVertices != null && curLwpVertices.Count >= 2)
                                {
                                    beDef.Vertices = curLwpVertices;
                                    beDef.Bulges = curLwpBulges;
                                    beDef.Closed = curLwpClosed;
                                    beDef.LastBulge = 0;
                                    currentBlockDef.Entities.Add(beDef);
                                }
                                break;
                            case "ELLIPSE":
                                beDef.Cx = curEllipseCx; beDef.Cy = curEllipseCy;
                                beDef.MajorX = curEllipseMajorX; beDef.MajorY = curEllipseMajorY;
                                beDef.Ratio = curEllipseRatio;
                                beDef.StartParam = curEllipseStart; beDef.EndParam = curEllipseEnd;
                                currentBlockDef.Entities.Add(beDef);
                                break;
                            case "SOLID":
                            case "TRACE":
                                beDef.X1 = curSolid1X; beDef.Y1 = curSolid1Y;
                                beDef.X2 = curSolid2X; beDef.Y2 = curSolid2Y;
                                beDef.X3 = curSolid3X; beDef.Y3 = curSolid3Y;
                                beDef.X4 = curSolid4X; beDef.Y4 = curSolid4Y;
                                currentBlockDef.Entities.Add(beDef);
                                break;
                            case "INSERT":
                                // An INSERT without a block name is dropped.
                                if (!string.IsNullOrEmpty(insertBlockName))
                                {
                                    beDef.BlockName = insertBlockName;
                                    beDef.InsertX = insertX; beDef.InsertY = insertY;
                                    beDef.ScaleX = insertScaleX; beDef.ScaleY = insertScaleY;
                                    beDef.Rotation = insertRotation;
                                    // Caps each array dimension at 1000 and collapses arrays of
                                    // more than 10000 copies to a single insert. For example, 200
                                    // x 100 = 20000 becomes 1 x 1, while 5000 columns by 2 rows
                                    // becomes 1000 x 2.
                                    beDef.ColCount = Math.Min(insertColumns, 1000); beDef.RowCount = Math.Min(insertRows, 1000);
                                    if (beDef.ColCount * beDef.RowCount > 10000) { beDef.ColCount = 1; beDef.RowCount = 1; }
                                    beDef.ColSpacing = insertColSpacing; beDef.RowSpacing = insertRowSpacing;
                                    currentBlockDef.Entities.Add(beDef);
                                }
                                break;
                        }
                        // Clearing the type stops the next record's groups from being read into
                        // the entity just committed.
                        currentSubEntityType = null;
                    }

                    if (val == "ENDSEC") break;
                    // A new BLOCK discards any block still open without an ENDBLK, because only
                    // ENDBLK stores a definition.
                    if (val == "BLOCK")
                    {
                        currentBlockDef = new BlockDef();
                        currentBlockName = null;
                        currentSubEntityType = null;
                    }
                    else if (val == "ENDBLK")
                    {
                        // A block without a group 2 name cannot be referenced and is not stored. A
                        // repeated name replaces the earlier definition.
                        if (currentBlockDef != null && !string.IsNullOrEmpty(currentBlockName))
                            mBlockDefs[currentBlockName] = currentBlockDef;
                        currentBlockDef = null;
                        currentBlockName = null;
                        currentSubEntityType = null;
                    }
                    else if (currentBlockDef != null)
                    {
                        // Every other record type inside a block becomes the current sub-entity,
                        // supported or not. All scratch values return to their defaults so nothing
                        // carries over from the previous sub-entity.
                        currentSubEntityType = val;
                        curLineX1 = curLineY1 = curLineX2 = curLineY2 = curCircleCx = curCircleCy = curCircleR = 0;
                        curArcCx = curArcCy = curArcR = curArcStart = curArcEnd = 0;
                        curEllipseCx = curEllipseCy = curEllipseMajorX = curEllipseMajorY = curEllipseRatio = curEllipseStart = curEllipseEnd = 0;
                        curSolid1X = curSolid1Y = curSolid2X = curSolid2Y = curSolid3X = curSolid3Y = curSolid4X = curSolid4Y = 0;
                        curLwpVertices = null; curLwpBulges = null; curLwpClosed = false; curLwpPendingBulge = 0; curLwpPendingX = 0; curLwpPendingY = 0; curLwpPendingVertex = false;
                        insertBlockName = null; insertX = insertY = 0; insertScaleX = insertScaleY = 1f; insertRotation = 0;
                        insertColumns = insertRows = 1; insertColSpacing = insertRowSpacing = 0;
                    }
                }
                else if (currentBlockDef != null)
                {
                    // Header groups are read only until the first sub-entity begins. Group 2 is
                    // the name, a non-blank 1 is the xref path, and 10/20 give the base point that
                    // inserts subtract before scaling.
                    if (currentSubEntityType == null)
                    {
                        // Block-level properties
                        if (code == 2) currentBlockName = val;
                        else if (code == 1 && !string.IsNullOrWhiteSpace(val)) currentBlockDef.XrefPath = val;
                        else if (code == 10) TryParseFloat(val, out currentBlockDef.BaseX);
                        else if (code == 20) TryParseFloat(val, out currentBlockDef.BaseY);
                    }
                    else
                    {
                        // Sub-entity properties
                        switch (currentSubEntityType)
                        {
                            // Coordinates inside blocks are stored in raw file units. The unit
                            // factor is applied only when FinalizeInsertEntity passes them to the
                            // finalizers.
                            case "LINE":
                                if (code == 10) TryParseFloat(val, out curLineX1);
                                else if (code == 20) TryParseFloat(val, out curLineY1);
                                else if (code == 11) TryParseFloat(val, out curLineX2);
                                else if (code == 21) TryParseFloat(val, out curLineY2);
                                break;
                            case "SOLID":
                            case "TRACE":
                                if (code == 10) TryParseFloat(val, out curSolid1X);
                                else if (code == 20) TryParseFloat(val, out curSolid1Y);
                                else if (code == 11) TryParseFloat(val, out curSolid2X);
                                else if (code == 21) TryParseFloat(val, out curSolid2Y);
                                else if (code == 12) TryParseFloat(val, out curSolid3X);
                                else if (code == 22) TryParseFloat(val, out curSolid3Y);
                                else if (code == 13) TryParseFloat(val, out curSolid4X);
                                else if (code == 23) TryParseFloat(val, out curSolid4Y);
                                break;
                            case "CIRCLE":
                                if (code == 10) TryParseFloat(val, out curCircleCx);
                                else if (code == 20) TryParseFloat(val, out curCircleCy);
                                else if (code == 40) TryParseFloat(val, out curCircleR);
                                break;
                            case "ARC":
                                if (code == 10) TryParseFloat(val, out curArcCx);
                                else if (code == 20) TryParseFloat(val, out curArcCy);
                                else if (code == 40) TryParseFloat(val, out curArcR);
                                else if (code == 50) TryParseFloat(val, out curArcStart);
                                else if (code == 51) TryParseFloat(val, out curArcEnd);
                                break;
                            case "ELLIPSE":
                                if (code == 10) TryParseFloat(val, out curEllipseCx);
                                else if (code == 20) TryParseFloat(val, out curEllipseCy);
                                else if (code == 11) TryParseFloat(val, out curEllipseMajorX);
                                else if (code == 21) TryParseFloat(val, out curEllipseMajorY);
                                else if (code == 40) TryParseFloat(val, out curEllipseRatio);
                                else if (code == 41) TryParseFloat(val, out curEllipseStart);
                                else if (code == 42) TryParseFloat(val, out curEllipseEnd);
                                break;
                            case "LWPOLYLINE":
                                // The lists are created on the polyline's first group, so a
                                // polyline that has no groups keeps null lists and is skipped at
                                // commit.
                                if (curLwpVertices == null) { curLwpVertices = new List<PointF>(); curLwpBulges = new List<float>(); }
                                // Bit 1 of group 70 closes the polyline. A non-numeric flag leaves
                                // it open.
                                if (code == 70) { curLwpClosed = int.TryParse(val, out var flags) && (flags & 1) != 0; }
                                else if (code == 10)
                                {
                                    // A 10 group starts a new vertex, so the one before it is
                                    // complete and is pushed together with its bulge.
                                    if (curLwpPendingVertex)
                                    {
                                        curLwpVertices.Add(new PointF(curLwpPendingX, curLwpPendingY));
                                        curLwpBulges.Add(curLwpPendingBulge);
                                        curLwpPendingBulge = 0;
                                    }
                                    TryParseFloat(val, out curLwpPendingX);
                                    // Y resets to 0 for each vertex, so a missing 20 group does
                                    // not reuse the previous vertex's Y.
                                    curLwpPendingY = 0;
                                    curLwpPendingVertex = true;
                                }
                                else if (code == 20) TryParseFloat(val, out curLwpPendingY);
                                else if (code == 42) TryParseFloat(val, out curLwpPendingBulge);
                                break;
                            case "INSERT":
                                // Array counts and spacing are stored as read. The 1000 and 10000
                                // limits are applied when the INSERT is committed.
                                if (code == 2) insertBlockName = val;
                                else if (code == 10) TryParseFloat(val, out insertX);
                                else if (code == 20) TryParseFloat(val, out insertY);
                                else if (code == 41) TryParseFloat(val, out insertScaleX);
                                else if (code == 42) TryParseFloat(val, out insertScaleY);
                                else if (code == 50) TryParseFloat(val, out insertRotation);
                                else if (code == 70) TryParseInt(val, out insertColumns);
                                else if (code == 71) TryParseInt(val, out insertRows);
                                else if (code == 44) TryParseFloat(val, out insertColSpacing);
                                else if (code == 45) TryParseFloat(val, out insertRowSpacing);
                                break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// After ENTITIES parsing, expand any Xref/external blocks that were defined in BLOCKS
    /// but never referenced by an INSERT.
    /// </summary>
    private void ExpandUnreferencedXrefBlocks(Drawing d, DrawingSettings settings, float factor, ref int errorCount)
    {
        // No blocks means nothing to expand. mBlockDefs is null only before the first Open call.
        if (mBlockDefs == null || mBlockDefs.Count == 0) return;

        foreach (var kvp in mBlockDefs)
        {
            var blockDef = kvp.Value;
            // Only blocks whose header carried an xref path (group 1) qualify.
            if (string.IsNullOrEmpty(blockDef.XrefPath)) continue; // Not an Xref
            // Blocks with fewer than 5 entity definitions are left out; a block of 4 lines, for
            // example, is never expanded this way.
            if (blockDef.Entities.Count < 5) continue; // Skip trivially small blocks
            // Blocks already expanded by an INSERT in ENTITIES, or nested inside one, are skipped
            // so their geometry is not added twice.
            if (mReferencedBlocks.Contains(kvp.Key)) continue;

            // At depth 0, insert this block with identity transform
            int depth = 0;
            // Inserted at the origin with unit scale and no rotation, so each entity lands at its
            // block coordinates minus the block base point.
            FinalizeInsertEntity(d, settings, factor, kvp.Key,
                0, 0, 1.0f, 1.0f, 0, ref errorCount, depth, 0);
        }
    }

    #endregion

    /// <summary>
    /// Combined ENTITIES section parser
    /// </summary>
    private void ParseEntities(StreamReader f, Drawing d, DrawingSettings settings, CancellationToken ct, float factor, ref int errorCount, ref int lineNumber)
    {
        // POLYLINE/VERTEX state
        bool isPOLY = false;
        // POLYLINE state: isPOLY lasts from the POLYLINE record to SEQEND, while isVertex covers
        // one VERTEX record. polyExt* keep the POLYLINE's extrusion because the shared entExt*
        // values are reset at every 0 record, including each VERTEX.
        bool isClosed = false;
        bool isVertex = false;
        float polyExtX = 0, polyExtY = 0, polyExtZ = 1.0f;
        // NaN marks a vertex coordinate not yet read. FinalizeVertex drops a vertex that is
        // missing either coordinate.
        float tempVx = float.NaN, tempVy = float.NaN;
        // A VERTEX bulge describes the segment to the next vertex. It is held in nextBulge while
        // the vertex is read and moved to prevBulge once the vertex is added, so the following
        // vertex draws the arc.
        float nextBulge = 0, prevBulge = 0;

        // Polyline built directly from an AcDbPolyline subclass marker
        bool isPolylineEntity = false;
        // State for a polyline built vertex by vertex into curEntity when a group 100 AcDbPolyline
        // marker appears outside LWPOLYLINE state. polyBulge holds the last 42 value until the
        // next vertex consumes it.
        float polyX = 0, polyBulge = 0;

        // Shared by POLYLINE, SPLINE and the AcDbPolyline path. Each resets it when it starts, and
        // finalization either adds it to the drawing or discards it.
        Entity curEntity = null;

        // SPLINE state: the flags, the degree, and the declared knot and control-point counts that
        // size the arrays. currentKnot and currentCP count the values actually read.
        bool isSPLINE = false;
        int splineFlags = 0;
        int degree = 0;
        float[] controlKnots = new float[0];
        int knotsCount = 0;
        int currentKnot = 0;
        PointF[] controlPoints = new PointF[0];
        int controlPointsCount = 0;
        int currentCP = 0;
        // For degree 0 or degree 3 and above, control points are taken four at a time as cubic
        // Bezier curves. currentPointCount counts within the current group, and cp1 to cp4 hold
        // its points.
        int currentPointCount = 0;
        var cp1 = new PointF();
        var cp2 = new PointF();
        var cp3 = new PointF();
        var cp4 = new PointF();
        // Holds the 10 value until the matching 20 arrives and completes the control point.
        float splineX = 0;

        // New entity flags
        bool isLwPolyline = false;
        // Vertices are scaled by the unit factor as they are read. lwpBulges gets one entry for
        // each vertex that has a successor, and lwpLastBulge holds the bulge of the most recent
        // vertex.
        bool lwpClosed = false;
        float lwpLastBulge = 0;
        float lwpX = 0;
        var lwpVertices = new List<PointF>();
        var lwpBulges = new List<float>();

        // Plain entities keep their raw file coordinates here, and their finalizers multiply by
        // the factor.
        bool isLine = false;
        float lineCx = 0, lineCy = 0, lineCx2 = 0, lineCy2 = 0;
        bool isArc = false;
        float arcCx = 0, arcCy = 0, arcR = 0, arcStart = 0, arcEnd = 0;
        bool isCircle = false;
        float circleCx = 0, circleCy = 0, circleR = 0;
        bool isEllipse = false;
        float ellipseCx = 0, ellipseCy = 0, ellipseMajorX = 0, ellipseMajorY = 0, ellipseRatio = 0, ellipseStart = 0, ellipseEnd = 0;
        bool isSolid = false;
        float solid1X = 0, solid1Y = 0, solid2X = 0, solid2Y = 0, solid3X = 0, solid3Y = 0, solid4X = 0, solid4Y = 0;
        bool isHatch = false;
        // HATCH state: each boundary path (group 92) becomes its own Entity in hatchCurrentEntity.
        // Bit 2 of curHatchPathType chooses polyline vertices with bulges over separate line and
        // arc edges.
        int hatchNumPaths = 0;
        int curHatchPathType = 0;
        int hatchEdgeCount = 0;
        int hatchCurrentPath = 0;
        int hatchEdgeType = 0;
        int hatchVertexCount = 0;
        int hatchVerticesRead = 0;
        // Polyline boundary vertices + bulges (path type 2)
        var polyVertices = new List<PointF>();
        var polyBulges = new List<float>();
        float polyVx = 0, polyVy = 0;
        float hatchPendingBulge = 0;
        // Set by group 98. After it, the 10 and 20 groups are seed points rather than boundary
        // coordinates, and they are ignored.
        bool hatchInSeeds = false;
        // Pending edge of an edge-based boundary path
        float edgeStartX = 0, edgeStartY = 0;
        float edgeEndX = 0, edgeEndY = 0;
        float arcCx2 = 0, arcCy2 = 0, arcRadius2 = 0, arcStart2 = 0, arcEnd2 = 0;
        // Arc edges default to the counterclockwise flag value 1 when group 73 is absent.
        int arcCCW2 = 1;
        Entity hatchCurrentEntity = null;
        // INSERT state, named isInset. Rows and columns default to a single copy.
        bool isInset = false;
        string insertBlockName = "";
        float insertX = 0, insertY = 0;
        float insertScaleX = 1.0f, insertScaleY = 1.0f;
        float insertRotation = 0;
        int insertColumns = 1, insertRows = 1;
        float insertColSpacing = 0, insertRowSpacing = 0;

        // Common entity properties
        bool isPaperSpace = false;
        // Common properties collected for every entity and reset at each 0 record. They decide
        // skipping and the OCS transform when that entity is finalized.
        bool isInvisible = false;
        float entExtX = 0, entExtY = 0, entExtZ = 1.0f;
        string curEntityLayer = "";

        // Mtext/Text state
        bool isText = false;
        string textContent = "";
        // TEXT and MTEXT default to the Arial font, height 1 and no rotation when those groups are
        // absent. Their state is set only when mImportText is true.
        string textFont = "Arial";
        float textX = 0, textY = 0, textHeight = 1, textRotation = 0;
        bool isMtext = false;
        string mtextContent = "";
        string mtextFont = "Arial";
        float mtextX = 0, mtextY = 0, mtextHeight = 1, mtextRotation = 0;

        // Each iteration reads a group-code line and its value. A 0 code closes the current entity
        // and opens the next; any other code feeds whichever state flag is active. The loop
        // returns on an ENDSEC or EOF value, or breaks at end of stream, in which case the last
        // entity is never finalized.
        while (true)
        {
            var nextLine = f.ReadLine();
            if (nextLine == null)
                break;

            lineNumber++;
            if (ct.IsCancellationRequested)
            {
                ct.ThrowIfCancellationRequested();
            }
            // A line that is not an integer is skipped by itself, so the parser realigns on the
            // next numeric line.
            if (int.TryParse(nextLine.Trim(), out var key))
            {
                var valStr = f.ReadLine();
                if (valStr == null)
                    break;
                lineNumber++;
                var val = valStr.Trim();

                //New Entity
                if (key == 0)
                {
                    // Common skip check for geometry finalization
                    bool skipEntity = ShouldSkipEntity(isPaperSpace, isInvisible, curEntityLayer);

                    // The skip test uses the properties of the record now ending. For a VERTEX,
                    // that means the vertex's own layer, space and visibility.
                    if (isVertex && !skipEntity)
                    {
                        FinalizeVertex(curEntity, factor, tempVx, tempVy, prevBulge);
                        // The bulge just read belongs to the segment leaving this vertex, so it
                        // becomes prevBulge for the next FinalizeVertex. For vertex A with bulge 1
                        // followed by vertex B, A is added plainly and B's finalization draws a
                        // half circle from A to B.
                        prevBulge = nextBulge;
                        isVertex = false;
                        tempVx = float.NaN;
                        tempVy = float.NaN;
                        nextBulge = 0;
                    }

                    // At the end of the section, the last open entity is finalized here because no
                    // further 0 record will arrive, and then the method returns. A POLYLINE still
                    // open without SEQEND is not added.
                    if (val == "ENDSEC" || val == "EOF")
                    {
                        if (!skipEntity)
                        {
                            //OCS-to-WCS: apply extrusion direction transform to all parsed coordinates
                            if (NeedsOcsTransform(entExtX, entExtY, entExtZ))
                            {
                                // LINE
                                if (isLine)
                                {
                                    // The transform is applied to raw coordinates before the
                                    // finalizers scale them. Spline control points were already
                                    // scaled when read, and the order does not matter because
                                    // OcsToWcs is linear with no translation.
                                    OcsToWcs(ref lineCx, ref lineCy, entExtX, entExtY, entExtZ);
                                    OcsToWcs(ref lineCx2, ref lineCy2, entExtX, entExtY, entExtZ);
                                }
                                // ARC
                                if (isArc)
                                {
                                    OcsToWcs(ref arcCx, ref arcCy, entExtX, entExtY, entExtZ);
                                    // Arc centers are transformed, and the angles are mirrored
                                    // only for the reversed-Z case; MirrorArcAngles leaves every
                                    // other extrusion unchanged.
                                    MirrorArcAngles(ref arcStart, ref arcEnd, entExtX, entExtY, entExtZ);
                                }
                                // CIRCLE
                                if (isCircle)
                                {
                                    OcsToWcs(ref circleCx, ref circleCy, entExtX, entExtY, entExtZ);
                                }
                                // ELLIPSE
                                if (isEllipse)
                                {
                                    OcsToWcs(ref ellipseCx, ref ellipseCy, entExtX, entExtY, entExtZ);
                                    // The major-axis endpoint is a direction relative to the
                                    // center. Because OcsToWcs has no translation, it can be
                                    // transformed like a point.
                                    OcsToWcs(ref ellipseMajorX, ref ellipseMajorY, entExtX, entExtY, entExtZ);
                                }
                                // SOLID
                                if (isSolid)
                                {
                                    OcsToWcs(ref solid1X, ref solid1Y, entExtX, entExtY, entExtZ);
                                    OcsToWcs(ref solid2X, ref solid2Y, entExtX, entExtY, entExtZ);
                                    OcsToWcs(ref solid3X, ref solid3Y, entExtX, entExtY, entExtZ);
                                    OcsToWcs(ref solid4X, ref solid4Y, entExtX, entExtY, entExtZ);
                                }
                                // INSERT position
                                if (isInset)
                                {
                                    OcsToWcs(ref insertX, ref insertY, entExtX, entExtY, entExtZ);
                                }
                                // LWPOLYLINE vertices
                                if (isLwPolyline) OcsToWcsVertices(lwpVertices, entExtX, entExtY, entExtZ);
                                // TEXT position
                                if (isText)
                                {
                                    OcsToWcs(ref textX, ref textY, entExtX, entExtY, entExtZ);
                                }
                                // MTEXT position
                                if (isMtext)
                                {
                                    OcsToWcs(ref mtextX, ref mtextY, entExtX, entExtY, entExtZ);
                                }
                                // SPLINE control points
                                if (isSPLINE && controlPoints != null)
                                {
                                    for (int ci = 0; ci < controlPoints.Length; ci++)
                                    {
                                        var px = controlPoints[ci].X;
                                        var py = controlPoints[ci].Y;
                                        OcsToWcs(ref px, ref py, entExtX, entExtY, entExtZ);
                                        controlPoints[ci] = new PointF(px, py);
                                    }
                                }
                            }

                            // Polyline vertices collected directly into the entity
                            if (isPolylineEntity && curEntity != null)
                            {
                                // An AcDbPolyline-built entity already holds its vertices in
                                // curEntity, so they are transformed in place rather than through
                                // the raw-coordinate branch above.
                                OcsToWcsEntity(curEntity, entExtX, entExtY, entExtZ);
                            }

                            // Finalize geometry entities
                            FinalizeSpline(ref isSPLINE, ref curEntity, d, ref currentPointCount, cp1, cp2, cp3, cp4, controlPoints, currentCP, ref errorCount, lineNumber, degree, splineFlags);

                            // Finalize Lwpolyline
                            if (isLwPolyline) FinalizeLwPolyline(d, settings, factor, lwpVertices, lwpBulges, lwpClosed, lwpLastBulge, ref errorCount, lineNumber);
                            // Finalize LINE
                            if (isLine) FinalizeLineEntity(d, settings, factor, lineCx, lineCy, lineCx2, lineCy2, ref errorCount, lineNumber);
                            // Finalize ARC
                            if (isArc) FinalizeArcEntity(d, settings, factor, arcCx, arcCy, arcR, arcStart, arcEnd, ref errorCount, lineNumber);
                            // Finalize CIRCLE
                            if (isCircle) FinalizeCircleEntity(d, settings, factor, circleCx, circleCy, circleR, ref errorCount, lineNumber);
                            // Finalize ELLIPSE
                            if (isEllipse) FinalizeEllipseEntity(d, settings, factor, ellipseCx, ellipseCy, ellipseMajorX, ellipseMajorY, ellipseRatio, ellipseStart, ellipseEnd, ref errorCount, lineNumber);
                            // Finalize polyline entity
                            if (isPolylineEntity && curEntity != null)
                            {
                                // Loop() closes this path here without reading a closed flag.
                                curEntity.Loop();
                                d.Add(curEntity);
                            }
                            // Finalize SOLID
                            if (isSolid) FinalizeSolidEntity(d, settings, factor, solid1X, solid1Y, solid2X, solid2Y, solid3X, solid3Y, solid4X, solid4Y, ref errorCount, lineNumber);
                            // Finalize INSERT
                            if (isInset && insertColumns * insertRows <= 10000)
                            {
                                // Each array cell shifts the insertion point by its column and row
                                // spacing in file units. For example, 3 columns spaced 10 starting
                                // at x = 5 insert at 5, 15 and 25.
                                for (int cr = 0; cr < insertRows; cr++)
                                {
                                    for (int cc = 0; cc < insertColumns; cc++)
                                    {
                                        float offX = insertX + (cc * insertColSpacing);
                                        float offY = insertY + (cr * insertRowSpacing);
                                        FinalizeInsertEntity(d, settings, factor, insertBlockName,
                                            offX, offY, insertScaleX, insertScaleY, insertRotation, ref errorCount, lineNumber, 0);
                                    }
                                }
                            }
                            // Finalize HATCH
                            if (isHatch)
                            {
                                // The boundary path still open when the HATCH ends is finalized
                                // here. Earlier paths were finalized when the next 92 group
                                // arrived.
                                FinalizeHatchPath(d, settings, factor, hatchCurrentEntity, polyVertices, polyBulges, curHatchPathType, ref errorCount, lineNumber,
                                    hatchEdgeType, edgeStartX, edgeStartY, edgeEndX, edgeEndY, arcCx2, arcCy2, arcRadius2, arcStart2, arcEnd2, arcCCW2);
                            }
                            // Finalize TEXT
                            if (isText)
                            {
                                FinalizeTextEntity(d, settings, factor, textContent, textFont, textX, textY, textHeight, textRotation, ref errorCount, lineNumber);
                            }
                            // Finalize MTEXT
                            if (isMtext)
                            {
                                FinalizeTextEntity(d, settings, factor, mtextContent, mtextFont, mtextX, mtextY, mtextHeight, mtextRotation, ref errorCount, lineNumber);
                            }
                        }

                        // Returning here leaves the rest of the stream unread, and Open's loop
                        // then ends as well.
                        return;
                    }

                    // The normal case: a new 0 record ends the previous entity, which is
                    // transformed, finalized and then has its flag cleared, in that order.
                    if (!skipEntity)
                    {
                        //OCS-to-WCS: apply extrusion direction transform before finalizing
                        if (NeedsOcsTransform(entExtX, entExtY, entExtZ))
                        {
                            if (isLine)
                            {
                                OcsToWcs(ref lineCx, ref lineCy, entExtX, entExtY, entExtZ);
                                OcsToWcs(ref lineCx2, ref lineCy2, entExtX, entExtY, entExtZ);
                            }
                            if (isArc)
                            {
                                OcsToWcs(ref arcCx, ref arcCy, entExtX, entExtY, entExtZ);
                                MirrorArcAngles(ref arcStart, ref arcEnd, entExtX, entExtY, entExtZ);
                            }
                            if (isCircle) OcsToWcs(ref circleCx, ref circleCy, entExtX, entExtY, entExtZ);
                            if (isEllipse)
                            {
                                OcsToWcs(ref ellipseCx, ref ellipseCy, entExtX, entExtY, entExtZ);
                                OcsToWcs(ref ellipseMajorX, ref ellipseMajorY, entExtX, entExtY, entExtZ);
                            }
                            if (isSolid)
                            {
                                OcsToWcs(ref solid1X, ref solid1Y, entExtX, entExtY, entExtZ);
                                OcsToWcs(ref solid2X, ref solid2Y, entExtX, entExtY, entExtZ);
                                OcsToWcs(ref solid3X, ref solid3Y, entExtX, entExtY, entExtZ);
                                OcsToWcs(ref solid4X, ref solid4Y, entExtX, entExtY, entExtZ);
                            }
                            if (isInset) OcsToWcs(ref insertX, ref insertY, entExtX, entExtY, entExtZ);
                            if (isLwPolyline) OcsToWcsVertices(lwpVertices, entExtX, entExtY, entExtZ);
                            if (isText) OcsToWcs(ref textX, ref textY, entExtX, entExtY, entExtZ);
                            if (isMtext) OcsToWcs(ref mtextX, ref mtextY, entExtX, entExtY, entExtZ);
                            if (isSPLINE && controlPoints != null)
                            {
                                for (int ci = 0; ci < controlPoints.Length; ci++)
                                {
                                    var px = controlPoints[ci].X;
                                    var py = controlPoints[ci].Y;
                                    OcsToWcs(ref px, ref py, entExtX, entExtY, entExtZ);
                                    controlPoints[ci] = new PointF(px, py);
                                }
                            }
                        }

                        // Finalize Lwpolyline
                        if (isLwPolyline)
                        {
                            // The finalizers only read the collected values, and the flags are
                            // cleared afterwards so the next record starts from a clean state.
                            FinalizeLwPolyline(d, settings, factor, lwpVertices, lwpBulges, lwpClosed, lwpLastBulge, ref errorCount, lineNumber);
                            isLwPolyline = false;
                        }
                        // Finalize SPLINE
                        FinalizeSpline(ref isSPLINE, ref curEntity, d, ref currentPointCount, cp1, cp2, cp3, cp4, controlPoints, currentCP, ref errorCount, lineNumber, degree, splineFlags);
                        // Finalize LINE
                        if (isLine)
                        {
                            FinalizeLineEntity(d, settings, factor, lineCx, lineCy, lineCx2, lineCy2, ref errorCount, lineNumber);
                            isLine = false;
                        }
                        // Finalize ARC
                        if (isArc)
                        {
                            FinalizeArcEntity(d, settings, factor, arcCx, arcCy, arcR, arcStart, arcEnd, ref errorCount, lineNumber);
                            isArc = false;
                        }
                        // Finalize CIRCLE
                        if (isCircle)
                        {
                            FinalizeCircleEntity(d, settings, factor, circleCx, circleCy, circleR, ref errorCount, lineNumber);
                            isCircle = false;
                        }
                        // Finalize ELLIPSE
                        if (isEllipse)
                        {
                            FinalizeEllipseEntity(d, settings, factor, ellipseCx, ellipseCy, ellipseMajorX, ellipseMajorY, ellipseRatio, ellipseStart, ellipseEnd, ref errorCount, lineNumber);
                            isEllipse = false;
                        }
                        // Finalize SOLID
                        if (isSolid)
                        {
                            FinalizeSolidEntity(d, settings, factor, solid1X, solid1Y, solid2X, solid2Y, solid3X, solid3Y, solid4X, solid4Y, ref errorCount, lineNumber);
                            isSolid = false;
                        }
                        // Finalize INSERT
                        if (isInset)
                        {
                            // The copy limit is checked again here. Each dimension is capped at
                            // 1000 when read, but the product is collapsed only when group 71
                            // arrives.
                            if (insertColumns * insertRows <= 10000)
                            {
                                for (int cr = 0; cr < insertRows; cr++)
                                {
                                    for (int cc = 0; cc < insertColumns; cc++)
                                    {
                                        float offX = insertX + (cc * insertColSpacing);
                                        float offY = insertY + (cr * insertRowSpacing);
                                        FinalizeInsertEntity(d, settings, factor, insertBlockName,
                                            offX, offY, insertScaleX, insertScaleY, insertRotation, ref errorCount, lineNumber, 0);
                                    }
                                }
                            }
                            isInset = false;
                        }
                        // Finalize HATCH
                        if (isHatch)
                        {
                            FinalizeHatchPath(d, settings, factor, hatchCurrentEntity, polyVertices, polyBulges, curHatchPathType, ref errorCount, lineNumber,
                                hatchEdgeType, edgeStartX, edgeStartY, edgeEndX, edgeEndY, arcCx2, arcCy2, arcRadius2, arcStart2, arcEnd2, arcCCW2);
                            isHatch = false;
                        }
                        // Finalize TEXT
                        if (isText)
                        {
                            FinalizeTextEntity(d, settings, factor, textContent, textFont, textX, textY, textHeight, textRotation, ref errorCount, lineNumber);
                            isText = false;
                        }
                        // Finalize MTEXT
                        if (isMtext)
                        {
                            FinalizeTextEntity(d, settings, factor, mtextContent, mtextFont, mtextX, mtextY, mtextHeight, mtextRotation, ref errorCount, lineNumber);
                            isMtext = false;
                        }
                        // Finalize polyline entity
                        if (isPolylineEntity)
                        {
                            // Transformed, closed and added. curEntity is cleared afterwards so a
                            // later POLYLINE or SPLINE does not inherit it.
                            if (curEntity != null)
                            {
                                OcsToWcsEntity(curEntity, entExtX, entExtY, entExtZ);
                                curEntity.Loop();
                                d.Add(curEntity);
                            }
                            curEntity = null;
                            isPolylineEntity = false;
                            polyBulge = 0;
                        }
                    }
                    else
                    {
                        // Skipped entity: ensure common state is clean
                        if (isLwPolyline && val != "LWPOLYLINE") isLwPolyline = false;
                        // Dropping a skipped SPLINE or AcDbPolyline discards its Entity, together
                        // with any curves already added to it during parsing.
                        if (isSPLINE) { curEntity = null; isSPLINE = false; }
                        if (isLine) isLine = false;
                        if (isArc) isArc = false;
                        if (isCircle) isCircle = false;
                        if (isEllipse) isEllipse = false;
                        if (isSolid) isSolid = false;
                        if (isInset) isInset = false;
                        if (isHatch) { isHatch = false; hatchCurrentEntity = null; }
                        if (isText) isText = false;
                        if (isMtext) isMtext = false;
                        if (isPolylineEntity) { curEntity = null; isPolylineEntity = false; }
                        // When the record being skipped is a VERTEX, or the POLYLINE header
                        // itself, isPOLY is still set, so the POLYLINE's curEntity is discarded
                        // here as well.
                        if (isPOLY) { curEntity = null; isPOLY = false; }
                        if (isVertex) isVertex = false;
                    }

                    // Entity reset before new entity
                    isPaperSpace = false;
                    isInvisible = false;
                    entExtX = 0; entExtY = 0; entExtZ = 1.0f;
                    curEntityLayer = "";

                    switch (val)
                    {
                        // Entity types with special handling
                        case "POLYLINE":
                            // curEntity is created at the POLYLINE record and filled by each
                            // VERTEX. It reaches the drawing only at SEQEND.
                            isPOLY = true;
                            isClosed = false;
                            prevBulge = 0;
                            curEntity = new Entity(settings);
                            break;
                        case "LWPOLYLINE":
                            isLwPolyline = true;
                            // The lists are reused across LWPOLYLINE records and cleared here. The
                            // previous polyline was already finalized above, before this reset
                            // runs.
                            lwpVertices.Clear();
                            lwpBulges.Clear();
                            lwpLastBulge = 0;
                            lwpClosed = false;
                            break;
                        case "SPLINE":
                            isSPLINE = true;
                            // A SPLINE gets a fresh Entity here. For cubic and higher degrees,
                            // segments are added to it while its points are still being read.
                            curEntity = new Entity(settings);
                            currentPointCount = 0;
                            degree = 0;
                            splineFlags = 0;
                            knotsCount = 0;
                            controlPointsCount = 0;
                            currentKnot = 0;
                            currentCP = 0;
                            // The arrays start empty and are sized by groups 72 and 73. Values
                            // beyond the declared counts are not stored.
                            controlKnots = new float[0];
                            controlPoints = new PointF[0];
                            cp1 = cp2 = cp3 = cp4 = PointF.Empty;
                            splineX = 0;
                            break;
                        case "LINE":
                            isLine = true; lineCx = lineCy = lineCx2 = lineCy2 = 0;
                            break;
                        case "ARC":
                            isArc = true; arcCx = arcCy = arcR = arcStart = arcEnd = 0;
                            break;
                        case "CIRCLE":
                            isCircle = true; circleCx = circleCy = circleR = 0;
                            break;
                        case "ELLIPSE":
                            isEllipse = true; ellipseCx = ellipseCy = ellipseMajorX = ellipseMajorY = ellipseRatio = ellipseStart = 0;
                            // An ELLIPSE with no 41/42 groups defaults to the full 0 to 2π
                            // parameter range, which FinalizeEllipseEntity closes with Loop().
                            ellipseEnd = (float)(2 * Math.PI);
                            break;
                        case "VERTEX":
                            // A VERTEX outside an open POLYLINE sets no state, so its groups are
                            // ignored.
                            if (isPOLY && curEntity != null)
                            {
                                isVertex = true;
                                tempVx = float.NaN;
                                tempVy = float.NaN;
                                nextBulge = 0;
                            }
                            break;
                        case "SOLID":
                        case "TRACE":
                            isSolid = true; solid1X = solid1Y = solid2X = solid2Y = solid3X = solid3Y = solid4X = solid4Y = 0;
                            break;
                        case "HATCH":
                            isHatch = true; hatchNumPaths = 0; curHatchPathType = 0; hatchEdgeCount = 0; hatchCurrentPath = 0; hatchEdgeType = 0; hatchVertexCount = 0; hatchVerticesRead = 0;
                            polyVertices.Clear();
                            polyBulges.Clear();
                            polyVx = 0;
                            hatchPendingBulge = 0;
                            hatchInSeeds = false;
                            hatchCurrentEntity = null;
                            break;
                        case "INSERT":
                            isInset = true; insertBlockName = ""; insertX = insertY = 0; insertScaleX = insertScaleY = 1.0f; insertRotation = 0;
                            insertColumns = insertRows = 1; insertColSpacing = insertRowSpacing = 0;
                            break;
                        case "TEXT":
                            // Without mImportText no flag is set, so the TEXT groups fall through
                            // every state and are ignored.
                            if (!mImportText) break;
                            isText = true;
                            textContent = "";
                            textFont = "Arial";
                            textX = textY = 0; textHeight = 1; textRotation = 0;
                            break;
                        case "MTEXT":
                            if (!mImportText) break;
                            isMtext = true;
                            mtextContent = "";
                            mtextFont = "Arial";
                            mtextX = mtextY = 0; mtextHeight = 1; mtextRotation = 0;
                            break;
                        case "SEQEND":
                            // SEQEND completes the POLYLINE. A closed polyline with a bulge on its
                            // last vertex first gets a closing arc to the first vertex; then the
                            // POLYLINE's saved extrusion is applied and the entity is added.
                            if (isPOLY && curEntity != null)
                            {
                                if (isClosed && Math.Abs(prevBulge) > 1e-6f && curEntity.VertexCount > 1)
                                {
                                    var closeBeziers = GeometryConversion.BulgeToMultiBezier(
                                        curEntity.myVerticies[curEntity.myVerticies.Count - 1].Position,
                                        curEntity.myVerticies[0].Position, prevBulge);
                                    foreach (var (bc1, bc2, bc3, bc) in closeBeziers)
                                        curEntity.AddCurve(bc1, bc2, bc3, bc);
                                    // The last stored vertex is set to the first vertex's
                                    // position, so the closing arc ends where the path starts.
                                    curEntity.myVerticies[curEntity.myVerticies.Count - 1].Position = curEntity.myVerticies[0].Position;
                                }
                                // Apply the POLYLINE's OCS-to-WCS transform before finalizing
                                OcsToWcsEntity(curEntity, polyExtX, polyExtY, polyExtZ);
                                // An open POLYLINE is added without Loop(). Only group 70 bit 1
                                // closes it.
                                if (isClosed) curEntity.Loop();
                                d.Add(curEntity);
                                curEntity = null;
                            }
                            // isPOLY is cleared even when curEntity was already dropped by a
                            // surface or polyface flag.
                            isPOLY = false;
                            break;

                        // ===== STRUCTURAL RECORDS (skip) =====
                        case "SECTION":
                        case "TABLE":
                        case "ENDTAB":
                        case "BLOCK":
                        case "ENDBLK":
                        case "LAYER":
                        case "LTYPE":
                        case "STYLE":
                        case "DIMSTYLE":
                        case "VPORT":
                        case "VIEW":
                        case "UCS":
                        case "APPID":
                        case "BLOCK_RECORD":
                        case "DICTIONARY":
                        case "ACDBDICTIONARYWDFLT":
                        case "LAYOUT":
                            break;

                        // ===== SKIP: unsupported entity types =====
                        case "POINT":
                        // These geometry types are recognized but produce nothing; their groups
                        // are ignored until the next 0 record.
                        case "DIMENSION":
                        case "LEADER":
                        case "MLEADER":
                        case "TOLERANCE":
                        case "3DFACE":
                        case "3DSOLID":
                        case "BODY":
                        case "REGION":
                        case "MESH":
                        case "HELIX":
                        case "SURFACE":
                        case "XLINE":
                        case "RAY":
                        case "MLINE":
                        case "IMAGE":
                        case "WIPEOUT":
                        case "VIEWPORT":
                        case "LIGHT":
                        case "SUN":
                        case "OLE2FRAME":
                        case "OLEFRAME":
                        case "ACAD_PROXY_ENTITY":
                        case "ATTDEF":
                        case "ATTRIB":
                            break;

                        // Unlisted record types behave like the listed ones: no flag is set, and
                        // their groups are ignored until the next 0 record.
                        default:
                            // Unknown entity type - skip safely regardless
                            break;
                    }
                }
                else
                {
                    // Every non-zero group is handled inside its own try. An exception while
                    // storing one value adds to errorCount, and parsing continues with the next
                    // pair.
                    try
                    {
                        // ===== COMMON ENTITY PROPERTIES =====
                        if (key == 67)
                        {
                            // Only the exact value 1 counts. A value of 0, or anything else,
                            // leaves the entity in model space.
                            isPaperSpace = (val.Trim() == "1");
                        }
                        else if (key == 60)
                        {
                            isInvisible = (val.Trim() == "1");
                        }
                        else if (key == 8)
                        {
                            // Recorded for ShouldSkipEntity when this entity ends.
                            curEntityLayer = val;
                        }
                        else if (key == 210) { TryParseFloat(val, out entExtX); if (isPOLY) polyExtX = entExtX; }
                        else if (key == 220) { TryParseFloat(val, out entExtY); if (isPOLY) polyExtY = entExtY; }
                        else if (key == 230) { TryParseFloat(val, out entExtZ); if (isPOLY) polyExtZ = entExtZ; }
                        else if (key == 100 && val == "AcDbPolyline" && !isLwPolyline)
                        {
                            // The marker starts this path only when no LWPOLYLINE is open. Inside
                            // an LWPOLYLINE the 100 group is ignored, and its 10/20 groups go to
                            // the LWPOLYLINE branch.
                            isPolylineEntity = true;
                            curEntity = new Entity(settings);
                            polyBulge = 0;
                        }
                        // POLYLINE flags - must come BEFORE general state-scoped dispatch
                        else if (isPOLY && !isVertex && key == 70)
                        {
                            // Bit 1 closes the polyline. Bits 0x10 and 0x40 discard it, and with
                            // isPOLY cleared the following VERTEX records set no state. Flags 1
                            // means closed, while 17 (0x11) means dropped.
                            if (TryParseInt(val, out var pf))
                            {
                                isClosed = (pf & 1) == 1;
                                // Surface (0x10) or PolyFace (0x40) - skip entirely
                                if ((pf & 0x10) != 0 || (pf & 0x40) != 0)
                                {
                                    isPOLY = false;
                                    curEntity = null;
                                }
                            }
                        }
                        else if (isVertex)
                        {
                            // VERTEX entities (child of POLYLINE only)
                            switch (key)
                            {
                                // Only position and bulge are read from a VERTEX. Its own group 70
                                // matches no case here, because the POLYLINE flag branch above
                                // requires !isVertex.
                                case 10: TryParseFloat(val, out tempVx); break;
                                case 20: TryParseFloat(val, out tempVy); break;
                                case 42: TryParseFloat(val, out nextBulge); break;
                            }
                        }
                        else if (isSPLINE)
                        {
                            switch (key)
                            {
                                case 70: TryParseInt(val, out splineFlags); break;
                                case 71: TryParseInt(val, out degree); break;
                                // The declared counts size the arrays. A failed parse gives 0 and
                                // an empty array, so later values are not stored. A negative count
                                // throws when the array is created, and the surrounding catch
                                // counts that as an error.
                                case 72: TryParseInt(val, out knotsCount); controlKnots = new float[knotsCount]; break;
                                case 73: TryParseInt(val, out controlPointsCount); controlPoints = new PointF[controlPointsCount]; break;
                                case 40:
                                    if (currentKnot < controlKnots.Length)
                                    {
                                        if (TryParseFloat(val, out var knot))
                                            controlKnots[currentKnot] = knot;
                                        currentKnot++;
                                    }
                                    break;
                                case 10:
                                    TryParseFloat(val, out splineX);
                                    break;
                                case 20:
                                    TryParseFloat(val, out var cpy);
                                    // The point is scaled by the unit factor as soon as it is
                                    // complete, unlike LINE or ARC, which scale in their
                                    // finalizers.
                                    var cp = new PointF(splineX * factor, cpy * factor);
                                    if (currentCP < controlPoints.Length)
                                        controlPoints[currentCP] = cp;
                                    // currentCP counts every point read, even past the end of the
                                    // array, while only the first controlPoints.Length points are
                                    // stored. FinalizeSpline bounds its loops by both values.
                                    currentCP++;

                                    // Degree 0 (no group 71 read, or a failed parse) and degree 3
                                    // and above build cubic Bezier segments while reading: points
                                    // 1-4 form one curve and the count restarts at 0. Degrees 1
                                    // and 2 wait for FinalizeSpline.
                                    if (degree <= 0 || degree >= 3)
                                    {
                                        currentPointCount++;
                                        if (currentPointCount == 1) cp1 = cp;
                                        if (currentPointCount == 2) cp2 = cp;
                                        if (currentPointCount == 3) cp3 = cp;
                                        if (currentPointCount == 4)
                                        {
                                            if (curEntity != null)
                                                curEntity.AddCurve(cp1, cp2, cp3, cp4 = cp);
                                            currentPointCount = 0;
                                        }
                                    }
                                    break;
                            }
                        }
                        else if (isPolylineEntity)
                        {
                            switch (key)
                            {
                                case 10:
                                    TryParseFloat(val, out polyX);
                                    break;
                                case 20:
                                    TryParseFloat(val, out var ppy);
                                    // AcDbPolyline vertices are scaled as they are read. A pending
                                    // bulge turns the step from the last stored vertex into Bezier
                                    // arcs.
                                    float vx = polyX * factor;
                                    float vy = ppy * factor;
                                    if (curEntity != null)
                                    {
                                        // The first vertex has nothing to arc from, so a bulge
                                        // read before any vertex is kept until the second vertex
                                        // arrives.
                                        if (polyBulge != 0 && curEntity.VertexCount > 0)
                                        {
                                            var beziers = GeometryConversion.BulgeToMultiBezier(
                                                curEntity.myVerticies[curEntity.myVerticies.Count - 1].Position,
                                                new PointF(vx, vy), polyBulge);
                                            if (beziers.Count > 0)
                                            {
                                                foreach (var (bc1, bc2, bc3, bc) in beziers)
                                                    curEntity.AddCurve(bc1, bc2, bc3, bc);
                                            }
                                            else
                                                curEntity.AddVertex(vx, vy);
                                            // The bulge is consumed by this one segment whether or
                                            // not curves were produced. With no curves, the vertex
                                            // was added as a plain step.
                                            polyBulge = 0;
                                        }
                                        else
                                        {
                                            curEntity.AddVertex(vx, vy);
                                        }
                                    }
                                    break;
                                case 42:
                                    TryParseFloat(val, out polyBulge);
                                    break;
                            }
                        }
                        else if (isLwPolyline)
                        {
                            switch (key)
                            {
                                case 70:
                                    if (TryParseInt(val, out var lwpFlags))
                                        lwpClosed = (lwpFlags & 1) == 1;
                                    break;
                                case 10:
                                    // A 10 group starts a new vertex, so the bulge collected for
                                    // the previous vertex is committed first; the first vertex
                                    // commits nothing. A, 42=0.5, B, C gives lwpBulges [0.5, 0]
                                    // and lwpLastBulge 0, so only the segment from A to B becomes
                                    // an arc.
                                    if (lwpVertices.Count > 0) { lwpBulges.Add(lwpLastBulge); lwpLastBulge = 0; }
                                    TryParseFloat(val, out lwpX);
                                    break;
                                case 20:
                                    TryParseFloat(val, out var lpy);
                                    lwpVertices.Add(new PointF(lwpX * factor, lpy * factor));
                                    break;
                                case 42:
                                    TryParseFloat(val, out lwpLastBulge);
                                    break;
                                case 90: break; // count property, skip
                            }
                        }
                        else if (isLine)
                        {
                            switch (key)
                            {
                                case 10: TryParseFloat(val, out lineCx); break;
                                case 20: TryParseFloat(val, out lineCy); break;
                                case 11: TryParseFloat(val, out lineCx2); break;
                                case 21: TryParseFloat(val, out lineCy2); break;
                            }
                        }
                        else if (isArc)
                        {
                            switch (key)
                            {
                                case 10: TryParseFloat(val, out arcCx); break;
                                case 20: TryParseFloat(val, out arcCy); break;
                                case 40: TryParseFloat(val, out arcR); break;
                                case 50: TryParseFloat(val, out arcStart); break;
                                case 51: TryParseFloat(val, out arcEnd); break;
                            }
                        }
                        else if (isCircle)
                        {
                            switch (key)
                            {
                                case 10: TryParseFloat(val, out circleCx); break;
                                case 20: TryParseFloat(val, out circleCy); break;
                                case 40: TryParseFloat(val, out circleR); break;
                            }
                        }
                        else if (isEllipse)
                        {
                            switch (key)
                            {
                                case 10: TryParseFloat(val, out ellipseCx); break;
                                case 20: TryParseFloat(val, out ellipseCy); break;
                                case 11: TryParseFloat(val, out ellipseMajorX); break;
                                case 21: TryParseFloat(val, out ellipseMajorY); break;
                                // Ratio is the minor axis over the major axis length. Groups 41
                                // and 42 are start and end parameters in radians, which is why the
                                // default end is 2π.
                                case 40: TryParseFloat(val, out ellipseRatio); break;
                                case 41: TryParseFloat(val, out ellipseStart); break;
                                case 42: TryParseFloat(val, out ellipseEnd); break;
                            }
                        }
                        else if (isSolid)
                        {
                            switch (key)
                            {
                                // Corners 1-4 come from groups 10-13 and 20-23.
                                // FinalizeSolidEntity joins them in the order 1, 2, 4, 3.
                                case 10: TryParseFloat(val, out solid1X); break;
                                case 20: TryParseFloat(val, out solid1Y); break;
                                case 11: TryParseFloat(val, out solid2X); break;
                                case 21: TryParseFloat(val, out solid2Y); break;
                                case 12: TryParseFloat(val, out solid3X); break;
                                case 22: TryParseFloat(val, out solid3Y); break;
                                case 13: TryParseFloat(val, out solid4X); break;
                                case 23: TryParseFloat(val, out solid4Y); break;
                            }
                        }
                        else if (isHatch)
                        {
                            switch (key)
                            {
                                case 91: TryParseInt(val, out hatchNumPaths); break;
                                case 98: hatchInSeeds = true; break; // Seed point count
                                case 92: // Boundary path type flags - starts a new path
                                    // A new 92 group closes the previous boundary path, so each
                                    // path becomes a separate Entity. The final path is closed
                                    // when the HATCH ends.
                                    if (hatchCurrentEntity != null)
                                    {
                                        FinalizeHatchPath(d, settings, factor, hatchCurrentEntity, polyVertices, polyBulges, curHatchPathType, ref errorCount, lineNumber,
                                            hatchEdgeType, edgeStartX, edgeStartY, edgeEndX, edgeEndY, arcCx2, arcCy2, arcRadius2, arcStart2, arcEnd2, arcCCW2);
                                    }
                                    // Path type bit 2 selects a polyline path. The collected
                                    // vertices and the edge counter restart, with a fresh Entity
                                    // for the new path.
                                    TryParseInt(val, out curHatchPathType);
                                    polyVertices.Clear();
                                    polyBulges.Clear();
                                    hatchVerticesRead = 0;
                                    hatchEdgeCount = 0;
                                    hatchCurrentPath = 0;
                                    hatchCurrentEntity = new Entity(settings);
                                    break;
                                case 93: // Boundary path edge/vertex count (differs by type)
                                    // Group 93 counts vertices in a polyline path and edges in an
                                    // edge path.
                                    if ((curHatchPathType & 2) != 0)
                                    {
                                        TryParseInt(val, out hatchVertexCount);
                                    }
                                    else
                                    {
                                        TryParseInt(val, out hatchEdgeCount);
                                        hatchCurrentPath = 0;
                                    }
                                    break;
                                case 72: // Edge type (edge-based paths only)
                                    // In an edge path each 72 starts a new edge, so the edge
                                    // collected so far is finished before the fields reset. The
                                    // last edge of a path is finished by FinalizeHatchPath.
                                    // Polyline paths ignore 72.
                                    if ((curHatchPathType & 2) == 0)
                                    {
                                        // Finalize previous edge before resetting state
                                        if (hatchCurrentPath > 0)
                                            FinalizeHatchEdge(hatchCurrentEntity, factor, hatchEdgeType, edgeStartX, edgeStartY, edgeEndX, edgeEndY, arcCx2, arcCy2, arcRadius2, arcStart2, arcEnd2, arcCCW2);
                                        // Only edge types 1 (line) and 2 (arc) store coordinates
                                        // below. Other types still reset the fields but produce no
                                        // geometry.
                                        TryParseInt(val, out hatchEdgeType); hatchCurrentPath++;
                                        edgeStartX = edgeStartY = edgeEndX = edgeEndY = arcCx2 = arcCy2 = arcRadius2 = arcStart2 = arcEnd2 = 0; arcCCW2 = 1;
                                    }
                                    break;
                                case 10: // Line start X, arc center X or polyline vertex X
                                    // Seed points follow the boundaries, so once group 98 is seen,
                                    // every later 10/20 group of this HATCH is ignored.
                                    if (hatchInSeeds) break;
                                    if ((curHatchPathType & 2) != 0) TryParseFloat(val, out polyVx);
                                    else if (hatchEdgeType == 1) TryParseFloat(val, out edgeStartX);
                                    else if (hatchEdgeType == 2) TryParseFloat(val, out arcCx2);
                                    break;
                                case 20: // Line start Y, arc center Y or polyline vertex Y
                                    if (hatchInSeeds) break;
                                    if ((curHatchPathType & 2) != 0)
                                    {
                                        TryParseFloat(val, out polyVy);
                                        // Polyline vertices are scaled on arrival. Each one gets a
                                        // bulge entry of 0 that a following 42 group overwrites.
                                        polyVertices.Add(new PointF(polyVx * factor, polyVy * factor));
                                        polyBulges.Add(hatchPendingBulge);
                                        hatchPendingBulge = 0;
                                        hatchVerticesRead++;
                                    }
                                    else if (hatchEdgeType == 1) TryParseFloat(val, out edgeStartY);
                                    else if (hatchEdgeType == 2) TryParseFloat(val, out arcCy2);
                                    break;
                                case 11: // Line end X
                                    if ((curHatchPathType & 2) == 0 && hatchEdgeType == 1) TryParseFloat(val, out edgeEndX);
                                    break;
                                case 21: // Line end Y
                                    if ((curHatchPathType & 2) == 0 && hatchEdgeType == 1) TryParseFloat(val, out edgeEndY);
                                    break;
                                case 40: // Arc radius
                                    if ((curHatchPathType & 2) == 0 && hatchEdgeType == 2) TryParseFloat(val, out arcRadius2);
                                    break;
                                case 42: // Bulge of the last polyline vertex
                                    if ((curHatchPathType & 2) != 0)
                                    {
                                        TryParseFloat(val, out hatchPendingBulge);
                                        // The bulge belongs to the vertex just added. When no
                                        // vertex exists yet, it is discarded.
                                        if (polyBulges.Count > 0)
                                            polyBulges[polyBulges.Count - 1] = hatchPendingBulge;
                                        hatchPendingBulge = 0;
                                    }
                                    break;
                                case 50: // Arc start angle
                                    if ((curHatchPathType & 2) == 0 && hatchEdgeType == 2) TryParseFloat(val, out arcStart2);
                                    break;
                                case 51: // Arc end angle
                                    if ((curHatchPathType & 2) == 0 && hatchEdgeType == 2) TryParseFloat(val, out arcEnd2);
                                    break;
                                case 73: // Arc counter-clockwise flag
                                    // A value of 0 passes false for ArcToBezier's direction flag
                                    // in FinalizeHatchEdge.
                                    if ((curHatchPathType & 2) == 0 && hatchEdgeType == 2) TryParseInt(val, out arcCCW2);
                                    break;
                            }
                        }
                        else if (isInset)
                        {
                            switch (key)
                            {
                                case 2: insertBlockName = val; break;
                                case 10: TryParseFloat(val, out insertX); break;
                                case 20: TryParseFloat(val, out insertY); break;
                                case 41: TryParseFloat(val, out insertScaleX); break;
                                case 42: TryParseFloat(val, out insertScaleY); break;
                                case 50: TryParseFloat(val, out insertRotation); break;
                                case 70:
                                    // Each dimension is capped at 1000 as it is read.
                                    TryParseInt(val, out insertColumns);
                                    insertColumns = Math.Min(insertColumns, 1000);
                                    break;
                                case 71:
                                    TryParseInt(val, out insertRows);
                                    insertRows = Math.Min(insertRows, 1000);
                                    // The product check runs when the row count arrives. With 200
                                    // columns read first, 100 rows give 20000 copies, which
                                    // collapses to 1 x 1.
                                    if (insertColumns * insertRows > 10000) { insertColumns = 1; insertRows = 1; }
                                    break;
                                case 44: TryParseFloat(val, out insertColSpacing); break;
                                case 45: TryParseFloat(val, out insertRowSpacing); break;
                            }
                        }
                        else if (isText)
                        {
                            switch (key)
                            {
                                // A second group 1 replaces the first.
                                case 1: textContent = val; break;
                                case 7: textFont = val; break;
                                case 10: TryParseFloat(val, out textX); break;
                                case 20: TryParseFloat(val, out textY); break;
                                case 40: TryParseFloat(val, out textHeight); break;
                                case 50: TryParseFloat(val, out textRotation); break;
                            }
                        }
                        else if (isMtext)
                        {
                            switch (key)
                            {
                                // MTEXT can split long strings over several group 3 chunks plus
                                // group 1, so both are appended in arrival order rather than
                                // replaced.
                                case 1: mtextContent += val; break;
                                case 3: mtextContent += val; break;
                                case 7: mtextFont = val; break;
                                case 10: TryParseFloat(val, out mtextX); break;
                                case 20: TryParseFloat(val, out mtextY); break;
                                case 40: TryParseFloat(val, out mtextHeight); break;
                                case 50: TryParseFloat(val, out mtextRotation); break;
                            }
                        }
                    }
                    catch (Exception) { errorCount++; }
                }
            }
        }
    }

    // ====================================================================
    // Entity Finalization Methods
    // ====================================================================

    /// <summary>
    /// POLYLINE VERTEX finalization
    /// </summary>
    private void FinalizeVertex(Entity curEntity, float factor, float x, float y, float prevBulge)
    {
        // A vertex missing either coordinate (still NaN), or one with no target entity, adds
        // nothing. The caller still moves its bulge into prevBulge.
        if (curEntity == null || float.IsNaN(x) || float.IsNaN(y)) return;
        float px = x * factor;
        float py = y * factor;

        // The bulge of the previous vertex bends the segment ending here. prevBulge is 0 for the
        // first vertex because POLYLINE resets it.
        if (Math.Abs(prevBulge) > 1e-6f && curEntity.VertexCount > 0)
        {
            // Convert bulge arc to Bezier using last vertex as start, new vertex as end
            var beziers = GeometryConversion.BulgeToMultiBezier(
                curEntity.myVerticies[curEntity.myVerticies.Count - 1].Position,
                new PointF(px, py), prevBulge);
            if (beziers.Count > 0)
            {
                foreach (var (bc1, bc2, bc3, bc) in beziers)
                    curEntity.AddCurve(bc1, bc2, bc3, bc);
            }
            else
            { curEntity.AddVertex(px, py); }
        }
        else
        {
            curEntity.AddVertex(px, py);
        }
    }

    /// <summary>
    /// Finalize LINE entity
    /// </summary>
    private void FinalizeLineEntity(Drawing d, DrawingSettings settings, float factor,
        float x1, float y1, float x2, float y2, ref int errorCount, int lineNumber)
    {
        try
        {
            // Both ends are scaled by the unit factor. A line shorter than 1e-6 drawing units on
            // both axes after scaling is dropped.
            float px1 = x1 * factor, py1 = y1 * factor;
            float px2 = x2 * factor, py2 = y2 * factor;
            if (Math.Abs(px1 - px2) < 1e-6f && Math.Abs(py1 - py2) < 1e-6f) return; // Zero-length
            var entity = new Entity(settings);
            // The start's egress and the end's ingress are set to Line so the segment is straight,
            // and the end's egress of None marks the open end.
            entity.AddVertex(px1, py1).EgressType = VertexType.Line;
            var v2 = entity.AddVertex(px2, py2);
            v2.IngressType = VertexType.Line;
            v2.EgressType = VertexType.None;
            d.Add(entity);
        }
        catch (Exception) { errorCount++; }
    }

    /// <summary>
    /// Finalize ARC entity - generates Bezier curve segments
    /// </summary>
    private void FinalizeArcEntity(Drawing d, DrawingSettings settings, float factor,
        float cx, float cy, float radius, float startAngle, float endAngle, ref int errorCount, int lineNumber)
    {
        try
        {
            // A zero or negative radius, including one that was never read, adds nothing.
            if (radius <= 0) return;
            // Center and radius are scaled, while the angles stay in degrees as read. The final
            // true matches the direction flag that HATCH arc edges pass as ccw != 0.
            var beziers = GeometryConversion.ArcToBezier(cx * factor, cy * factor,
                radius * factor, startAngle, endAngle, true);
            // No segments means no entity, so an empty path is never added.
            if (beziers.Count == 0) return;
            var entity = new Entity(settings);
            foreach (var (c1, c2, c3, c) in beziers)
                entity.AddCurve(c1, c2, c3, c);
            d.Add(entity);
        }
        catch (Exception) { errorCount++; }
    }

    /// <summary>
    /// Finalize CIRCLE entity - generates Bezier segments
    /// </summary>
    private void FinalizeCircleEntity(Drawing d, DrawingSettings settings, float factor,
        float cx, float cy, float radius, ref int errorCount, int lineNumber)
    {
        try
        {
            if (radius <= 0) return;
            var beziers = GeometryConversion.CircleToBezier(cx * factor, cy * factor,
                radius * factor);
            if (beziers.Count == 0) return;
            var entity = new Entity(settings);
            foreach (var (c1, c2, c3, c) in beziers)
                entity.AddCurve(c1, c2, c3, c);
            // Unlike an arc, the circle is closed with Loop().
            entity.Loop();
            d.Add(entity);
        }
        catch (Exception) { errorCount++; }
    }

    /// <summary>
    /// Finalize ELLIPSE entity - generates Bezier arc segments
    /// </summary>
    private void FinalizeEllipseEntity(Drawing d, DrawingSettings settings, float factor,
        float cx, float cy, float majorX, float majorY, float ratio,
        float startParam, float endParam, ref int errorCount, int lineNumber)
    {
        try
        {
            // A non-positive ratio or a major axis shorter than 1e-6 adds nothing.
            if (ratio <= 0) return;
            double majorLen = Math.Sqrt(majorX * majorX + majorY * majorY);
            if (majorLen < 1e-6) return;
            // Center and major axis are scaled. Ratio and parameters have no units and pass
            // through unchanged.
            var beziers = GeometryConversion.EllipseToBezier(cx * factor, cy * factor,
                majorX * factor, majorY * factor, ratio, startParam, endParam);
            if (beziers.Count == 0) return;
            var entity = new Entity(settings);
            foreach (var (c1, c2, c3, c) in beziers)
                entity.AddCurve(c1, c2, c3, c);
            // Loop for full ellipse (start==end or full 360° arc)
            double sweep = endParam - startParam;
            // The path is closed when the sweep is within 0.01 rad of a full turn, or is zero. The
            // default range of 0 to 2π is looped, while 0 to π stays open.
            if (Math.Abs(sweep) >= Math.PI * 2 - 0.01 || Math.Abs(sweep) < 1e-6)
                entity.Loop();
            d.Add(entity);
        }
        catch (Exception) { errorCount++; }
    }

    /// <summary>
    /// Finalize LWPOLYLINE entity
    /// </summary>
    private void FinalizeLwPolyline(Drawing d, DrawingSettings settings, float factor,
        List<PointF> vertices, List<float> bulges, bool closed, float lastBulge,
        ref int errorCount, int lineNumber)
    {
        try
        {
            // The last vertex's bulge is appended so that allBulges[i] is the bulge from vertex i
            // to i+1, wrapping to vertex 0 for the closing segment. Vertices A, B, C with bulges
            // [0.5, 0] and last 0.3 give [0.5, 0, 0.3]; when closed, the C-to-A segment is an arc.
            var allBulges = new List<float>(bulges) { lastBulge };
            // Fewer than two vertices adds nothing. Callers pass vertices that are already scaled,
            // so no factor is applied here.
            if (vertices.Count < 2) return;
            var entity = new Entity(settings);
            for (int i = 0; i < vertices.Count; i++)
            {
                float bulge = i < allBulges.Count ? allBulges[i] : 0f;
                // Modulo wraps the last vertex to 0, which gives a closed polyline its closing
                // segment.
                int next = (i + 1) % vertices.Count;
                // Open polyline: the last vertex ends the path
                if (i == vertices.Count - 1 && !closed)
                {
                    // In an open polyline the last vertex only ends the previous segment, and its
                    // bulge is not used.
                    entity.AddVertex(vertices[i].X, vertices[i].Y);
                    break;
                }
                if (Math.Abs(bulge) > 1e-6f && next < vertices.Count)
                {
                    var beziers = GeometryConversion.BulgeToMultiBezier(vertices[i], vertices[next], bulge);
                    if (beziers.Count > 0)
                    {
                        // Vertex i is added before its arc only when the previous segment was
                        // straight, because after an arc those curves already ended at this
                        // vertex. At i = 0 no vertex is added first.
                        if (i > 0 && Math.Abs(allBulges[i - 1]) <= 1e-6f) entity.AddVertex(vertices[i].X, vertices[i].Y);
                        foreach (var (bc1, bc2, bc3, bc) in beziers)
                            entity.AddCurve(bc1, bc2, bc3, bc);
                    }
                    else
                        entity.AddVertex(vertices[i].X, vertices[i].Y);
                }
                else
                    entity.AddVertex(vertices[i].X, vertices[i].Y);
            }
            // Loop() is called only with more than one vertex. A closed polyline with fewer
            // vertices is still added, but open.
            if (closed && entity.VertexCount > 1)
                entity.Loop();
            d.Add(entity);
        }
        catch (Exception) { errorCount++; }
    }

    /// <summary>
    /// SPLINE finalization: degree 1 becomes line segments, degree 2 is converted to cubic Beziers,
    /// otherwise the control points left over from the cubic parse are added.
    /// </summary>
    private void FinalizeSpline(ref bool isSpline, ref Entity curEntity, Drawing d,
        ref int ptCount, PointF cp1, PointF cp2, PointF cp3, PointF cp4,
        PointF[] controlPoints, int currentCP, ref int errorCount, int lineNumber,
        int degree = 3, int flags = 0)
    {
        // Does nothing unless a SPLINE is open. It is called at every 0 record, so this guard is
        // what makes it a no-op for other entities.
        if (!isSpline || curEntity == null) return;
        try
        {
            // Degree 1 draws straight segments through the stored control points. With 3 points,
            // P0 gets an egress Line, P1 gets both ingress and egress Line, and P2 gets an ingress
            // Line.
            if (degree == 1 && currentCP >= 2)
            {
                for (int i = 0; i < currentCP && i < controlPoints.Length; i++)
                {
                    var v = curEntity.AddVertex(controlPoints[i].X, controlPoints[i].Y);
                    if (i > 0) v.IngressType = VertexType.Line;
                    if (i < currentCP - 1) v.EgressType = VertexType.Line;
                }
            }
            else if (degree == 2 && currentCP >= 3)
            {
                // Degree 2 takes control points in overlapping triples (P0,P1,P2, then P2,P3,P4)
                // and raises each to a cubic whose inner points sit 2/3 of the way from each end
                // toward the middle point. With 4 points, the second triple clamps to P2,P3,P3.
                for (int i = 0; i + 2 <= currentCP && i + 2 <= controlPoints.Length; i += 2)
                {
                    var p0 = controlPoints[i];
                    var p1 = controlPoints[i + 1];
                    var p2 = controlPoints[Math.Min(i + 2, currentCP - 1)];
                    var b1 = new PointF(p0.X + (2f / 3f) * (p1.X - p0.X), p0.Y + (2f / 3f) * (p1.Y - p0.Y));
                    var b2 = new PointF(p2.X + (2f / 3f) * (p1.X - p2.X), p2.Y + (2f / 3f) * (p1.Y - p2.Y));
                    curEntity.AddCurve(p0, b1, b2, p2);
                }
            }
            else if (ptCount > 0 && ptCount < 4)
            {
                // For degree 0 or 3 and above, full curves were added during parsing, so only a
                // leftover group of 1-3 points is handled here: 3 points become one curve ending
                // on the third, and 2 or 1 become plain vertices.
                if (ptCount == 3) curEntity.AddCurve(cp1, cp2, cp3, cp3);
                else if (ptCount == 2) { curEntity.AddVertex(cp1.X, cp1.Y); curEntity.AddVertex(cp2.X, cp2.Y); }
                else if (ptCount == 1) curEntity.AddVertex(cp1.X, cp1.Y);
            }
            // A spline with one vertex or none is not added.
            if (curEntity.VertexCount > 1)
            {
                // DXF flag bit 0: closed spline → close the path
                if ((flags & 1) != 0) curEntity.Loop();
                d.Add(curEntity);
            }
        }
        catch (Exception) { errorCount++; }
        // State is reset through the ref parameters even after an exception, so the caller never
        // finalizes the same spline twice.
        curEntity = null;
        isSpline = false;
        ptCount = 0;
    }

    /// <summary>
    /// Finalize SOLID/TRACE entity - filled quadrilateral with 3 or 4 corners
    /// </summary>
    private void FinalizeSolidEntity(Drawing d, DrawingSettings settings, float factor,
        float x1, float y1, float x2, float y2, float x3, float y3, float x4, float y4,
        ref int errorCount, int lineNumber)
    {
        try
        {
            var entity = new Entity(settings);
            entity.AddVertex(x1 * factor, y1 * factor).EgressType = VertexType.Line;
            var v2 = entity.AddVertex(x2 * factor, y2 * factor);
            v2.IngressType = VertexType.Line; v2.EgressType = VertexType.Line;
            // DXF corner order is 1-2-4-3; a triangle repeats corner 3 as corner 4
            if (!(Math.Abs(x3 - x4) < 1e-6f && Math.Abs(y3 - y4) < 1e-6f))
            {
                // Corners (0,0), (1,0), (0,1), (1,1) as 1 to 4 are joined as (0,0) -> (1,0) ->
                // (1,1) -> (0,1), which gives a square rather than a crossed shape.
                var v4 = entity.AddVertex(x4 * factor, y4 * factor);
                v4.IngressType = VertexType.Line; v4.EgressType = VertexType.Line;
            }
            var v3 = entity.AddVertex(x3 * factor, y3 * factor);
            v3.IngressType = VertexType.Line; v3.EgressType = VertexType.Line;
            // Every solid is closed.
            entity.Loop();
            d.Add(entity);
        }
        catch (Exception) { errorCount++; }
    }

    /// <summary>
    /// HATCH finalization: processes accumulated path data.
    /// Handles both polyline-based (bulge type) and edge-based (mixed types) boundaries.
    /// Called when a new boundary path (group 92) starts, or at HATCH entity end.
    /// </summary>
    private void FinalizeHatchPath(Drawing d, DrawingSettings settings, float factor,
        Entity hatchEntity,
        List<PointF> polyVertices, List<float> polyBulges, int pathType,
        ref int errorCount, int lineNumber,
        // Pending edge of an edge-based path
        int lastEdgeType = 0, float esX = 0, float esY = 0, float eeX = 0, float eeY = 0,
        float ecX = 0, float ecY = 0, float eRadius = 0, float eStartA = 0, float eEndA = 0, int eCCW = 1)
    {
        try
        {
            // No path was started because no 92 group arrived, so there is nothing to add.
            if (hatchEntity == null) return;
            // Polyline-path vertices were already scaled at parse time. Edge paths are scaled
            // inside FinalizeHatchEdge instead.
            if ((pathType & 2) != 0)
            {
                // Polyline path - bulge-based vertices
                if (polyVertices.Count < 2)
                    return;
                // Build Bezier curves for arc segments (bulge != 0); line segments use vertices
                for (int i = 0; i < polyVertices.Count; i++)
                {
                    // Handled like FinalizeLwPolyline, except that polyline hatch paths are always
                    // closed, so the bulge of the last vertex arcs back to the first.
                    float bulge = i < polyBulges.Count ? polyBulges[i] : 0f;
                    int next = (i + 1) % polyVertices.Count;
                    if (Math.Abs(bulge) > 1e-6f && next < polyVertices.Count)
                    {
                        // Bulge arc: convert to Bezier using multi-segment support
                        var beziers = GeometryConversion.BulgeToMultiBezier(polyVertices[i], polyVertices[next], bulge);
                        if (beziers.Count > 0)
                        {
                            // As in FinalizeLwPolyline, the start vertex is added only after a
                            // straight segment; a missing bulge entry counts as straight.
                            if (i > 0 && (i - 1 >= polyBulges.Count || Math.Abs(polyBulges[i - 1]) <= 1e-6f)) hatchEntity.AddVertex(polyVertices[i].X, polyVertices[i].Y);
                            foreach (var (bc1, bc2, bc3, bc) in beziers)
                                hatchEntity.AddCurve(bc1, bc2, bc3, bc);
                        }
                        else
                            hatchEntity.AddVertex(polyVertices[i].X, polyVertices[i].Y);
                    }
                    else
                    {
                        // Straight line or last vertex (closed by Loop())
                        hatchEntity.AddVertex(polyVertices[i].X, polyVertices[i].Y);
                    }
                }
                // The path is looped and added only when it has at least two vertices. Otherwise
                // the Entity is dropped.
                if (hatchEntity.VertexCount > 1)
                {
                    hatchEntity.Loop();
                    d.Add(hatchEntity);
                }
            }
            else
            {
                // Edge-based path (including mixed line+arc): add the pending last edge
                if (lastEdgeType > 0)
                {
                    // The edge still pending when the path ends is finished here. Earlier edges
                    // were finished when their successor's group 72 arrived.
                    FinalizeHatchEdge(hatchEntity, factor, lastEdgeType, esX, esY, eeX, eeY, ecX, ecY, eRadius, eStartA, eEndA, eCCW);
                }
                if (hatchEntity.VertexCount > 1)
                {
                    hatchEntity.Loop();
                    d.Add(hatchEntity);
                }
            }
        }
        catch (Exception) { errorCount++; }
    }

    /// <summary>
    /// Helper: finalize a single HATCH edge into the entity being constructed.
    /// </summary>
    private void FinalizeHatchEdge(Entity entity, float factor, int edgeType,
        float startX, float startY, float endX, float endY,
        float cx, float cy, float radius, float startAngle, float endAngle, int ccw)
    {
        if (entity == null) return;
        // Exceptions here are swallowed without counting, because this method does not receive
        // errorCount.
        try
        {
            switch (edgeType)
            {
                // A line edge adds its start and end points, marked as a straight step between
                // them.
                case 1: // Line: start and end points
                    entity.AddVertex(startX * factor, startY * factor).EgressType = VertexType.Line;
                    entity.AddVertex(endX * factor, endY * factor).IngressType = VertexType.Line;
                    break;
                case 2: // Arc: multiple Bezier segments
                    // An arc edge without a positive radius adds nothing. Its angles are passed
                    // through unscaled.
                    if (radius > 0)
                    {
                        var beziers = GeometryConversion.ArcToBezier(cx * factor, cy * factor,
                            radius * factor, startAngle, endAngle, ccw != 0);
                        foreach (var (bc1, bc2, bc3, bc) in beziers)
                            entity.AddCurve(bc1, bc2, bc3, bc);
                    }
                    break;
            }
        }
        catch (Exception) { }
    }

    /// <summary>
    /// INSERT finalization: applies block transform and converts block entities to Paths.
    /// Also handles XRef (external reference) blocks by expanding their entities.
    /// Supports rotation, non-uniform scaling, MInsert arrays, and nested blocks.
    /// </summary>
    private void FinalizeInsertEntity(Drawing d, DrawingSettings settings, float factor,
        string blockName, float x, float y, float scaleX, float scaleY, float rotation,
        ref int errorCount, int lineNumber, int depth = 0)
    {
        try
        {
            // An INSERT without a block name adds nothing.
            if (string.IsNullOrEmpty(blockName)) return;
            // The name is recorded before the depth check and before the lookup, so even a missing
            // or too deeply nested block counts as referenced.
            mReferencedBlocks.Add(blockName);
            // Prevent infinite recursion from malformed DXF files
            if (depth > 10) return;
            // Top-level inserts start at depth 0 and each nesting adds 1, so blocks are expanded
            // through depth 10. A block that inserts itself therefore stops after 11 levels.
            if (mBlockDefs != null && mBlockDefs.ContainsKey(blockName))
            {
                var blockDef = mBlockDefs[blockName];
                float baseX = blockDef.BaseX;
                float baseY = blockDef.BaseY;
                // Rotation arrives in degrees and is converted once per insert. The cosine and
                // sine are shared by every point of the block.
                double rotRad = rotation * Math.PI / 180.0;
                double cosR = Math.Cos(rotRad), sinR = Math.Sin(rotRad);
                foreach (var beDef in blockDef.Entities)
                {
                    switch (beDef.Type)
                    {
                        case "LINE":
                            {
                                // Block points are mapped from raw block units through
                                // TransformBlockX/Y, and the finalizer applies the unit factor
                                // afterwards.
                                float lx1 = TransformBlockX(beDef.X1, beDef.Y1, baseX, baseY, scaleX, scaleY, cosR, sinR, x);
                                float ly1 = TransformBlockY(beDef.X1, beDef.Y1, baseX, baseY, scaleX, scaleY, cosR, sinR, y);
                                float lx2 = TransformBlockX(beDef.X2, beDef.Y2, baseX, baseY, scaleX, scaleY, cosR, sinR, x);
                                float ly2 = TransformBlockY(beDef.X2, beDef.Y2, baseX, baseY, scaleX, scaleY, cosR, sinR, y);
                                FinalizeLineEntity(d, settings, factor, lx1, ly1, lx2, ly2, ref errorCount, lineNumber);
                            }
                            break;
                        case "CIRCLE":
                            {
                                float cx = TransformBlockX(beDef.Cx, beDef.Cy, baseX, baseY, scaleX, scaleY, cosR, sinR, x);
                                float cy = TransformBlockY(beDef.Cx, beDef.Cy, baseX, baseY, scaleX, scaleY, cosR, sinR, y);
                                // The radius scales by the larger absolute scale, so a non-uniform
                                // insert still gives a circle. Radius 2 with scales 3 and -1 gives
                                // 6.
                                float cr = beDef.Radius * Math.Max(Math.Abs(scaleX), Math.Abs(scaleY));
                                FinalizeCircleEntity(d, settings, factor, cx, cy, cr, ref errorCount, lineNumber);
                            }
                            break;
                        case "ARC":
                            {
                                float acx = TransformBlockX(beDef.Cx, beDef.Cy, baseX, baseY, scaleX, scaleY, cosR, sinR, x);
                                float acy = TransformBlockY(beDef.Cx, beDef.Cy, baseX, baseY, scaleX, scaleY, cosR, sinR, y);
                                float ar = beDef.Radius * Math.Max(Math.Abs(scaleX), Math.Abs(scaleY));
                                // The insert rotation is added to the arc's angles in degrees.
                                float asa = beDef.StartAngle + (float)rotation;
                                float aea = beDef.EndAngle + (float)rotation;
                                FinalizeArcEntity(d, settings, factor, acx, acy, ar, asa, aea, ref errorCount, lineNumber);
                            }
                            break;
                        case "LWPOLYLINE":
                            if (beDef.Vertices?.Count >= 2)
                            {
                                var transformedVerts = new List<PointF>(beDef.Vertices.Count);
                                foreach (var v in beDef.Vertices)
                                {
                                    float tvx = TransformBlockX(v.X, v.Y, baseX, baseY, scaleX, scaleY, cosR, sinR, x);
                                    float tvy = TransformBlockY(v.X, v.Y, baseX, baseY, scaleX, scaleY, cosR, sinR, y);
                                    // LWPOLYLINE vertices are scaled by the factor here, because
                                    // FinalizeLwPolyline expects scaled input, unlike the other
                                    // finalizers called in this switch.
                                    transformedVerts.Add(new PointF(tvx * factor, tvy * factor));
                                }
                                // Copy bulges (non-uniform scaling may distort arc shape, but perpendicular-to-chord distances scale proportionally)
                                var transformedBulges = new List<float>(beDef.Bulges ?? new List<float>());
                                // The block stores the last vertex's bulge inside Bulges and keeps
                                // LastBulge at 0, which is what FinalizeLwPolyline appends.
                                FinalizeLwPolyline(d, settings, factor, transformedVerts, transformedBulges, beDef.Closed, beDef.LastBulge, ref errorCount, lineNumber);
                            }
                            break;
                        case "ELLIPSE":
                            {
                                // Transform center
                                float ecx = TransformBlockX(beDef.Cx, beDef.Cy, baseX, baseY, scaleX, scaleY, cosR, sinR, x);
                                float ecy = TransformBlockY(beDef.Cx, beDef.Cy, baseX, baseY, scaleX, scaleY, cosR, sinR, y);
                                // Transform major axis: scale then rotate (not translate - it's a direction vector)
                                float majorDirX = (float)(beDef.MajorX * scaleX * cosR - beDef.MajorY * scaleY * sinR);
                                float majorDirY = (float)(beDef.MajorX * scaleX * sinR + beDef.MajorY * scaleY * cosR);
                                // Ratio and parameters pass through unchanged.
                                FinalizeEllipseEntity(d, settings, factor, ecx, ecy, majorDirX, majorDirY, beDef.Ratio, beDef.StartParam, beDef.EndParam, ref errorCount, lineNumber);
                            }
                            break;
                        case "SOLID":
                        case "TRACE":
                            {
                                float s1x = TransformBlockX(beDef.X1, beDef.Y1, baseX, baseY, scaleX, scaleY, cosR, sinR, x);
                                float s1y = TransformBlockY(beDef.X1, beDef.Y1, baseX, baseY, scaleX, scaleY, cosR, sinR, y);
                                float s2x = TransformBlockX(beDef.X2, beDef.Y2, baseX, baseY, scaleX, scaleY, cosR, sinR, x);
                                float s2y = TransformBlockY(beDef.X2, beDef.Y2, baseX, baseY, scaleX, scaleY, cosR, sinR, y);
                                float s3x = TransformBlockX(beDef.X3, beDef.Y3, baseX, baseY, scaleX, scaleY, cosR, sinR, x);
                                float s3y = TransformBlockY(beDef.X3, beDef.Y3, baseX, baseY, scaleX, scaleY, cosR, sinR, y);
                                float s4x = TransformBlockX(beDef.X4, beDef.Y4, baseX, baseY, scaleX, scaleY, cosR, sinR, x);
                                float s4y = TransformBlockY(beDef.X4, beDef.Y4, baseX, baseY, scaleX, scaleY, cosR, sinR, y);
                                FinalizeSolidEntity(d, settings, factor, s1x, s1y, s2x, s2y, s3x, s3y, s4x, s4y, ref errorCount, lineNumber);
                            }
                            break;
                        case "INSERT":
                            {
                                // A nested INSERT without a name is skipped.
                                if (string.IsNullOrEmpty(beDef.BlockName)) break;
                                // Nested block: clamp recursion
                                float innerScaleX = beDef.ScaleX * scaleX;
                                float innerScaleY = beDef.ScaleY * scaleY;
                                float innerRotation = beDef.Rotation + rotation;
                                // An array of more than 10000 copies is skipped entirely.
                                if (beDef.ColCount * beDef.RowCount > 10000) break;
                                for (int r = 0; r < beDef.RowCount; r++)
                                {
                                    for (int c = 0; c < beDef.ColCount; c++)
                                    {
                                        // Each array cell's point is offset in the parent block's
                                        // own coordinates and then goes through the parent
                                        // transform, so the array turns and scales with the parent
                                        // insert.
                                        float offX = beDef.InsertX + (c * beDef.ColSpacing);
                                        float offY = beDef.InsertY + (r * beDef.RowSpacing);
                                        float nestX = TransformBlockX(offX, offY, baseX, baseY, scaleX, scaleY, cosR, sinR, x);
                                        float nestY = TransformBlockY(offX, offY, baseX, baseY, scaleX, scaleY, cosR, sinR, y);
                                        // Passing depth + 1 is what bounds the recursion.
                                        FinalizeInsertEntity(d, settings, factor,
                                            beDef.BlockName, nestX, nestY,
                                            innerScaleX, innerScaleY, innerRotation, ref errorCount, lineNumber, depth + 1);
                                    }
                                }
                            }
                            break;
                    }
                }
            }
        }
        catch (Exception) { errorCount++; }
    }

    private float TransformBlockX(float px, float py, float baseX, float baseY,
        float scaleX, float scaleY, double cosR, double sinR, float insertX)
    {
        // Shifts the point by the block base point, scales it per axis, rotates it
        // counterclockwise by the insert angle, then translates it to the insertion point. Base
        // (1,0), point (2,0), scale 2, 90 degrees and insert (10,10) give local (2,0), which
        // rotates to (0,2), for a result of (10,12).
        float localX = (px - baseX) * scaleX; float localY = (py - baseY) * scaleY;
        return (float)(localX * cosR - localY * sinR) + insertX;
    }

    private float TransformBlockY(float px, float py, float baseX, float baseY,
        float scaleX, float scaleY, double cosR, double sinR, float insertY)
    {
        // Builds the same local point as TransformBlockX; only the Y row of the rotation differs,
        // so both must receive identical arguments.
        float localX = (px - baseX) * scaleX; float localY = (py - baseY) * scaleY;
        return (float)(localX * sinR + localY * cosR) + insertY;
    }

    /// <summary>
    /// Finalize TEXT/MTEXT entity using SkiaSharp SKPath.GetTextPath() for font-to-path conversion.
    /// The DXF text baseline position becomes the path origin, then
    /// transform to drawing units.
    /// </summary>
    private void FinalizeTextEntity(Drawing d, DrawingSettings settings, float factor,
        string text, string fontName, float x, float y, float height, float rotation,
        ref int errorCount, int lineNumber)
    {
        try
        {
            // Blank text adds nothing; this is checked both before and after the formatting codes
            // are removed.
            if (string.IsNullOrWhiteSpace(text)) return;
            // Strip MTEXT inline formatting codes (must happen before guard so
            // format-only text like {\H2;} returns empty and is skipped)
            var cleanText = StripMtextFormatting(text);
            if (string.IsNullOrWhiteSpace(cleanText)) return;
            var resolvedFont = MapDxfFont(fontName);
            // DXF text height is in drawing units; convert to SKFont size in points
            // (1 drawing unit is roughly 1 inch, font size in points is 1/72 inch)
            float textHeightPts = height * factor;
            // A height under 0.001 drawing units after scaling adds nothing.
            if (textHeightPts < 0.001f) return;
            // Skia lays out glyphs at a point size, so the height in drawing units is multiplied
            // by 72 and mapped back with 1/72 below. Height 0.25 at factor 1 gives 18 pt, and 18
            // pt times 1/72 gives 0.25 units.
            float fontSize = textHeightPts * 72f;
            // If the named family cannot be created, the default typeface is used. The typeface,
            // font and path are all disposed at the end of the block.
            using (var tf = SKTypeface.FromFamilyName(resolvedFont, SKFontStyle.Normal) ?? SKTypeface.Default)
            using (var font = new SKFont(tf, fontSize, 1f, 0f))
            using (var path = font.GetTextPath(cleanText, new SKPoint(0, 0)))
            {
                if (path == null || path.IsEmpty) return;
                // SKPath text is in pt units; only map to Y-up drawing space
                float pt2u = 0.0138888889f; // 1 pt = 1/72 in
                var mapMatrix = SKMatrix.Identity;
                // Rotation is applied first, in Skia's Y-down point space, so it is negated there.
                // The Y flip that follows turns it back into the counterclockwise DXF angle.
                if (Math.Abs(rotation) > 0.001f)
                    mapMatrix = SKMatrix.CreateRotationDegrees(-rotation);
                // Concat(A, B) applies B first: the path is rotated about the text origin, then
                // scaled by 1/72, flipped in Y and moved to the scaled insertion point.
                mapMatrix = SKMatrix.Concat(new SKMatrix(pt2u, 0, x * factor, 0, -pt2u, y * factor, 0, 0, 1), mapMatrix);
                using (var transformed = new SKPath())
                {
                    path.Transform(ref mapMatrix, transformed);
                    // The glyph outlines come back as separate Entities, and any with fewer than
                    // two vertices is left out.
                    var entities = global::PartsDesignControl.DrawingPathLib.Boolean.SkiaPathHelper.SkPathToEntities(transformed, settings, null);
                    foreach (Entity entity in entities)
                    {
                        if (entity != null && entity.VertexCount >= 2)
                            d.Add(entity);
                    }
                }
            }
        }
        catch (Exception ex) { errorCount++; }
    }

    /// <summary>
    /// Strip MTEXT inline formatting codes (\P \C \F \H \W \Q \T \S etc.) and braces
    /// from the text content, preserving only printable characters.
    /// </summary>
    private static string StripMtextFormatting(string text)
    {
        // Null or empty input is returned as it is.
        if (string.IsNullOrEmpty(text)) return text;
        var sb = new System.Text.StringBuilder(text.Length);
        int i = 0;
        while (i < text.Length)
        {
            if (text[i] == '\\')
            {
                // A backslash at the very end of the text is dropped.
                if (i + 1 < text.Length)
                {
                    char code = text[i + 1];
                    switch (code)
                    {
                        // \P marks a paragraph break and becomes one space, so "A\PB" reads "A B".
                        case 'P': sb.Append(' '); i += 2; break; // paragraph break -> space
                        case 'C': case 'F': case 'H': case 'Q': case 'T':
                        case 'W': case 'f': // format value until ';'
                            // Value codes run to the next ";" and are removed together with it, so
                            // "{\H2;Big}" becomes "Big". When no ";" follows, the rest of the text
                            // is dropped.
                            int semi = text.IndexOf(';', i + 2);
                            if (semi >= 0) { i = semi + 1; }
                            else { i = text.Length; }
                            break;
                        case 'K': case 'L': case 'O': case 'k': case 'l': case 'o':
                            // These codes carry no value, so only the backslash and the code
                            // letter are removed.
                            i += 2; // toggle commands: strip code char only
                            break;
                        case 'A':
                            // \A takes a one-digit value when one is present: "\A1" removes three
                            // characters, while a bare "\A" removes two.
                            i += (i + 2 < text.Length && char.IsDigit(text[i + 2])) ? 3 : 2;
                            break;
                        case 'S': // stacking/fraction: keep numerator, discard rest
                            int semi2 = text.IndexOf(';', i + 2);
                            if (semi2 >= 0)
                            {
                                // Only the part before the first "/", "^" or "#" is kept, so
                                // "\S1/2;" becomes "1".
                                string stackContent = text.Substring(i + 2, semi2 - (i + 2));
                                int delimIdx = stackContent.IndexOfAny(new[] { '/', '^', '#' });
                                sb.Append(delimIdx >= 0 ? stackContent.Substring(0, delimIdx) : stackContent);
                                i = semi2 + 1;
                            }
                            else { i += 2; }
                            break;
                        // Escaped backslashes and braces are kept as literal characters.
                        case '\\': sb.Append('\\'); i += 2; break;
                        case '{': sb.Append('{'); i += 2; break;
                        case '}': sb.Append('}'); i += 2; break;
                        // An unknown code drops only the backslash, and the following character is
                        // kept on the next pass, so "\X" leaves "X".
                        default: i++; break;
                    }
                }
                else { i++; }
            }
            else if (text[i] == '{' || text[i] == '}') { i++; }
            else { sb.Append(text[i]); i++; }
        }
        return sb.ToString();
    }

    /// <summary>
    /// Maps common DXF font/style names to .NET font family names.
    /// </summary>
    private static string MapDxfFont(string dxfFontName)
    {
        // Null or empty names and the listed style names map to Arial, and matching ignores case.
        if (string.IsNullOrEmpty(dxfFontName)) return "Arial";
        switch (dxfFontName.ToUpperInvariant())
        {
            case "STANDARD":
            case "SIMPLEX":
            case "ROMANS":
            case "TXT":
                return "Arial";
            case "ARIAL": return "Arial";
            case "ROMANC":
            case "ROMAND":
            case "TIMES NEW ROMAN": return "Times New Roman";
            case "COURIER":
            case "MONOTXT": return "Courier New";
            // Any other name is passed through unchanged, and FinalizeTextEntity falls back to the
            // default typeface if Skia cannot create it.
            default: return dxfFontName;
        }
    }

    #region Supporting structures

    // Entity definition inside a DXF block; stores entity geometry from BLOCKS section
    class BlockEntityDef
    {
        /// <summary>
        /// FinalizeInsertEntity switches on this string, and only types it lists are ever drawn.
        /// </summary>
        public string Type;
        // LINE / SOLID / TRACE corner points
        public float X1, Y1, X2, Y2, X3, Y3, X4, Y4;
        /// <summary>
        /// CIRCLE, ARC and ELLIPSE share these fields for the center. Radius is used only by CIRCLE
        /// and ARC.
        /// </summary>
        public float Cx, Cy, Radius;
        // ARC parameters
        public float StartAngle, EndAngle;
        // ELLIPSE parameters
        public float MajorX, MajorY, Ratio, StartParam, EndParam;
        // LWPOLYLINE vertices
        public List<PointF> Vertices;
        /// <summary>
        /// Bulges[i] is the bulge from Vertices[i] to the next vertex. LastBulge stays 0 for block
        /// polylines.
        /// </summary>
        public List<float> Bulges;
        public bool Closed;
        public float LastBulge;
        // INSERT entity (nested reference)
        public string BlockName;      // Nested block name
        public float InsertX, InsertY;
        /// <summary>
        /// These defaults describe a plain 1 x 1 insert at unit scale with no rotation.
        /// </summary>
        public float ScaleX = 1.0f, ScaleY = 1.0f; // Non-uniform scale
        // Rotation
        public float Rotation = 0;
        // MInsert array
        public int ColCount = 1, RowCount = 1;
        public float ColSpacing = 0, RowSpacing = 0;
    }

    // Block definition for DXF BLOCKS section; contains entity definitions and xref path
    class BlockDef
    {
        /// <summary>
        /// The base point in raw block units. TransformBlockX/Y subtract it from every block point
        /// before scaling.
        /// </summary>
        public float BaseX = 0, BaseY = 0;
        /// <summary>
        /// Non-empty only for blocks whose header has a non-blank group 1.
        /// ExpandUnreferencedXrefBlocks uses it to choose the blocks it expands.
        /// </summary>
        public string XrefPath;
        /// <summary>
        /// Filled in file order, which is also the order in which FinalizeInsertEntity adds the
        /// resulting paths.
        /// </summary>
        public List<BlockEntityDef> Entities = new List<BlockEntityDef>();
    }

    #endregion

    /// <summary>
    /// ASCII bytes of the 18-character signature that IsBinaryDxf compares against. The bytes that
    /// follow it in a binary file are not part of it.
    /// </summary>
    static readonly byte[] BinaryDxfSignature = System.Text.Encoding.ASCII.GetBytes("AutoCAD Binary DXF");
}
