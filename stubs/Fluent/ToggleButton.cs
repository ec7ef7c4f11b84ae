// Stand-in for Fluent.Ribbon's ToggleButton (not served here): a WPF ToggleButton whose Header is the text it shows.
namespace Fluent
{
    /// <summary>
    /// A ribbon button that stays pressed.
    /// </summary>
    public class ToggleButton : System.Windows.Controls.Primitives.ToggleButton
    {
        public object Header
        {
            get => Content;
            set => Content = value;
        }
    }
}
