/*
 * Drives a shown DrawingForm with script lines through ScriptRunner, then reads back its control's
 * drawing, tools and events. Open creates and shows the form and passes the lines to Run, which
 * splits each string at newlines so that one constant such as Rectangle can carry a whole mouse
 * gesture. Entities and AssertBounds read the results, and other window test classes import these
 * static helpers. Each test opens its own form inside a using block so the window is disposed. The
 * tests cover tool switching, undo, operation errors, async runs, events and the full example
 * script.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using DrawingScript;
using PartsDesignControl;
using Xunit;

namespace DAP.Tests
{
    /// <summary>
    /// The drawing control's jobs, driven as the start program (examples/DrawingScript) drives them: a DrawingForm
    /// shown, script lines run on its control by ScriptRunner (format: README, "The drawing control").
    /// </summary>
    [Collection(Window)]
    public class ControlTests
    {
        /// <summary>Test classes that open windows share this collection: they run one at a time.</summary>
        public const string Window = "window";

        /// <summary>A 2 x 1 inch rectangle from (1, 1) to (3, 2), drawn with the mouse; the tool stays "Draw Rectangle".</summary>
        public const string Rectangle = "tool Draw Rectangle\nmouse down 1 1\nmouse move 3 2\nmouse up 3 2";

        /// <summary>
        /// Opens a drawing window as the example does and runs <paramref name="lines"/> on it (a line may hold
        /// several, split at \n). More lines: ScriptRunner.Run(form, ...). Dispose the form at the end.
        /// </summary>
        public static DrawingForm Open(params string[] lines)
        {
            DrawingForm form = new DrawingForm();
            form.Show();
            Run(form, lines);
            return form;
        }

        public static void Run(DrawingForm form, params string[] lines)
        {
            // SelectMany flattens every argument into one sequence in order. For example,
            // Open(Rectangle, "undo") runs five lines: the four lines of Rectangle, then undo.
            ScriptRunner.Run(form, lines.SelectMany(l => l.Split('\n')));
        }

        /// <summary>The drawing's entities, front to back.</summary>
        public static List<Entity> Entities(DrawingForm form)
        {
            // ToList takes a snapshot, so a list returned before a job keeps the old order and
            // members. Tests such as AutoZOrderPutsSmallerShapesInFront rely on this when they
            // compare an earlier list with a later call.
            return form.GetDesignControl().GetDrawing().DrawingItems.OfType<Entity>().ToList();
        }

        /// <summary>Bounds compared to a thousandth (mouse points pass through whole pixels).</summary>
        public static void AssertBounds(float x, float y, float width, float height, RectangleF actual)
        {
            // All four values are compared as one array, so a failure reports every number at
            // once. With Near, 1.0004 matches 1 but 1.002 does not.
            Assert.Equal(new[] { x, y, width, height }, new[] { actual.X, actual.Y, actual.Width, actual.Height }, new Near());
        }

        private sealed class Near : IEqualityComparer<float>
        {
            public bool Equals(float a, float b) => Math.Abs(a - b) < 0.001f;
            /// <summary>
            /// A tolerance can't give consistent hashes, so every value hashes alike and any
            /// hash-based comparison falls through to Equals.
            /// </summary>
            public int GetHashCode(float f) => 0;
        }

        [Fact]
        public void PointerSelectsAndDragsWhatTheRectangleToolDrew()
        {
            // The click at (2, 1.5) is the rectangle's centre, so New Pointer selects the
            // rectangle just drawn.
            using (DrawingForm form = Open(Rectangle, "tool New Pointer", "mouse down 2 1.5", "mouse up 2 1.5"))
            {
                Entity e = Entities(form).Single();
                AssertBounds(1, 1, 2, 1, e.GetBoundingRectangle());
                Assert.True(form.GetDesignControl().GetDrawing().GetSelection().Contains(e.GetSelectionItem()));

                // The drag from (2, 1.5) to (3, 2.5) is an offset of (1, 1). The corner moves from
                // (1, 1) to (2, 2), the size stays 2 x 1, and one undo returns the whole move.
                Run(form, "mouse down 2 1.5", "mouse move 3 2.5", "mouse up 3 2.5");
                AssertBounds(2, 2, 2, 1, e.GetBoundingRectangle());
                Run(form, "undo");
                AssertBounds(1, 1, 2, 1, e.GetBoundingRectangle());
            }
        }

        [Fact]
        public void OperationsRunByNameAndUndo()
        {
            using (DrawingForm form = Open(Rectangle, "Select All", "Rotate | float 90"))
            {
                // Rotate by 90 turns the rectangle about its centre (2, 1.5), so 2 x 1 becomes 1 x
                // 2. The new corner is X = 2 - 0.5 = 1.5 and Y = 1.5 - 1 = 0.5. Running the
                // operation by name leaves the current tool unchanged.
                AssertBounds(1.5f, 0.5f, 1, 2, Entities(form).Single().GetBoundingRectangle());
                Assert.Equal("Draw Rectangle", form.GetDesignControl().GetCurrentTool());
                Run(form, "undo");
                AssertBounds(1, 1, 2, 1, Entities(form).Single().GetBoundingRectangle());
                // Rotate without its float parameter is expected to surface as an
                // InvalidOperationException wrapping the parameters exception, while an unknown
                // name throws the outer type alone.
                Exception missing = Assert.Throws<InvalidOperationException>(() => Run(form, "Rotate"));
                Assert.IsType<global::PartsDesignControl.Operation.Operation.InvalidOperationParametersException>(missing.InnerException);
                Assert.Throws<InvalidOperationException>(() => Run(form, "No Such Operation"));
            }
        }

        [Fact]
        public void ToolsSwitchAndGoBackToThePreviousOne()
        {
            using (DrawingForm form = Open())
            {
                PartsDesignControl.PartsDesignControl control = form.GetDesignControl();
                List<string> changes = new List<string>();
                // Each change is recorded as "previous>current", so the list below shows the full
                // switching order.
                control.CurrentOperationChanged += (sender, e) => changes.Add(e.PreviousOperationName + ">" + e.OperationName);
                Assert.Equal("New Pointer", control.GetCurrentTool());
                PointF camera = control.GetCameraPoint();

                // Move Canvas pans from where the drag starts moving and goes back to the previous tool when a key is let go.
                Run(form, "tool Move Canvas", "mouse down 2 2", "mouse move 2 2", "mouse move 3 1", "mouse up 3 1");
                // The drag moves +1 in x and -1 in y, and the camera point moves the opposite way:
                // X by -1 and Y by +1. The comparison is to three decimal places.
                Assert.Equal(camera.X - 1, control.GetCameraPoint().X, 3);
                Assert.Equal(camera.Y + 1, control.GetCameraPoint().Y, 3);
                // Escape returns to New Pointer. "previous" then steps back from Draw Ellipse to
                // Measure Line and is reported like any other change.
                Run(form, "key Escape", "tool Measure Line", "tool Draw Ellipse", "previous");
                Assert.Equal(new[] { "New Pointer>Move Canvas", "Move Canvas>New Pointer", "New Pointer>Measure Line", "Measure Line>Draw Ellipse", "Draw Ellipse>Measure Line" }, changes);
            }
        }

        [Fact]
        public void RulerDragsOutAGuideLine()
        {
            // The press at x = -0.1 lies left of the drawing's zero. Dragging to x = 2 is expected
            // to leave one RulerLine at horizontal position 2 with an infinite vertical position.
            using (DrawingForm form = Open("mouse down -0.1 3", "mouse move 2 3", "mouse up 2 3"))
            {
                RulerLine guide = form.GetDesignControl().GetDrawing().DrawingItems.OfType<RulerLine>().Single();
                Assert.Equal(2, guide.HorizontalPos, 3);
                Assert.True(float.IsInfinity(guide.VerticalPos));
            }
        }

        [Fact]
        public void ExecuteAsyncEndsAsExecuteDoes()
        {
            using (DrawingForm form = Open(Rectangle))
            {
                List<bool> display = new List<bool>();
                List<string> executed = new List<string>();
                form.GetDesignControl().LongRunningProcessWarningDisplay += (sender, e) => display.Add(e.Display);
                form.GetDesignControl().OperationExecuted += (sender, e) => executed.Add(e.OperationName);
                // Each async operation is expected to raise the warning display with true and then
                // false, so two operations give four entries, and OperationExecuted fires once per
                // operation by name.
                Run(form, "async Select All", "async Rotate | float 90");
                AssertBounds(1.5f, 0.5f, 1, 2, Entities(form).Single().GetBoundingRectangle());
                Assert.Equal(new[] { true, false, true, false }, display);
                Assert.Equal(new[] { "Select All", "Rotate" }, executed);
            }
        }

        [Fact]
        public void OperationErrorsReachTheUser()
        {
            using (DrawingForm form = Open(Rectangle, "Select All"))
            {
                List<string> messages = new List<string>();
                form.GetDesignControl().UserNotified += (sender, e) => messages.Add((e.IsCritical ? "! " : "") + e.Message);
                // The rectangle is closed, so the mirror job refuses it. The message arrives
                // marked critical (the "! " prefix), and no entity is added.
                Run(form, "Copy And Flip Right");
                Assert.Equal(new[] { "! At least one selected entity must be open in order to perform a mirror operation." }, messages);
                Assert.Single(Entities(form));
            }
        }

        [Fact]
        public void ExampleScriptRuns()
        {
            using (DrawingForm form = Open())
            {
                // The example script is read from the test assembly's own folder, so example.txt
                // has to be copied to the build output. The test expects Run to return false for
                // it and checks the drawing the script leaves behind.
                Assert.False(ScriptRunner.Run(form, File.ReadAllLines(Path.Combine(Path.GetDirectoryName(typeof(ControlTests).Assembly.Location), "example.txt"))));
                PartsDesignControl.PartsDesignControl control = form.GetDesignControl();
                Assert.Equal(2, Entities(form).Count);
                Assert.Single(control.GetDrawing().DrawingItems.OfType<RulerLine>());
                Assert.True(control.IsDrawingMode(DrawingModes.SnapToGrid));
                Assert.Equal("New Pointer", control.GetCurrentTool());
            }
        }
    }
}
