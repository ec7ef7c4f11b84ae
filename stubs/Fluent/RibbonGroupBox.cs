// Stand-in for Fluent.Ribbon's RibbonGroupBox (not served here): a headed group of ribbon controls.
using System.Windows.Controls;

namespace Fluent
{
    /// <summary>
    /// A group of controls in a ribbon tab, with a header.
    /// </summary>
    public class RibbonGroupBox : HeaderedItemsControl
    {
    }
}
