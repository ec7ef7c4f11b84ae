// Stand-in for Fluent.Ribbon's RibbonWindow (not served here): the window that hosts a ribbon, here a plain WPF Window.
using System.Windows;

namespace Fluent
{
    /// <summary>
    /// A window holding a <see cref="Ribbon"/>.
    /// </summary>
    public class RibbonWindow : Window
    {
    }
}
