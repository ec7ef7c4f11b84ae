// Stand-in for Fluent.Ribbon's Ribbon (not served here): the tab strip of RibbonTabItems, here a WPF TabControl.
// It also maps the XAML namespace "urn:fluent-ribbon" to these types, as the package does.
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("urn:fluent-ribbon", "Fluent")]

namespace Fluent
{
    /// <summary>
    /// The ribbon: its content is its tabs.
    /// </summary>
    [ContentProperty(nameof(Tabs))]
    public class Ribbon : TabControl
    {
        public ItemCollection Tabs => Items;
    }
}
