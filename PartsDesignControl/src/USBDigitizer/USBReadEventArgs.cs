using System;

namespace PartsDesignControl.USBDigitizer
{
    /// <summary>One report of a digitizer puck decoded: the position on the tablet and the button pressed (0 for none).</summary>
    public class USBReadEventArgs : EventArgs
    {
        /// <summary>
        /// Read-only after construction. X and Y are tablet positions, and Button 0 means no
        /// button.
        /// </summary>
        public USBReadEventArgs(int x, int y, int button)
        {
            X = x;
            Y = y;
            Button = button;
        }

        public int X { get; }

        public int Y { get; }

        public int Button { get; }
    }
}
