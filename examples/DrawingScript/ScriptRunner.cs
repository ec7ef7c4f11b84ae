using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using DAP;
using PartsDesignControl.Nesting.Domain.Entities;

namespace DrawingScript
{
    /// <summary>
    /// Runs script lines on a drawing window's control, as DAP's ribbon would. One command a line; empty lines
    /// and lines starting with # are skipped (README, "The drawing control"):
    ///   Operation Name | type value | ...   Execute(name, args), each argument typed as the operation reads it:
    ///                                       string, int, uint, float, double, decimal, bool, point x,y, font family,
    ///                                       token (a CancellationToken, as Import File takes), printer name (its
    ///                                       PrinterSettings), list [type value ...] (an ArrayList), bytes path (the
    ///                                       file's bytes), or the name of an enum of the control (DrawingModes EditMode)
    ///   tool Operation Name                 SetCurrentTool(name)
    ///   previous                            SetToPreviousTool()
    ///   async Operation Name | ...          ExecuteAsync(name, args), waiting until it has ended
    ///   input Verb | ...                    the current tool's AdditionalInput(verb, args), as the side panels call it
    ///   plot all|selected Plotter | printer the ribbon's Plot All / Plot Selected: PlotAsync, waiting until it has ended
    ///   nest Strategy | length | width | margin | spacing
    ///                                       the ribbon's Nest: NestAsync on that sheet, waiting until it has ended
    ///   mouse down|move|up x y [button]     the mouse at the world point (x, y) in inches, through the control's
    ///                                       mouse handling; a move carries the button that is down
    ///   key Key [Modifier ...]              a key (System.Windows.Forms.Keys) pressed and released on the control
    ///   undo, redo                          the ribbon's Undo and Redo of the drawing's history
    ///   stay                                keep the window open when the script ends (for mouse tools)
    /// </summary>
    public static class ScriptRunner
    {
        /// <summary>Runs <paramref name="lines"/> on the form's control; true when the window should stay open.</summary>
        public static bool Run(DrawingForm form, IEnumerable<string> lines)
        {
            PartsDesignControl.PartsDesignControl control = form.GetDesignControl();
            MouseButtons held = MouseButtons.None;
            bool stay = false;
            int number = 0;
            foreach (string text in lines)
            {
                number++;
                string line = text.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                try
                {
                    stay |= RunLine(control, line, ref held);
                    Application.DoEvents();
                }
                catch (Exception e)
                {
                    throw new InvalidOperationException($"line {number} ({line}): {e.Message}", e);
                }
            }
            return stay;
        }

        private static bool RunLine(PartsDesignControl.PartsDesignControl control, string line, ref MouseButtons held)
        {
            string[] words = line.Split(new[] { ' ' }, 2);
            string rest = words.Length > 1 ? words[1] : "";
            switch (words[0])
            {
                case "tool":
                    control.SetCurrentTool(rest);
                    break;
                case "previous":
                    control.SetToPreviousTool();
                    break;
                case "async":
                    ExecuteAsync(control, rest);
                    break;
                case "input":
                    string[] input = rest.Split('|');
                    control.GetCurrentOperation().AdditionalInput(new object[] { input[0].Trim() }.Concat(Arguments(input)).ToArray());
                    break;
                case "plot":
                    string[] plot = rest.Split(new[] { ' ' }, 2)[1].Split('|');
                    Wait(control.PlotAsync(plot[0].Trim(), plot[1].Trim(), rest.StartsWith("selected")));
                    break;
                case "nest":
                    string[] nest = rest.Split('|');
                    double[] sizes = nest.Skip(1).Select(n => double.Parse(n, CultureInfo.InvariantCulture)).ToArray();
                    NestingConfiguration configuration = NestingConfiguration.Default;
                    configuration.PartSpacing = sizes[3];
                    Wait(control.NestAsync(nest[0].Trim(), new SheetDefinition { Length = sizes[0], Width = sizes[1], Margin = sizes[2] }, configuration, null, CancellationToken.None));
                    break;
                case "mouse":
                    held = Mouse(control, rest.Split(' '), held);
                    break;
                case "key":
                    Key(control, rest.Split(' '));
                    break;
                case "undo":
                    control.GetDrawing().CommandStack.Undo();
                    break;
                case "redo":
                    control.GetDrawing().CommandStack.Redo();
                    break;
                case "stay":
                    return true;
                default:
                    string[] parts = line.Split('|');
                    control.Execute(parts[0].Trim(), Arguments(parts));
                    break;
            }
            return false;
        }

        private static object[] Arguments(string[] parts)
        {
            return parts.Skip(1).Select(p => Argument(p.Trim())).ToArray();
        }

        private static object Argument(string text)
        {
            string[] tv = text.Split(new[] { ' ' }, 2);
            string value = tv.Length > 1 ? tv[1].Trim() : "";
            CultureInfo c = CultureInfo.InvariantCulture;
            switch (tv[0])
            {
                case "string": return value;
                case "int": return int.Parse(value, c);
                case "uint": return uint.Parse(value, c);
                case "float": return float.Parse(value, c);
                case "double": return double.Parse(value, c);
                case "decimal": return decimal.Parse(value, c);
                case "bool": return bool.Parse(value);
                case "point":
                    string[] xy = value.Split(',');
                    return new PointF(float.Parse(xy[0], c), float.Parse(xy[1], c));
                case "font": return new FontFamily(value);
                case "token": return CancellationToken.None;
                case "printer":
                    PrinterSettings printer = new PrinterSettings();
                    try
                    {
                        printer.PrinterName = value;
                    }
                    catch (NullReferenceException)
                    {
                        // Mono with no printers installed fails to look the name up after it has set it.
                    }
                    return printer;
                case "list":
                    string[] list = value.Split(new[] { ' ' }, 2);
                    return new ArrayList(list.Length > 1 ? list[1].Split(' ').Select(v => Argument(list[0] + " " + v)).ToArray() : new object[0]);
                case "bytes": return File.ReadAllBytes(value);
            }
            Type type = typeof(PartsDesignControl.PartsDesignControl).Assembly.GetTypes().FirstOrDefault(t => t.IsEnum && t.Name == tv[0]);
            if (type == null)
                throw new ArgumentException("unknown argument type " + tv[0]);
            return Enum.Parse(type, value);
        }

        /// <summary>Starts the operation and lets the window run until the control reports that it has ended.</summary>
        private static void ExecuteAsync(PartsDesignControl.PartsDesignControl control, string text)
        {
            string[] parts = text.Split('|');
            bool ended = false;
            PartsDesignControl.DisplayEventHandler onDisplay = (sender, e) => ended |= !e.Display;
            control.LongRunningProcessWarningDisplay += onDisplay;
            try
            {
                control.ExecuteAsync(parts[0].Trim(), Arguments(parts));
                while (!ended)
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
            }
            finally
            {
                control.LongRunningProcessWarningDisplay -= onDisplay;
            }
        }

        /// <summary>Lets the window run until <paramref name="task"/> has ended; its error is thrown.</summary>
        private static void Wait(Task task)
        {
            while (!task.IsCompleted)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            task.GetAwaiter().GetResult();
        }

        /// <summary>The world point in pixels of the control's view, then its OnMouseDown/Move/Up as the window system calls them.</summary>
        private static MouseButtons Mouse(PartsDesignControl.PartsDesignControl control, string[] w, MouseButtons held)
        {
            CultureInfo c = CultureInfo.InvariantCulture;
            float x = float.Parse(w[1], c);
            float y = float.Parse(w[2], c);
            MouseButtons button = w.Length > 3 ? (MouseButtons)Enum.Parse(typeof(MouseButtons), w[3], true) : w[0] == "move" ? held : MouseButtons.Left;
            PointF camera = control.GetCameraPoint();
            float zoom = control.GetZoom();
            SizeF dpi;
            using (Graphics g = control.CreateGraphics())
                dpi = new SizeF(g.DpiX, g.DpiY);
            MouseEventArgs e = new MouseEventArgs(button, w[0] == "move" ? 0 : 1,
                (int)Math.Round((x - camera.X) * zoom * dpi.Width), (int)Math.Round((camera.Y - y) * zoom * dpi.Height), 0);
            switch (w[0])
            {
                case "down":
                    Raise(control, "OnMouseDown", e);
                    return button;
                case "move":
                    Raise(control, "OnMouseMove", e);
                    return held;
                case "up":
                    Raise(control, "OnMouseUp", e);
                    return MouseButtons.None;
            }
            throw new ArgumentException("mouse down, move or up");
        }

        private static void Key(PartsDesignControl.PartsDesignControl control, string[] w)
        {
            Keys keys = Keys.None;
            foreach (string k in w)
                keys |= (Keys)Enum.Parse(typeof(Keys), k, true);
            KeyEventArgs e = new KeyEventArgs(keys);
            Raise(control, "OnKeyDown", e);
            Raise(control, "OnKeyUp", e);
        }

        private static void Raise(Control control, string handler, EventArgs e)
        {
            MethodInfo m = typeof(Control).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { e.GetType() }, null);
            try
            {
                m.Invoke(control, new object[] { e });
            }
            catch (TargetInvocationException t)
            {
                ExceptionDispatchInfo.Capture(t.InnerException).Throw();
            }
        }
    }
}
