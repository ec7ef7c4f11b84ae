/*
 * Drives the drawing form through ControlTests' scripts and control operations, then checks what
 * plotting writes, along with labels, colours, order ids and undo steps. Each ProductionTests
 * instance points RAW_PRINTER_QUEUE at its own directory in the constructor, and Jobs reads the
 * queued files back in the order they were written. RunAsync pumps window messages until the
 * control reports that an asynchronous operation has ended. Printer builds PrinterSettings by
 * writing the private name field. The Mimaki test sits in its own non-parallel collection because
 * it sets process-wide environment variables.
 */
using System;
using System.Collections;
using Color = System.Drawing.Color;
using RectangleF = System.Drawing.RectangleF;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DAP;
using PartsDesignControl;
using PartsDesignControl.IO;
using Xunit;
using static DAP.Tests.ControlTests;

namespace DAP.Tests
{
    /// <summary>
    /// Plotting, headlight production and labels, driven as the example drives the control: plots reach the RAW
    /// printer queue stand-in (one file a job in RAW_PRINTER_QUEUE) or the Mimaki stand-in.
    /// </summary>
    [Collection(Window)]
    public class ProductionTests
    {
        /// <summary>
        /// The second rectangle spans x 4 to 5 and y 1 to 3, so it is 1 inch wide and 2 inches
        /// high.
        /// </summary>
        private const string TwoRectangles = Rectangle + "\ntool Draw Rectangle\nmouse down 4 1\nmouse move 5 3\nmouse up 5 3";

        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own queue name and
        /// never reads another test's jobs.
        /// </summary>
        private readonly string mQueue = Path.Combine(Path.GetTempPath(), "raw-queue-" + Guid.NewGuid().ToString("N"));

        public ProductionTests()
        {
            // The variable is process-wide and must be set before Open, so that this test's plots
            // land in mQueue.
            Environment.SetEnvironmentVariable("RAW_PRINTER_QUEUE", mQueue);
        }

        /// <summary>The jobs queued so far, by file name, ETX shown as |.</summary>
        private string[] Jobs()
        {
            // Ordering by path length keeps jobs in the order they were written: "Flatbed 1 -
            // DAP.prn" comes before "Flatbed 1 - DAP (2).prn", whereas a plain sort would put '('
            // ahead of '.'.
            return Directory.GetFiles(mQueue).OrderBy(f => f.Length).ThenBy(f => f).Select(f => Path.GetFileName(f) + ": " + File.ReadAllText(f).Replace('\x03', '|')).ToArray();
        }

        private static PrinterSettings Printer(string name)
        {
            PrinterSettings settings = new PrinterSettings();
            // Mono's setter looks the name up among the CUPS printers, and there are none here.
            typeof(PrinterSettings).GetField("printer_name", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(settings, name);
            return settings;
        }

        /// <summary>ExecuteAsync on the control, the window running until the operation has ended; its error is thrown.</summary>
        private static void RunAsync(DrawingForm form, string operation, params object[] args)
        {
            PartsDesignControl.PartsDesignControl control = form.GetDesignControl();
            bool ended = false;
            string error = null;
            // The |= latches: once the warning is hidden, a later event cannot reset ended.
            control.LongRunningProcessWarningDisplay += (sender, e) => ended |= !e.Display;
            // Only the last message is kept, and any message fails the test after the wait.
            control.UserNotified += (sender, e) => error = e.Message;
            control.ExecuteAsync(operation, args);
            // DoEvents lets queued window messages run, so the events above can fire while this
            // method waits. The 10 ms sleep stops the loop from spinning.
            while (!ended)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            Assert.Null(error);
        }

        /// <summary>
        /// HPGL uses 1016 units an inch and GPGL 254, both with a margin of about 0.2 inch: 2235 −
        /// 203 = 2032 = 2 × 1016 and 559 − 51 = 508 = 2 × 254. The tint variants trace the outline
        /// in a different order, and the GPGL strings end each command with ETX, shown as |.
        /// </summary>
        [Theory]
        [InlineData("HPGLRollPlotter", "IN;PU203,203;PD2235,203;PD2235,1219;PD203,1219;PD203,203;SP0;IN;")]
        [InlineData("HPGLTintRollPlotter", "IN;PU2235,1219;PD203,1219;PD203,203;PU2235,1219;PD2235,203;PD203,203;SP0;IN;")]
        [InlineData("GPGLRollPlotter", "M51,51|D559,51|D559,305|D51,305|D51,51|")]
        [InlineData("GPGLTintRollPlotter", "M51,51|D559,51|D559,305|M51,51|D51,305|D559,305|")]
        public void PlotAllSendsTheOutlinesToThePrinterQueue(string plotter, string commands)
        {
            using (DrawingForm form = Open(Rectangle))
            {
                // The false asks for every outline rather than the selection, and Wait blocks
                // until the job file is written.
                form.GetDesignControl().PlotAsync(plotter, "Plotter 1", false).Wait();
                Assert.Equal(new[] { "Plotter 1 - DAP.prn: " + commands }, Jobs());
            }
        }

        [Fact]
        public void ScriptLinesPlotNestAndGiveTheToolItsSideInputs()
        {
            using (DrawingForm form = Open(TwoRectangles, "plot all HPGL1000 | Plotter 1", "nest Quick Nest | 10 | 8 | 0.5 | 0.125"))
            {
                // HPGL1000 uses 1000 units an inch and plots from the drawing's corner. The second
                // rectangle's x of 4 therefore becomes (4 − 1 + 0.2) × 1000 = 3200.
                Assert.Equal(new[] { "Plotter 1 - DAP.prn: IN;PU200,200;PD2200,200;PD2200,1200;PD200,1200;PD200,200;PU3200,200;PD4200,200;PD4200,2200;PD3200,2200;PD3200,200;SP0;IN;" }, Jobs());
                // The plot ran before the nest, and the nest moved both rectangles to y = 0.5.
                Assert.Equal(new[] { 0.5f, 0.5f }, Entities(form).Select(e => e.GetBoundingRectangle().Y));
                // Undo reverts the nest, and the click at (4.5, 2) selects the second rectangle
                // before Visor Cut Down takes its inputs.
                Run(form, "undo", "UnSelect All", "tool New Pointer", "mouse down 4.5 2", "mouse up 4.5 2",
                    "tool Visor Cut Down", "input Initialize", "input IsCurved | bool false", "input SetCutDownSize | float 0.5", "input Accept");
                AssertBounds(1, 1, 2, 1, Entities(form)[0].GetBoundingRectangle());
                // A cut-down of 0.5 leaves y at 1 and reduces the height from 2 to 1.5.
                AssertBounds(4, 1, 1, 1.5f, Entities(form)[1].GetBoundingRectangle());
            }
        }

        [Fact]
        public void PlotSelectedPlotsTheSelectionFromItsCorner()
        {
            using (DrawingForm form = Open(TwoRectangles, "tool New Pointer", "mouse down 4.5 2", "mouse up 4.5 2"))
            {
                form.GetDesignControl().PlotAsync("HPGL1000", "Plotter 1", true).Wait();
                // Only the selection is plotted, measured from its own corner, so x starts at 200
                // rather than the 3200 seen when plotting everything.
                Assert.Equal(new[] { "Plotter 1 - DAP.prn: IN;PU200,200;PD1200,200;PD1200,2200;PD200,2200;PD200,200;SP0;IN;" }, Jobs());
                // An unrecognised plotter name throws ArgumentException.
                Assert.Throws<ArgumentException>(() => form.GetDesignControl().PlotAsync("Plotter", "Plotter 1", true).Wait());
            }
        }

        [Fact]
        public void CurvesAreCutAsLinesAlongTheCurve()
        {
            using (DrawingForm form = Open("tool Draw Ellipse", "mouse down 4 1.5", "mouse move 6 3", "mouse up 6 3"))
            {
                form.GetDesignControl().PlotAsync("HPGLRollPlotter", "Plotter 1", false).Wait();
                // The ellipse drawn from (4, 1.5) to (6, 3) is 2 by 1.5 inches.
                RectangleF b = Entities(form).Single().GetBoundingRectangle(true);
                string[] lines = File.ReadAllText(Directory.GetFiles(mQueue).Single()).Split(';').Where(c => c.StartsWith("PD")).ToArray();
                Assert.True(lines.Length > 16);
                // Each pen-down point is converted back to inches without the margin and must
                // satisfy (x − a)²/a² + (y − b)²/b² = 1 to two decimals. With a = 1 and b = 0.75,
                // the point (2, 0.75) gives 1 + 0 = 1.
                foreach (float[] p in lines.Select(c => c.Substring(2).Split(',').Select(n => float.Parse(n) / 1016 - 0.2f).ToArray()))
                    Assert.Equal(1, Math.Pow((p[0] - b.Width / 2) / (b.Width / 2), 2) + Math.Pow((p[1] - b.Height / 2) / (b.Height / 2), 2), 2);
            }
        }

        [Fact]
        public void PlotByOrderIdPlotsWhatIsNotPlottedYetAndOrdersAskedForAgain()
        {
            // The click at (2, 1.5) selects the first rectangle, which then gets order 7.
            using (DrawingForm form = Open(TwoRectangles, "tool New Pointer", "mouse down 2 1.5", "mouse up 2 1.5", "Associate OrderId With Selection | uint 7"))
            {
                RunAsync(form, "Plot By Order ID", Printer("Flatbed 1"), new ArrayList(), false);
                ArrayList toPlot = new ArrayList(), plotted = new ArrayList();
                form.GetDesignControl().Execute("Get Order Id List", toPlot, plotted);
                // After the plot, order 7 moves into the plotted list.
                Assert.Equal(new object[] { 7u }, plotted.ToArray());
                Run(form, "Apply Attributes");
                Assert.Equal(Color.DarkSeaGreen, form.GetDesignControl().GetColorizer().GetColor(Entities(form)[1].GetSelectionItem()));

                // The plotted part of order 7 again, with its mirror image beside it; then it is to be plotted again.
                RunAsync(form, "Plot By Order ID", Printer("Flatbed 1"), plotted, true, true);
                Run(form, "Reset Plot Status");
                // These are the low two bits of AppByte3 for each entity.
                Assert.Equal(new[] { 0, 2 }, Entities(form).Select(e => e.AppByte3 & 3));
                Assert.Equal(new[] {
                    "Flatbed 1 - DAP.prn: M0,0|D508,0|D508,254|D0,254|D0,0|M762,0|D1016,0|D1016,508|D762,508|D762,0|H|",
                    "Flatbed 1 - DAP (2).prn: M0,0|D508,0|D508,254|D0,254|D0,0|M1270,0|D762,0|D762,254|D1270,254|D1270,0|H|" }, Jobs());
            }
        }

        [Fact]
        public void FlatbedAlignmentTestDrawsTheSelectionWithThePen()
        {
            using (DrawingForm form = Open(TwoRectangles, "Select All"))
            {
                RunAsync(form, "Flatbed Plot Alignment Test", Printer("Flatbed 1"));
                // The output matches the order-id plot of the same outlines, except for the
                // leading J1.
                Assert.Equal(new[] { "Flatbed 1 - DAP.prn: J1|M0,0|D508,0|D508,254|D0,254|D0,0|M762,0|D1016,0|D1016,508|D762,508|D762,0|H|" }, Jobs());
            }
        }

        [Fact]
        public void OrderIdsAreAssociatedListedAndSelected()
        {
            using (DrawingForm form = Open(TwoRectangles, "tool New Pointer", "mouse down 2 1.5", "mouse up 2 1.5", "Associate OrderId With Selection | uint 300000",
                "UnSelect All", "mouse down 4.5 2", "mouse up 4.5 2", "Associate OrderId With Selection | uint 7"))
            {
                ArrayList toPlot = new ArrayList(), plotted = new ArrayList();
                form.GetDesignControl().Execute("Get Order Id List", toPlot, plotted);
                // The list is in ascending order, 7 before 300000, not in the order the ids were
                // associated.
                Assert.Equal(new object[] { 7u, 300000u }, toPlot.ToArray());
                Assert.Empty(plotted);

                Run(form, "Select By Order ID | uint 300000");
                Assert.Equal(Entities(form)[0], form.GetDesignControl().GetDrawing().GetSelection().Single().GetItem());
                Run(form, "UnSelect All");
                // With nothing selected, associating an order id throws a plain Exception.
                Assert.Equal("No selection available", Assert.Throws<Exception>(() => form.GetDesignControl().Execute("Associate OrderId With Selection", 5u)).Message);
            }
        }

        [Fact]
        public void PartNumbersAreStoredAndLabelledInBothForms()
        {
            using (DrawingForm form = Open(Rectangle, "Select All", "Process Part Number | string h12345ab-1", "Create Headlight Label Generators"))
            {
                Entity e = Entities(form).Single();
                // The leading h is dropped and the rest upper-cased, then ":1/1" is appended.
                Assert.Equal("12345AB-1:1/1", form.GetDesignControl().GetDrawing().GetLabel(e));
                // JA is suffix 261: its bit 8 is kept.
                Run(form, "Process Part Number | string h12345ja");
                Assert.Equal("12345JA:1/1", form.GetDesignControl().GetDrawing().GetLabel(e));
                // A twelve-digit number with no leading h is kept as given.
                Run(form, "Process Part Number | string 123456789012");
                Assert.Equal("123456789012:1/1", form.GetDesignControl().GetDrawing().GetLabel(e));
            }
        }

        [Fact]
        public void HeadlightLabelsShowCoverageOrderPartCountAndDefectSize()
        {
            using (DrawingForm form = Open(TwoRectangles, "tool New Pointer", "mouse down 2 1.5", "mouse up 2 1.5",
                "Associate OrderId With Selection | uint 7", "Process Part Number | string H12345A", "Create Headlight Label Generators"))
            {
                Drawing drawing = form.GetDesignControl().GetDrawing();
                form.GetDesignControl().SetCoverages(new[] { new Coverage(3, "Hood", "HD") });
                Entities(form)[0].CoverageId = 3;
                // The first label is the short coverage name, the order id, a newline and the part
                // number. The second rectangle has none of these, so its label is its size.
                Assert.Equal(new[] { "HD 7\n12345A:1/1", "(w=1in.,h=2in.)" }, Entities(form).Select(drawing.GetLabel));

                Run(form, "Create Headlight Label Generators | string use full coverages", "Set Drawing Mode | DrawingModes DisplayCoverageLabels | bool true");
                // After both lines the full coverage name is shown, and the second label gains a
                // "Part 2" prefix.
                Assert.Equal(new[] { "Hood 7\n12345A:1/1", "Part 2 (w=1in.,h=2in.)" }, Entities(form).Select(drawing.GetLabel));
            }
        }

        [Fact]
        public void SheetAndDefectsAreMarkedAndColoured()
        {
            using (DrawingForm form = Open("Show Sheet Size | float 10 | float 20", "tool Draw Defective Rectangle", "mouse down 1 1", "mouse move 3 2", "mouse up 3 2",
                "tool Draw Defective Ellipse", "mouse down 4 1", "mouse move 6 3", "mouse up 6 3", "UnSelect All"))
            {
                Colorizer colours = form.GetDesignControl().GetColorizer();
                Entity sheet = Entities(form).Single(e => e.AppByte3 == 3);
                // The sheet size is given as 10 then 20, and the sheet comes out 20 wide and 10
                // high.
                AssertBounds(0, 0, 20, 10, sheet.GetBoundingRectangle());
                Assert.Equal(Color.OrangeRed, colours.GetColor(sheet.GetSelectionItem()));
                // AppByte3 is 3 for the sheet and 1 for each defective shape.
                Assert.Equal(2, Entities(form).Count(e => e.AppByte3 == 1 && colours.GetColor(e.GetSelectionItem()) == Color.GreenYellow));
            }
        }

        [Fact]
        public void ColourKeysAreAppliedAndRemoved()
        {
            using (DrawingForm form = Open(Rectangle, "Select All", "Apply Color | string DEFECTIVE", "UnSelect All"))
            {
                SelectionItem item = Entities(form).Single().GetSelectionItem();
                Assert.Equal(Color.GreenYellow, form.GetDesignControl().GetColorizer().GetColor(item));
                Run(form, "Select All", "Remove Color | string DEFECTIVE", "UnSelect All");
                // Removing the key returns the colour to Black.
                Assert.Equal(Color.Black, form.GetDesignControl().GetColorizer().GetColor(item));
            }
        }

        [Fact]
        public void MirrorSelectionAddsTheMirroredCopyBeside()
        {
            using (DrawingForm form = Open(Rectangle, "Select All", "Mirror Selection"))
            {
                // The original spans x 1 to 3, and the copy is placed at x 4 with the same size.
                AssertBounds(4, 1, 2, 1, Entities(form).Single(e => e.GetBoundingRectangle().X > 3).GetBoundingRectangle());
                Run(form, "undo");
                Assert.Single(Entities(form));
            }
        }

        [Fact]
        public void SampleProductionFillsTheSheetInOneUndoStep()
        {
            using (DrawingForm form = Open(Rectangle))
            {
                // The XPL bytes written here become the data argument of Sample Production, along
                // with 5 and 3.
                ByteBucket xpl = new ByteBucket();
                form.GetDesignControl().Execute("Write XPL Array", xpl);
                form.GetDesignControl().Execute("Sample Production", xpl.Data, 5f, 3f);
                // Six copies fill two columns of three at x 0.197 and 2.394, beside the original
                // at x 1. The column step of 2.197 is the 2-inch width plus a 0.197 gap.
                Assert.Equal(new[] { 0.197f, 0.197f, 0.197f, 1f, 2.394f, 2.394f, 2.394f }, Entities(form).Select(e => (float)Math.Round(e.GetBoundingRectangle().X, 3)).OrderBy(x => x));
                // One undo removes all six copies.
                Run(form, "undo");
                Assert.Single(Entities(form));
            }
        }

        [Fact]
        public void EndBatchUndoClosesTheBatchAFailedOperationLeftOpen()
        {
            using (DrawingForm form = Open())
            {
                // Null data throws ArgumentNullException, which the test name says leaves an undo
                // batch open.
                Assert.Throws<ArgumentNullException>(() => form.GetDesignControl().Execute("Sample Production", null, 5f, 3f));
                // After End Batch Undo, the undo removes only the rectangle drawn after it, so one
                // entity is left.
                Run(form, Rectangle, "End Batch Undo", "tool Draw Rectangle", "mouse down 4 1", "mouse move 5 3", "mouse up 5 3", "undo");
                Assert.Single(Entities(form));
            }
        }
    }

    /// <summary>
    /// DisableParallelization keeps this collection from running alongside other tests while it
    /// changes the process-wide MIMAKI variables.
    /// </summary>
    [CollectionDefinition("Mimaki", DisableParallelization = true)]
    public class MimakiCollection
    {
    }

    [Collection("Mimaki")]
    public class MimakiPlotTests
    {
        [Fact]
        public void PlotAllWithTheMGLPlotterReachesTheMimaki()
        {
            string output = Path.Combine(Path.GetTempPath(), "mimaki-" + Guid.NewGuid().ToString("N") + ".txt");
            Environment.SetEnvironmentVariable("MIMAKI_DEVICES", "Mimaki CG-60SR");
            Environment.SetEnvironmentVariable("MIMAKI_OUTPUT", output);
            using (DrawingForm form = Open(Rectangle))
            {
                form.GetDesignControl().PlotAsync("MGLPlotter", "Mimaki CG-60SR", false).Wait();
                // Each output line is the device name, a tab and the commands, which match the
                // HPGLRollPlotter output.
                Assert.Equal(new[] { "Mimaki CG-60SR\tIN;PU203,203;PD2235,203;PD2235,1219;PD203,1219;PD203,203;SP0;IN;" }, File.ReadAllLines(output));
                Environment.SetEnvironmentVariable("MIMAKI_DEVICES", "Mimaki CG-60SR|Mimaki CG-130");
                // With two devices listed, "Mimaki2" selects the second device, so the second line
                // starts with its name.
                form.GetDesignControl().PlotAsync("MGLPlotter", "Mimaki2", false).Wait();
                Assert.StartsWith("Mimaki CG-130\t", File.ReadAllLines(output)[1]);
            }
        }
    }
}
