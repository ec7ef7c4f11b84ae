using System.Drawing;
using System.IO;
using System.Windows.Forms;
using PartsDesignControl.Operation.IO;

namespace DAP
{
    /// <summary>
    /// A drawing window: the drawing control, filling the form. The main window opens one per pattern and
    /// runs the ribbon's operations on its control by name.
    /// </summary>
    public class DrawingForm : Form
    {
        private readonly PartsDesignControl.PartsDesignControl mDesignControl;

        public DrawingForm()
        {
            mDesignControl = new PartsDesignControl.PartsDesignControl { Dock = DockStyle.Fill };
            Controls.Add(mDesignControl);
            ClientSize = new Size(1000, 700);
            Text = "DAP";
        }

        public PartsDesignControl.PartsDesignControl GetDesignControl()
        {
            return mDesignControl;
        }

        /// <summary>
        /// Reads the pattern's XPL bytes into the drawing, fits the view to it and titles the window; false when the
        /// bytes are no XPL drawing.
        /// </summary>
        public bool LoadPattern(byte[] xpl, string title)
        {
            OperationReadXPL reader = new OperationReadXPL();
            // The reader fills the control's own drawing, so the window shows what is read.
            reader.Initialize(new PartsDesignControl.MouseDragInfo(), mDesignControl, mDesignControl.GetDrawing());
            using (BinaryReader r = new BinaryReader(new MemoryStream(xpl)))
            {
                // Any result other than a one-time operation means the bytes are no XPL drawing;
                // the view and title then stay as they were.
                if (reader.ReadDrawing(r, 1.0f, false, false) != PartsDesignControl.Operation.Operation.OperationType.OneTimeOperation)
                    return false;
            }
            // The zoom runs only after a successful read, so it fits the view to the loaded
            // drawing.
            mDesignControl.Execute("Zoom Extents");
            Text = title;
            return true;
        }
    }
}
