// Stand-in for Fluent.Ribbon's RibbonTabItem (not served here): a ribbon tab whose content is its groups, laid side by side.
using System.Windows.Controls;
using System.Windows.Markup;

namespace Fluent
{
    /// <summary>
    /// A ribbon tab holding <see cref="RibbonGroupBox"/>es.
    /// </summary>
    [ContentProperty(nameof(Groups))]
    public class RibbonTabItem : TabItem
    {
        private readonly StackPanel mGroups = new StackPanel { Orientation = Orientation.Horizontal };

        public RibbonTabItem()
        {
            Content = mGroups;
        }

        public UIElementCollection Groups => mGroups.Children;
    }
}
