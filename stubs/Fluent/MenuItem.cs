// Stand-in for Fluent.Ribbon's MenuItem (not served here): an item of a DropDownButton, here a WPF MenuItem.
namespace Fluent
{
    /// <summary>
    /// An item of a <see cref="DropDownButton"/>.
    /// </summary>
    public class MenuItem : System.Windows.Controls.MenuItem
    {
    }
}
