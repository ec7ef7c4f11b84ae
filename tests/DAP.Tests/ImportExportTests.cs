/*
 * Tests the drawing control's file operations by running them by name on windows opened through
 * the ControlTests helpers (Open, Run, Entities, AssertBounds), inside one shared test collection.
 * WriteSample writes a small input for each case, either fixed text from Samples or content chosen
 * by extension, and TempFile puts every file in a fresh directory. The import theory checks each
 * file's entity count and overall bounds in inches, then writes XPL and imports it again to check
 * that nothing is lost. The other tests cover XPL arrays across versions, nesting XPL, the
 * recovery file, DXF export under a culture that uses decimal commas, the dump text, generated
 * bitmaps, copy and paste with undo, and LoadPattern's handling of bad data.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using PartsDesignControl;
using PartsDesignControl.IO;
using PartsDesignControl.Operation.Artwork;
using Xunit;
using static DAP.Tests.ControlTests;

namespace DAP.Tests
{
    /// <summary>
    /// Files in and out of the drawing control, through its operations by name (run on the example's window).
    /// </summary>
    [Collection(Window)]
    public class ImportExportTests
    {
        /// <summary>The example's rectangle, and an ellipse (curves) from (4, 1) to (6, 2).</summary>
        private const string Shapes = ControlTests.Rectangle + "\ntool Draw Ellipse\nmouse down 4 1\nmouse move 6 2\nmouse up 6 2";

        private static string TempFile(string name)
        {
            // Each call gets its own GUID-named directory, so repeated or parallel runs never
            // share a file, while the file name is kept as given because WriteSample chooses the
            // content by name and extension.
            string dir = Path.Combine(Path.GetTempPath(), "dap-io-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, name);
        }

        private static RectangleF Bounds(IEnumerable<Entity> entities)
        {
            // The result is the union of every entity's GetBoundingRectangle(true); Aggregate
            // without a seed throws on an empty sequence, so this needs at least one entity.
            return entities.Select(e => e.GetBoundingRectangle(true)).Aggregate(RectangleF.Union);
        }

        private static void AssertNear(float[] expected, RectangleF actual, float tolerance)
        {
            // X, Y, Width and Height are each compared with the matching expected value within the
            // tolerance, and the failure message shows both rectangles.
            Assert.True(expected.Zip(new[] { actual.X, actual.Y, actual.Width, actual.Height }, (a, b) => Math.Abs(a - b) <= tolerance).All(near => near),
                $"expected {string.Join(", ", expected)}, got {actual}");
        }

        private static byte[] Pdf(string content)
        {
            // The file has four objects: catalog, page tree, one 612 × 792 page, and its content
            // stream; the stream's Length is content.Length, which equals its byte count only
            // because the text is ASCII.
            string[] objects =
            {
                "<< /Type /Catalog /Pages 2 0 R >>", "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Contents 4 0 R >>",
                $"<< /Length {content.Length} >>\nstream\n{content}\nendstream",
            };
            StringBuilder pdf = new StringBuilder("%PDF-1.4\n");
            List<int> offsets = new List<int>();
            for (int i = 0; i < objects.Length; i++)
            {
                // Each object's offset is taken before the object is appended, so it points at the
                // object's "n 0 obj" line, as the xref table requires.
                offsets.Add(pdf.Length);
                pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
            }
            int xref = pdf.Length;
            // Entry 0 of the xref is the free-list head with generation 65535, so the table has
            // one more entry than there are objects, and /Size matches that count.
            pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
            // Each offset is padded to ten digits, because the format needs fixed-width xref
            // entries.
            offsets.ForEach(o => pdf.Append($"{o:D10} 00000 n \n"));
            pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            return Encoding.ASCII.GetBytes(pdf.ToString());
        }

        /// <summary>Samples by file name (a dxf's group codes and values split at spaces).</summary>
        private static readonly Dictionary<string, string> Samples = new Dictionary<string, string>
        {
            // In millimetres: an xref block of four lines and a polyline, inserted once at (25.4, 0).
            ["block.dxf"] = "0 SECTION 2 HEADER 9 $INSUNITS 70 4 0 ENDSEC 0 SECTION 2 BLOCKS 0 BLOCK 2 X 1 x.dwg 10 0 20 0"
                + string.Concat(Enumerable.Repeat(" 0 LINE 8 0 10 0 20 0 11 0 21 25.4", 4))
                + " 0 LWPOLYLINE 8 0 90 3 70 0 10 0 20 0 10 25.4 20 0 10 25.4 20 25.4 0 ENDBLK 0 ENDSEC"
                + " 0 SECTION 2 ENTITIES 0 INSERT 8 0 2 X 10 25.4 20 0 0 ENDSEC 0 EOF",
            // In inches: an arc seen from below (extrusion 0 0 -1) and a closed POLYLINE whose last vertex bulges.
            ["mirror.dxf"] = "0 SECTION 2 HEADER 9 $INSUNITS 70 1 0 ENDSEC 0 SECTION 2 ENTITIES"
                + " 0 ARC 8 0 10 1 20 0 40 1 50 0 51 90 210 0 220 0 230 -1"
                + " 0 POLYLINE 8 0 66 1 70 1 0 VERTEX 8 0 10 0 20 0 0 VERTEX 8 0 10 2 20 0 0 VERTEX 8 0 10 2 20 2 42 1 0 SEQEND 0 ENDSEC 0 EOF",
            // A HATCH boundary whose last vertex bulges, then a seed point.
            ["hatch.dxf"] = "0 SECTION 2 HEADER 9 $INSUNITS 70 1 0 ENDSEC 0 SECTION 2 ENTITIES 0 HATCH 8 0 10 0 20 0 30 0 2 SOLID 70 1 71 0 91 1"
                + " 92 2 72 1 73 1 93 4 10 0 20 0 10 1 20 0 10 1 20 1 10 0 20 1 42 1 97 0 75 0 76 1 98 1 10 5 20 5 0 ENDSEC 0 EOF",
            // Scaled and flipped: 2 x 1 inches from (0, 1).
            ["scale.eps"] = "%!PS-Adobe-3.0 EPSF-3.0\n%%EndProlog\n0 144 translate\n2 -2 scale\n0 0 m\n72 0 l\n72 36 l\nh\nf\n%%EOF\n",
            // A line along x turning up through a 1 inch fillet.
            ["arct.eps"] = "%!PS-Adobe-3.0 EPSF-3.0\n%%EndProlog\n0 0 m\n144 0 144 144 72 arct\nS\n%%EOF\n",
        };

        /// <summary>Writes a small file of the named kind (the extension; "pdf.ai" is an Illustrator file in PDF form).</summary>
        private static void WriteSample(string file)
        {
            // Samples are found by file name alone; DXF samples are stored with spaces between
            // codes and values and are written one token per line, so no value in them may contain
            // a space.
            if (Samples.TryGetValue(Path.GetFileName(file), out string sample))
            {
                File.WriteAllText(file, file.EndsWith(".dxf") ? sample.Replace(' ', '\n') : sample);
                return;
            }
            // At 72 points to the inch this is a filled 2 × 1 inch rectangle from the origin plus
            // a stroked curve from x = 200 to 288, so the two shapes together span 4 × 1 inches.
            const string eps = "%!PS-Adobe-3.0 EPSF-3.0\n%%BoundingBox: 0 0 288 144\n%%EndProlog\n0 0 m\n144 0 l\n144 72 l\n0 72 l\nh\nf\n"
                + "200 0 m\n200 72 288 72 288 0 c\nS\n%%EOF\n";
            string name = Path.GetFileName(file);
            switch (Path.GetExtension(file))
            {
                case ".dxf":
                    // In millimetres: a line, a quarter arc, a circle, a closed polyline and a spline.
                    File.WriteAllText(file, string.Join("\n",
                        "0", "SECTION", "2", "HEADER", "9", "$INSUNITS", "70", "4", "0", "ENDSEC", "0", "SECTION", "2", "ENTITIES",
                        "0", "LINE", "8", "0", "10", "0", "20", "0", "11", "50.8", "21", "0",
                        "0", "ARC", "8", "0", "10", "0", "20", "0", "40", "25.4", "50", "0", "51", "90",
                        "0", "CIRCLE", "8", "0", "10", "100", "20", "0", "40", "12.7",
                        "0", "LWPOLYLINE", "8", "0", "90", "3", "70", "1", "10", "0", "20", "50", "10", "25.4", "20", "50", "10", "25.4", "20", "75",
                        "0", "SPLINE", "8", "0", "70", "8", "71", "3", "72", "8", "73", "4",
                        "40", "0", "40", "0", "40", "0", "40", "0", "40", "1", "40", "1", "40", "1", "40", "1",
                        "10", "0", "20", "100", "10", "10", "20", "110", "10", "20", "20", "110", "10", "30", "20", "100",
                        "0", "ENDSEC", "0", "EOF", ""));
                    break;
                case ".eps":
                    File.WriteAllText(file, eps);
                    break;
                case ".ai":
                    // Only ".ai" names starting with "pdf" get PDF bytes; any other ".ai" name
                    // gets the EPS text, so "ps.ai" is expected to import like shape.eps.
                    if (name.StartsWith("pdf"))
                        File.WriteAllBytes(file, Pdf("72 72 m 216 72 l 216 144 l 72 144 l h S"));
                    else
                        File.WriteAllText(file, eps);
                    break;
                case ".pdf":
                    // The content draws a rectangle from (72,72) to (216,144) points, which is 2 ×
                    // 1 inches at (1, 1).
                    File.WriteAllBytes(file, Pdf("72 72 m 216 72 l 216 144 l 72 144 l h S"));
                    break;
                case ".svg":
                    // 4 x 2 inches over a 400 x 200 viewBox; y runs down.
                    File.WriteAllText(file, "<svg xmlns='http://www.w3.org/2000/svg' width='4in' height='2in' viewBox='0 0 400 200'>"
                        + "<rect x='0' y='100' width='200' height='100'/><circle cx='300' cy='150' r='50'/>"
                        + "<ellipse cx='300' cy='50' rx='100' ry='50'/><line x1='0' y1='0' x2='100' y2='100'/>"
                        + "<g transform='translate(100,0)'><polygon points='0,0 100,0 100,100'/><polyline points='0,0 50,50 0,100'/></g>"
                        + "<path d='M0 100 C 20 80 40 80 60 100'/><defs><rect width='900' height='900'/></defs></svg>");
                    break;
                case ".xpl":
                    // This sample is produced by the control itself, writing the example's
                    // rectangle as XPL, and the temporary window is disposed right after.
                    Open(ControlTests.Rectangle, $"Write XPL | string {file}").Dispose();
                    break;
                default:
                    // A black 96 x 48 pixel (1 x 0.5 inch) rectangle on white, as png.
                    using (Bitmap bitmap = new Bitmap(200, 100))
                    {
                        using (Graphics g = Graphics.FromImage(bitmap))
                        {
                            g.Clear(Color.White);
                            g.FillRectangle(Brushes.Black, 24, 24, 96, 48);
                        }
                        bitmap.Save(file, ImageFormat.Png);
                    }
                    break;
            }
        }

        /// <summary>
        /// The numbers are the entity count and then x, y, width and height in inches. For
        /// shape.dxf, the circle reaches x = 100 + 12.7 mm and y = −12.7 mm, and the spline's
        /// control y values 100, 110, 110 and 100 peak at (100 + 3·110 + 3·110 + 100)/8 = 107.5 mm,
        /// which gives a height of 107.5 + 12.7 = 120.2 mm.
        /// </summary>
        [Theory]
        [InlineData("shape.dxf", 5, 0, -0.5f, 112.7f / 25.4f, 120.2f / 25.4f)]
        [InlineData("block.dxf", 5, 1, 0, 1, 1)]
        [InlineData("mirror.dxf", 2, -2, 0, 4, 2.4142f)]
        [InlineData("hatch.dxf", 1, -0.5f, 0, 1.5f, 1)]
        [InlineData("shape.eps", 2, 0, 0, 4, 1)]
        [InlineData("scale.eps", 1, 0, 1, 2, 1)]
        [InlineData("arct.eps", 1, 0, 0, 2, 1)]
        [InlineData("ps.ai", 2, 0, 0, 4, 1)]
        [InlineData("pdf.ai", 1, 1, 1, 2, 1)]
        [InlineData("shape.pdf", 1, 1, 1, 2, 1)]
        [InlineData("shape.svg", 7, 0, 0, 4, 2)]
        [InlineData("shape.xpl", 1, 1, 1, 2, 1)]
        [InlineData("shape.png", 1, 0.25f, -0.75f, 1, 0.5f)]
        public void ImportFileBringsInTheFilesShapesInInches(string name, int count, float x, float y, float width, float height)
        {
            string file = TempFile(name);
            WriteSample(file);
            using (DAP.DrawingForm form = Open())
            {
                // The operation receives the path, the extension without its dot, and a token
                // argument.
                Run(form, $"Import File | string {file} | string {Path.GetExtension(file).TrimStart('.')} | token");
                Assert.Equal(count, Entities(form).Count);
                // Traced images may lose a pixel (1/96 inch) at an edge.
                AssertNear(new[] { x, y, width, height }, Bounds(Entities(form)), 0.025f);

                // All of it comes back from Write XPL (the svg's shape of one curve and its closing line too).
                string xpl = TempFile("copy.xpl");
                // Writing XPL and importing it into a second window checks that the count and the
                // bounds survive the round trip within the same tolerance.
                Run(form, $"Write XPL | string {xpl}");
                using (DAP.DrawingForm copy = Open($"Import File | string {xpl} | string xpl | token"))
                {
                    Assert.Equal(count, Entities(copy).Count);
                    AssertNear(new[] { x, y, width, height }, Bounds(Entities(copy)), 0.025f);
                }
            }
        }

        [Fact]
        public void ImportOfAnUnknownFileTypeTellsTheUser()
        {
            using (DAP.DrawingForm form = Open())
            {
                List<string> messages = new List<string>();
                form.GetDesignControl().UserNotified += (sender, e) => messages.Add(e.Message);
                // No sample is written for this name; the test expects exactly one user message
                // and an empty drawing.
                Run(form, $"Import File | string {TempFile("shape.xyz")} | string xyz | token");
                Assert.Equal(new[] { "Invalid file type!" }, messages);
                Assert.Empty(Entities(form));
            }
        }

        /// <summary>What XPL keeps of an entity: the application values (AppVal2 and 3 from version 4), its vertices
        /// with their types, and the control points of curves (a line's are not kept).</summary>
        private static string Describe(Entity e, int version)
        {
            // AppVal2 and AppVal3 are included only for versions above 3, so lower versions are
            // compared without them.
            string values = $"{e.AppVal1} {(version > 3 ? e.AppVal2 + " " + e.AppVal3 : "")} {e.AppByte2} {e.AppByte3} {e.CoverageId} {e.IsClosed()}";
            return values + string.Concat(e.myVerticies.Cast<Vertex>().Select(v => $" | {v.Position} {v.IngressType} {v.EgressType}"
                + (v.EgressType.IsCurve ? " " + v.EgressControlPoint.Position : "")));
        }

        [Theory]
        [InlineData(2)]
        [InlineData(3)]
        [InlineData(4)]
        public void WriteXPLArrayReadsBackToTheSameEntities(int version)
        {
            using (DAP.DrawingForm source = Open(Shapes))
            using (DAP.DrawingForm copy = Open())
            {
                // Every entity gets its own increasing AppVal1, and the two windows' entities are
                // sorted by it so that source and copy can be paired in the assertion.
                uint value = 1;
                foreach (Entity e in Entities(source))
                {
                    e.AppVal1 = value++;
                    e.AppVal2 = value++;
                    e.AppVal3 = value++;
                    e.AppByte2 = 5;
                    e.AppByte3 = 6;
                    e.CoverageId = 12;
                }
                ByteBucket bucket = new ByteBucket();
                // The version is passed as an extra argument to the writer, while the reader
                // receives the bytes and a true flag.
                source.GetDesignControl().Execute("Write XPL Array", bucket, version);
                copy.GetDesignControl().Execute("Read XPL Array", bucket.Data, true);
                Assert.Equal(Entities(source).OrderBy(e => e.AppVal1).Select(e => Describe(e, version)),
                    Entities(copy).OrderBy(e => e.AppVal1).Select(e => Describe(e, version)));
            }
        }

        [Fact]
        public void WriteNestingXPLAddsTheUniqueIdOfEachEntitysGroup()
        {
            string file = TempFile("nesting.xpl");
            using (DAP.DrawingForm form = Open(Shapes, "Select All", "Group"))
            {
                PartsDesignControl.PartsDesignControl control = form.GetDesignControl();
                // The group's UniqueId is set to 9 so that the value can be found at a known
                // offset in the nesting output.
                control.GetDrawing().DrawingItems.OfType<Group>().Single().UniqueId = 9;
                ByteBucket plain = new ByteBucket(), nesting = new ByteBucket();
                control.Execute("Write XPL Array", plain);
                control.Execute("Write Nesting XPL Array", nesting);
                Run(form, $"Write Nesting XPL | string {file}");
                Assert.Equal(plain.Data.Length + 2 * 4, nesting.Data.Length);
                // The file written by Write Nesting XPL is expected to be exactly as long as the
                // array written by Write Nesting XPL Array.
                Assert.Equal(nesting.Data.Length, File.ReadAllBytes(file).Length);
                // Version 3: header 4 bytes, group start 2, item start 2, kind 2, AppVal1 4, z-order 2, flag and AppBytes 4.
                Assert.Equal(9, BitConverter.ToInt32(nesting.Data, 20));
            }
        }

        [Fact]
        public void SaveRecoveryFileWritesTheXPLEncrypted()
        {
            string file = TempFile("recovery.bin");
            using (DAP.DrawingForm form = Open(Shapes))
            {
                ByteBucket xpl = new ByteBucket();
                form.GetDesignControl().Execute("Write XPL Array", xpl);
                Run(form, $"Save Recovery File | string {file}");
                byte[] saved = File.ReadAllBytes(file);
                // Each 58 bytes of XPL become one 128-byte block of the 1024-bit RSA key.
                Assert.Equal((xpl.Data.Length + 57) / 58 * 128, saved.Length);
                // The first 64 saved bytes must differ from the plain XPL, so the file cannot
                // simply be the XPL copied as it is.
                Assert.False(saved.Take(64).SequenceEqual(xpl.Data.Take(64)));
            }
        }

        [Fact]
        public void WriteToEPSWritesDXFThatImportsBack()
        {
            string file = TempFile("shapes.dxf");
            using (DAP.DrawingForm form = Open(Shapes))
            using (DAP.DrawingForm back = Open())
            {
                RectangleF bounds = Bounds(Entities(form));
                // The culture is saved and put back in finally, so later tests on this thread
                // still run under the original culture even if the write throws.
                CultureInfo culture = CultureInfo.CurrentCulture;
                try
                {
                    // Decimal commas must not reach the file.
                    CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                    Run(form, $"Write To EPS | string {file}");
                }
                finally
                {
                    CultureInfo.CurrentCulture = culture;
                }
                // Carriage returns are removed first, so the check passes with either line ending.
                Assert.StartsWith("  0\nSECTION\n  2\nENTITIES\n  0\nPOLYLINE", File.ReadAllText(file).Replace("\r", ""));
                Run(back, $"Import File | string {file} | string dxf | token");
                AssertNear(new[] { bounds.X, bounds.Y, bounds.Width, bounds.Height }, Bounds(Entities(back)), 0.001f);
                // The rectangle and the ellipse's four curves: no stray curve from the first vertex back to itself.
                Assert.Equal(5, Entities(back).Count);
            }
        }

        [Fact]
        public void DumpDescribesTheOpenItems()
        {
            string file = TempFile("dump.txt");
            using (DAP.DrawingForm form = Open(ControlTests.Rectangle, "Select All"))
            {
                Run(form, $"Dump | string {file}");
                string dump = File.ReadAllText(file);
                Assert.Contains("Drawing Item:", dump);
                // Each vertex position must appear in the dump as "Pos: " followed by the
                // Position's own text form.
                Assert.All(Entities(form).Single().myVerticies.Cast<Vertex>(), v => Assert.Contains($"Pos: {v.Position}", dump));
            }
        }

        [Fact]
        public void GenerateImageDrawsTheDrawingIntoABitmap()
        {
            using (DAP.DrawingForm form = Open(ControlTests.Rectangle))
            using (MemoryStream stream = new MemoryStream())
            {
                ImageSpecification spec = new ImageSpecification { Width = 200, Height = 100, MaintainAspectRatio = true, Center = true };
                form.GetDesignControl().Execute("Generate Image", stream, spec);
                using (Bitmap image = new Bitmap(new MemoryStream(stream.ToArray())))
                {
                    // The 2 x 1 inch rectangle fills the width: its sides near the left and right edges, white between.
                    Assert.Equal(new Size(200, 100), image.Size);
                    // Only the middle row is sampled, where the rectangle's two vertical sides are
                    // the only dark pixels.
                    Color[] middleRow = Enumerable.Range(0, image.Width).Select(x => image.GetPixel(x, image.Height / 2)).ToArray();
                    // The sides must fall within the first four and the last four pixels, and
                    // pixels 10 through 189 must be pure white.
                    Assert.True(middleRow.Take(4).Any(c => c.R < 128) && middleRow.Skip(196).Any(c => c.R < 128));
                    Assert.All(middleRow.Skip(10).Take(180), c => Assert.Equal(Color.White.ToArgb(), c.ToArgb()));
                }

                // Centred on a 4 x 2 inch sheet in a bitmap sized from the drawing (202 x 104): the sides at a quarter and three quarters.
                stream.SetLength(0);
                form.GetDesignControl().Execute("Generate Image", stream, new ImageSpecification { MaintainAspectRatio = true, Center = true, MaterialWidth = 4, MaterialHeight = 2 });
                using (Bitmap image = new Bitmap(new MemoryStream(stream.ToArray())))
                {
                    bool[] dark = Enumerable.Range(0, image.Width).Select(x => image.GetPixel(x, image.Height / 2).R < 128).ToArray();
                    // The rectangle spans x 1..3 on the 4-inch sheet, so its sides are searched
                    // for in pixels 45–56 and 145–156.
                    Assert.True(dark.Skip(45).Take(12).Any(d => d) && dark.Skip(145).Take(12).Any(d => d));
                }
            }
        }

        [Fact]
        public void CopyAndPasteAddACopyOfTheSelection()
        {
            using (DAP.DrawingForm form = Open(ControlTests.Rectangle, "Select All", "Copy", "Paste"))
            {
                List<Entity> entities = Entities(form);
                // Copy and Paste give two distinct entities with the same bounds, and one undo
                // removes only the pasted copy.
                Assert.Equal(2, entities.Count);
                Assert.NotSame(entities[0], entities[1]);
                Assert.Equal(entities[0].GetBoundingRectangle(), entities[1].GetBoundingRectangle());
                Run(form, "undo");
                Assert.Single(Entities(form));
            }
        }

        [Fact]
        public void LoadPatternReadsXPLIntoTheWindow()
        {
            // The source window is disposed right after writing, and the bytes stay in the bucket
            // for the loads below.
            ByteBucket xpl = new ByteBucket();
            using (DAP.DrawingForm source = Open(ControlTests.Rectangle))
                source.GetDesignControl().Execute("Write XPL Array", xpl);
            using (DAP.DrawingForm form = new DAP.DrawingForm())
            {
                // A good load returns true and sets the window title to the given name.
                Assert.True(form.LoadPattern(xpl.Data, "Hood"));
                Assert.Equal("Hood", form.Text);
                AssertBounds(1, 1, 2, 1, Entities(form).Single().GetBoundingRectangle());
                // Not XPL, cut short, a newer version than the reader knows.
                Assert.False(form.LoadPattern(new byte[] { 1, 2, 3 }, "Broken"));
                Assert.False(form.LoadPattern(xpl.Data.Take(20).ToArray(), "Broken"));
                // This writes into the same buffer that loaded successfully above, so it has to
                // come after that load.
                xpl.Data[2] = 5;
                Assert.False(form.LoadPattern(xpl.Data, "Broken"));
                // Every failed load leaves the earlier title and the single entity in place.
                Assert.Equal("Hood", form.Text);
                Assert.Single(Entities(form));
            }
        }
    }
}
