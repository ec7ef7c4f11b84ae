#nullable enable

using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using DAP_WPF.Helper;

namespace DAP.Views.WrapEdge
{
    /// <summary>
    /// Display unit mode for WRAP/EDGE allowance dialog
    /// </summary>
    public enum UnitMode
    {
        /// <summary>
        /// Values are implicit (0, 1, 2), so reordering members changes their numbers.
        /// </summary>
        Inches,
        Millimeters,
        Centimeters
    }
}
