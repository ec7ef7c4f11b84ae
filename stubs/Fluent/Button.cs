// Stand-in for Fluent.Ribbon's Button (not served here): a WPF Button whose Header is the text it shows.
namespace Fluent
{
    /// <summary>
    /// A ribbon button.
    /// </summary>
    public class Button : System.Windows.Controls.Button
    {
        public object Header
        {
            get => Content;
            set => Content = value;
        }
    }
}
