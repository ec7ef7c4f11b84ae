using System.Drawing;
using System.Windows.Forms;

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
    }
}
