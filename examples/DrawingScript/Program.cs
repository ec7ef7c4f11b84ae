using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DAP;

namespace DrawingScript
{
    /// <summary>
    /// Shows a drawing window and runs the script file named on the command line on its control, as DAP's
    /// ribbon would; then exits, or stays open when the script says "stay".
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: DrawingScript.exe <script file>");
                return 2;
            }
            DrawingForm form = new DrawingForm();
            PartsDesignControl.PartsDesignControl control = form.GetDesignControl();
            control.UserNotified += (sender, e) => Console.WriteLine((e.IsCritical ? "error: " : "") + e.Message);
            control.NestingError += (sender, e) => Console.WriteLine((e.IsFatal ? "error: " : "") + e.Message);
            form.Show();
            try
            {
                if (ScriptRunner.Run(form, File.ReadAllLines(args[0])))
                    Application.Run(form);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }
            Console.WriteLine($"{control.GetDrawing().DrawingItems.Count} items, {control.GetDrawing().GetSelection().Count()} selected, tool \"{control.GetCurrentTool()}\"");
            return 0;
        }
    }
}
