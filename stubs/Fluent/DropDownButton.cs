// Stand-in for Fluent.Ribbon's DropDownButton (not served here): a headed button that drops down its items, here a WPF MenuItem.
namespace Fluent
{
    /// <summary>
    /// A ribbon button with a drop-down list of <see cref="MenuItem"/>s.
    /// </summary>
    public class DropDownButton : System.Windows.Controls.MenuItem
    {
    }
}
